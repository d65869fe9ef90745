using UnityEngine;

/// <summary>
/// Object displaying thank you string, turned off on tap.
/// </summary>
public class thankyou : MonoBehaviour
{
    /// Turned off at the end of post credits animation.
    public void Disable()
    {
        this.gameObject.SetActive(false);
    }
}
