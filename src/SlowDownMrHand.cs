using UnityEngine;

/// <summary>
/// Accompanies the Mr Hand Animation - if the players are completing the game or not doing much clicks, Mr Hand will
/// slow down his animations
/// </summary>
[RequireComponent(typeof(Animator))]
public class SlowDownMrHand : MonoBehaviour
{
    //Animator containes the Animations for Mr. Hand and his slowdown animations.
    Animator ac;

    // A collection of float wait times - the number at each index is how much slow
    // should impact the animator.
    int[] waitTimes = { 1, 4, 8, 30 };

    /// <summary>
    /// Index into waitTimes; it stops at the last entry.
    /// </summary>
    int count = 0;

    /// <summary>
    ///  Called by TouchPOints to impact the up / down / left / right animations per count.
    /// </summary>
    public void SlowDown()
    {
        if (ac == null)
        {
            ac = gameObject.GetComponent<Animator>();
        }

        if (count < waitTimes.Length - 1)
        {
            count++;
        }

        // Animator speed is the reciprocal of the wait: 1, 0.25, 0.125, then 1/30. The first call
        // already uses 4, because count increments before it is read.
        ac.SetFloat("Speed", 1f / waitTimes[count]);
    }
}
