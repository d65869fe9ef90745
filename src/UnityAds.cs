/*
 * Initializes Unity Monetization in Start with the stored game ID and test mode off.
 */
using UnityEngine;
using UnityEngine.Monetization;

public class UnityAds : MonoBehaviour
{
    bool testing = false;
    string gameID = "YOUR_GAME_ID";

    void Start()
    {
        Monetization.Initialize(gameID, testing);
    }
}
