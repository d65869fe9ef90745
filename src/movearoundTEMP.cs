/*
 * Steps the object one grid cell per arrow key on a 5 by 8 grid, refusing moves off the grid or
 * onto a cell already walked; Start marks the starting cell.
 */
using UnityEngine;

public class movearoundTEMP : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        UpdatePosition(0, 0);
    }
    byte yLowestPos = 0, xLowestPos = 0;
    bool[,] walkedAreas = new bool[5, 8];
    byte yHighestPos = 7, xHighestPos = 4;

    void UpdatePosition(int x, int y)
    {
        // Position is truncated to whole units, which index walkedAreas as x 0 to 4 and y 0 to 7.
        int newPositionX = (int)transform.position.x + x,
        newPositionY = (int)transform.position.y + y;

        if (newPositionY > yHighestPos || newPositionY < yLowestPos)
            return;
        if (newPositionX > xHighestPos || newPositionX < xLowestPos)
            return;

        if (walkedAreas[newPositionX, newPositionY])
            return;
        walkedAreas[newPositionX, newPositionY] = true;
        // Row 0 is marked at index 0, but the object is placed at y -2.
        if (newPositionY == yLowestPos)
        {
            newPositionY -= 2;
        }

        transform.position = new Vector3(newPositionX, newPositionY);
    }

    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.UpArrow))
        {
            UpdatePosition(0, 1);
        }

        if(Input.GetKeyDown(KeyCode.DownArrow))
        {
            UpdatePosition(0,-1);
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            UpdatePosition(-1, 0);
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            UpdatePosition(1, 0);
        }
    }
}
