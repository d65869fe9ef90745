/*
 * Starts the PlayableDirector in the list at the index given by SaveData.HighestWorldUnlocked.
 */
using UnityEngine;
using UnityEngine.Playables;
using System.Collections.Generic;

[RequireComponent(typeof(PlayableDirector))]
public class CinematicLoader : MonoBehaviour
{
    public  List<PlayableDirector> directors;

    public void PrepDirector()
    {
        directors[SaveData.HighestWorldUnlocked].Play();
    }
}
