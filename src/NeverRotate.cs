/*
 * Keeps the world rotation captured at Start, reapplying it after each frame's updates.
 */
using UnityEngine;

public class NeverRotate : MonoBehaviour {
    private Quaternion baseRotate;

	// Use this for initialization
	void Start () {
        baseRotate = transform.rotation;

    }

    private void LateUpdate()
    {
        transform.rotation = baseRotate;
    }
}
