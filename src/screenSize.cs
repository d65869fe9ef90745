using UnityEngine;

[ExecuteInEditMode] //pretty cool visual effect when rotating the camera.

/// <summary>
/// This solution is straight from the sample 2d game. Basically is makes the screen size equal to the 
/// tree at least until about 2 tiles away. This means no matter the screen size, the player should be able
/// to see the tree and the entire game board from any size - which is nice as Android has a variable,
/// samsung phones display wise, some times setting 16:9 / 18:9 option.
/// </summary>
public class screenSize : MonoBehaviour
{
    Camera cameraRef;
    float oldAspect;

    public float cameraHeight = 1.0f;

    //This is the important part
    float desiredAspect = 9.0f / 16.0f;
    [SerializeField] float desiredZoom = 1.0f;
    [SerializeField] float desiredBottom;
    /// <summary>
    /// Starts at an impossible value, so the first Update always applies the zoom.
    /// </summary>
    float storedDesiredZoom = -100;

    // Use this for initialization
    void Start()
    {
        cameraRef = GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        if (oldAspect != cameraRef.aspect)
            FixCameraAspect();

        if (storedDesiredZoom != desiredZoom)
        {
            FixCameraAspect();
            storedDesiredZoom = desiredZoom;
        }


        // World y of the bottom-left screen corner; the camera is moved so that this edge lands at
        // desiredBottom every frame.
        float heightAtBottom = cameraRef.ScreenToWorldPoint(Vector3.zero).y;

        float needsToMove = heightAtBottom - desiredBottom;

        transform.Translate(0, -needsToMove, 0, Space.World);

    }

    private void FixCameraAspect()
    {
        oldAspect = cameraRef.aspect;
        // True when the screen is narrower than 9:16. For example, an aspect of 0.5 gives a ratio
        // of 1.125, so the size becomes 1.125 times cameraHeight times the zoom.
        if ((cameraHeight) * desiredAspect > cameraHeight * cameraRef.aspect)
        {
            float ratio = desiredAspect / cameraRef.aspect;
            cameraRef.orthographicSize = cameraHeight * ratio * desiredZoom;
            return;
        }

        cameraRef.orthographicSize = cameraHeight * desiredZoom;
    }
}
