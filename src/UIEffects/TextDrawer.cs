using UnityEngine;
using System.Text;
using UnityEngine.UI;

namespace UIEffects
{
    /// <summary>
    /// A set up to create a text drawing with unity animatior curves. 
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class TextDrawer : MonoBehaviour
    {
        private string storedText;
        private Text label;
        private float currentTime = 0f;
        private int letters = 0;
        private int letterCount = 0;

        //hold the animator curve of the letters sizing
        AnimationCurve ac = AnimationCurve.EaseInOut(0, 0, 1, 1);

        //holdthe hex values of the letters
        string startColor;

        //determines how fast the letters draw
        private float speed = 0.125f;

        //the time after the letter has been drawn before the next letter
        private float fadeInTime = 1.0f;

        //the stored font size after the label is confirmed
        float fontSize;

        //hold the state of the letter so future animations can start where current animations leave off.
        struct LetterColor
        {
            public float time;
            public char c;

        }
        LetterColor[] lColors;

        void Start()
        {
            label = this.gameObject.GetComponent<Text>();
        }

        /// <summary>
        /// Stores and clears the label text so it can be drawn letter by letter
        /// </summary>
        void OnEnable()
        {
            label = this.gameObject.GetComponent<Text>();
            // Captures the text the label holds when the component is enabled, then blanks it.
            storedText = label.text;
            label.text = string.Empty;

            letterCount = storedText.Length;
            startColor = ColorUtility.ToHtmlStringRGB(label.color); //get the hex for the text color
            fontSize = label.fontSize; //hold onto the font size

            // One more slot than there are letters. Enabling again draws the new text from its
            // first letter.
            letters = 0;
            lColors = new LetterColor[letterCount + 1]; //leave a little space

            char[] carr = storedText.ToCharArray();

            for (int i = 0; i < letterCount; i++)
            {
                lColors[i].c = carr[i];
            }
        }

        void Update()
        {
            currentTime += Time.deltaTime;

            // One new letter every 0.125 seconds; leftover time carries over to the next letter.
            if (currentTime > speed)
            {
                currentTime -= speed;
                if (letters != letterCount)
                    letters++;
            }

            StringBuilder sb = new System.Text.StringBuilder();

            bool unfinished = false;

            for (int i = 0; i < letters; i++)
            {
                if (lColors[i].time < fadeInTime)
                {
                    lColors[i].time += Time.deltaTime;

                    byte alpha;
                    float fs;

                    //if the new letter has just settled on this update
                    if (lColors[i].time > fadeInTime)
                    {
                        alpha = 255;
                        fs = (int)fontSize;
                    }
                    else
                    {
                        float af = ac.Evaluate(lColors[i].time / fadeInTime);

                        fs = fontSize * af;

                        // Rich text sizes below 1 are clamped, so no tag ever carries a zero size.
                        if (fs < 1)
                        {
                            fs = 1;
                        }

                        alpha = (byte)(af * 255);
                    }

                    // The color tag is the label color in RRGGBB form plus a two-digit hex alpha.
                    // For example, white at half fade gives FFFFFF7F.
                    sb.Append("<color=#" + startColor + alpha.ToString("X2") + "><size=" + fs.ToString("F0") + ">" + lColors[i].c + "</size></color>"); //update the font size and color
                    unfinished = true;
                }
                else
                {
                    sb.Append(lColors[i].c);
                }
            }

            // Limits garbage collection
            label.text = sb.ToString();

            // The component disables itself once every letter is shown and settled.
            if (letters == letterCount && (!unfinished))
            {
                this.enabled = false;
            }
        }
    }
}
