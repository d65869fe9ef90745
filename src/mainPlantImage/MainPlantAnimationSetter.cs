/*
 * Feeds the main plant Animator with world progress. The enum values' GetDescription strings serve
 * as parameter names. Start sets GrowTo, Skip and Bonus only once the first experience has been
 * watched. RefreshWorld repeats GrowTo and Bonus without Skip, and depends on Start having cached
 * the Animator.
 */
using System.ComponentModel;
using UnityEngine;
using Fenrolin.EnumHelperExamples;

namespace mainPlantImage
{
    public enum AnimatorAttributes
    {
        [DescriptionAttribute("Skip")]
        Skip,
        [DescriptionAttribute("GrowTo")]
        GrowTo,
        [DescriptionAttribute("Tutorial")]
        Tutorial,
        [DescriptionAttribute("Grow")]
        Grow,
    }
    
    [RequireComponent(typeof(Animator))]
    public class MainPlantAnimationSetter : MonoBehaviour
    {
        private Animator animator;
    
        private void Start()
        {
            animator = gameObject.GetComponent<Animator>();
            if(SaveData.FirstExperienceWatched)
            {
                animator.SetInteger(AnimatorAttributes.GrowTo.GetDescription(), SaveData.HighestWorldUnlocked);
                animator.SetTrigger(AnimatorAttributes.Skip.GetDescription());
                animator.SetBool("Bonus", SaveData.currentSaveData.FinalUnlock);
            }
        }

        public void RefreshWorld()
        {
            animator.SetInteger(AnimatorAttributes.GrowTo.GetDescription(), SaveData.HighestWorldUnlocked);
            animator.SetBool("Bonus", SaveData.currentSaveData.FinalUnlock);
        }
        
        
    }
}
