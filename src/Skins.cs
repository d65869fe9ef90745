using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handler for Skins. Skins are permenant gradient animations that are applied to different elements, the 
/// paths of the game, the highlighted path of mr hand, ect. Skins/Colors can be objects that are inherited
/// from a base game object.
/// </summary>
public class Skins : MonoBehaviour
{
    /// <summary>
    /// A Skin object may be "parented" having a unique skin itself, or "child" inhiriting an ID
    /// from a parent object.
    /// </summary>
    LineRenderer lr;

    [SerializeField]
    bool parent = false;

    public SkinsHolder skinsHolder;

    SkinsHolder.Gradients currentGradient;

    public enum SkinTypes { normal, lava, sapphire, lightning, emerald }

    [SerializeField]
    SkinTypes currentType;

    public SkinTypes CurrentType
    {
        set
        {
            currentType = value;
            UpdateCurrentGradient();
            if (parent)
            {
                UpdateSkin(true);
            }
        }
    }

    /// <summary>
    /// Updates Skin Holder to select the right gradient. Alternatively to larger optimization, this should 
    /// not be run in 60fps loops, only when skins are changed or when scripts are initially engaged.
    /// </summary>
    void UpdateCurrentGradient()
    {
        lr = gameObject.GetComponent<LineRenderer>();

        // Falls back to the static holder, which must have run Awake first.
        if (skinsHolder == null)
        {
            skinsHolder = SkinsHolder.skinHolder;
        }

        switch (currentType)
        {
            case SkinTypes.normal:
                currentGradient = skinsHolder.normal;
                break;
            case SkinTypes.lava:
                currentGradient = skinsHolder.lava;
                break;
            case SkinTypes.sapphire:
                currentGradient = skinsHolder.sapphire;
                break;
            case SkinTypes.lightning:
                currentGradient = skinsHolder.lightning;
                break;
            case SkinTypes.emerald:
                currentGradient = skinsHolder.emerald;
                break;
            default:
                Debug.Log("Improper skin!");
                currentGradient = skinsHolder.normal;
                break;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        if (parent)
        {
            UpdateSkin(true);
        }
    }

    /* This function is the logic to determine if the colors should update after being
      triggered. For instance, if the skin type is the same as it already was, the animation will not
      be interrupted. */
    void UpdateSkin(bool allChildren = false)
    {
        bool runAnim = true;

        // A parent with the normal skin shows a static gradient, without the animation.
        if (currentType == SkinTypes.normal && parent)
        {
            runAnim = false;
        }

        UpdateCurrentGradient();

        if (allChildren)
        {
            // GetComponentsInChildren includes this object itself; UpdateChildren on a parent only
            // refreshes its main gradient.
            Skins[] children = gameObject.GetComponentsInChildren<Skins>();
            foreach (Skins s in children)
            {
                s.UpdateChildren(currentType);
            }
        }

        // Updates colors just once if this isn't the parent
        if (parent)
        {
            // Stops the animation already running before a new one starts, so two loops never
            // drive the same gradient.
            StopAllCoroutines();

            if (runAnim)
                StartCoroutine(ParentRedraw());
        }
        
    }

    void UpdateChildren(SkinTypes st)
    {
        if (parent)
        {
            //Refreshes the main color gradient
            lr.colorGradient = currentGradient.main;
        }
        else
        {
            // Setting CurrentType on a child recomputes currentGradient before the child gradient
            // is applied.
            CurrentType = st;
            lr.colorGradient = currentGradient.child;
        }
    }

    IEnumerator ParentRedraw()
    {
        // Expects the main gradient to have at least three color keys, or these lines throw.
        Color StartColor = currentGradient.main.colorKeys[0].color;
        Color MidColor = currentGradient.main.colorKeys[1].color;
        Color EndColor = currentGradient.main.colorKeys[2].color;

        // g is a copy holding the main gradient's alpha keys, so the shared skin stays as it is;
        // every change to gck is pushed back by assigning lr.colorGradient.
        Gradient g = new Gradient { alphaKeys = currentGradient.main.alphaKeys };
        GradientColorKey[] gck = currentGradient.main.colorKeys;

        float fadeTime = currentGradient.fadeTime;

        while (true)
        {
            float currentTime = 0f;

            // simulate a wave fading out from the oldest color to the newest by setting off a wave of new colors 
            // transitioning from the end time to the mid time and time after end time to 100 creating a flash effect. 
            gck[1].color = EndColor;
            // The middle key starts at the end of the line with the end color, then fades to the
            // mid color.
            gck[1].time = 0.9999f;

            while (currentTime <= fadeTime)
            {
                currentTime += Time.deltaTime;

                gck[1].color = Color.Lerp(EndColor, MidColor, currentTime / fadeTime);
                g.colorKeys = gck;
                lr.colorGradient = g;

                yield return null;
            }

            gck[1].color = MidColor;
            g.colorKeys = gck;
            lr.colorGradient = g;

            yield return null;

            currentTime = 0f;
            float lowestTime = gck[0].time + 0.001f;
            // Sweep duration grows with the line's point count; for example, 20 points times 0.1
            // gives 2 seconds.
            float totalTime = lr.positionCount * currentGradient.speedModifier;
            while (currentTime <= totalTime)
            {
                currentTime += Time.deltaTime;
                // Moves the middle key from the end of the line back to just past the first key.
                gck[1].time = Mathf.Lerp(lowestTime, 1f, 1f - (currentTime / (totalTime)) + 0.001f);
                g.colorKeys = gck;
                lr.colorGradient = g;

                yield return null;
            }

            gck[1].time = 0.0001f;
            g.colorKeys = gck;
            lr.colorGradient = g;

            yield return null;

            currentTime = 0f;

            //Fades out colour at same time as the current time.
            while (currentTime <= fadeTime)
            {
                currentTime += Time.deltaTime;

                gck[1].color = Color.Lerp(MidColor, StartColor, currentTime / fadeTime);
                g.colorKeys = gck;
                lr.colorGradient = g;

                yield return null;
            }

            currentTime = 0f;

            //Wait until the next refresh - 2 secconds by default - recommend setting as high as 5-10 or to
            // the habbit / energy of the player.
            while (currentTime <= currentGradient.waitTime)
            {
                currentTime += Time.deltaTime;
                yield return null;
            }
        }
    }

}
