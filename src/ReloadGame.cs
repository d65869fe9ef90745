/*
 * Reload restarts by loading the scene at build index 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class ReloadGame : MonoBehaviour
{

    public void Reload()
    {
        SceneManager.LoadScene(0);
        return;
    }
}
