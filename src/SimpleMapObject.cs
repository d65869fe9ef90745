using UnityEngine;

/// <summary>
/// Map Object components that are always in their active / default state on start. Typically simple in-game objects.
/// </summary>
public class SimpleMapObject : MapObject
{
    protected override void HideAfter()
    {
        return;
    }

    protected override void ShowAfter()
    {
        return;
    }
}
