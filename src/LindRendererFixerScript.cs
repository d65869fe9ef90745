/*
 * Normalize shifts every point of lineParent so its first point lands on the origin; MoveChildren
 * subtracts moveBy from every point of each child LineRenderer other than lineParent.
 */
using UnityEngine;

public class LindRendererFixerScript : MonoBehaviour
{
    public LineRenderer lineParent;
    public Vector3 moveBy;

    public void Normalize()
    {
        if (lineParent == null)
            return;
        // Read once before the loop, because point 0 itself becomes zero on the first pass.
        Vector3 firstPosition = lineParent.GetPosition(0);
        for (int i = 0; i < lineParent.positionCount; i++)
        {
            Vector3 currentPosition = lineParent.GetPosition(i);
            currentPosition = currentPosition - firstPosition;
            lineParent.SetPosition(i, currentPosition);
        }
    }

    public void MoveChildren()
    {
        foreach(LineRenderer line in gameObject.GetComponentsInChildren<LineRenderer>())
        {
            if (line == lineParent)
                continue;

            for (int i = 0; i < line.positionCount; i++)
            {
                line.SetPosition(i, line.GetPosition(i) - moveBy);
            }
        }
    }
}
