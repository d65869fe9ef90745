/*
 * Animates a sprite between its shown scale and alpha, recorded at Start, and a hidden state.
 * hideSize and hideAlpha keep their default 0, so hiding shrinks the sprite to nothing and fades
 * it out. Show and Hide stop any running transition first, so the latest call wins and starts from
 * the current values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PowerEffects
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class PowerPillAnimation : MonoBehaviour
    {
        float showSize, showAlpha, hideSize, hideAlpha;
        SpriteRenderer sr;

        float totalTime = 0.5f;
        // Use this for initialization
        void Start()
        {
            sr = this.gameObject.GetComponent<SpriteRenderer>();
            showSize = transform.localScale.x;
            showAlpha = sr.color.a;

            Hide();

        }

        public void Hide()
        {
            StopAllCoroutines();
            StartCoroutine(ChangeScale(hideSize, hideAlpha, totalTime, 0.0f));
        }

        public void Show()
        {
            StopAllCoroutines();
            StartCoroutine(ChangeScale(showSize, showAlpha, totalTime, 0.0f));

        }
        IEnumerator ChangeScale(float finalSize, float finalAlpha, float maxTime, float waitTime = 0.0f)
        {
            float startSize = transform.localScale.x;

            float startAlpha = sr.color.a;

            float currentTime = 0.0f;
            Color currentColor = sr.color;
            // Example: maxTime 0.5 with 0.2-second frames gives ratios 0.4, 0.8 and 1.2;
            // Mathf.Lerp clamps the last to 1, so the target is hit exactly.
            while (currentTime < maxTime)
            {
                currentTime += Time.deltaTime;

                float currentSize = Mathf.Lerp(startSize, finalSize, currentTime / maxTime);
                currentColor.a = Mathf.Lerp(startAlpha, finalAlpha, currentTime / maxTime);

                transform.localScale = new Vector3(currentSize, currentSize, 1);

                sr.color = currentColor;
                yield return null;
            }


        }
    }
}
