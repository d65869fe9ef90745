using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Analytics;

namespace OLD
{
    /// <summary>
    /// Shows the result panel after a level: picks the redo, already completed or first time
    /// animation, sets the title and sends analytics outside the editor.
    /// </summary>
    public class FinishGameHandler : MonoBehaviour
    {
        enum LevelFinishState
        {
            redo, alreadyCompleted, firstTime
        }

        const string close = "Close";
        const string alreadyCompleted = "AlreadyCompleted";
        const string redo = "RedoLevel";
        const string firstTime = "AppearFirstTimeCompleted";

        //next level button
        public GameObject nextLevel;

        //otherwise, open up continue with bonus world game
        public GameObject continueButton;

        //appear ion fixed frame option to enable the "need to reset your path and try again"
        public Animator finishAnimator;

        //title of the message
        [SerializeField]
        Text Title;

        private void OnEnable()
        {
            //fail case
            string animPath = redo;
            // Defaults to redo, used when the level was not done before and not all fertilizer was
            // collected.
            LevelFinishState state = LevelFinishState.redo;

            //check if level is completed already
            if (SaveData.currentSaveData.playerData.worldLevelsUnlocked.Count > MapLoader.CurrentMapLoader.world &&
                SaveData.currentSaveData.playerData.worldLevelsUnlocked[MapLoader.CurrentMapLoader.world].LevelAlreadyCompleted(MapLoader.CurrentMapLoader.level))
            {
                animPath = alreadyCompleted;
                state = LevelFinishState.alreadyCompleted;
            }
            //else if you have completed on your first go
            else if (growtoward.currentPlayer.fertilizerWalkedOn == MapLoader.FertilizerInLevel)
            {
                animPath = firstTime;
                state = LevelFinishState.firstTime;
            }

            //analytics parameters
            Dictionary<string, object> param = new Dictionary<string, object>()
            {
                {"Time Taken" , Time.realtimeSinceStartup - MapLoader.timeSinceStartedLevel }
            };

            //visual title of background text
            switch (state)
            {
                case LevelFinishState.redo:
                    Title.text = "Keep Growing!";

                    //codeless for analytics
                    if (!Application.isEditor)
                    {
                        AnalyticsEvent.LevelFail(MapLoader.CurrentWorldAndLevelToInt, param);
                    }

                    break;
                case LevelFinishState.alreadyCompleted:
                    Title.text = "Level Complete!";
                    break;
                case LevelFinishState.firstTime:
                    //easter egg
                    if (UnityEngine.Random.Range(0, 1000) == 0)
                    {
                        Title.text = "Got-Em!";
                    }
                    else
                    {
                        Title.text = "Level Complete!";
                    }

                    //codeless analytics
                    if (!Application.isEditor)
                    {
                        AnalyticsEvent.LevelComplete(MapLoader.CurrentWorldAndLevelToInt, param);
                    }

                    break;
            }

            //if your on the last level of the world, next level isnt enabled
            if (MapLoader.Level +1 == SaveData.currentSaveData.levelData.worlds[MapLoader.CurrentMapLoader.world].levelStrings.Count)
            {
                nextLevel.SetActive(false);
                continueButton.SetActive(true);
            }
            else
            {
                nextLevel.SetActive(true);
                continueButton.SetActive(false);

                //console controls so next level is innately searched on space key
                nextLevel.GetComponent<Button>().Select();
            }

            //if youre editing, the resulting menu is diifferent no matter what
            if (MapLoader.CurrentMapLoader.editedLevel)
            {
                // Edited levels always play the already completed animation, but the title and
                // analytics keep the state found above.
                animPath = alreadyCompleted;
            }

            //animation
            finishAnimator.PlayInFixedTime(animPath);
        }

        //for analytics
        public void SkippedLevel()
        {
            //didnt grab fertilizer
            if (!SaveData.CurrentLevelHasFertilizer)
            {
                Dictionary<string, object> param = new Dictionary<string, object>()
                {
                    {"Time Taken" , Time.realtimeSinceStartup - MapLoader.timeSinceStartedLevel }
                };

                //log in dashboard
                if (!Application.isEditor)
                {
                    AnalyticsEvent.LevelSkip(MapLoader.CurrentWorldAndLevelToInt, param);
                }
            }
        }

        public void Close()
        {
            finishAnimator.SetTrigger(close);
        }

        //called by animation event
        public void ForceClose()
        {
            gameObject.SetActive(false);
        }

        //console control
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space) && nextLevel.gameObject.activeInHierarchy)
            {
                // Space acts as the next level button whenever it is shown.
                nextLevel.GetComponent<Button>().onClick.Invoke();
            }
        }
    }
}
