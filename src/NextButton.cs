/*
 * Enables the next button only when the world after the loaded one is unlocked; otherwise disables
 * it and shows the needStarsMode objects instead. Checked once, at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextButton : MonoBehaviour {

    public Button nextButton;
    public GameObject[] needStarsMode;
    public Text starsNeeded;

    bool inUnlockMode;

	// Use this for initialization
	void Start () {
        UpdateSelf();

    }

    void UpdateSelf()
    {
        if (SaveData.WorldLoaded + 1 > SaveData.currentSaveData.playerData.highestWorldUnlocked)
        {
            inUnlockMode = true;
        }
        else
        {
            inUnlockMode = false;
        }
        nextButton.interactable = !inUnlockMode;


        foreach(var g in needStarsMode)
        {
            g.SetActive(inUnlockMode);
        }
    }
}
