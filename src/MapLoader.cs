/*For serializing things*/
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System;

/// <summary>
/// Owns the 5 by 8 tile grid. It turns level strings into tiles and scene objects and back. It
/// counts fertilizer for star scoring and runs the in-game editor toggled with E. Static helpers
/// expose the grid to other code through CurrentMapLoader.
/// </summary>
[Serializable]
public class MapLoader : MonoBehaviour
{

    /// <summary>
    /// Indices into SaveData's worlds list and that world's levelStrings list for the level now
    /// loaded.
    /// </summary>
    public int level, world;
    /// <summary>
    /// While true, loading a level skips the level-start analytics event and the timer reset; only
    /// LoadLevel(w, i) clears it again.
    /// </summary>
    public bool editedLevel;
    public string storedLevel;
    public static float timeSinceStartedLevel;
    public GameObject checkIfEnabled;

    /// <summary>
    /// Assigned in Awake; every static member reads the grid through this single instance, so they
    /// need a MapLoader to have woken first.
    /// </summary>
    public static MapLoader CurrentMapLoader;


    /*Editing variables */
    TileTypes drawWith;
    /// <summary>
    /// Counts both fertilizer and launch pad tiles; LoadLevel resets it to zero, and ChangeTile
    /// adjusts it as tiles are placed or edited over.
    /// </summary>
    private static int fertilizerInLevel = 0;

    public enum TileTypes
    {
        nothing, fertilizer, rock, powerPill, rootOver, launchPad, verticalWallSlit, horizontalWallSlit, tar, iceBlock, star
    }

    /// <summary>
    /// Flattens world and level into one 1-based number, eight levels per world: world 1, level 2
    /// gives 1*8+2+1 = 11.
    /// </summary>
    public static int CurrentWorldAndLevelToInt { get { return CurrentMapLoader.world * 8 + CurrentMapLoader.level + 1; } }

    public GameObject fertilizer, rock, powerPill, rootOver, launchPad, horizontalWallSlit, verticalWallSlit, tar, iceBlock, star;
    public static int Level { get { return CurrentMapLoader.level; } }
    public static int World { get { return CurrentMapLoader.world; } }
    public InputField levelInput;
    public growtoward player;

    /// <summary>
    /// Filled in Start; deserializerDict is built as the exact inverse, so each tile type has one
    /// character and back.
    /// </summary>
    Dictionary<TileTypes, char> serializerDict = new Dictionary<TileTypes, char>(3);
    Dictionary<char, TileTypes> deserializerDict = new Dictionary<char, TileTypes>(3);

    /// <summary>
    /// Indexed [x, y] with x from 0 to 4 and y from 0 to 7; a tile's world position is (x, y).
    /// </summary>
    public TileTypes[,] tiles = new TileTypes[5, 8];

    /// <summary>
    /// The spawned object for each tile, kept alongside tiles so it can be destroyed when that cell
    /// changes.
    /// </summary>
    GameObject[,] images = new GameObject[5, 8];

    bool editing = false;

    /// <summary>
    /// Clearing editedLevel before loading lets a chosen level report its start and reset the timer
    /// again.
    /// </summary>
    public void LoadLevel(int w,int i)
    {
        editedLevel = false;
        
        level = i;
        world = w;
        LoadLevel(SaveData.currentSaveData.levelData.worlds[w].levelStrings[i]);
    }

    /// <summary>
    /// True when the next index would run past the current world's level list, e.g. level 7 of an
    /// 8-level world.
    /// </summary>
    public static bool AtLastLevel { get { return Level + 1 == SaveData.currentSaveData.levelData.worlds[CurrentMapLoader.world].levelStrings.Count; } }

    void LoadLevel(string level)
    {
        // The count is rebuilt from scratch because ChangeTile only increments it when placing
        // with SaveChange false.
        fertilizerInLevel = 0;

        StringReader reader = new StringReader(level);
        if (!SaveData.CurrentLevelHasFertilizer && !editedLevel)
        {
            UnityEngine.Analytics.AnalyticsEvent.LevelStart(CurrentWorldAndLevelToInt);
            timeSinceStartedLevel = Time.realtimeSinceStartup;
        }
        // Reads one character per cell with y varying fastest, so string index x*8 + y fills
        // tiles[x, y]; index 10 lands in x=1, y=2.
        for (int x = 0; x < tiles.GetLength(0); x++)
        {
            for (int y = 0; y < tiles.GetLength(1); y++)
            {
                // At end of string Read returns -1, which casts to a character no tile uses, so a
                // short string leaves the remaining cells empty.
                char currentChar = (char)reader.Read();
                TileTypes s = TileTypes.nothing;
                // On an unknown character TryGetValue sets s to default, which is nothing, so
                // stray characters clear the cell. If Start has not yet filled the dictionary,
                // every cell clears.
                deserializerDict.TryGetValue(currentChar,out s);
                ChangeTile(x, y, s,false);
            }
        }
        player.Reset();
        // Re-serializing after the load puts the normalized string, with unknown characters turned
        // to spaces, into the input field and storedLevel.
        SaveLevel();
    }

    /// <summary>
    /// Walks the grid in the same x-then-y order LoadLevel reads, so the output string round-trips
    /// through LoadLevel.
    /// </summary>
    void SaveLevel()
    {
       
        StringBuilder str = new StringBuilder();
        for (int x = 0; x < tiles.GetLength(0); x++)
        {
            for (int y = 0; y < tiles.GetLength(1); y++)
            {
                char serializedBuffer = ' ';
                TileTypes currentTile = tiles[x, y];
                serializerDict.TryGetValue(currentTile, out serializedBuffer );
                str.Append(serializedBuffer);


            }
        }

        levelInput.text = str.ToString();
        storedLevel = str.ToString();
    }

    /// <summary>
    /// Scores by the fraction of counted tiles walked on. All of them gives 3, at least half gives
    /// 2, any at all gives 1, none gives 0. With 4 counted and 3 walked, 0.75 gives 2; with 1
    /// walked, 0.25 gives 1. A level with none counts as complete.
    /// </summary>
    public int StarCount()
    {
        float percentage;
        if (FertilizerInLevel == 0)
        {
            percentage = 1;
        }
        else
        {
            percentage = (float)player.fertilizerWalkedOn / (float)FertilizerInLevel;
        }



        int starCount = 0;
        if (percentage == 1)
        {
            starCount = 3;
        }
        else if(percentage >= 0.5f)
        {
            starCount = 2;
        }
        else if (player.fertilizerWalkedOn >= 1)
        {
            starCount = 1;
        }
        return starCount;
    }

    public void SaveCurrentLevel()
    {
        int starCount = StarCount();
        SaveData.FinishedLevel(world, level, starCount, true, false);

    }

    /// <summary>
    /// Advances within the current world and leaves editedLevel as it is.
    /// </summary>
    public void NextLevel()
    {
        level++;
        LoadLevel(SaveData.currentSaveData.levelData.worlds[world].levelStrings[level]);
    }

    public void OneUndo()
    {
        player.Resume();
    }

    public void ReplayLevel()
    {
        player.Reset();
    }

    /* Editing functions */

    public void LoadCustomLevel() { LoadLevel(levelInput.text); 
    }

    public static int FertilizerInLevel { get { return fertilizerInLevel; }
        set { return; }
    }

    public static MapObject GetTileObject(int x, int y)
    {
        if(OutOfBounds(x,y))
        {
            return null;
        }

        // Returns the component from the stored object; the bounds check only covers the indices,
        // not whether an object exists in that cell.
        return CurrentMapLoader.images[x,y].GetComponent<MapObject>();
    }

    /* End editing functions */
    void ChangeTile(int x, int y, TileTypes t,bool SaveChange = true)
    {
        if (OutOfBounds(x, y))
            return;

        Destroy(images[x, y]);
        // An edit over fertilizer or a launch pad takes it out of the count.
        if (SaveChange && (tiles[x, y] == TileTypes.fertilizer || tiles[x, y] == TileTypes.launchPad))
            fertilizerInLevel--;
        tiles[x, y] = t;
        GameObject prefab;
        switch (t)
        {
            // Empty cells get no object and leave images[x, y] holding the destroyed one.
            case TileTypes.nothing:
                if (SaveChange)
                    SaveLevel();
                return;
            case TileTypes.fertilizer:
                fertilizerInLevel++;
                prefab = fertilizer;
                break;
            case TileTypes.rock:
                prefab = rock;
                break;
            case TileTypes.powerPill:
                prefab = powerPill;
                break;
            case TileTypes.rootOver:
                prefab = rootOver;
                break;
            case TileTypes.launchPad:
                fertilizerInLevel++;
                prefab = launchPad;
                break;
            case TileTypes.verticalWallSlit:
                prefab = verticalWallSlit;
                break;
            case TileTypes.horizontalWallSlit:
                prefab = horizontalWallSlit;
                break;
            case TileTypes.tar:
                prefab = tar;
                break;
            case TileTypes.iceBlock:
                prefab = iceBlock;
                break;
            case TileTypes.star:
                prefab = star;
                break;
            default:
                return;
        }
        if (SaveChange)
        {
            SaveLevel();
        }
        // Parented to this transform at the cell's integer coordinates, matching the rounding used
        // by the editor's raycast.
        GameObject g = Instantiate(prefab, new Vector3(x, y), Quaternion.identity, transform);
         images[x, y] = g;
    }
    
    // Use this for initialization
    void Awake()
    {
        CurrentMapLoader = this;
    }

   

    // Use this for initialization
    void Start()
    {

        //Load serialization dictionaries
        serializerDict.Add(TileTypes.fertilizer, 'F');
        serializerDict.Add(TileTypes.rock, 'R');
        serializerDict.Add(TileTypes.nothing, ' ');
        serializerDict.Add(TileTypes.powerPill, 'P');
        serializerDict.Add(TileTypes.rootOver, 'O');
        serializerDict.Add(TileTypes.launchPad, 'L');
        serializerDict.Add(TileTypes.horizontalWallSlit, '=');
        serializerDict.Add(TileTypes.verticalWallSlit, 'H');
        serializerDict.Add(TileTypes.tar, 'T');
        serializerDict.Add(TileTypes.iceBlock, 'I');
        serializerDict.Add(TileTypes.star, '*');
        // Built after serializerDict is complete; a duplicate character in serializerDict would
        // make Add throw here.
        foreach (var keypair in serializerDict)
        {
            deserializerDict.Add(keypair.Value, keypair.Key);
        }
    }

    public static bool IsTileActive(int x, int y)
    {
        if (OutOfBounds(x, y))
            return false;
        // Unity's equality treats destroyed objects as null, so a cell cleared to nothing also
        // reads as inactive.
        if (CurrentMapLoader.images[x, y] == null)
            return false;
        return CurrentMapLoader.images[x, y].GetComponent<MapObject>().alive;
    }

    public static TileTypes GetTileInfo(int x, int y)
    {
        if (OutOfBounds(x, y))
            return TileTypes.nothing;
        return CurrentMapLoader.tiles[x, y];
    }

    static bool OutOfBounds(int x, int y)
    {
        // Uses upper bounds rather than lengths, so valid x is 0 to 4 and valid y is 0 to 7
        // inclusive.
        if (x < 0 || x > CurrentMapLoader.tiles.GetUpperBound(0) || y < 0 || y > CurrentMapLoader.tiles.GetUpperBound(1))
            return true;
        return false;
    }

    /// <summary>
    /// Sets only the tile value: no object is spawned, the fertilizer count is not touched and
    /// nothing is re-serialized.
    /// </summary>
    void SetCurrentMap(int x, int y)
    {
        if (OutOfBounds(x,y))
            return;

        tiles[x, y] = TileTypes.fertilizer;
    }

    // Update is called once per frame
    void Update()
    {
        // Entering or leaving edit mode marks the level as edited and shows or hides the input
        // field's parent panel.
        if (Input.GetKeyDown(KeyCode.E))
        {
            editedLevel = true;
            editing = !editing;

            levelInput.transform.parent.gameObject.SetActive(editing);
        }

        // Hotkeys and drawing are ignored while checkIfEnabled is active in the hierarchy.
        if (editing && checkIfEnabled.activeInHierarchy == false)
        {
            //have hotkeys set
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                drawWith = TileTypes.nothing; ;
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                drawWith = TileTypes.fertilizer; ;
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                drawWith = TileTypes.rock; ;
            }
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                drawWith = TileTypes.powerPill; ;
            }
            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                drawWith = TileTypes.rootOver; ;
            }
            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                drawWith = TileTypes.launchPad; ;
            }
            if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                drawWith = TileTypes.horizontalWallSlit; ;
            }
            if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                drawWith = TileTypes.verticalWallSlit; ;
            }
            if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                drawWith = TileTypes.tar; ;
            }

            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                drawWith = TileTypes.iceBlock; ;
            }

            if (Input.GetKeyDown(KeyCode.Minus))
            {
                drawWith = TileTypes.star; ;
            }

            if (Input.GetMouseButtonDown(0))
            {
                //cast ray
                Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit rh;
                if (Physics.Raycast(r, out rh, 200f))
                {
                    // Adding 0.5 before flooring rounds to the nearest cell: a hit at x 2.4 gives
                    // 2, at 2.6 gives 3. Out-of-grid results are dropped by ChangeTile.
                    int x = Mathf.FloorToInt(rh.point.x + 0.5f);
                    int y = Mathf.FloorToInt(rh.point.y + 0.5f);

                    ChangeTile(x, y, drawWith);
                }
            }
        }
    }
}

/// <summary>
/// Base for tile objects. Show and Hide set alive, which MapLoader.IsTileActive reports, then run
/// the subclass hook and fire the matching UnityEvent.
/// </summary>
public abstract class MapObject : MonoBehaviour
{
    /*Declare events */

    public UnityEngine.Events.UnityEvent OnShow, OnHide,OnAnimatedShow;

    public float distance = 1f;
    public bool alive = true;
    /*Must be overwritten when the object inherits*/
    protected abstract void ShowAfter();
    protected abstract void HideAfter();

    public void Show()
    {
        alive = true;
        ShowAfter();
        OnShow.Invoke();
        
    }

    public void AnimatedShow()
    {
        
        Show();
        StartCoroutine(ShowAnimation());
        OnAnimatedShow.Invoke();
    }

    /// <summary>
    /// Grows the object from zero to its scale at the moment the coroutine starts, over half a
    /// second. The final assignment snaps it exactly to that scale after the last frame's
    /// overshoot.
    /// </summary>
    IEnumerator ShowAnimation()
    {
        Vector3 destinationScale = transform.localScale;
        Vector3 currentScale = Vector3.zero;
        float time = 0;
        float totalTime = 0.5f;
        while(time < totalTime)
        {
            time += Time.deltaTime;
            transform.localScale = Vector3.Lerp(currentScale, destinationScale, time / totalTime);
            yield return null;
        }
        transform.localScale = destinationScale;
    }

    public void Hide()
    {
        alive = false;
        HideAfter();
        OnHide.Invoke();
        
    }

    /// <summary>
    /// Polls once per frame until pt comes within distance, then hides; it never ends if pt stays
    /// away.
    /// </summary>
    public IEnumerator WaitToHide(Transform pt)
    {
        while (Vector3.Distance(pt.position, this.transform.position) > distance)
        {
            yield return null;
        }
        Hide();
    }

    /// <summary>
    /// Shows with animation only when strictly closer than distance, and reports whether it did so.
    /// </summary>
    public bool ShouldIShow(Vector3 position)
    {
        if (Vector3.Distance(position, this.transform.position) < distance)
        {
            AnimatedShow();
            return true;
        }
        return false;
    }
}
