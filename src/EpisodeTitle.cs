using UnityEngine;
using UnityEngine.UI;

public class EpisodeTitle : MonoBehaviour
{
    /// <summary>
    /// A collection of episode titles, one for each world.
    /// </summary>
    public string[] titles;

    private Text t;

    void Start()
    {
        t = gameObject.GetComponent<Text>();

        for(int i = 0; i < titles.Length; i++)
        {
            // Turns the literal "/n" typed into the inspector into a real line break.
            titles[i] = titles[i].Replace("/n", System.Environment.NewLine);
        }
    }

    /// <summary>
    /// Set the episode title to the current world.
    /// </summary>
    public void RefreshLabel()
    {
        // Needs a title for every world index, or it throws when that world loads.
        t.text = titles[SaveData.WorldLoaded];
    }
}
