using UnityEngine;

/// <summary>
/// Hides its object as soon as it starts.
/// </summary>
public class ShowForPc : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        this.gameObject.SetActive(false);
    }
}
