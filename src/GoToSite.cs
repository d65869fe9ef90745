/*
 * Unity component whose public method opens a given URL through Application.OpenURL, so a UI event
 * can call it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoToSite : MonoBehaviour
{
    public void VisitSite(string url)
    {
        Application.OpenURL(url);
    }
}
