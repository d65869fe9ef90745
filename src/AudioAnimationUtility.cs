using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

//handles fading or pitching sound / music affects
public class AudioAnimationUtility : MonoBehaviour
{
    //music mixer value name;if this changes from hwat is added in the mixer, it wont work, add to the music output
    const string bgMusic = "Music";
    // decible lowest value. this doesnt change
    const float lowestVolume = -80;
    //raw value from the mixer
    float bgPriorVolume;
    //to see if its muted or not
    static bool bgMuted = false;
    //drives the coroutines and the whole script
    public AnimationCurve dbCurve;

    //backgound music mixer
    public AudioMixer mixer;

    //exit and enter while sound playing
    [SerializeField]
    CanvasGroup cg;

    #region ? Database Mixer Handling
    //Start the animation to mute the mixer
    public void MuteBG(float maxtime = 1f)
    {
        // The static flag guards against stacking fades; it is shared by every instance, so one
        // mute blocks another.
        if (!bgMuted)
        {
            StartCoroutine(InternalMuteBG(maxtime));
        }
    }

    //unmute mixer
    public void UnMuteBG(float maxtime = 1f)
    {
        if (bgMuted)
        {
            // Restores toward the volume captured at mute time, so unmute needs a prior mute in
            // the same session.
            StartCoroutine(InternalUnMuteBG(maxtime));
        }
    }

    //changes the db volume
    IEnumerator InternalMuteBG(float maxTime)
    {
        //is muted
        bgMuted = true;
        //found the last volume the mixer was set to
        mixer.GetFloat(bgMusic, out bgPriorVolume);

        float currentTime = 0f;

        //sets new volume by the curve
        while (currentTime< maxTime)
        {
            currentTime += Time.deltaTime;
            // The curve shapes progress from 0 to 1; at 1 the mixer sits at -80 dB, which is
            // silent.
            mixer.SetFloat(bgMusic, Mathf.Lerp(bgPriorVolume, lowestVolume, dbCurve.Evaluate(currentTime / maxTime)));
            yield return null;
        }
    }

    //changes the db volume
    IEnumerator InternalUnMuteBG(float maxTime)
    {
        //isnt muted anymore
        bgMuted = false;
        float currentTime = 0f;

        //sets the volume back to last volume by the curve
        while (currentTime < maxTime)
        {
            currentTime += Time.deltaTime;
            // With a 1 second fade and 0.5 s passed, the curve value at 0.5 picks the point
            // between -80 and the prior volume.
            mixer.SetFloat(bgMusic, Mathf.Lerp(lowestVolume,bgPriorVolume, dbCurve.Evaluate(currentTime / maxTime)));
            yield return null;
        }
    }
    #endregion

    #region ? Hide or Show The Menu Handling
    //exit
    public void HideMenu()
    {
        //the button wont be interactable
        cg.interactable = false;
        //fades away
        StartCoroutine(FadeMenu(1f, 0f, 2f));
    }

    //enter
    public void ShowMenu()
    {
        //the button is interactable
        cg.interactable = true;
        //fades in
        StartCoroutine(FadeMenu(0f,1f,2f));
    }

    //the fading of either entering or exiting
    IEnumerator FadeMenu(float initial, float final, float totalTime)
    {
        // Fades the canvas alpha linearly; the last frame can overshoot past 1, so the final alpha
        // may be slightly outside the range.
        float currentTime = 0f;

        //changes the alpha value of the canvasgroup
        while (currentTime < totalTime)
        {
            currentTime += Time.deltaTime;
            cg.alpha = Mathf.Lerp(initial, final, currentTime / totalTime);
            yield return null;
        }
    }
    #endregion

    public void TriggerButtons()
    {
        UIManager.LevelUpWorld();
    }
}
