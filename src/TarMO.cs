/*
 * Map object that sets its alive flag back to true whenever hidden.
 */
using PowerEffects;

public class TarMO : MapObject
{

    protected override void HideAfter()
    {
        alive = true;
    }

    protected override void ShowAfter()
    {
    }

    
}
