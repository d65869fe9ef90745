using UnityEngine;
using UnityEngine.Monetization;
using UnityEngine.Events;
using UnityEngine.UI;

 /// <summary>
 /// Drives the ad screen: shows rewarded or regular ads, swaps the skip button for the ad button by
 /// skip count, and saves after every ad result that changes counters.
 /// </summary>
 public class ADManager : MonoBehaviour
{
    //UNITY EVENTS
    //should the ad fail,may invoke buttons/events or do nothing if it shouldnt
    [SerializeField]
    UnityEvent adLoadFailure;
    //after success of normal ad
    [SerializeField]
    UnityEvent normalAdComplete;
    //after success of reward ad
    [SerializeField]
    UnityEvent rewardAdComplete;
    //should the save data fail to upload
    [SerializeField]
    UnityEvent noDataAccess;

    /// <summary>
    /// Placement ids must match the ids set up in the Unity Monetization dashboard, or
    /// GetPlacementContent finds nothing.
    /// </summary>
    const string video = "video";
    const string rewardedVideo = "rewardedVideo";

    //skip amount counter and button
    public Text skipAmount;
    public GameObject skipButton;
    public GameObject playRegularAd;

    //lockout
    public GameObject adLockOut;

    //iap
    public GameObject restore;

    //different after too many skips
    public GameObject watchLongerAd;
    public GameObject noMoreSkipsAd;

    //Display an advertisement from unity
    //rewarded decides which ad is shown, the button should have a bot i nthe prefab and should have a boolean checked and disabled when they reach 5 skips
    public void ShowAd(bool rewarded = false)
    {
        //created placement
        ShowAdPlacementContent ad = null;
        //checked boolean,which ad placement to access
        if (rewarded)
        {
            //if true, assign placement to rewarded video
            ad = Monetization.GetPlacementContent(rewardedVideo) as ShowAdPlacementContent;
            //should available change to ready
            if(ad != null)
            {
                // When the placement is missing or not ready the cast gives null and nothing is
                // shown, with no failure event raised.
                ad.Show(RewardAdResult);
            }
        }
        else
        {
            //regular ad
            ad = Monetization.GetPlacementContent(video) as ShowAdPlacementContent;
            //should available change to ready
            if (ad != null)
            {
                ad.Show(AdResult);
            }
        }
    }

    /// <summary>
    /// Runs each time the screen opens, so buttons always reflect the current saved skip count.
    /// </summary>
    void OnEnable()
    {
        //lockout is hidden
        adLockOut.SetActive(false);
        //if they have an ad skip, then show the skip based adcube findad etc, otherwise dont
        if(SaveData.AdSkips > 0)
        {
            skipButton.SetActive(true);
            playRegularAd.SetActive(false);
            //and the skip count
            if (SaveData.AdSkips == 1)
            {
                // Singular wording for exactly one skip, for example "(1 skip remaining)".
                skipAmount.text = "(" + SaveData.AdSkips + " skip remaining)";
            }
            else
            {
                skipAmount.text = "(" + SaveData.AdSkips + " skips remaining)";
            }

        }
        else
        {
            skipButton.SetActive(false);
            playRegularAd.SetActive(true);
        }

        // At five or more skips the longer rewarded ad offer is replaced, so skips stop growing
        // past that point through this screen.
        if(SaveData.AdSkips >= 5)
        {
            //show infinite skips, remove ad skip button
            watchLongerAd.SetActive(false);
            noMoreSkipsAd.SetActive(true);
        }
        else
        {
            watchLongerAd.SetActive(true);
            noMoreSkipsAd.SetActive(false);
        }

        //if user is on iOS
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // The restore purchases button is only turned on for iOS; on other platforms it is
            // left in its scene state.
            restore.SetActive(true);
        }
    }

    //for skion the ad button
    public void SkipAd()
    {
        //reset ad actions and remove an ad skip from users total
        SaveData.AdSkips--;
        // Using a skip clears the ad action counter just as watching an ad does, then the change
        // is saved at once.
        SaveData.AdActions = 0;
        SaveData.currentSaveData.Save();
    }

    //regular ad
    void AdResult(ShowResult result)
    {
        // A skipped regular ad counts the same as a finished one; only a failure withholds the
        // reset.
        switch (result)
        {
            //if the ad did not complete
            case ShowResult.Failed:
                adLoadFailure.Invoke();
                break;
            //if the user skipped the ad,reset ad action, save data, and event is invoked
            case ShowResult.Skipped:
                SaveData.AdActions = 0;
                SaveData.currentSaveData.Save();
                normalAdComplete.Invoke();
                break;
            //if user finished the ad,reset ad action, save data, and event is invoked
            case ShowResult.Finished:
                SaveData.AdActions = 0;
                SaveData.currentSaveData.Save();
                normalAdComplete.Invoke();
                break;
        }
    }

    //the ad will give a reward, so if its invovoked its a type of success
    void RewardAdResult(ShowResult result)
    {
        switch (result)
        {
            //if the ad errors, activate "play ad after level end" button --- this explains why the reward didnt work
            case ShowResult.Failed:
                adLoadFailure.Invoke();
                break;
            //user skipped the ad, reward not given, reset ad action, event will invoke reward normal ad
            case ShowResult.Skipped:
                // A skipped rewarded ad gives no skip and is handled like a failure, so the
                // fallback event runs.
                adLoadFailure.Invoke();
                break;
            //user completed the ad successfully, will reward the user, reset ad action, add ad skip, event will invoke normal reward ad button
            case ShowResult.Finished:
                SaveData.AdActions = 0;
                // The reward is only granted on Finished, and it is saved before the event so the
                // UI reads the new count.
                SaveData.AdSkips++;
                SaveData.currentSaveData.Save();
                rewardAdComplete.Invoke();
                break;
        }
    }

    //iap
    public void RemoveAd()
    {
        // Saved right away so the purchase survives a quit before the next save.
        SaveData.currentSaveData.playerData.noAds = true;
        SaveData.currentSaveData.Save();
    }
}
