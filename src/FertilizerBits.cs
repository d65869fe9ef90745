using UnityEngine;

/// <summary>
/// Bits first fly away from the player and then home in, shrinking as they get close; they are
/// destroyed within 0.01 units.
/// </summary>
public class FertilizerBits : MonoBehaviour
{
    //default movement of all children
    public float speed = 2f;
    //bits will keep the smallest size when getting closer to target position
    float smallestScale = 1f;
    //a direction size offset of how the bits fly up then straight to player
    public float speedOffset = .5f;

    //grabs current land position and where the player is at
    Vector3 currentPosition, targetPosition;
    //distance to work off of when gaining scale due to moving
    float startDistance;
    //max speed of movement of bits
    float maxSpeed;
    //speedup factor
    const float speedMultiplier = 1.05f;

    //target to find on near movement end
    const float distanceTolerance = .01f;

    //current speed of pathing
    float currentSpeed;

    //always find player? or just the direction after the initial spawn birst
    public bool AlwaysFollow;
    /// <summary>
    /// Stops the target grab from running again once the bits begin moving forward.
    /// </summary>
    bool changePosition;

    // Start is called before the first frame update
    void Start()
    {
        //where the bit prefab is moved to
        currentPosition = transform.position;
        //grab player
        targetPosition = growtoward.PlayerPosition;
        //gather distance between spawn and player position
        startDistance = Vector3.Distance(currentPosition, targetPosition);
        //growtoward speed can change so plan for it initially
        maxSpeed = growtoward.CurrentSpeed * speedMultiplier;
        //starting speed is a magnitude backwards to represent a slow outburst in the bits jumping up into the world
        currentSpeed = maxSpeed * -1 * speedOffset;
    }

    // Update is called once per frame
    void Update()
    {
        //update the player position only if bits are moving up or N/A AlwasyFollow boolean
        if (currentSpeed < 0 || AlwaysFollow)
        {
            // While the speed is negative, MoveTowards pushes the bits away from the player.
            targetPosition = growtoward.PlayerPosition;
        }

        //once the movement is positive and moving down then lock onto the player position, one update only, NOT a LATE UPDATE
        //great for testing speed settings in the editor in real time
        if (currentSpeed >= 0 && !changePosition)
        {
            // Taking the distance again at the turn makes scaling start from the point where the
            // bits turn around.
            targetPosition = growtoward.PlayerPosition;
            //next update doesnt need another grab of the player position
            changePosition = true;
            //fresh start distance
            startDistance = Vector3.Distance(currentPosition, targetPosition);
        }

        //move to player
        currentPosition = Vector3.MoveTowards(currentPosition, targetPosition, currentSpeed * Time.deltaTime);
        //change the speed by time and whats evaulated from the inspector
        currentSpeed += Time.deltaTime * maxSpeed * speed;
        //bits set to their transform
        transform.position = currentPosition;

        //for scaling, find distance between current and start positions
        float distance = Vector3.Distance(currentPosition, targetPosition);
        // Scale is the remaining fraction of distance, for example 0.3 left of 1.2 gives 0.25, and
        // it only ever shrinks.
        float scale = 1f;

        //when distance is greater, scale of objects should be greater
        if (distance < startDistance)
        {
            scale = distance / startDistance;
        }

        //never let the scale be smaller and keep it at the smallest
        if (scale < smallestScale)
        {
            smallestScale = scale;
        }
        else
        {
            //snatch size
            scale = smallestScale;
        }

        //update size
        transform.localScale = new Vector3(scale, scale, 1f);

        //if closer than normal, destroy
        if (distance < distanceTolerance)
        {
            Destroy(gameObject);
        }
    }
}
