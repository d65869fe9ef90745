using UnityEngine;

/// <summary>
/// Special effect for objects such as the sun, the caravan that spin in a general direction and do not need strict color
/// coordination with gameplay.
/// </summary>
public class SlowSpin : MonoBehaviour
{
    public float rpm = 1.0f;

    // Trig graph value of the objects current rotation, initial value is the starting rotation 
    private Vector3 previousFrameRotation;

    // Record of the starting angle - so buttons rotation = 0 when the game begins
    void Start()
    {
        previousFrameRotation = transform.rotation.eulerAngles;
    }
    

    // Use of late update for greater level of accuracy - what you see is what you get.
    void LateUpdate()
    {
        // clockwise formal: adding rotation to trig graph zAxis is the rotation direction
        previousFrameRotation.z += Time.deltaTime * 360.0f * rpm;

        // cap box positions at 360 to -360 so coordinates stay object coordinates... not sure if needed.
        if (previousFrameRotation.z >= 360.0f)
        {
            previousFrameRotation.z -= 360.0f;
        }

        if (previousFrameRotation.z <= -360.0f)
        {
            previousFrameRotation.z += 360.0f;
        }

        // set rotation to quaternion version.
        transform.rotation = Quaternion.Euler(previousFrameRotation);
    }
}
