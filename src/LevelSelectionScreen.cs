using UnityEngine;
using UnityEngine.UI;

public class LevelSelectionScreen : MonoBehaviour {

    // Use this for initialization
    void Start() {
        int currentWorld = SaveData.WorldLoaded;
        // Every child LevelButton gets the world from the save and refreshes itself.
        LevelButton[] levels = gameObject.GetComponentsInChildren<LevelButton>();
        foreach(LevelButton boop in levels)
        {
            boop.SetSelf(currentWorld);
        }

    }


    // Update is called once per frame
    void Update() {

    }
}
