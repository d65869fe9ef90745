using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Deletes all save data and quits once the button is held for five seconds; letting go early
/// cancels it.
/// </summary>
public class DeleteProgressButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    //5 seconds holding it down until save data deletion and quiting
    float startTime = 5f;
    bool HeldDown;
    //text showing the countdown until the delete
    public Text countDown;
    //used to set the delete text back to normal if the pointer is let go of
    string countDownOriginalText;
    string Finished = "Deleted";

    void Start()
    {
        //sets the countdown text normal
        countDownOriginalText = countDown.text;
    }
    //are we holding down the button
    public void OnPointerDown(PointerEventData eventData)
    {
        //holding
        HeldDown = true;
        //change text
        StartCoroutine(HoldingButtonDown());
    }

    // holding up the mouse or touch
    public void OnPointerUp(PointerEventData eventData)
    {
        //released
        HeldDown = false;
        //set text value
        countDown.text = countDownOriginalText;
    }

    //isnt let go of the button
    IEnumerator HoldingButtonDown()
    {
        //timer
        float timer = startTime;

        //still helding and not at time yet
        while (HeldDown && timer > 0)
        {
            //count down
            timer -= Time.deltaTime;

            //display seconds left
            countDown.text = Mathf.CeilToInt(timer).ToString();

            //did timer reach zero
            if (timer <= 0)
            {
                //if so , delete and then leave app
                countDown.text = Finished;
                // Only reached while still held, so letting go before zero never deletes anything.
                SaveData.DeleteSave();
                // Application.Quit does nothing in the editor, so there the screen stays on the
                // "Deleted" text.
                Application.Quit();
                yield break;
            }

            // A new press starts another coroutine, so a quick release and press can leave two
            // countdowns running.
            yield return null;
        }


    }
}
