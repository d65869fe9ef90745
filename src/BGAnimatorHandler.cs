using UnityEngine;

/// <summary>
/// Handles which background should appear
/// </summary>
[RequireComponent(typeof(Animator))]
public class BGAnimatorHandler : MonoBehaviour
{
    Animator anim;

    [SerializeField]
    string[] animationNames;

    private void Start()
    {
        anim = gameObject.GetComponent<Animator>();
        // Sets the World parameter, then plays the matching state directly so the background shows
        // without a transition. animationNames needs one entry per world.
        RefreshWorldLoaded();
        anim.Play(animationNames[SaveData.WorldLoaded]); // load the same animation the tree callsfor.
    }

    /// <summary>
    /// Called to set the right background based on the current world
    /// </summary>
    public void RefreshWorldLoaded()
    {
        anim.SetInteger("World", SaveData.WorldLoaded);
    }
}
