using UnityEngine;

/// <summary>
/// Turns the object 90 degrees and mirrors it on x at 0.55 scale, once at start.
/// </summary>
public class SlitFlipper : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        transform.Rotate(Vector3.forward, 90);
        transform.localScale = new Vector3(-0.55f, 0.55f, 1);
    } 
}
