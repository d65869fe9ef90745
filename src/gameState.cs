/*
 * Runs a small grid puzzle on a 5×8 board that is painted into a point-filtered texture shown by a
 * UI Image. Start builds the level layouts, the color table, the texture and its sprite, then
 * calls SetLevel, which copies the current layout into boardState, places the Root at (2,7) and
 * redraws. Update turns arrow keys into tryMove calls. tryMove steps into empty cells, slides on
 * across fertilizer, leaves OldRoot behind, and advances to the next level, wrapping to the first,
 * once the Root reaches row 0. Escape restarts the current level, and every change to boardState
 * ends with DrawBoard repainting all pixels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class gameState : MonoBehaviour
{
    public const int gameWidth = 5;
    public const int gameHeight = 8;
    /// <summary>
    /// Current Root cell, kept in step with the Root value written into boardState.
    /// </summary>
    int playerx, playery;
    bool canMove = false;
    int currentLevel = 0;
    /// <summary>
    /// Live board indexed [x, y], each cell holding a PossibleStates value as an int. It is rebuilt
    /// from levelArray on each SetLevel.
    /// </summary>
    private int[,] boardState;
    private int[][,] levelArray;
    private Texture2D gameBoard;
    private Color[] pixels;
    private Image rend;
    /// <summary>
    /// Start cell (2,7) is the top row, and a level is won by reaching row 0.
    /// </summary>
    int startx = 2;
    int starty = 7;
    enum MovementDirection
    {
        Up,
        Down,
        Left,
        Right
    }
    enum PossibleStates
    {
        Empty,
        Root,
        OldRoot,
        Fertilizer,
        Rock
    }
    /// <summary>
    /// Maps each cell state to the pixel color DrawBoard writes. Filled once in Start.
    /// </summary>
    Dictionary<PossibleStates, Color> colorDictionary = new Dictionary<PossibleStates, Color>();
    // Start is called before the first frame update
    void Start()
    {
        // New int arrays are zero-filled, so every cell not assigned below is Empty.
        levelArray = new int[4][,];
        for (int i = 0; i < levelArray.Length; i++)
        {
            levelArray[i] = new int[gameWidth, gameHeight];
        }
        levelArray[0][2, 4] = (int)PossibleStates.Fertilizer;
        levelArray[0][3, 1] = (int)PossibleStates.Fertilizer;
        levelArray[0][3, 2] = (int)PossibleStates.Fertilizer;

        //level 2
        levelArray[1][0, 1] = (int)PossibleStates.Rock;
        levelArray[1][1, 1] = (int)PossibleStates.Rock;
        levelArray[1][0, 2] = (int)PossibleStates.Rock;
        levelArray[1][4, 2] = (int)PossibleStates.Rock;
        levelArray[1][4, 3] = (int)PossibleStates.Rock;
        levelArray[1][4, 4] = (int)PossibleStates.Rock;
        levelArray[1][4, 5] = (int)PossibleStates.Rock;
        levelArray[1][4, 6] = (int)PossibleStates.Rock;
        levelArray[1][3, 3] = (int)PossibleStates.Rock;
        levelArray[1][3, 4] = (int)PossibleStates.Rock;
        levelArray[1][3, 5] = (int)PossibleStates.Rock;
        levelArray[1][2, 4] = (int)PossibleStates.Rock;
        levelArray[1][2, 5] = (int)PossibleStates.Rock;
        levelArray[1][0, 3] = (int)PossibleStates.Fertilizer;
        levelArray[1][0, 4] = (int)PossibleStates.Fertilizer;
        levelArray[1][0, 5] = (int)PossibleStates.Fertilizer;
        levelArray[1][1, 3] = (int)PossibleStates.Fertilizer;

        //level 3
        levelArray[2][1, 2] = (int)PossibleStates.Rock;
        levelArray[2][2, 2] = (int)PossibleStates.Rock;
        levelArray[2][3, 2] = (int)PossibleStates.Rock;
        levelArray[2][4, 2] = (int)PossibleStates.Rock;
        levelArray[2][4, 6] = (int)PossibleStates.Fertilizer;
        levelArray[2][2, 3] = (int)PossibleStates.Fertilizer;
        levelArray[2][2, 4] = (int)PossibleStates.Fertilizer;
        levelArray[2][2, 5] = (int)PossibleStates.Fertilizer;
        levelArray[2][2, 6] = (int)PossibleStates.Fertilizer;

        colorDictionary[PossibleStates.Empty] = Color.black;
        colorDictionary[PossibleStates.Root] = Color.white;
        colorDictionary[PossibleStates.OldRoot] = Color.grey;
        colorDictionary[PossibleStates.Fertilizer] = Color.green;
        colorDictionary[PossibleStates.Rock] = new Color(1f, .4f, 0f);

        boardState = new int[gameWidth, gameHeight];
        rend = GetComponent<Image>();
        gameBoard = new Texture2D(gameWidth, gameHeight);
        // Point filtering keeps each cell a sharp block of color when the 5×8 texture is stretched
        // over the Image.
        gameBoard.filterMode = FilterMode.Point;
        // The sprite covers the whole texture with its pivot at the bottom-left corner. This
        // happens before the first DrawBoard, so later Apply calls update what the Image shows.
        rend.sprite = Sprite.Create(gameBoard, new Rect(0, 0, gameWidth, gameHeight), Vector2.zero);
        pixels = new Color[gameHeight * gameWidth];

        SetLevel();
    }
    void SetLevel()
    {
        // Clone copies the layout so that moves never alter levelArray. Restarting with Escape
        // therefore gets the untouched level back.
        boardState = levelArray[currentLevel].Clone() as int[,];
        boardState[startx, starty] = (int)PossibleStates.Root;
        playerx = startx;
        playery = starty;

        DrawBoard();
        
    }
    void movePlayerTo(int x, int y)
    {
        // The old cell becomes OldRoot before the Root is written to the new cell. Because tryMove
        // ignores moves into OldRoot, the Root can never cross its own trail.
        boardState[playerx, playery] = (int)PossibleStates.OldRoot;
        boardState[x, y] = (int)PossibleStates.Root;
        playerx = x;
        playery = y;
        DrawBoard();
    }
    void tryMove(MovementDirection dir)
    {
        int wantx = playerx;
        int wanty = playery;
        switch(dir)
        {
            case MovementDirection.Up:
                // Up raises y, which moves away from the goal row 0. Texture row 0 is drawn at the
                // bottom, so Up also moves the Root up on screen.
                wanty++;
                break;
            case MovementDirection.Down:
                wanty--;
                break;
            case MovementDirection.Left:
                wantx--;
                break;
            case MovementDirection.Right:
                wantx++;
                break;
        }
        // Moves off the board are ignored without any change.
        if(wantx < 0 || wantx >= gameWidth)
        {
            return;
        }
        if (wanty < 0 || wanty >= gameHeight)
        {
            return;
        }
        PossibleStates ps = (PossibleStates)boardState[wantx, wanty];
        switch(ps)
        {
            case PossibleStates.Empty:
                movePlayerTo(wantx, wanty);
                break;
            case PossibleStates.Root:
                Debug.Log("Player moved to same space it already was at, somehow.");
                break;
            case PossibleStates.OldRoot:
                break;
            // On fertilizer the Root moves and then tries the same direction again. It keeps
            // sliding until it reaches an empty cell, which it enters and stops on, or a blocking
            // cell. Example: moving Down into (3,2) in level 0 slides through (3,1) to (3,0).
            case PossibleStates.Fertilizer:
                movePlayerTo(wantx, wanty);
                tryMove(dir);
                break;
            default:
                // Rock, and any other unlisted state, blocks the move and is only logged.
                Debug.Log(ps.ToString());
                break;
        }
        // Every recursive tryMove level runs this check. In the (3,2) example only the innermost
        // call sees y 0; SetLevel then puts the Root back at y 7, so the outer calls do not
        // advance again.
        if (playery == 0)
        {
            currentLevel++;
            // After the last entry in levelArray, play wraps to level 0.
            if(currentLevel >= levelArray.Length)
            {
                currentLevel = 0;
            }
            SetLevel();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.DownArrow))
        {
            tryMove(MovementDirection.Down);
        }
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            tryMove(MovementDirection.Up);
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            tryMove(MovementDirection.Left);
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            tryMove(MovementDirection.Right);
        }
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            SetLevel();
        }
    }
    void DrawBoard()
    {
        for (int y = 0; y < gameHeight; y++)
        {
            for(int x = 0; x < gameWidth; x++)
            {
                // TryGetValue writes straight into the pixel buffer. Index y*gameWidth+x follows
                // SetPixels' row-by-row order starting from the bottom row, and a value with no
                // color entry gives default(Color).
                colorDictionary.TryGetValue((PossibleStates)boardState[x,y], out pixels[y * gameWidth + x]);
            }
        }
        gameBoard.SetPixels(pixels);
        // Apply uploads the changed pixels so the sprite shows them.
        gameBoard.Apply();
    }
}
