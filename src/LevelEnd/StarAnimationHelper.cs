/*
 * Wraps a star's Animator, particle system and sound. Callers use trigger-based Show and Visible
 * to play the full animation or jump straight to a state. When the particle system or audio source
 * is unassigned, PlayThatPS and MakeSound log a message and return instead of playing.
 */
using UnityEngine;

namespace LevelEnd
{
    [RequireComponent(typeof(Animator))]
    public class StarAnimationHelper : MonoBehaviour
    {
        [SerializeField]
        private Animator animator;
        public ParticleSystem ps;
        public AudioSource soundEffect;
        const string show = "Show";
        const string skip = "Skip";
        const string hide = "Hide";

        public void PlayThatPS()
        {
            if(ps == null)
            {
                print(string.Format("{0} did not have a set ps and was killed, horrifically. You monster.", gameObject.name));
                return;
            }
            ps.Play();
        }

        public void MakeSound()
        {
            if(soundEffect == null)
            {
                print(string.Format("{0} did not have a mouth and was forced to scream silently.", gameObject.name));
                return;
            }
            soundEffect.Play();
        }

        /// <summary>
        /// Hide is always triggered first. When visible is true, Skip is also set. Otherwise, any
        /// pending Skip from an earlier Visible(true) is cleared so the star does not reappear.
        /// </summary>
        public void Visible(bool visible = true)
        {
            this.animator.SetTrigger(hide);
            if (visible)
            {
                this.animator.SetTrigger(skip);
            } else
            {
                this.animator.ResetTrigger(skip);
            }
        }

        public void Show()
        {
            this.animator.SetTrigger(show);
        }

    }
}
