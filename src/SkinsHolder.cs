using UnityEngine;

/// <summary>
/// The sole object holding what gradients to play. Child scripts refrence these gradents
/// and update themselves on refresh.
/// </summary>
public class SkinsHolder : MonoBehaviour
{
    /// <summary>
    /// Creates a small hand-made custom class - exposed in unity - to play gradient effects.
    /// </summary>
    [System.Serializable]
    public class Gradients
    {
        /// <summary>
        /// Refrences the player - main color of the skin / a gradient for a Sprite Renderer
        /// </summary>
        public Gradient main;

        /// <summary>
        /// Refrences the tiles
        /// </summary>
        public Gradient child;

        /// <summary>
        /// Exposed float value, allow a singular wait per skin for colors that fade and recolor more / less frequently.
        /// </summary>
        public float waitTime;

        /// <summary>
        /// Exposed float value for how fast the effect will race across its "child" references.
        /// </summary>
        public float speedModifier = 0.1f;

        /// <summary>
        /// Exposed fade time in seconds - the time it takes to cycle from the main gradient back to the main gradient.
        /// </summary>
        public float fadeTime = 2f;
    }

    /// <summary>
    /// Set a reference to this SkinHolder component - should only be one
    /// </summary>
    public static SkinsHolder skinHolder;

    // All gradients containing normal color and the default glowing gradient
    public Gradients normal;

    // All gradients containing a red - adventure mode secret level gradient
    public Gradients lava;

    // to be discovered!
    public Gradients sapphire;

    // to be discovered!
    public Gradients lightning;

    // to be discovered!
    public Gradients emerald;

    // hold the reference to this SkinHolder script, which is the only skin holder
    void Awake()
    {
        skinHolder = this;
    }
}
