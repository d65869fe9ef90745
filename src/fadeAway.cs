/*
 * Waits for short frame times, then fades the attached RawImage's alpha from its full value toward
 * zero over 1.5 seconds and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class fadeAway : MonoBehaviour
{
    //mistake
    public Animator tutorialAnimator;
    
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Fade());
    }

    IEnumerator Fade()
    {
        float totalTime = 1.5f;

        float currentTime = 0;
        RawImage rw = GetComponent<RawImage>();
        Color c = rw.color;

        // Waits at most 48 frames and stops after the first frame shorter than 0.025 seconds, so
        // one long frame cannot skip most of the fade.
        int retryTimes = 4 * 4 * 3;
        float tolerance = .025f;

        int totalAttempts = 0;

        while (retryTimes > 0)
        {
            totalAttempts++;
            retryTimes--;

            if (Time.deltaTime < tolerance)
            {
                retryTimes = 0;
            }

            yield return null;
        }

        while (currentTime < totalTime)
        {
            c.a = 1 - currentTime / totalTime;
            rw.color = c;
            currentTime += Time.deltaTime;
            yield return null;
        }

        Destroy(gameObject);
    }
}
