/*
 * Main menu buttons reset the time scale, load the play scene or quit the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : BaseBehaviour {
    void Awake()
    {
        Time.timeScale = 1f;
    }

    public void OnPlay()
    {
        SceneManager.LoadScene("PlayScene");
    }

    public void OnExit()
    {
        Application.Quit();
    }
}
