using UnityEngine;

/// <summary>
/// TarFlippers randomly positions each tar tile to make the game area feel more natural and massive. This mimicks the effect but also 
/// works without animations, so it can be applied to each tile when instantiated.
/// 
/// This object is externally called after Start has been called.
/// </summary>
public class TarFlipper : MonoBehaviour
{
    // reference to the sprite renderer containing the tar sprites
    public SpriteRenderer tar;

    // reference to the liquid tar object
    public Transform inside;

    private void Start()
    {
        //50% change each
        bool flipX = Random.Range(0, 2) == 1 ? true : false;
        bool flipY = Random.Range(0, 2) == 1 ? true : false;

        //flip the tar values - doesn't matter which one is set up or down.
        Vector3 inTar = inside.transform.localScale;
        if (flipX)
        {
            tar.flipX = true;
            // The inner transform is mirrored to match the sprite flip, so the liquid stays inside
            // the same area.
            inTar.x *= -1;
        }

        //flip the tar values - doesn't matter which sides are left / right.
        if (flipY)
        {
            tar.flipY = true;
            inTar.y *= -1;
        }

        //positions the liquid tar to be within its deep / light areas - this hides
        //the flip on tar surface which is not always desired.
        inside.transform.localScale = inTar;
    }
}
