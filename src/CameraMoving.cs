using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//the logic for the camera transitioning when switching between the menu and gameboard
public class CameraMoving : MonoBehaviour
{
    //where the camera will go
    Vector3 toPosition;
    //the y position of both main menu and gameboard
    const float gameBoardPosition = 3.65f;
    /// <summary>
    /// The board sits 9 units below the menu on y.
    /// </summary>
    const float mainMenuPosition = 12.65f;
    //fade while growtoward script starts
    public growtoward playerGrowToward;
    //player grass visual
    public SpriteRenderer playerSpriteRenderer;
    //button/grass effects trigger "hide" when entering gameboard and "show" when hitting x on the game board
    public Animator menuAnim;
    //used to link an editor curve to graph the movement of the camera
    AnimationCurve transition = AnimationCurve.EaseInOut(0, 0, 1, 1);

    //show the main menu
    public void MoveCameraToMainMenu()
    {
        //camera to main menu
        menuAnim.SetTrigger("Show");
        // Plays the board animation backwards from its end to return to the menu.
        MoveCamera(false, 1.5f);
    }

    //show the gameboard
    public void MoveCameraToGameBoard(float duration = 1.5f)
    {
        //trigger the menu back icons
        menuAnim.SetTrigger("Hide");
        //start coroutines
        StartCoroutine(AnimateGameStart(duration));
    }

    //used by some buttons, so will decide which camera animation based on input
    public void MoveCamera(bool toBoard = true, float duration = 1.5f)
    {
        //changed to an animator controller, easier to set up and change out
        Animator fromBoardToMenu = gameObject.GetComponent<Animator>();

        //if it isnt a mistake
        if (fromBoardToMenu != null)
        {
            // Speed is the inverse of duration, so a 1.5 s move plays the clip at about 0.67
            // speed; negative speed runs it in reverse from normalized time 1.
            float f = 1 / duration;
            float time = 0;

            if (!toBoard)
            {
                f *= -1f;
                time = 1f;
            }

            fromBoardToMenu.SetFloat("speed", f);
            // The clip name must match the state in the Animator controller on this object.
            fromBoardToMenu.Play("CameraToGameBoard", -1, time);
        }
    }

    //easier to handle how long till the game starts
    IEnumerator AnimateGameStart(float duration = 1.5f)
    {
        //moves the camera
        MoveCamera(true, duration);
        // Waits half a second more than the move so growth starts only after the camera settles.
        yield return new WaitForSeconds(duration + .5f);
        //the growtoward script starts moving the grass path the players swipe determines
        playerGrowToward.enabled = true;

        //fades in the sprite renderer of the player visual
        Color c = playerSpriteRenderer.color;
        //when its max visible, end the coroutine
        while (c.a < 1f)
        {
            // Alpha climbs by 2 per second, so a fade from 0 is done in about half a second.
            c.a += Time.deltaTime * 2f;
            playerSpriteRenderer.color = c;
            yield return null;
        }
    }


    //old camera moving of the menu and gameboard

    
    //uses a y position for the camera to move to
    [System.Obsolete("Please use animator controller functions instead",true)]
    IEnumerator OldMoveCamera(float yPos, float duration = 1.5f)
    {
        // Marked obsolete as an error, so any call fails to compile.
        float currentTime = 0f;
        //sets a start position using transform of camera
        Vector3 startPosition = transform.position;
        //sets the ending position
        Vector3 endPosition = startPosition;
        endPosition.y = yPos;

        //moving from the start to end position if didnt meet the duration time
        while (currentTime < duration)
        {
            //next frame
            currentTime += Time.deltaTime;
            //uses the animation curve and plots the current progress by the time(duration) like a stopwatch
            float calculatedTime = transition.Evaluate(currentTime / duration);
            //moves the camera from the start to end destination
            transform.position = Vector3.Lerp(startPosition, endPosition, calculatedTime);
            yield return null;
        }

        //ends destination is updated to end position
        transform.position = endPosition;
    }
}
