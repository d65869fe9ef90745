using UnityEngine;


/// <summary>
/// Opens the players default app store to roots game if the player presses the indicated
/// button.
/// </summary>
public class StoreReview : MonoBehaviour
{
    public void ButtonAction()
    {
        // The market scheme opens the Google Play listing; on platforms without that scheme the
        // URL may not open.
        string url = "market://details?id=" + "roots.pelvevio";

        Application.OpenURL(url);
    }
}
