using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grows a grass line by moving a drawer object and adding a point whenever it strays past
/// maxDistanceBeforeWrite; it may randomly branch child lines and erase itself from the tip back.
/// </summary>
public class curveDrawing :MonoBehaviour
{
    //very small percentage of spawning a line copy
    public float spawnChance = 0.08f;
    //small percentage of the spawned line being another spawn child
    public float canSpawnChance = 0.5f;
    //how long the line stays on screen before despawning
    public float minLifeTime = 0.5f, maxLifeTime = 3.0f,lifeTime = 5.0f;
    //line so position can be drawn
    LineRenderer line;
    //current drawer position that isnt going to be used withuot an override
    Vector3 storedPosition;
    //object that gets translated
    public GameObject drawer;
    //shows the path each player will walk
    public bool guidance;
    //a die value before destroying the object in a bit
    bool dieing;
    //when instantiated, delay before destorying itself
    public bool canDie;

    //when instantiated, can this instance spawn another instance
    public bool canSpawn;
    public GameObject linePrefab;

    //prefab when this instance spawns its version of itself
    //increment the current number of points to ignore being able to split off the gameboard
    public int spawnPoint;
    //used for deleting gameobject grass in a fake reverse movement description
    public bool reverseDirection;

    float presentTime = 1f;
    int side = 1;
    int rootPointProtection = 1;
    /// <summary>
    /// Branching waits until the line has more points than currentPoints plus the root protection,
    /// so branches do not sprout at once.
    /// </summary>
    int currentPoints = 3;

    public float randomLowestAngle = 45, randomHighestAngle = 90;

    //deletes the line by decreasing the pointcount
    public void StartDestroySelf(float speed)
    {
        if (!dieing)
        {
            // The drawer is destroyed first so Update stops extending the line while it shrinks;
            // the flag makes repeat calls do nothing.
            Destroy(drawer);
            StartCoroutine(DestroySelf(speed));
            dieing = true;
        }
    }

    //grab latest position
    Vector3 UltimatePosition
    {
        // Reads or moves the last point of the line; it needs at least one point.
        get { return line.GetPosition(line.positionCount - 1); }
        set { line.SetPosition(line.positionCount - 1, value); }
    }

    //grab previous position
    Vector3 PenUltimatePosition
    {
        get
        {
            //assume second point
            int minusThisValue = 2;

            //if no second point,find first
            if (line.positionCount < 2)
            {
                // With a single point both properties return the same point, so the distance is
                // zero.
                minusThisValue = 1;
            }

            //grab assumed point
            return line.GetPosition(line.positionCount - minusThisValue);
        }
    }

    //makes the grass disappear by removing from the end to the start
    IEnumerator DestroySelf(float speed)
    {
        //while theres still grass i nthe path
        while (line.positionCount > 1)
        {
            //how far to move the last position in the path
            float gas = speed * Time.deltaTime;

            //find the distance between last position and the next last position
            float distance = Vector3.Distance(UltimatePosition, PenUltimatePosition);

            //if gass is largene than
            while (distance < gas && line.positionCount > 1)
            {
                //decrease the path
                if (line.positionCount > 1)
                {
                    // Drops whole segments shorter than the frame's remaining travel and carries
                    // the rest over, so speed holds steady across many short segments.
                    line.positionCount--;
                }

                //count down to see ho wmuch remains
                gas -= distance;
                distance = Vector3.Distance(UltimatePosition, PenUltimatePosition);
            }

            // Whatever travel is left moves the tip partway along the next segment.
            UltimatePosition = Vector3.MoveTowards(UltimatePosition, PenUltimatePosition, gas);

            yield return null;
        }

        //remove obejct since theres no more path to destroy
        Destroy(gameObject);
    }

    // Start is called before the first frame update
    void Start()
    {
        //get line
        line = GetComponent<LineRenderer>();
        //the position where the drawer is moved to
        storedPosition = drawer.transform.position;
        //increment the points so it has at most 2 points for movement
        line.positionCount++;
        //draw start path
        line.SetPosition(line.positionCount - 1, storedPosition);
        //do anotehr point to see how far the path is from previous position
        line.positionCount++;
        // Two equal points give Update a final point to drag while the first stays fixed.
        line.SetPosition(line.positionCount - 1, storedPosition);

        //remember the grid tile the drawer starts on
        if (!guidance)
        {
            // Branches are given a lifetime; they only live while the drawer stays on its starting
            // tile.
            tilePosition = new Vector2(Mathf.Round(drawer.transform.position.x), Mathf.Round(drawer.transform.position.y));
        }
    }

    //the line will be tied to the player and will form a brush stroke per position
    public void AddPosition()
    {
        //stored position reset to drawer
        storedPosition = drawer.transform.position;
        //add a point to the path
        line.positionCount++;
        //draw new end point
        line.SetPosition(line.positionCount - 1, storedPosition);
        //probably useless
        presentTime *= .99f;
    }

    //every frame
    void Update()
    {
        //no movement of the drawer and not guidance
        if (!guidance && drawer == null)
            return;

        //keep current points within the path length
        if (currentPoints > line.positionCount)
            currentPoints = line.positionCount;

        //it can die means its a spawned instance of grass,it has to live a bit before being destroyed
        if (!guidance && lifeTime > 0)
        {
            //world position to grid position
            Vector3 grid = new Vector2(Mathf.Round(drawer.transform.position.x), Mathf.Round(drawer.transform.position.y));

            //if im not back on myself, then sdestroy sooner
            if (grid != tilePosition)
            {
                // Leaving the start tile ends the lifetime, so with canDie the branch stops on the
                // next check.
                lifeTime = 0;
            }
        }

        //can do respawn, in life time
        if(canDie)
        {
            lifeTime -= Time.deltaTime;

            if(lifeTime <= 0)
            {
                // Only the drawer is destroyed and updates stop; the drawn line stays on screen.
                Destroy(drawer);
                enabled = false;
            }
        }

        // Guidance lines only draw on frames when the drawer has moved.
        if (guidance)
        {
            //no move , dont draw
            if (lastDrawerPosition == drawer.transform.position)
                return;
            else
                lastDrawerPosition = drawer.transform.position;
        }

        //chance to spawn another obejct on a path
        if (canSpawn && !reverseDirection &&  line.positionCount > currentPoints + rootPointProtection)
        {
            //chance
            if (Random.value <= spawnChance * Time.deltaTime)
            {
                //create grass line
                GameObject tempCurve = Instantiate(linePrefab, transform.position, transform.rotation, transform);
                // The branch is parented to this line and starts three points back from the tip.
                curveDrawing tempCurveDrawing = tempCurve.GetComponent<curveDrawing>();

                //this spawned instance can spawn if played by swiping around
                tempCurveDrawing.canDie = true;

                //parent grass position to adna rotation
                int tempSpawnPoint = line.positionCount - 3;
                // Resets the point baseline so the next branch waits for the line to grow again.
                currentPoints = line.positionCount;
                tempCurveDrawing.spawnPoint = tempSpawnPoint;
                tempCurveDrawing.drawer.transform.position = line.GetPosition(tempSpawnPoint);
                tempCurveDrawing.drawer.transform.rotation = drawer.transform.rotation;

                //chance of this one spawning another grass instance
                if (Random.value <= canSpawnChance)
                {
                    //can do so
                    tempCurveDrawing.canSpawn = true;
                }
                else
                {
                    tempCurveDrawing.canSpawn = false;
                }

                //seetup life time
                tempCurveDrawing.lifeTime = Random.Range(minLifeTime, maxLifeTime);
                //switch direction
                side *= -1;
                //rotate statter rotation
                tempCurveDrawing.drawer.transform.Rotate(Vector3.forward, side * Random.Range(randomLowestAngle, randomHighestAngle));
            }
        }

        //move
        if (!guidance)
        {
            //forward direction
            drawer.transform.Translate(Vector3.up * Time.deltaTime * directionMagnitude.x);
            //side direction
            drawer.transform.Translate(Vector3.down * Time.deltaTime * directionMagnitude.y, Space.World);
            //toggle usually on for stray path, forced into a straight line if false
            if (!straightLine)
                drawer.transform.Rotate(Vector3.forward, (Random.value - .5f) * 20f);
        }

        //grassline movement and if the player scrawls around fast, then add position is fboth on distance and direction movement
        if (Vector3.Distance(storedPosition, drawer.transform.position) > maxDistanceBeforeWrite)
        {
            // Writes a new point once the drawer is more than 0.25 units from the last stored one;
            // otherwise the tip point just follows the drawer.
            AddPosition();
        }
        else
        {
            line.SetPosition(line.positionCount - 1, drawer.transform.position);
        }
    }


    //drawer
    Vector3 lastDrawerPosition;
    public Vector3 tilePosition;
    public Vector2 directionMagnitude;
    public bool straightLine;

    //after this distance, add another point to the grass path to see how far it is from the last one
    public float maxDistanceBeforeWrite = .25f;
}
