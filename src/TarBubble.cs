using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A TarBUbble object is a polish animation for each Tar Tile of the game. The bubbles are off to the side of the 
/// held ink. Bubbles on every tile are constantly animated, within a random range of times.
/// </summary>
[RequireComponent(typeof(Animator))]
public class TarBubble : MonoBehaviour
{
    // The animator holding the Bubble animations - Note the animations named "reset" and not "idle" for custom mania reasons.
    private Animator tarAnim;

    // time range for bubble animations
    private float maxTime = 12f;
    private float minTime = 2f;

    // Start is called before the first frame update
    void Start()
    {
        tarAnim = gameObject.GetComponent<Animator>();
        ResetAnimation();
    }

    /// <summary>
    /// Sets the starting bubble on the tile to a randomly synced bubble so it doesn't look like everything is
    /// trasitioning in unison.
    /// </summary>
    public void ResetAnimation()
    {
        // Each call starts another coroutine. Calls that overlap each fire their own trigger.
        StartCoroutine(RandomStartAnimation());
    }

    /// <summary>
    /// pauses the animation - currently unused.
    /// </summary>
    public void PauseAnimation()
    {
        tarAnim.speed = 0;
        StartCoroutine(ResumeAnimation());
    }

    IEnumerator ResumeAnimation()
    {
        yield return new WaitForSeconds(Random.Range(0f, minTime));

        tarAnim.speed = 1;
    }

    IEnumerator RandomStartAnimation()
    {
        // A random 2 to 12 second delay per tile, so bubbles do not play in unison.
        yield return new WaitForSeconds(Random.Range(minTime, maxTime));

        tarAnim.SetTrigger("reset");
    }

}
