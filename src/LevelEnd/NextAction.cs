/*
 * Configures the end-of-level continue button each time it is enabled. The label and the
 * UnityEvent it will fire depend on whether this is the last level and whether any stars were
 * earned now or before. The button is also made the selected UI object so that keyboard or
 * controller input reaches it. Space presses the button once per enable by invoking its onClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace LevelEnd
{
    public class NextAction : MonoBehaviour
    {
        /// <summary>
        /// Lets Space fire the button only once until the next OnEnable resets the flag.
        /// </summary>
        private bool clicked = false;
        [SerializeField]
        private Text text;
        [SerializeField]
        private UnityEvent nextLevel;
        [SerializeField]
        private UnityEvent atLastLevel;
        [SerializeField]
        private UnityEvent retry;
        private const string defaultLevel = "Next Level";
        private const string lastLevel = "Continue";
        private const string redo = "Replay";
        /// <summary>
        /// Set in OnEnable and fired by RunAction. It stays null until OnEnable has run.
        /// </summary>
        private UnityEvent ue;

        private void OnEnable()
        {
            clicked = false;
            if (MapLoader.AtLastLevel)
            {
                text.text = lastLevel;
                ue = atLastLevel;
            }
            else
            {
                text.text = defaultLevel;
                ue = nextLevel;
            }
            // When no stars were earned in this run and none were stored for the level before, the
            // label becomes Replay and the retry event replaces the next-level or last-level
            // choice made above.
            int stars = MapLoader.CurrentMapLoader.StarCount();
            int alreadyCollectedStars = 0;
            SaveData.LevelGotFertilizer(MapLoader.World, MapLoader.Level, out alreadyCollectedStars);
            if (stars == 0 && alreadyCollectedStars == 0)
            {
                text.text = redo;
                ue = retry;
            }
            EventSystem.current.SetSelectedGameObject(gameObject); //Set that button to selected so the player doesn't have to use the mouse.
        }

        public void RunAction()
        {
            ue.Invoke();
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space) && !clicked)
            {
                clicked = true;
                GetComponent<Button>().onClick.Invoke();
            }
        }


    }
}
