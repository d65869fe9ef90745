using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;

//handles unlocking the bonus world
//as well as triggers animations to the ukiock notification of new game maps
public class BonusWorldChecker : MonoBehaviour
{
    //amount thats needed to unlock the next world
    public int totalStars = 192;
    //the text for the current number of stars out of totals
    public Text collectionCount;
    //text holder
    string collectCountDefaultText;
    //disables so you cant hit the button again after unlocking it
    public GameObject UnlockButton;
    //disables buttons when hitting the unlock button, so the bonus scene is hit, you cant go back
    public Button nextButton;
    //map_holder used to disable all buttons until unlocked
    public GameObject holder;

    /// <summary>
    /// Caches the suffix set in the scene, so the star count is always prefixed to that text.
    /// </summary>
    private void Awake()
    {
        //gets the text value
        collectCountDefaultText = collectionCount.text;
    }

    void OnEnable()
    {
        //sets the text to your amount of stars out of totals, disables unlock button if no enough stars
        collectionCount.text = SaveData.Stars + collectCountDefaultText;
        // The unlock button only appears once stars reach the total, 192 by default.
        UnlockButton.SetActive(SaveData.Stars >= totalStars);
    }

    //enables the animations when hitting unlock button
    public void Unlock()
    {
        gameObject.GetComponent<PlayableDirector>().Play();
        // The flag is set at once while the timeline plays; buttons come back later through
        // ActivateHolder.
        SaveData.BonusWorlds = true;
    }

    //called by animation to unlock buttons and interaction
    public void ActivateHolder()
    {
        // Called from the timeline, so the holder and next button stay hidden until the animation
        // reaches that point.
        holder.SetActive(true);
        nextButton.gameObject.SetActive(true);
        nextButton.interactable = true;
    }
}
