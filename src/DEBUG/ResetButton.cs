using UnityEngine;
using UnityEngine.SceneManagement;
namespace DEBUG
{
    public class ResetButton : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            // Keypad minus deletes the save and reloads scene 1, so progress starts over.
            if (Input.GetKeyDown(KeyCode.KeypadMinus))
            {
                SaveData.DeleteSave();
                SceneManager.LoadScene(1);
            }
        }
    }
}
