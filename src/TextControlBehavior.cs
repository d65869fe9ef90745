using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using System.Text;

/// <summary>
/// Types the message letter by letter; each letter fades in and grows over duration, with starts
/// spaced so the last letter begins at point 1 - duration.
/// </summary>
[System.Serializable]
public class TextControlBehavior : PlayableBehaviour
{
    //offset time for individual letters, makes a typing motion effect
    float OffSet { get { return (message.Length == 0) ? 0 : (1 - duration) / message.Length; } }
   
    //final text
    public string message;
    public float point = 1f;
    public float duration = 0.2f;
    //jammed with other methods
    string startColor;
    //font size startbgin from
    int startSize;

    //modify the text on every frame
    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        //the text that belongs to the timeline
        Text txt = playerData as Text;

        //one time pre setup
        if (txt != null && string.IsNullOrEmpty(startColor))
        {
            //save value star ttext from
            startColor = ColorUtility.ToHtmlStringRGB(txt.color);
            // Captured only once per behaviour; because the color string is then set, later
            // changes to the Text are ignored.
            startSize = txt.fontSize;
        }

        if (txt != null)
        {
            //memory effecient
            StringBuilder builder = new StringBuilder();

            //for loopin gon every frame(thats why changing a playable graph,or animating a scene lags with tons of text with colors or particle effect)
            for (int i = 0; i < message.Length; i++)
            {
                //multiple by char length and the offset to the start of that char so other chars are looped through to the last frame typed
                float charPoint = OffSet * i;

                //if its above the point to start showing the next point(letter) and over the finish time of the duration
                if (point > charPoint + duration)
                {
                    //default to add the character
                    builder.Append(message[i]);
                }
                //when its under the full display but still could be showing
                else if (point > charPoint)
                {
                    //gradually add
                    float gradationPoint = (point - charPoint) / duration;

                    //color starts to transition
                    byte ByteValue = (byte)(gradationPoint * 255);

                    //font size grows with the gradation
                    float size = startSize * gradationPoint;

                    //wont set to textsize 0 and should show at least at the lowest size atleast
                    if(size < 1f)
                    {
                        size = 1f;
                    }

                    // The rich text color has alpha added, for example 50% gives 7F, and the size
                    // is rounded to a whole number.
                    builder.Append("<color=#" + startColor + ByteValue.ToString("X2") + "><size=" + size.ToString("F0") + ">" + message[i] + "</size></color>");
                }
            }

            //letter by letter with fading and changinmg size effects
            txt.text = builder.ToString();
        }
    }
}
