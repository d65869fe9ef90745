/*
 * Drives the end-of-level panel. Setup hides every star, saves the level and picks a title and
 * instruction text by comparing this run's star count with the count stored for the level.
 * ShowStar then reveals stars one at a time, only up to the number earned in this run. Close
 * starts the panel's closing animation, and TurnOff deactivates the object. Both star methods read
 * the live count from MapLoader.CurrentMapLoader, so a map loader must be current when they run.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LevelEnd
{
    public class FinishGameHandler : MonoBehaviour
    {
        /// <summary>
        /// Index i stands for the (i+1)th star. SetStars and ShowStar both compare a star count
        /// against this index.
        /// </summary>
        [SerializeField]
        private StarAnimationHelper[] threeStars;
        [SerializeField]
        private Text title;
        [SerializeField]
        private Text instructions;

        /// <summary>
        /// Star i stays visible only when amount is greater than i. For example, amount 2 shows
        /// indices 0 and 1 and hides 2, and amount 0 hides all of them.
        /// </summary>
        private void SetStars(int amount)
        {
            for(int i = 0; i < threeStars.Length; i++)
            {
                threeStars[i].Visible(amount > i);
            }
        }

        /// <summary>
        /// Plays the show animation for a single star, but only when this run's star count is above
        /// i. With 2 stars, ShowStar(2) does nothing. Negative indices return before anything is
        /// touched.
        /// </summary>
        public void ShowStar(int i)
        {
            if (i < 0 || i > threeStars.Length)
            {
                return;
            }
            int stars = MapLoader.CurrentMapLoader.StarCount();

            if (stars > i)
            {
                threeStars[i].Show();
            }
        }

        public void Close()
        {
            gameObject.GetComponent<Animator>().SetTrigger("Close");
        }

        public void TurnOff()
        {
            gameObject.SetActive(false);
        }

        public void Setup()
        {
            int stars = MapLoader.CurrentMapLoader.StarCount();
            // The count stored for this world and level is read into alreadyCollectedStars before
            // SaveCurrentLevel runs below.
            int alreadyCollectedStars = 0;
            SaveData.LevelGotFertilizer(MapLoader.World, MapLoader.Level, out alreadyCollectedStars);
            // Hides every star so that ShowStar can reveal them one by one later.
            SetStars(0);
            MapLoader.CurrentMapLoader.SaveCurrentLevel();
            LanguageStrings.StringHolder str;

            // An earlier run earned more stars, so the message names that earlier count. For
            // example, 3 earlier and 1 now gives CompletedBefore3. Counts outside 1–3 fall back to
            // the one-star text.
            if (alreadyCollectedStars > stars)
            {
                switch(alreadyCollectedStars)
                {
                    case 1:
                        str = LanguageStrings.CompletedBefore1;
                        break;
                    case 2:
                        str = LanguageStrings.CompletedBefore2;
                        break;
                    case 3:
                        str = LanguageStrings.CompletedBefore3;
                        break;
                    default:
                        str = LanguageStrings.CompletedBefore1;
                        break;
                }
            }
            else
            {
                // This run matches or beats the stored count, so the message follows this run's
                // stars. For example, 2 now and 2 before gives TwoStars. Counts outside 0–3 use
                // the ZeroStars text.
                switch(stars)
                {
                    case 0:
                        str = LanguageStrings.ZeroStars;
                        break;
                    case 1:
                        str = LanguageStrings.OneStar;
                        break;
                    case 2:
                        str = LanguageStrings.TwoStars;
                        break;
                    case 3:
                        str = LanguageStrings.ThreeStars;
                        break;
                    default:
                        str = LanguageStrings.ZeroStars;
                        break;
                }
            }

            title.text = str.title;
            instructions.text = str.instructions;
        }

        public void Show_AD()
        {
            SaveData.currentSaveData.PossiblyShowAd();
        }

        /// <summary>
        /// Fixed English title and instruction pairs. Setup copies one pair into the two Text
        /// fields.
        /// </summary>
        internal static class LanguageStrings
        {
            public static StringHolder ZeroStars = new StringHolder
            {
                title = "Uh-oh...",
                instructions = "Collect at least one fertilizer to get to the next level."
            };
            public static StringHolder OneStar = new StringHolder
            {
                title = "Good Job",
                instructions = "Collect more fertilizer to earn 2 stars."
            };
            public static StringHolder TwoStars = new StringHolder
            {
                title = "Great Work!",
                instructions = "Collect all fertilizer to earn 3 stars."
            };
            public static StringHolder ThreeStars = new StringHolder
            {
                title = "Excellent!",
                instructions = "You collected all the fertilizer!"
            };
            public static StringHolder CompletedBefore3 = new StringHolder
            {
                title = "You can do it!",
                instructions = "You have earned 3 stars on this level before."
            };
            public static StringHolder CompletedBefore2 = new StringHolder
            {
                title = "You can do it!",
                instructions = "You have earned 2 stars on this level before."
            };
            public static StringHolder CompletedBefore1 = new StringHolder
            {
                title = "You can do it!",
                instructions = "You have earned 1 star on this level before."
            };

            public struct StringHolder
            {
                public string title;
                public string instructions;
            }
        }
    }
}
