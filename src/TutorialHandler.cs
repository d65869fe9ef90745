using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TutorialHandler : MonoBehaviour
{
    public CameraMoving cm;

    public static TutorialHandler currentTutorialHandler;

    // Touch Tutorial UI - Used to Create a Hand Drawing Animation - Led to a repeat animations
    [SerializeField]
    private Animator treeAnim;

    // Start is called before the first frame update
    void Start()
    {
        currentTutorialHandler = this;

        // Only players who have not yet watched the first experience get the tutorial animation.
        if (!SaveData.FirstExperienceWatched)
        {
            this.gameObject.GetComponent<Animator>().SetTrigger("Tutorial");
        }
    }

    public void MoveCamera()
    {
        MapLoader.CurrentMapLoader.LoadLevel(0, 0);
        cm.MoveCameraToGameBoard(3f);
        // Setting this property saves the file immediately.
        SaveData.FirstExperienceWatched = true;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void FadeInUI()
    {
        UIManager.FadeInUI();
    }

    public void FadeOutUI()
    {
        UIManager.FadeOutUI();
    }

    public static void StartCinematic()
    {
        // Needs Start to have run, since currentTutorialHandler is null until then.
        currentTutorialHandler.gameObject.GetComponent<Animator>().SetTrigger("Tutorial");
        currentTutorialHandler.treeAnim.SetTrigger("Tutorial");
    }
}
