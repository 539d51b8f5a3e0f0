/*
 * Loads the scene named by mainSceneName on start, and quits the application on quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleController : MonoBehaviour
{
    [SerializeField] private string mainSceneName = "MainScene";

    public void StartGame()
    {
        SceneManager.LoadScene(mainSceneName);
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
