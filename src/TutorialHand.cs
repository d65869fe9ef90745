using UnityEngine;

/// <summary>
/// Animation for the _Tutorial scene. This scene is a demonstration custom maid for the team brought in to test
/// the game. This mocks a player interacting with the game the first time.
/// </summary>
public class TutorialHand : MonoBehaviour
{
    /// <summary>
    /// Called by animation events - named for what number push of the direction context it is, so we can know when the first move
    /// is volunteered, etc.
    /// </summary>
    /// <param name="i"></param>
    public void MovePlayer(int i)
    {
        //moves the tree in each direction even if it looks like the Hand is pointing at a different direction, see tsuchinoko tutorial board.
        switch(i)
        {
            case 1:
                growtoward.currentPlayer.StartCoroutine(growtoward.currentPlayer.ManualMove(0, -1, 1));
                break;
            case 2:
                growtoward.currentPlayer.StartCoroutine(growtoward.currentPlayer.ManualMove(1, 0, 2));
                break;
            case 3:
                growtoward.currentPlayer.StartCoroutine(growtoward.currentPlayer.ManualMove(0, 1, 1));
                break;
            case 4:
                growtoward.currentPlayer.StartCoroutine(growtoward.currentPlayer.ManualMove(-1, 0, 1));
                break;
            default:
            break;
            //Important for game mechanics - forgetting to call this event right, calls the wrong animation
            //can cause the demo to fail.
        }
    }

    public void UndoPlayer()
    {
        growtoward.currentPlayer.UndoButton();
    }

    public void ActivatePlayer()
    {
        growtoward.currentPlayer.Reset();
    }
}
