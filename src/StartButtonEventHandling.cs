using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/* List of starting row + world numbers and their corresponding world numbers in the levels file -
   if there is a rearrangement of tutorial worlds or new tutorial worlds added, revise the index of 
   the worlds here. */
public class StartButtonEventHandling : MonoBehaviour
{
    /// <summary>
    /// Empty methods; this component does nothing.
    /// </summary>
    public void setSelf(int i)
    {
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    void Update()
    {
    }
}
