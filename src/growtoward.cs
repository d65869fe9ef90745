/*
 * Moves the player's root across a 5×8 tile map and keeps an undo history of each move. A move
 * request starts a Move coroutine that walks tile by tile, asks MapLoader for each tile's type and
 * whether it is active, hides objects it passes, and animates the transform toward growTo. Each
 * move that changes something pushes a LastWalked snapshot onto stackLastWalked; Undo and
 * InstantUndo pop snapshots to restore state and draw the UndoLine backwards. walkedAreas blocks
 * re-entry into visited tiles unless root-over charges remain, and RootGrowing keeps moves and
 * undos from overlapping. Reset must run first: its MoveSetup binds undoLine and pushes the base
 * snapshot that undo never removes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine;
using Fenrolin;

public class growtoward : MonoBehaviour
{
    /// <summary>
    /// Set during MoveSetup's first run; until then PlayerPosition has no player to read.
    /// </summary>
    public static growtoward currentPlayer = null;
    /// <summary>
    /// Number of undo steps still pending. The NumUndo setter clamps negative values to 0, and Undo
    /// consumes them one at a time.
    /// </summary>
    [SerializeField]
    int numUndo;
    /// <summary>
    /// Ensures only one Undo coroutine runs at a time. Extra presses only raise NumUndo, and the
    /// running Undo loop picks them up.
    /// </summary>
    private bool UndoRunning;
    [SerializeField]
    private Animator undoSpinner;
    public int NumUndo
    {
        get
        {
            return numUndo;
        }
        set
        {
            numUndo = value;
            if (numUndo < 0)
            {
                numUndo = 0;
            }
        }
    }
    /// <summary>
    /// True until MoveSetup has waited for the title, bound undoLine and made the first Move(0, 0).
    /// </summary>
    bool firstRun = true;
    /// <summary>
    /// MoveUpdate loops only while this is true, and Undo exits at once when it is false. TurnOff
    /// clears it, and Reset and Resume set it again.
    /// </summary>
    bool stayOn = true;

    public UnityEvent finishedLevel;
    public UnityEvent showStars;
    public UnityEvent startLevel;

    /// <summary>
    /// Running total of fertilizer and launch-pad tiles entered across moves. Each undo subtracts
    /// the popped snapshot's count.
    /// </summary>
    public int fertilizerWalkedOn = 0;

    // List of things the user touched, check against this to make sure
    // the user is not going over an individual tile twice
    private System.Collections.Generic.Stack<LastWalked> stackLastWalked = new Stack<LastWalked>();
    /// <summary>
    /// Snapshot built at the start of a move. Most fields hold the state from before the move.
    /// traversedAreas and hiddenObjects instead list what the move changed, so undo can clear those
    /// tiles and bring those objects back.
    /// </summary>
    private struct LastWalked
    {
        public List<Vector2> traversedAreas;
        public Vector3 mapLocation;
        public Vector3 visualLocation;
        public float rotation;
        public int positionCount;
        public int fertilizerCount;
        public List<MapObject> hiddenObjects;
        public PowerUpState oldPowerUpState;
        public int RootOverPower;
        public bool HasTar;
    }

    /// <summary>
    /// Visited flags indexed [x, y], the same 5×8 shape as the bounds below.
    /// </summary>
    private bool[,] walkedAreas = new bool[5, 8];

    /// <summary>
    /// Rows run 7 (start) down to 0 (exit); columns run 0 to 4.
    /// </summary>
    private byte yHighestPos = 7; // Starting Y Fine, just end level at top for animation
    private byte yLowestPos = 0; // Ending Y

    private byte xHighestPos = 4; // Don't go over sides
    private byte xLowestPos = 0;

    /// <summary>
    /// Map cell of the root. It also serves directly as the world-space target AnimateMove steers
    /// the transform toward.
    /// </summary>
    public Vector3 growTo = new Vector3(2, 7);

    /// <summary>
    /// Lock held while Move or Undo runs. Move requests and InstantUndo are refused while it is
    /// set.
    /// </summary>
    private bool RootGrowing = false;

    private PowerUpState currentPowerUpState = PowerUpState.nothing;

    [SerializeField]
    private Animator undoHintAnimator;
    [SerializeField]
    private GameObject touchPointHolder;
    private TouchPoint[] touchPoints;

    /// <summary>
    /// Counts the fertilizer tiles crossed in the current Move. Reset to 0 when each Move starts.
    /// </summary>
    public static int fertilizerStepCount;

    // Speed Constants
    private const float speed = 3f;
    private const float fastSpeed = 4.5f;
    private const float fertilizerSpeed = 1.1f;

    /// <summary>
    /// Maximum turn in degrees per fixed step, multiplied by the current speed in AnimateMove.
    /// </summary>
    private const float maxAngle = 7f;

    /// <summary>
    /// AnimateMove ends once the transform is closer than this to its target.
    /// </summary>
    private const float maxDistance = 0.2f;

    [SerializeField]
    float undoSpeed = 10f;

    public AudioSource bump;

    private bool loadNextLevel = false;

    UndoLine undoLine;

    public ParticleSystem powerPillEmitter;

    enum PowerUpState
    {
        nothing,
        powerPill
    }

    bool _hasTar = false;
    [SerializeField]
    PowerEffects.PowerPillAnimation powerPillAnimation;
    /// <summary>
    /// Root-over charges, 0 to 3. Each charge lets one step enter an already visited tile.
    /// </summary>
    int rootOverPower = 0;
    [SerializeField]
    Animator tarBallIndicator;

    /// <summary>
    /// One bar per charge, shown by the RootOverPower setter.
    /// </summary>
    public Animator[] rootOverBars = new Animator[3];

    #region Properties
    /// <summary>
    /// Setting this also drives the tar indicator's "Show" animator flag.
    /// </summary>
    bool HasTar
    {
        get
        {
            return _hasTar;
        }
        set
        {
            _hasTar = value;
            tarBallIndicator.SetBool("Show", value);
        }
    }

    public static Vector3 PlayerPosition
    {
        get
        {
            return currentPlayer.transform.position;
        }
    }

    /// <summary>
    /// Always returns the base speed, not the speed of a move in progress.
    /// </summary>
    [HideInInspector]
    public static float CurrentSpeed
    {
        get
        {
            return speed;
        }
    }

    /// <summary>
    /// Effects change only when the state actually changes: the old state's particles and animation
    /// stop first, then the new one's start.
    /// </summary>
    PowerUpState CurrentPowerUpState
    {
        get
        {
            return currentPowerUpState;
        }
        set
        {
            if(value != currentPowerUpState)
            {
                switch(currentPowerUpState)
                {
                    case PowerUpState.powerPill:
                        powerPillEmitter.Stop();
                        powerPillAnimation.Hide();
                        break;
                    case PowerUpState.nothing:
                        break;
                }

                switch(value)
                {
                    case PowerUpState.nothing:
                        break;
                    case PowerUpState.powerPill:
                        powerPillEmitter.Play();
                        powerPillAnimation.Show();
                        break;
                }
            }
            currentPowerUpState = value;
        }
    }

    /// <summary>
    /// Values above 3 are clamped. Bar i is shown when i+1 &lt;= value, so 2 shows bars 0 and 1,
    /// and 0 or a negative value hides all three.
    /// </summary>
    int RootOverPower
    {
        get
        {
            return rootOverPower;
        }
        set
        {
            if(value > 3)
            {
                value = 3;
            }

            for(int i = 0; i < rootOverBars.Length; i++)
            {
                if(i+1 <= value)
                {
                    rootOverBars[i].SetBool("Show", true);
                }
                else
                {
                    rootOverBars[i].SetBool("Show", false);
                }
            }

            rootOverPower = value;
        }
    }
    #endregion

    #region RunFunctions
    public void TurnOff()
    {
        stayOn = false;
    }

    /// <summary>
    /// Clears pending undos and stops every coroutine. RootGrowing and stayOn are reset before the
    /// loop because InstantUndo refuses to run while moving or stopped. All snapshots but the base
    /// are then unwound before MoveSetup restarts input.
    /// </summary>
    public void Reset()
    {
        NumUndo = 0;
        StopAllCoroutines();
        RootGrowing = false;
        stayOn = true;
        loadNextLevel = false;
        this.enabled = true;
        while (stackLastWalked.Count > 1)
        {
            InstantUndo();
        }
        StartCoroutine(MoveSetup());
    }

    /// <summary>
    /// Pending undos are zeroed before UndoButton queues exactly one. That single undo takes back
    /// the finishing move, as long as snapshots beyond the base exist.
    /// </summary>
    public void Resume()
    {
        NumUndo = 0;
        stayOn = true;
        UndoButton(); // If the player has removed all stars, don't go to star screen
        this.enabled = true;
        StartCoroutine(MoveUpdate());
    }
    #endregion

    #region MoveController
    /// <summary>
    /// Runs Move repeat times, each waiting for the previous one to finish. A repeat of 0 or less
    /// does nothing, and unlike the MoveX methods no lock is checked.
    /// </summary>
    public IEnumerator ManualMove(int x, int y, int repeat = 1)
    {
        while (repeat > 0)
        {
            repeat--;
            yield return StartCoroutine(Move(x, y));
        }
    }

    /// <summary>
    /// The four direction methods start a move only when no level load is pending, no move or undo
    /// holds the lock, and input is on.
    /// </summary>
    public void MoveLeft()
    {
        if (!loadNextLevel && !RootGrowing && stayOn)
        {
            StartCoroutine(Move(-1, 0));
        }
    }

    public void MoveRight()
    {
        if (!loadNextLevel && !RootGrowing && stayOn)
        {
            StartCoroutine(Move(1, 0));
        }
    }

    public void MoveUp()
    {
        if (!loadNextLevel && !RootGrowing && stayOn)
        {
            StartCoroutine(Move(0, 1));
        }
    }

    public void MoveDown()
    {
        if (!loadNextLevel && !RootGrowing && stayOn)
        {
            StartCoroutine(Move(0, -1));
        }
    }
    #endregion

    #region MoveEngine
    /// <summary>
    /// Performs one move in direction (x, y). It loops one tile per pass: first checking whether
    /// the current tile lets the root leave, then stepping, checking bounds, reacting to the new
    /// tile, checking revisits, hiding grabbed objects and animating. The loop repeats while
    /// fertilizer without tar or a launch keeps it going, and it ends with an optional bounce, the
    /// snapshot push and level-finish or touch-point handling.
    /// </summary>
    private IEnumerator Move(int x, int y)
    {
        HideAllTouchPoints();

        // Everything is recorded before any state changes, so an undo restores the exact pre-move
        // values.
        LastWalked lw = new LastWalked();
        lw.traversedAreas = new List<Vector2>();
        lw.hiddenObjects = new List<MapObject>();
        lw.rotation = transform.rotation.eulerAngles.z;
        lw.mapLocation = growTo;
        lw.visualLocation = undoLine.CurrentPosition;
        lw.oldPowerUpState = CurrentPowerUpState;
        lw.RootOverPower = RootOverPower;
        lw.positionCount = undoLine.GetPositionCount;
        lw.HasTar = HasTar;

        int currentX = (int)growTo.x;
        int currentY = (int)growTo.y;

        bool runTask = true;
        bool shouldIPush = false;

        float tempSpeed = speed;
        // Counted fresh for this move only.
        fertilizerStepCount = 0;
        RootGrowing = true;

        // launched keeps the loop running after a launch pad; bounce asks for the bump animation;
        // stepsMoved tells a first-step block apart from a later one.
        bool launched = false;
        bool bounce = false;
        int stepsMoved = 0;

        while (runTask)
        {
            // This needs to be checked, and I need to break if
            // this tile is blocking movement and I cant grab it, by ending the loop

            bool grabObject = false;

            // Checks the current tile that if being left if it has a 
            // wall piece on it that is blocking the path
            if (MapLoader.IsTileActive(currentX, currentY))
            {
                // A wall slit on the tile being left blocks leaving across it. A power pill lets
                // the root through, is used up, and the slit object is grabbed below.
                switch (MapLoader.GetTileInfo(currentX, currentY))
                {
                    case MapLoader.TileTypes.verticalWallSlit:
                        if (x != 0)
                        {
                            if (CurrentPowerUpState == PowerUpState.powerPill)
                            {
                                grabObject = true;
                                CurrentPowerUpState = PowerUpState.nothing;
                            }
                            else
                            {
                                runTask = false; // Always false, we cant go
                            }
                        }
                        break;
                    case MapLoader.TileTypes.horizontalWallSlit:
                        if (y != 0)
                        {
                            if (CurrentPowerUpState == PowerUpState.powerPill)
                            {
                                grabObject = true;
                                CurrentPowerUpState = PowerUpState.nothing;
                            }
                            else
                            {
                                runTask = false; // Always false, we cant go
                            }
                        }
                        break;
                }
            }

            // Grabbing a slit changes the map, so the snapshot must be pushed even if the next
            // step then fails.
            if (grabObject)
            {
                // We can only grab objects on current tiles
                var currentObject = MapLoader.GetTileObject(currentX, currentY);
                currentObject.StartCoroutine(currentObject.WaitToHide(transform));
                lw.hiddenObjects.Add(currentObject);
                shouldIPush = true;
            }
            grabObject = false;

            // If this tile is blocking our movement direction, we break right now
            if (!runTask)
                break;

            // Getting new pos
            // **********************************
            currentX += x;
            currentY += y;

            // For Double-Fertilizer runs, I need to make an empty known right here
            bool runAgain = false;

            // Each step aims for base speed unless fertilizer or a launch raises it.
            float targetSpeed = speed;

            // Checking against bounds
            // *********************************
            if (currentY > yHighestPos || currentY < yLowestPos)
            {
                // Hitting an edge on the first step just stops without a bump; after at least one
                // step it bounces back.
                if(stepsMoved > 0)
                {
                    bounce = true;
                }
                break;
            }

            // All moments here Sideways, won't count for the launch pad as it uses y movement (not to the sides)
            if (currentX > xHighestPos || currentX < xLowestPos)
            {
                if(stepsMoved > 0)
                {
                    bounce = true;
                }
                break;
            }

            MapLoader.TileTypes tt = MapLoader.GetTileInfo(currentX, currentY);
            // Check against Tile Availability
            // **********************************
            if(MapLoader.IsTileActive(currentX, currentY))
            {
                switch (tt)
                {
                    case MapLoader.TileTypes.nothing:
                        break;
                    // Fertilizer keeps the root sliding. Carried tar absorbs one fertilizer tile
                    // instead, and the slide stops after it.
                    case MapLoader.TileTypes.fertilizer:
                        lw.fertilizerCount++;
                        fertilizerStepCount++;
                        targetSpeed = tempSpeed * fertilizerSpeed;
                        grabObject = true;
                        if (!HasTar)
                        {
                            runAgain = true;
                        }
                        else
                        {
                            HasTar = false;
                        }

                        break;
                    // A power pill breaks through a rock and is used up; otherwise the rock stops
                    // the move with a bounce.
                    case MapLoader.TileTypes.rock:
                        if (CurrentPowerUpState == PowerUpState.powerPill)
                        {
                            grabObject = true;
                            CurrentPowerUpState = PowerUpState.nothing;
                        }
                        else
                        {
                            bounce = true;
                            runTask = false; // Ending while loop.  Cant go here
                        }
                        break;
                    case MapLoader.TileTypes.powerPill:
                        grabObject = true;
                        CurrentPowerUpState = PowerUpState.powerPill;
                        break;
                    case MapLoader.TileTypes.rootOver:
                        grabObject = true;
                        RootOverPower = 3;
                        break;
                    // A launch pad counts toward the fertilizer total and keeps the loop going
                    // until something stops it. Tar cancels the launch and is used up.
                    case MapLoader.TileTypes.launchPad:
                        lw.fertilizerCount++;
                        grabObject = true;
                        if (!HasTar)
                        {
                            launched = true;
                        }
                        else
                        {
                            HasTar = false;
                        }
                        break;
                    // Entering across a slit needs a power pill. If the tile was already visited,
                    // at least one root-over charge is also required; the charge is spent by the
                    // visited-tile check further down.
                    case MapLoader.TileTypes.horizontalWallSlit:
                        if (y != 0)
                        {
                            if (CurrentPowerUpState == PowerUpState.powerPill)
                            {
                                // If we have the power to jump this, we should check
                                // if we've already walked here.  If we have,
                                // we need to see if we have Root Over power first.
                                // If we dont have either, we need to stop.
                                // Otherwise, we just glide on over

                                if(walkedAreas[currentX, currentY])
                                {
                                    if(RootOverPower > 0)
                                    {
                                        grabObject = true;
                                        CurrentPowerUpState = PowerUpState.nothing;
                                    }
                                    else
                                    {
                                        bounce = true;
                                        runTask = false; // Always false, we cant go
                                    }
                                }
                                else
                                {
                                    // If we havent walked here, we can go
                                    // and remove the power up

                                    grabObject = true;
                                    CurrentPowerUpState = PowerUpState.nothing;
                                }
                            }
                            else
                            {
                                bounce = true;
                                runTask = false; // Always false, we cant go
                            }
                        }
                        break;
                    case MapLoader.TileTypes.verticalWallSlit:
                        if (x != 0)
                        {
                            if (CurrentPowerUpState == PowerUpState.powerPill)
                            {
                                if (walkedAreas[currentX, currentY])
                                {
                                    if (RootOverPower > 0)
                                    {
                                        grabObject = true;
                                        CurrentPowerUpState = PowerUpState.nothing;
                                    }
                                    else
                                    {
                                        bounce = true;
                                        runTask = false; // Always false, we cant go
                                    }
                                }
                                else
                                {
                                    // If we havent walked here, we can go
                                    // and remove the power up

                                    grabObject = true;
                                    CurrentPowerUpState = PowerUpState.nothing;
                                }
                            }
                            else
                            {
                                bounce = true;
                                runTask = false; // Always false, we cant go
                            }
                        }
                        break;
                    // Tar stops any fertilizer slide. It ends a launch in progress, or otherwise
                    // gives the root tar.
                    case MapLoader.TileTypes.tar:
                        grabObject = true;
                        runAgain = false;
                        if (launched)
                        {
                            launched = false;
                        }
                        else
                        {
                            HasTar = true;
                        }
                        break;
                    // An ice block can be entered freely after the first step or during a launch.
                    // Entered as the very first step, it needs a power pill.
                    case MapLoader.TileTypes.iceBlock:
                        // If launch or we've taken a step, we're safe to enter
                        if (launched || stepsMoved > 0)
                        {
                            grabObject = true;
                        }
                        else
                        {
                            // If we havent taken a step, we need star power
                            // or we bounce

                            if (CurrentPowerUpState == PowerUpState.powerPill)
                            {
                                grabObject = true;
                                CurrentPowerUpState = PowerUpState.nothing;
                            }
                            else
                            {
                                bounce = true;
                                runTask = false; // Always false, we cant go
                            }
                        }
                        break;
                    // A star grants a power pill and full root-over charges. Like tar, it ends a
                    // launch or else gives tar.
                    case MapLoader.TileTypes.star:
                        grabObject = true;
                        runAgain = false;
                        CurrentPowerUpState = PowerUpState.powerPill;
                        RootOverPower = 3;
                        if (launched)
                        {
                            launched = false;
                        }
                        else
                        {
                            HasTar = true;
                        }
                        break;
                    default:

                        break;
                }
            }

            // Generic check to see if we have been here before
            if (walkedAreas[currentX, currentY])
            {
                if(runTask)
                {
                    if (RootOverPower > 0 && !bounce)
                    {
                        RootOverPower--;
                    }
                    else
                    {
                        bounce = true;
                        break; // break out of the loop
                    }
                }
            }

            // Objects on the entered tile start hiding and are recorded so undo can show them
            // again.
            if (grabObject)
            {
                // We can only grab objects on current tiles
                var currentObject = MapLoader.GetTileObject(currentX, currentY);
                currentObject.StartCoroutine(currentObject.WaitToHide(transform));
                lw.hiddenObjects.Add(currentObject);
            }

            // A launch speeds up every step the same way fertilizer does.
            if (launched)
            {
                targetSpeed = tempSpeed * fertilizerSpeed;
            }

            // So we don't add initial position to test
            if (!runTask)
                break;

            // From here the step is certain, so the move will be recorded.
            shouldIPush = true;

            // Only tiles this move newly visits are listed, so undo clears exactly what this move
            // set.
            if (!walkedAreas[currentX, currentY])
            {
                walkedAreas[currentX, currentY] = true;
                lw.traversedAreas.Add(new Vector2(currentX, currentY));
            }

            // Final Step
            if (currentY == yLowestPos)
            {
                // Example: reaching row 0 sets y to -2, so the root grows off the board. Once it
                // arrives, MoveUpdate handles the finished level.
                currentY -= 2; // This is outside so I didnt set xLowestPos to -2
                loadNextLevel = true;
            }
            // Only set this if we are sure we didnt hit a rock or some other problem
            growTo.x = currentX;
            // growTo is updated only for a step that has passed every check above.
            growTo.y = currentY;

            yield return StartCoroutine(AnimateMove(growTo, maxDistance, tempSpeed, targetSpeed));
            stepsMoved++;
            // The speed reached carries into the next step's easing.
            tempSpeed = targetSpeed;
            runTask = runAgain;
            if(launched)
            {
                runTask = true;
            }
        }

        // Outside the last tile while loop, since when I add a new step,
        // remove the undo step, and set the last spot viewed
        // before continuing
        fertilizerWalkedOn += lw.fertilizerCount;

        // A move blocked on its first step changes nothing on the map and pushes no snapshot, so
        // there is nothing for undo to reverse.
        if(shouldIPush)
        {
            stackLastWalked.Push(lw);
        }

        // After the exit row y is -2. If fertilizer or a launch carried the loop one step further,
        // y became -3 and hit the bounds check, so that bounce is skipped.
        if (bounce && stepsMoved > 0 && currentY != -3)
        {
            // Set all last known
            int positionCount = undoLine.GetPositionCount;
            Vector3 visualLocation = undoLine.CurrentPosition;
            Vector3 bouncePosition = growTo;
            // Nudges half a tile further in the move direction before the bump sound plays.
            bouncePosition.x += x / 2f;
            bouncePosition.y += y / 2f;
            yield return StartCoroutine(AnimateMove(bouncePosition, maxDistance, tempSpeed, tempSpeed));
            bump.Play();
            // Since we need to update undo list now

            yield return null;
            // Retraction starts at base speed and slows by 10% per frame until it is at or below
            // 1. Example: 3, 2.7, 2.43.
            float bounceSpeed = speed;
            // positionCount was read before the nudge, so the line retracts back to the length it
            // had before it.
            while (!undoLine.AtDesiredPosition(positionCount))
            {
                List<Vector3> checkLocations = undoLine.GrowBackwards(positionCount, growTo, bounceSpeed * Time.deltaTime, visualLocation);
                if(bounceSpeed > 1f)
                {
                    bounceSpeed *= 0.9f; // Slow it down
                }
                transform.position = undoLine.CurrentPosition;
                yield return null;
            }
            // Snaps to the exact end of the retracted line.
            transform.position = visualLocation;

        }
        // A finished level skips the touch points, since no further move is possible from outside
        // the board.
        if(loadNextLevel)
        {
            finishedLevel.Invoke();
        }
        else
        {
            // Only show touch points here, when do we move, not anywhere else
            ShowTouchPoints();
        }
        // Released last, after the bounce and events, so new input cannot start mid-animation.
        RootGrowing = false;
    }

    /// <summary>
    /// Each fixed step eases the speed toward targetSpeed and points the root at the target. It
    /// then adds a random tilt, limits the turn to maxAngle times the speed, and moves forward. The
    /// parameter growTo hides the field, and the loop ends within maxDistance of the target rather
    /// than exactly on it.
    /// </summary>
    private IEnumerator AnimateMove(Vector3 growTo, float maxDistance, float tempSpeed, float targetSpeed)
    {
        // If we have reached within 0.2 of our final stop, we're good
        float currentDistance = Vector3.Distance(growTo, transform.position);
        while (currentDistance >= maxDistance)
        {
            tempSpeed = Mathf.MoveTowards(tempSpeed, targetSpeed, Time.fixedDeltaTime * 5f);

            // Z of the player regards to animation
            float zAngle = transform.rotation.eulerAngles.z;

            // This needs to go first, as I need to next rotate a little bit before checking what direction im supposed to go in
            transform.up = growTo - transform.position;

            // Random component rotation
            transform.Rotate(Vector3.forward, (Random.value - 0.5f) * 50f);

            // Snap to ZAngle now
            zAngle = Mathf.MoveTowardsAngle(zAngle, transform.rotation.eulerAngles.z, maxAngle * tempSpeed);

            // Real rotation to use
            transform.rotation = Quaternion.Euler(0, 0, zAngle);

            transform.Translate(Vector3.up * Time.deltaTime * tempSpeed);

            currentDistance = Vector3.Distance(growTo, transform.position);
            yield return new WaitForFixedUpdate();
        }
    }

    /// <summary>
    /// Pending undos are capped at the snapshot count minus one, so the base snapshot is never
    /// popped. Example: 4 snapshots allow 3 undos.
    /// </summary>
    public void UndoButton()
    {
        if(NumUndo < stackLastWalked.Count - 1)
        {
            // Make sure its even possible to go back
            NumUndo++;
            if(!UndoRunning)
            {
                StartCoroutine(Undo());
            }
        }
    }

    /// <summary>
    /// Restores the newest snapshot at once, with no animation. Hidden objects return through Show
    /// rather than AnimatedShow, and the undo line steps back immediately.
    /// </summary>
    public void InstantUndo()
    {
        // Can stop everything
        if (stackLastWalked.Count <= 1 || RootGrowing || !stayOn)
            return;

        LastWalked lw = stackLastWalked.Pop();
        growTo = lw.mapLocation;
        fertilizerWalkedOn -= lw.fertilizerCount;
        CurrentPowerUpState = lw.oldPowerUpState;
        HasTar = lw.HasTar;
        RootOverPower = lw.RootOverPower;
        float zAngle = lw.rotation;
        transform.rotation = Quaternion.Euler(0, 0, zAngle);
        transform.position = lw.visualLocation;
        foreach (Vector2 vec in lw.traversedAreas)
        {
            walkedAreas[(int)vec.x, (int)vec.y] = false;
        }
        foreach (MapObject mo in lw.hiddenObjects)
        {
            mo.Show();
        }
        undoLine.InstantStepBack(lw.positionCount, lw.visualLocation);
        ShowTouchPoints();
    }

    /// <summary>
    /// Waits for any running move to finish while a spinner shows. It then holds RootGrowing so no
    /// move can start, and pops one snapshot per pending undo, drawing the line back frame by
    /// frame. Presses made during the loop raise NumUndo and are handled by the same loop.
    /// </summary>
    public IEnumerator Undo()
    {
        if (!stayOn)
            yield break;

        UndoRunning = true;
        if (RootGrowing)
        {
            undoSpinner.SetBool("Spin", true);
        }
        // Keeps waiting only while undos are still pending; if the count drops to 0, the undo ends
        // without popping.
        while (NumUndo > 0 && ((RootGrowing)))
        {
            yield return null;
        }

        undoSpinner.SetBool("Spin", false);
        if (stackLastWalked.Count <= 1 || !stayOn)
        {
            UndoRunning = false;
            undoSpinner.SetBool("Spin", false);
            yield break; // Can stop everything
        }

        HideAllTouchPoints();

        RootGrowing = true;
        undoLine.changeDraw(true);
        while (NumUndo > 0)
        {
            // Reached the base snapshot, so any remaining requests are dropped.
            if (stackLastWalked.Count <= 1)
            {
                numUndo = 0;
            }
            else
            {
                LastWalked lw = stackLastWalked.Pop();
                NumUndo--;

                growTo = lw.mapLocation;
                fertilizerWalkedOn -= lw.fertilizerCount;

                CurrentPowerUpState = lw.oldPowerUpState;
                RootOverPower = lw.RootOverPower;
                HasTar = lw.HasTar;

                float zAngle = lw.rotation;
                transform.rotation = Quaternion.Euler(0, 0, zAngle);

                foreach (Vector2 vec in lw.traversedAreas)
                {
                    walkedAreas[(int)vec.x, (int)vec.y] = false;
                }

                // Each frame GrowBackwards returns the points it passed. Any hidden object for
                // which ShouldIShow is true at one of them is dropped from the list, so the
                // AnimatedShow pass after retraction skips it.
                while (!undoLine.AtDesiredPosition(lw.positionCount))
                {
                    List<Vector3> checkLocations = undoLine.GrowBackwards(lw.positionCount, growTo, undoSpeed * Time.deltaTime, lw.visualLocation);
                    List<MapObject> removeObjects = new List<MapObject>();
                    foreach (MapObject mo in lw.hiddenObjects)
                    {
                        bool done = false;
                        foreach(Vector3 v in checkLocations)
                        {
                            // Stops testing further points once this object has matched.
                            if (done)
                                continue;
                            if (mo.ShouldIShow(v))
                            {
                                removeObjects.Add(mo);
                                done = true;
                            }
                        }
                    }
                    // Removal happens after the scan because the list cannot change while foreach
                    // walks it.
                    foreach (MapObject mo in removeObjects)
                    {
                        lw.hiddenObjects.Remove(mo);
                    }
                    transform.position = undoLine.CurrentPosition;
                    // At the target length the root snaps to the exact recorded location.
                    if (undoLine.AtDesiredPosition(lw.positionCount))
                    {
                        transform.position = lw.visualLocation;
                    }
                    yield return null;
                }

                foreach (MapObject mo in lw.hiddenObjects)
                {
                    mo.AnimatedShow();
                }
            }
        }
        undoLine.changeDraw(false);
        RootGrowing = false;
        // An undo after reaching the exit reopens play on the board.
        loadNextLevel = false;
        undoSpinner.SetBool("Spin", false);
        ShowTouchPoints();
        UndoRunning = false;
    }
    #endregion

    #region DisplayController
    /// <summary>
    /// The touch points are found once, on first use, and cached. The undo hint is hidden along
    /// with them.
    /// </summary>
    void HideAllTouchPoints()
    {
        undoHintAnimator.SetBool("Show", false);
        if (touchPoints == null)
        {
            touchPoints = touchPointHolder.GetComponentsInChildren<TouchPoint>();
        }
        foreach (TouchPoint t in touchPoints)
        {
            t.HideSelf();
        }
    }
    /// <summary>
    /// Moves the touch-point holder to growTo and checks one tile ahead for each point. The
    /// while(true) runs once and acts as a block that can be left early. A point is shown only when
    /// both the current-tile and new-tile checks allow it. Unlike Move, it does not follow
    /// fertilizer runs or launches.
    /// </summary>
    void ShowTouchPoints()
    {
        HideAllTouchPoints();
        touchPointHolder.transform.position = growTo;
        if (touchPoints == null)
        {
            touchPoints = touchPointHolder.GetComponentsInChildren<TouchPoint>();
        }
        int availableUndos = 0;
        foreach (TouchPoint t in touchPoints)
        {
            bool shouldAble = true;
            bool activate = true;
            Vector3 newLocation = growTo + t.direction;
            while (true)
            {
                // Load Next Level means outside, so no way out
                if (loadNextLevel)
                {
                    shouldAble = false;
                    break;
                }
                // OutOfBounds
                if (newLocation.x < xLowestPos || newLocation.x > xHighestPos || newLocation.y > yHighestPos || newLocation.y < yLowestPos)
                {
                    shouldAble = false;
                    break;
                }
                // Check Current Tile for restrictions, like a wall piece
                MapLoader.TileTypes ctype = MapLoader.GetTileInfo((int)growTo.x, (int)growTo.y);
                if (MapLoader.IsTileActive((int)growTo.x, (int)growTo.y))
                {
                    switch (ctype)
                    {
                        case MapLoader.TileTypes.verticalWallSlit:
                            if (t.direction.x != 0 && currentPowerUpState != PowerUpState.powerPill)
                            {
                                shouldAble = false;
                            }
                            break;
                        case MapLoader.TileTypes.horizontalWallSlit:
                            if (t.direction.y != 0 && currentPowerUpState != PowerUpState.powerPill)
                            {
                                shouldAble = false;
                            }
                            break;
                    }
                }
                // Check New Tile for restrictions
                // note, ctype equals the new type
                ctype = MapLoader.GetTileInfo((int)newLocation.x, (int)newLocation.y);
                // Mirrors Move's entry rules for rocks, slits and ice blocks, but takes no account
                // of whether this would be the first step.
                if (MapLoader.IsTileActive((int)newLocation.x, (int)newLocation.y))
                {
                    switch (ctype)
                    {
                        case MapLoader.TileTypes.nothing:
                            break;
                        case MapLoader.TileTypes.fertilizer:
                            break;
                        case MapLoader.TileTypes.rock:
                            if (currentPowerUpState != PowerUpState.powerPill)
                            {
                                activate = false; // Can visit but can't pass
                            }
                            break;
                        case MapLoader.TileTypes.powerPill:
                            break;
                        case MapLoader.TileTypes.rootOver:
                            break;
                        case MapLoader.TileTypes.launchPad:
                            break;
                        case MapLoader.TileTypes.verticalWallSlit:
                            if (t.direction.x != 0 && currentPowerUpState != PowerUpState.powerPill)
                            {
                                activate = false;
                            }
                            break;
                        case MapLoader.TileTypes.horizontalWallSlit:
                            if (t.direction.y != 0 && currentPowerUpState != PowerUpState.powerPill)
                            {
                                activate = false;
                            }
                            break;
                        case MapLoader.TileTypes.iceBlock:
                            if (currentPowerUpState != PowerUpState.powerPill)
                            {
                                activate = false;
                            }
                            break;
                    }
                }
                // No Need for star checks

                if (!shouldAble)
                {
                    // If I know we cant go, break
                    break;
                }
                // Have a spot been before?
                if (walkedAreas[(int)newLocation.x, (int)newLocation.y] && rootOverPower <= 0)
                {
                    shouldAble = false;
                }
                break;
            }

            if (shouldAble && activate)
            {
                // Only points marked Important count. When none of them can be used, the undo hint
                // is shown.
                if (t.Important)
                {
                    availableUndos++;
                }
                t.ShowSelf(activate);
            }
            else
            {
                t.HideSelf();
            }
        }
        if(!loadNextLevel)
        {
            undoHintAnimator.SetBool("Show", availableUndos == 0);
        }
    }
    #endregion

    #region GameController
    /// <summary>
    /// Fires startLevel. On the first run only, it waits for the title animation, binds
    /// currentPlayer and undoLine, and runs Move(0, 0) to push the base snapshot. Every run then
    /// clears the visited flags except the start (2,7), waits briefly and starts MoveUpdate.
    /// </summary>
    private IEnumerator MoveSetup()
    {
        startLevel.Invoke();
        if (firstRun)
        {
            yield return new WaitForSeconds(1.5f); // This is for the end of the title's animation

            firstRun = false;
            currentPlayer = this;

            undoLine = gameObject.GetComponentInParent<UndoLine>();
            gameObject.GetComponentInParent<LineRenderer>().enabled = true;

            yield return StartCoroutine(Move(0, 0));
        }
        walkedAreas = new bool[5, 8];
        walkedAreas[2, 7] = true;

        HideAllTouchPoints();
        yield return new WaitForSeconds(0.5f);
        stayOn = true;
        StartCoroutine(MoveUpdate());
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Z))
        {
            UndoButton();
        }
    }


    /// <summary>
    /// Polls input once per frame while stayOn is true. Held arrow keys repeat moves, and each Move
    /// is awaited before the next key check. When the root has grown below local y -6 after the
    /// exit step and no undo is pending, it shows stars and stops.
    /// </summary>
    private IEnumerator MoveUpdate()
    {
        ShowTouchPoints();
        while (stayOn)
        {
            if(transform.localPosition.y <= -6f && loadNextLevel && !RootGrowing)
            {
                // Canvas is now gone
                // It arrives at -6.464409 y val when garpunted for a second
                loadNextLevel = false;
                // A pending undo keeps play going instead of showing stars. Resume uses this to
                // let the player take back the finishing move.
                if(NumUndo == 0)
                {
                    RootOverPower = 0;
                    showStars.Invoke();
                    stayOn = false;
                    // stayOn is now false, so continue ends the loop without waiting another
                    // frame.
                    continue;
                }
            }
            yield return null; // Dont Skip Frame.  We don't want to dispatch to many clicks
            if (!RootGrowing)
            {
                // Touch Based, see TouchPoint for mobile logic to find out how that works.
                if (Input.GetKey(KeyCode.UpArrow))
                {
                    yield return StartCoroutine(Move(0, 1));
                }
                else if (Input.GetKey(KeyCode.DownArrow))
                {
                    yield return StartCoroutine(Move(0, -1));
                }
                else if (Input.GetKey(KeyCode.LeftArrow))
                {
                    yield return StartCoroutine(Move(-1, 0));
                }
                else if (Input.GetKey(KeyCode.RightArrow))
                {
                    yield return StartCoroutine(Move(1, 0));
                }
            }
        }
    }


    #endregion
}
