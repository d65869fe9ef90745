using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class FastModeToggle : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }
}
