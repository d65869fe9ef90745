/*
 * Retracts a LineRenderer line from its tip toward an earlier point and removes child curveDrawing
 * side roots that sprouted near the shrinking end. GetPositionCount is the index of the last
 * point, not the count. InstantStepBack cuts points at once. GrowBackwards and OneStepBack instead
 * spend a per-call distance budget, dropping whole segments shorter than what remains and then
 * moving toward the previous point by the leftover.
 */
using System.Collections.Generic;
using UnityEngine;

public class UndoLine : MonoBehaviour
{
    LineRenderer lr;
    curveDrawing cd;
    // Start is called before the first frame update
    void Start()
    {
        lr = gameObject.GetComponent<LineRenderer>();
        cd = gameObject.GetComponent<curveDrawing>();
    }

    public void changeDraw(bool value)
    {
        cd.reverseDirection = value;
    }

    /// <summary>
    /// A side root is removed once its spawn point is within 5 points of the line end, e.g. 20
    /// points and spawnPoint 16 gives 4. The line's own curve is not a side root.
    /// </summary>
    void KillOffSideRoots(bool instant = true, float speed = 0.2f)
    {
        curveDrawing[] sideBranches = gameObject.GetComponentsInChildren<curveDrawing>();
        foreach(curveDrawing cd in sideBranches)
        {
            // The loop variable shadows the cd field, so this.cd excludes the line's own curve.
            if(cd != this.cd && ((lr.positionCount-cd.spawnPoint) < 5))
            {
                // Zeroing spawnPoint stops a branch that is still fading out from matching again
                // while the line keeps 5 or more points.
                cd.spawnPoint = 0;
                if(instant)
                {
                    Destroy(cd.gameObject);
                }
                else
                {
                    cd.StartDestroySelf(speed);
                }
                
            }
        }
    }

    public int GetPositionCount
    {
        get{
                return lr.positionCount-1;
            }
    }

    public Vector3 CurrentPosition
    {
        get{
                return lr.GetPosition(GetPositionCount);
            }
    }

    /// <summary>
    /// Drops points until the last index equals DesiredPosition, killing side roots instantly for
    /// each one, then places that point. For example, 10 points (last index 9) and DesiredPosition
    /// 6 removes 3 points.
    /// </summary>
    public void InstantStepBack(int DesiredPosition, Vector3 positionInfo)
    {
            while(GetPositionCount > DesiredPosition)
            {
                KillOffSideRoots();
                lr.positionCount--;
            }
            lr.SetPosition(DesiredPosition, positionInfo);
    }

    public bool AtDesiredPosition(int DesiredPosition)
    {
        
        return (DesiredPosition == GetPositionCount);
    }

    /// <summary>
    /// Returns the removed tip points, last first. Example: a last segment of 0.3 and speed 0.5
    /// removes the tip, leaving 0.2. If the next segment is 1.0, the new tip then moves 0.2 toward
    /// its predecessor. Reaching desiredPosition snaps that point to growTo and returns early. Side
    /// roots fade at speed/Time.deltaTime.
    /// </summary>
    public List<Vector3> GrowBackwards(int desiredPosition, Vector3 positionInfo, float speed, Vector3 growTo)
    {
        List<Vector3> results = new List<Vector3>();
        if(GetPositionCount > desiredPosition)
        {
            while((Vector3.Distance(lr.GetPosition(GetPositionCount), lr.GetPosition(GetPositionCount-1)) < speed) && GetPositionCount > desiredPosition)
            {
                KillOffSideRoots(false, speed/Time.deltaTime);
                speed -= Vector3.Distance(lr.GetPosition(GetPositionCount), lr.GetPosition(GetPositionCount-1));
                results.Add(lr.GetPosition(GetPositionCount));
                lr.positionCount -= 1;
                if(GetPositionCount == desiredPosition)
                {
                    lr.SetPosition(GetPositionCount, growTo);
                    return results;
                }
            }
            Vector3 newMovingPosition = lr.GetPosition(GetPositionCount);
            Vector3 newMovingToPosition = lr.GetPosition(GetPositionCount-1);
            newMovingPosition = Vector3.MoveTowards(newMovingPosition, newMovingToPosition, speed);
            lr.SetPosition(GetPositionCount, newMovingPosition);
        }
        if(GetPositionCount == desiredPosition)
        {
            lr.SetPosition(GetPositionCount, growTo);
        }

        return results;
    }

    /// <summary>
    /// Needs at least two points. Whole segments are removed the same way as in GrowBackwards, with
    /// instant side-root removal. The new tip is only computed and returned, not written to the
    /// line.
    /// </summary>
    public Vector3 OneStepBack(float speed)
    {
            Vector3 newMovingToPosition = lr.GetPosition(lr.positionCount-2);
            Vector3 newMovingPosition = lr.GetPosition(lr.positionCount-1);
            float distanceNeeded = Vector3.Distance(newMovingToPosition, newMovingPosition);
            while(distanceNeeded < speed)
            {
                speed -= distanceNeeded;
                KillOffSideRoots();
                lr.positionCount-=1;
                newMovingPosition = newMovingToPosition;
                newMovingToPosition = lr.GetPosition(lr.positionCount-2);
                distanceNeeded = Vector3.Distance(newMovingToPosition, newMovingPosition);
            }
            Vector3 moveTo = Vector3.MoveTowards(newMovingPosition, newMovingToPosition,speed);
            return moveTo;
    }


}
