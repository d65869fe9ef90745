using UnityEngine;

public class demoLOCKOUT : MonoBehaviour
{
    public GameObject level2;
    public GameObject lockOutButton;

    void LockOut()
    {
        
        // World 1 hides level 2 and shows the lockout button; any other world restores them.
        if (SaveData.WorldLoaded == 1)
        {
            level2.SetActive(false);
            lockOutButton.SetActive(true);
        }
        else
        {
            level2.SetActive(true);
            lockOutButton.SetActive(false);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Runs once for the world shown at launch, then on each world change event.
        SaveData.currentSaveData.ChangeWorldLoaded.AddListener(LockOut);
        LockOut();
    }
}
