/*
 * Drives one level tile on the selection screen. UpdateSelf reads SaveData to make the button
 * clickable and visible only when the level is unlocked, or always when bonus worlds are on. It
 * then shows stars colored by fertilizer count, and shows the plant image once the level was
 * played. SetSelf sets the world before refreshing; a click either loads the level and moves the
 * camera or starts the tutorial cinematic.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour {
    public int world, level;
    public CameraMoving cameraMoving;
    public Image[] stars;
    public Button b;
    public GameObject plantImage;
    private Image i;
    public Text t;

    Color disabledColor = new Color(2f / 255, 25f / 255, 40f / 255), enabledColor = Color.white;
    public void UpdateSelf()
    {
        i = GetComponent<Image>();
        if (SaveData.BonusWorlds) {
            b.interactable = true;
            i.enabled = true;
        } else
        {
            b.interactable = SaveData.currentSaveData.playerData.LevelUnlocked(world, level);
            i.enabled = SaveData.currentSaveData.playerData.LevelUnlocked(world, level);
        }
        t.gameObject.SetActive(b.interactable);
        int newLevel = 0;
        
        // Reset every star first, so a level without fertilizer shows none.
        foreach(var s in stars)
        {
            s.gameObject.SetActive(false);
            s.color = disabledColor;
        }
        if (SaveData.LevelGotFertilizer(world, level, out newLevel))
        {
           
            foreach (var s in stars)
            {
                s.gameObject.SetActive(true);
                
            }
            // Example: newLevel 2 with three stars lights stars 0 and 1, and the third stays
            // visible but dark.
            for (int i = 0; i < stars.Length; i++)
            {
                if (i <= newLevel - 1)
                {
                    stars[i].color = enabledColor;
                }
            }
            
        }
        plantImage.SetActive(SaveData.LevelPlayed(world, level));
    }

    // Use this for initialization
    void Start () {
        b.onClick.AddListener(TaskOnClick);
	}

  
    public void SetSelf(int w)
    {
        world = w;
        UpdateSelf();
    }

    public void TaskOnClick()
    {
        if (SaveData.FirstExperienceWatched)
        {
            //Load level
            MapLoader.CurrentMapLoader.LoadLevel(world, level);

            cameraMoving.MoveCameraToGameBoard(1.5f);
        }
        else
        {
            TutorialHandler.StartCinematic();
        }
    }
}
