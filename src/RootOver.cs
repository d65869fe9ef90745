/*
 * Map object whose hide and show hooks add nothing.
 */
using PowerEffects;

public class RootOver : MapObject
{


    protected override void HideAfter()
    {
       
    }

    protected override void ShowAfter()
    {
       
    }

}
