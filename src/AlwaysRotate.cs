using UnityEngine;

/// <summary>
/// Spins the object around its local z axis at a steady rate that does not depend on frame rate.
/// </summary>
public class AlwaysRotate : MonoBehaviour
{
    // Rotation speed
    public float rotateSpeedInDegreesPerSecond = 1.0f;

    void Update()
    {
        // Rotate the GameObject to the right every frame
        transform.Rotate(Vector3.forward, rotateSpeedInDegreesPerSecond * Time.deltaTime);
    }
}
