/*
 * Gives each block a random look once at start: a count of 0 to 3 quarter turns about z, then a
 * separate coin flip to mirror each of x and y.
 */
using UnityEngine;

public class IceBlockRandomizer : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Vector3 currentScale = transform.localScale;

        int rotateNumber = Random.Range(0, 4);

       

        transform.Rotate(Vector3.forward, rotateNumber * 90);

        bool flipX = Random.Range(0, 2) == 1,
            flipY = Random.Range(0, 2) == 1;

        if (flipX)
            currentScale.x *= -1;
        if (flipY)
            currentScale.y *= -1;
        
        transform.localScale = currentScale;

    }
}
