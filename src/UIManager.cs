/*
 * Controls the world-select screen. The instance stores itself as a static singleton in Start, and
 * the static methods forward to it, doing nothing while it is unset. CheckButtons derives which
 * navigation buttons, unlock button and panels are visible from SaveData's loaded world, unlock
 * progress and bonus-world flag. PrivateUpdateUI runs that check, refreshes the episode title and
 * rebinds every level button to the loaded world. ChangeAmount moves the loaded world, disables
 * both arrows and plays a transition animation chosen by direction.
 */
using UnityEngine;
using mainPlantImage;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public static UIManager currentUIManager; //Singleton
    public GameObject LevelButtonsHolder;
    public Button NextWorld;
    public Button PreviousWorld;
    public EpisodeTitle ET;
    public Button UnlockWorld;
    public GameObject ComingSoon;
    public GameObject BonusWorlds;
    Animator anim;
    int amount;

    private void Start()
    {
        currentUIManager = this;
        anim = GetComponent<Animator>();
        CheckButtons();
        PrivateUpdateUI();
    }

    public void DisableButtons()
    {
        PreviousWorld.interactable = false;
        NextWorld.interactable = false;
    }

    public void CheckButtons()
    {
        // In bonus mode, NextWorld hides only when WorldNumber equals the world count. For
        // example, with 8 worlds it hides on world 8. Otherwise, NextWorld shows only while
        // WorldNumber+1 is no higher than highestWorldUnlocked, so viewing 2 with 3 unlocked shows
        // it.
        int WorldNumber = SaveData.WorldLoaded; //Current viewing world
        int worldPlusOne = WorldNumber+1;
        int WorldThatGetsUnlocked = SaveData.currentSaveData.playerData.highestWorldUnlocked;
        bool NotAtEscapeWorld = worldPlusOne != (SaveData.currentSaveData.levelData.worlds.Count+1);
        PreviousWorld.interactable = WorldNumber != 0;
        PreviousWorld.gameObject.SetActive(WorldNumber != 0);
        if(SaveData.BonusWorlds)
        {
            NextWorld.interactable = NotAtEscapeWorld;
            NextWorld.gameObject.SetActive(NotAtEscapeWorld);
        }
        else
        {
            NextWorld.interactable = worldPlusOne <= WorldThatGetsUnlocked;
            NextWorld.gameObject.SetActive(worldPlusOne <= WorldThatGetsUnlocked);
        }

        // The unlock button appears only on the highest unlocked world, when LevelScoreCount for
        // it is exactly 8, and outside bonus mode.
        if(WorldNumber == WorldThatGetsUnlocked && SaveData.LevelScoreCount(WorldNumber) == 8 && !SaveData.BonusWorlds)
        {
            UnlockWorld.interactable = true;
            UnlockWorld.gameObject.SetActive(true);
        }
        else
        {
            UnlockWorld.interactable = false;
            UnlockWorld.gameObject.SetActive(false);
        }
        // One past the last world shows Coming Soon (unless FinalUnlock is set) in place of the
        // level buttons.
        bool atEnd = SaveData.WorldLoaded == SaveData.currentSaveData.levelData.worlds.Count;
        ComingSoon.SetActive(atEnd && !SaveData.currentSaveData.FinalUnlock);
        LevelButtonsHolder.SetActive(!atEnd);
        // Outside bonus mode, world 8 shows the BonusWorlds panel and also hides the level
        // buttons, overriding the line above.
        if(!SaveData.BonusWorlds && SaveData.WorldLoaded == 8)
        {
            BonusWorlds.SetActive(true);
            LevelButtonsHolder.SetActive(false);
        }
        else
        {
            BonusWorlds.SetActive(false);
        }
    }
    public static void MoveUIWorld(int a = 0)
    {
        if (currentUIManager != null)
        {
            currentUIManager.ChangeAmount(a);
        }
    }

    /// <summary>
    /// A negative amount plays ChangeOutBack, and zero or positive plays ChangeOut. Both restart
    /// from time 0 on the default layer. The arrows stay disabled until CheckButtons runs again.
    /// </summary>
    void ChangeAmount(int a = 0)
    {
        amount = a;
        SaveData.WorldLoaded += amount;
        DisableButtons();
        if (amount < 0)
        {
            anim.Play("ChangeOutBack",-1, 0);
        }
        else
        {
            anim.Play("ChangeOut",-1, 0); 
        }
    }
    
    public static void LevelUpWorld()
    {
        SaveData.WorldLoaded += 1;
        UpdateUI();
    }

    void PrivateUpdateUI()
    {
        CheckButtons();
        ET.RefreshLabel();
        // The true argument includes inactive buttons, so buttons are rebound even when
        // CheckButtons has just hidden the holder.
        LevelButton[] allLevelButtons = LevelButtonsHolder.GetComponentsInChildren<LevelButton>(true);
        foreach(LevelButton LB in allLevelButtons)
        {
            LB.SetSelf(SaveData.WorldLoaded);
            LB.UpdateSelf();
        }
    }
    
    public static void UpdateUI()
    {
        if(currentUIManager != null)
        {
            currentUIManager.PrivateUpdateUI();
        }
    }
    
    public static void FadeInUI()
    {
        if(currentUIManager != null)
        {
            currentUIManager.anim.SetTrigger("Show");
        }
    }

    public static void FadeOutUI()
    {
        if(currentUIManager != null)
        {
            currentUIManager.anim.SetTrigger("Hide");
        }
    }
    
}
