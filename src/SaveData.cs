using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using System.Security.Cryptography;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Events;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

/// <summary>
/// Singleton that loads level definitions and the player's save, paces ads and applies volume.
/// Other scripts reach it through currentSaveData, so only one instance should be live.
/// </summary>
public class SaveData : MonoBehaviour
{
    public static SaveData currentSaveData;

    /*
     * The json converted to C#. The Json is converted to these 
     * SerializableClasses so that they can be saved on the device 
     * during gameplay.
     */
    public LevelData levelData = null;
    public PlayerData playerData = null;

    /*
     * Sets the save file path for the player data.
     */

    private static string playerSave;
    /// <summary>
    /// Written into every fresh PlayerData; nothing shown here reads it back yet.
    /// </summary>
    private const int currentVersion = 1; //track version for saving/loading and upgrading

    /// <summary>
    /// Set by RemoveAds when playerData does not exist yet, and applied once a save is loaded or
    /// the next ad check runs.
    /// </summary>
    private bool removeAdsWhenPossible;

    /// <summary>
    /// Appended to the save file name, so changing it makes the game look for a different file and
    /// start from a fresh save.
    /// </summary>
    public string append = "V6";
    public string fileName = "levelData";

    /*
   * The sound code was retrieved from a Unity assets file that was built to handle
   * volume control. The audio mixer is a built in unity component. Sound and Music are
   * on seperate channels to avoid popping and clicking.
   */
    public AudioMixer AM;
    const string channelSound = "Sound";
    const string channelMusic = "Music";

    /* Holds UI of Sound/Volume sliders in the Main Menu */
    public Slider sliderSound;
    public Slider sliderMusic;

    /*
     * The appropriate sound curve used to evaluate the transition from 0 to -80 decibels
     */
    public AnimationCurve sliderToDB;

    /*
     * Events used when loading a new world, objects can subscribe to SaveManager to read if the world has changed.
     */

    public UnityEvent ChangeWorldLoaded;
    public UnityEvent levelSaved;

    /* event when new world is unlocked */
    public UnityEvent increaseWorldEvent;

    /* Event used to show an ad */
    public UnityEvent showAd;

    static readonly int defaultActionsBeforeAd = 3;

    // Holds the "SaveManager" object in a static variable so that other objects in that scene will be able to see
    // that this is the only instance of SaveManager and thus can read/write to the playerData object.
    void Awake()
    {
        // Must be set before any Save or DestroySave call, because both use this static path.
        playerSave = Application.persistentDataPath + Path.DirectorySeparatorChar + "rootsSaveData" + append;

        // Assigned before Save runs below, since Save reads playerData through currentSaveData and
        // not through this.
        currentSaveData = this;

        // Level definitions come from a Resources text asset named by fileName; a missing asset
        // makes Load return null and this line throws.
        levelData = JsonUtility.FromJson<LevelData>(Resources.Load<TextAsset>(fileName).text);

        // if there is a saved player (if the file exists) load the file.
        if (File.Exists(playerSave))
        {
            using (StreamReader sr = File.OpenText(playerSave))
            {
                // Debug builds store plain JSON and release builds store encrypted text, so a save
                // file from one kind of build cannot be read by the other.
                if (Debug.isDebugBuild)
                {
                    playerData = JsonConvert.DeserializeObject<PlayerData>(sr.ReadToEnd());
                }
                else
                {
                    playerData = JsonConvert.DeserializeObject<PlayerData>(Encryption.Decrypt(sr.ReadToEnd(), "SAVE_KEY_PLACEHOLDER"));
                }
            }

            // A file that deserializes to null, such as an empty one, is replaced by a fresh
            // player, but that fresh player is not written back here.
            if (playerData == null)
            {
                playerData = new PlayerData { timeSinceAd = System.DateTime.UtcNow, version = currentVersion };
            }

            if (removeAdsWhenPossible)
            {
                playerData.noAds = true;
            }

            // possibly show an ad on load, once the lockout has passed. Should freeze all game
            // actions until the ad is complete.
            if (DateTime.Compare(playerData.timeSinceAd, System.DateTime.UtcNow) < 0
                && !playerData.noAds && playerData.adActions >= ActionsBeforeAd)
            {
                showAd.Invoke();
            }
        }
        else
        {
            // First launch: create the save file right away, so later loads take the branch above.
            playerData = new PlayerData { timeSinceAd = System.DateTime.UtcNow, version = currentVersion };

            Save();
        }

        // Subscribed after playerData exists, since ChangeAdHours writes into it.
        RemoteSettings.Completed += ChangeAdHours;

    }

    void Start()
    {
        // Start runs after every Awake, so playerData is already loaded. Setting the slider values
        // may fire their change handlers.
        sliderSound.value = playerData.SoundVolume;
        sliderMusic.value = playerData.MusicVolume;
    }

    /// <summary>
    /// Falls back to the default of 3 until playerData exists. Writes made before then are dropped.
    /// </summary>
    private static int ActionsBeforeAd
    {
        get => currentSaveData.playerData == null ? defaultActionsBeforeAd : currentSaveData.playerData.actionsBeforeAd;
        set { if (currentSaveData.playerData != null) currentSaveData.playerData.actionsBeforeAd = value; }
    }

    /// <summary>
    /// Called when the remote settings have been fetched; reads the ad lockout hours and actions before an ad.
    /// </summary>
    /// <param name="wasUpdatedFromServer"></param>
    /// <param name="settingsChanged"></param>
    /// <param name="serverResponse"></param>
    void ChangeAdHours(bool wasUpdatedFromServer, bool settingsChanged, int serverResponse)
    {
        // hourLockout is JsonIgnore, so this value is never saved and resets to 14 on each launch
        // until remote settings arrive.
        playerData.hourLockout = RemoteSettings.GetInt("adHours", playerData.hourLockout);
        ActionsBeforeAd = RemoteSettings.GetInt("actionsBeforeAd", defaultActionsBeforeAd);
    }

    /// <summary>
    /// Replaces progress with a blank PlayerData and saves it at once. timeSinceAd is left at its
    /// default value.
    /// </summary>
    public static void DeleteSave()
    {
        currentSaveData.playerData = new PlayerData();
        currentSaveData.Save();
    }

    /// <summary>
    /// Can be refferenced by any object, uses the unique instance of Save Data stored in static variable Save
    /// to serialize the playerData into a playerSave file. Updates the level data score display of the currently selected
    /// level.
    /// </summary>
    public void Save()
    {
        if (Debug.isDebugBuild || Application.isEditor)
            File.WriteAllText(playerSave, JsonConvert.SerializeObject(currentSaveData.playerData, Formatting.Indented));
        else
            File.WriteAllText(playerSave, Encryption.Encrypt(JsonConvert.SerializeObject(currentSaveData.playerData), "SAVE_KEY_PLACEHOLDER"));

        currentSaveData.levelSaved.Invoke();
    }

    /// <summary>
    /// Deletes only the file. The in-memory playerData stays as it is until the next load.
    /// </summary>
    public static void DestroySave()
    {
        File.Delete(playerSave);
    }

    /// <summary>
    /// Increments world count; this number is normally zero when the player has not had a chance to choose a
    /// world except for starting on world 0 at the main menu.
    /// </summary>
    public void IncreaseWorld()
    {
        // Stops at worlds.Count, so the highest value it can reach equals the number of worlds,
        // one past the last index.
        if (currentSaveData.playerData.highestWorldUnlocked < currentSaveData.levelData.worlds.Count)
        {
            currentSaveData.playerData.highestWorldUnlocked++;
            increaseWorldEvent.Invoke();
        }
    }

    /// <summary>
    /// A level counts as played only when its world entry and score slot exist and the score is
    /// nonzero.
    /// </summary>
    public static bool LevelPlayed(int world, int level)
    {
        if (world >= currentSaveData.playerData.worldLevelsUnlocked.Count)
        {
            return false;
        }
        else if (currentSaveData.playerData.worldLevelsUnlocked[world].levelScore == null
            || currentSaveData.playerData.worldLevelsUnlocked[world].levelScore.Count - 1 < level ||
            currentSaveData.playerData.worldLevelsUnlocked[world].levelScore[level] == 0)
        {
            return false;
        }
        return true;
    }

    public static bool CurrentLevelHasFertilizer
    {
        get
        {
            int amount = 0;
            return LevelGotFertilizer(MapLoader.CurrentMapLoader.world, MapLoader.CurrentMapLoader.level, out amount);
        }
    }

    /// <summary>
    /// Same checks as LevelPlayed, but also hands back the stored score through amount, which is 0
    /// when the method returns false.
    /// </summary>
    public static bool LevelGotFertilizer(int world, int level, out int amount)
    {
        amount = 0;

        if (world >= currentSaveData.playerData.worldLevelsUnlocked.Count)
        {
            return false;
        }
        else if (currentSaveData.playerData.worldLevelsUnlocked[world].levelScore == null
            || currentSaveData.playerData.worldLevelsUnlocked[world].levelScore.Count - 1 < level ||
            currentSaveData.playerData.worldLevelsUnlocked[world].levelScore[level] == 0)
        {
            return false;
        }

        amount = currentSaveData.playerData.worldLevelsUnlocked[world].levelScore[level];
        return true;
    }

    public static void FinishedLevel(int world, int level, int fert, bool save = true, bool forced = false)
    {
        // Pads the world list so that index world exists; for example, world 2 on an empty list
        // adds three entries.
        while (currentSaveData.playerData.worldLevelsUnlocked.Count <= world)
        {
            currentSaveData.playerData.worldLevelsUnlocked.Add(new WorldLevelsUnlocked());
        }

        // ClearedLevel ignores a zero score unless forced is true.
        currentSaveData.playerData.worldLevelsUnlocked[world].ClearedLevel(level, fert, forced);
        if (save)
        {
            currentSaveData.Save();
        }
        // The UI refreshes even when save is false.
        UIManager.UpdateUI();
    }

    /// <summary>
    /// Sum of every stored level score across all worlds, skipping null worlds and null score
    /// lists.
    /// </summary>
    public static int Stars
    {
        get
        {
            int container = 0;

            foreach (WorldLevelsUnlocked w in currentSaveData.playerData.worldLevelsUnlocked)
            {
                if (w == null || w.levelScore == null)
                {
                    continue;
                }

                foreach (int t in w.levelScore)
                {
                    container += t;
                }
            }

            return container;
        }
    }

    public static int LevelScoreCount(int w)
    {
        if (currentSaveData.playerData.worldLevelsUnlocked == null)
        {
            return 0;
        }
        if (currentSaveData.playerData.worldLevelsUnlocked.Count <= w)
        {
            return 0;
        }
        if (currentSaveData.playerData.worldLevelsUnlocked[w] == null || currentSaveData.playerData.worldLevelsUnlocked[w].levelScore == null)
        {
            return 0;
        }
        return currentSaveData.playerData.worldLevelsUnlocked[w].levelScore.Count;
    }

    public static bool BonusWorlds
    {
        get
        {
            return currentSaveData.playerData.bonusWorlds;
        }

        set
        {
            currentSaveData.playerData.bonusWorlds = value;
        }
    }

    /* unlock global darkness when they unlock the final world. */
    public bool FinalUnlock
    {
        get
        {
            return currentSaveData.playerData.finalUnlock;
        }

        set
        {
            currentSaveData.playerData.finalUnlock = value;
        }
    }

    /* Releases an ad after X ad actions. */
    public static int AdActions
    {
        get
        {
            return currentSaveData.playerData.adActions;
        }
        set
        {
            currentSaveData.playerData.adActions = value;
        }
    }

    public static int AdSkips
    {
        get
        {
            // Returns 0 before the singleton exists. The setter ignores negative values.
            if (currentSaveData != null)
            {
                return currentSaveData.playerData.skips;
            }

            return 0;
        }

        set
        {
            if (currentSaveData != null && value >= 0)
            {
                currentSaveData.playerData.skips = value;
            }
        }
    }

    /* The world number archived by the player. */
    public static int HighestWorldUnlocked
    {
        get
        {
            return currentSaveData.playerData.highestWorldUnlocked;
        }
    }

    public static bool FirstExperienceWatched
    {
        get
        {
            return currentSaveData.playerData.firstExperienceWatched;
        }

        // Each assignment writes the save file straight away.
        set
        {
            currentSaveData.playerData.firstExperienceWatched = value;

            currentSaveData.Save();
        }
    }

    /* The world the player selects to play. */
    public static int WorldLoaded
    {
        get
        {
            if (currentSaveData != null)
            {
                return currentSaveData.playerData.worldLoaded;
            }

            return 0;
        }

        set
        {
            if (currentSaveData != null)
            {
                // Only worlds with a live singleton are stored, and listeners hear of the change
                // after the value is set.
                currentSaveData.playerData.worldLoaded = value;
                currentSaveData.ChangeWorldLoaded.Invoke();
            }
        }
    }

    /// <summary>
    /// Safe to call before Awake finishes; the flag then defers the change.
    /// </summary>
    public void RemoveAds()
    {
        if (playerData != null)
            playerData.noAds = true;
        else
            removeAdsWhenPossible = true;
    }

    // shows an ad every X number of actions.
    public void PossiblyShowAd()
    {
        // Every call counts an action, even when ads are off.
        playerData.adActions++;
        if(removeAdsWhenPossible)
        {
            playerData.noAds = true;
        }
        else if (playerData.adActions >= ActionsBeforeAd && !playerData.noAds && SaveData.WorldLoaded != 0)
        {
            playerData.SetTime(); // resets time.
            Save();
            showAd.Invoke();
        }
    }

    public void ChangeMusic(float f)
    {
        SetChannelVolume(channelMusic, f);

        // The volume setter ignores values outside 0 to 1.
        if(playerData.MusicVolume != f)
        {
            playerData.MusicVolume = f;
        }
    }

    public void ChangeSound(float f)
    {
        SetChannelVolume(channelSound, f);

        if(playerData.SoundVolume != f)
        {
            playerData.SoundVolume = f;
        }
    }

    /// <summary>
    /// evaluates for a decibel change using from the anim curve -
    /// https://support.unity3d.com/hc/en-us/articles/115000341143-How-do-I-read-and-set-an-AudioMixer-Group-volume-
    /// </summary>
    /// <param name="s"></param>
    /// <param name="f"></param>
    public void SetChannelVolume(string s, float f)
    {
        // Maps the 0 to 1 slider value through the curve to mixer decibels. The mixer is written
        // only when the parameter exists and its value differs.
        float af = sliderToDB.Evaluate(f);
        float actual;
        if (AM.GetFloat(s, out actual) && af != actual)
        {
            currentSaveData.AM.SetFloat(s, af);
        }
    }
}

/// <summary>
/// A list of score values for each level. If the value is 0, the level is unsolved. 1 means the level is
/// just solved so the tree goes to the next world. 2 means it got the basic +1 score for solving the level
/// and 3 means it got the +1 for solving and the bonus +1 on the fertilizer counter.
/// 
/// Bonus levels are currently 2 alternate levels at the end of each world. 
/// 
/// </summary>
public class WorldLevelsUnlocked
{
    public List<int> levelScore;

    /// <summary>
    /// Checks if a level is already completed.
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public bool LevelAlreadyCompleted(int i)
    {
        if (levelScore == null || levelScore.Count <= i)
        {
            return false;
        }

        return levelScore[i] != 0;
    }

    /// <summary>
    /// Sets the score for a level. The player must clear the level with all fertilizer collected to get the 
    /// chance to play the bonus level for that world.
    /// </summary>
    /// <param name="level"></param>
    /// <param name="fertilizer"></param>
    public void ClearedLevel(int i, int fertilizer = 0, bool force = false)
    {
        // A zero score is ignored unless forced. A forced call overwrites even a better score, and
        // can set it back to 0.
        if (fertilizer == 0 && !force)
        {
            return;
        }

        if (levelScore == null)
        {
            levelScore = new List<int>();
        }

        // Pads with zeros up to index i; for example, i = 4 on an empty list gives five entries.
        while (levelScore.Count <= i)
        {
            levelScore.Add(0);
        }

        // Without force, only a higher score replaces the stored one.
        if (fertilizer > levelScore[i] || force)
        {
            levelScore[i] = fertilizer;
        }
    }
}

/// <summary>
/// Holds all player data saved between sessions. Accessed statically and modified by the input controller
/// </summary>
[System.Serializable]
public class PlayerData
{
    /// <summary>
    /// A list of worlds the player has solved. The index is the world number and the values are whether 
    /// the corresponding sceen has been solved by atleast one level or the game is over and the player
    /// has solved the world.
    /// </summary>
    public List<WorldLevelsUnlocked> worldLevelsUnlocked = new List<WorldLevelsUnlocked>();

    // Checks if the player has played the first level
    public bool firstExperienceWatched = false;

    // The number of the world the player is initiating and interacting with.
    public int highestWorldUnlocked = 0;

    // The file number of the most recent world. Typically this number is equal to highestWorldArchived, but could be a number lower if a worlld 
    // has been revisited. It is also set to the world where the player continues after the opening tree animation
    public int worldLoaded = 0;

    // The current Skin the player has activated
    public Skins.SkinTypes skin = new Skins.SkinTypes();

    // controls music volume. Private and only given a value if it is within acceptable bounds.
    private float musicVolume = 0.5f;
    public float MusicVolume
    {
        get { return musicVolume; }
        set { if (value <= 1f && value >= 0f) musicVolume = value; }
    }

    // controls sound volume. Private and only given a value if it is within acceptable bounds.
    private float soundVolume = 1.0f;
    public float SoundVolume
    {
        get { return soundVolume; }
        set { if (value <= 1f && value >= 0f) soundVolume = value; }
    }

    public bool noAds = false;

    public int version = 0;

    public bool bonusWorlds = false; //if the player has cleared the game

    public bool finalUnlock = false; //if the player has cleared the game

    public int adActions = 0; //tracks actions to determine when to show an ad.

    //time before next ad. If the player time-travels the ad will show.
    public DateTime timeSinceAd;

    [JsonIgnore]
    public int hourLockout = 14;

    public int skips = 2;
    public int actionsBeforeAd = 3;

    //writes the cutoff time in the save file
    public void SetTime()
    {
        // The lockout ends hourLockout hours from now, in UTC; with 14 hours, a call at 10:00
        // gives 00:00 the next day.
        timeSinceAd = System.DateTime.UtcNow.AddHours(hourLockout);
    }

    /// <summary>
    /// Returns a bool stating if the asked for level is unlocked. Level 0 is always unlocked for an unlocked world.
    /// Currently desined to work with no values to the WorldLevelsUnlocked List - if this is changed to something other than 
    /// a playthough all world for each level - this funciton should be changed to a array with a value for each 
    /// saved world. - Currently it checks the adjacent level back for non-zero value to confirm lock. False means locked,
    /// true means unlocked.
    /// </summary>
    /// <param name="world"></param>
    /// <param name="level"></param>
    /// <returns></returns>
    public bool LevelUnlocked(int world, int level)
    {
        if (level == 0)
        {
            return true;
        }
        else if (worldLevelsUnlocked.Count < world + 1)
        {
            return false;
        }
        else if (worldLevelsUnlocked[world].levelScore != null && worldLevelsUnlocked[world].levelScore.Count >= level)
        {
            return true;
        }
        return false;
    }
}

/* -- Start of JSON Level file reading. - see Levels.JSON in StreamingAssets
 * -- a reference to the top level in the JSON file , "worlds"
 * -- which holds a reference to internal "world1", "world2"... "world n"
 * -- file. Teach world holds an ID to confirm the world in the JSON file, and 
 * -- has a array of strings corresponding to the array of level files for that
 * -- world. */
/// <summary>
/// Super Level Data, accessed by SaveManager script. A Json is converted to this 
/// </summary>
[System.Serializable] // will alow the JSON to override these fields.
public class LevelData
{
    public List<World> worlds;
}

/// <summary>
/// A set of level strings. This class and the container represent the tree for the 
/// Json library. A Json is converted to this.
/// </summary>
[System.Serializable]
public class World
{
    public int worldNumber;
    public List<string> levelStrings;
}
