using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// We don't work in arbitrary screen cordnates. There is are points to buttons with seperate colliders.
/// </summary>
/// 

[RequireComponent(typeof(BoxCollider2D))]
public class TouchPoint : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler
{
    // Directional buttons are shown or hidden - they also animate in the direction / out the direction they are clicked.
    [SerializeField]
    bool showing = false;

    public Vector3 direction;
    Animator animator;

    /*
     * Unity has different touch events. This code handles different
     * circumstances where touch events have fired per platform.
     */
    BoxCollider2D buttonCollider;

    public UnityEvent onClick;

    public bool Important;

    bool hasAnimator;

    /* check button is working */
    void Start()
    {
        buttonCollider = GetComponent<BoxCollider2D>();
        animator = GetComponent<Animator>();

        hasAnimator = animator != null;
    }

    public void HideSelf()
    {
        if (showing)
        {
            // The collider is turned off while hidden, so the button cannot be pressed until
            // ShowSelf runs.
            buttonCollider.enabled = false;
            if(hasAnimator)
            {
                animator.SetBool("Showing", false);
                animator.SetTrigger("Hide");
            }
                
            showing = false;
        }
    }

    /* If the button is not showing, the button can become interactive. When the TouchPoints are interactive 
     * they will animate in a certain direction to guide the player where to press.
     */
    public void ShowSelf(bool playAnim = false)
    {
        if (!showing)
        {
            buttonCollider.enabled = true;
            if (hasAnimator && playAnim)
            {
                animator.SetBool("Showing", true);
            }
                
            showing = true;
        }
    }

    /// <summary>
    /// Fires the click event on pointer down unless the level is being edited.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (!MapLoader.CurrentMapLoader.editedLevel)
        {
            onClick.Invoke();
        }
    }

    /// <summary>
    /// Left out of the declared handler interfaces, so a tap fires the event once, on pointer down.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!MapLoader.CurrentMapLoader.editedLevel)
        {
            onClick.Invoke();
        }
    }

    /// <summary>
    /// Not in the declared handler interfaces, so the event system never calls this itself.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (!MapLoader.CurrentMapLoader.editedLevel)
        {
            onClick.Invoke();
        }
    }

    /// <summary>
    /// A mouse entering the button only counts while the left button is held down.
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Mouse pointers have negative ids in Unity's event system, and -1 is the left button. A
        // hover without the left button held is ignored, while drags and touches pass through.
        if (eventData.pointerId == -1 && !Input.GetMouseButton(0))
        {
            return;
        }

        if (!MapLoader.CurrentMapLoader.editedLevel)
        {
            onClick.Invoke();
        }
    }
}
