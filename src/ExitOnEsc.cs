/*
 * Toggles a pause window with Escape, freezing time through Time.timeScale and publishing
 * GamePaused so other receivers can react, while the TracksPlaying event decides whether the
 * window may be opened.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ExitOnEsc : BaseBehaviour, IGameEventReceiver
{
    [SerializeField]
    private GameObject exitWindow;

    // Reference manager script attached to scene controller
    GameEvents gameEvents;

    bool tracksPlaying;

    void IGameEventReceiver.OnGameEvent(GAME_EVENT gameEvent, object args)
    {
        switch (gameEvent)
        {
            case GAME_EVENT.TracksPlaying:
                {
                    onTracksPlaying((bool)args);
                    break;
                }
        }
    }

    // Called once on script load
    void Awake()
    {
        ReferenceManager.GetBehaviours(ref gameEvents);
        if (exitWindow == null) LogError("Exit window not set!");

        gameEvents.Subscribe(GAME_EVENT.TracksPlaying, this);
    }

    // Called every frame
    void Update()
    {
        // While tracks play, Escape is ignored unless the window is already open, so the window
        // can still be closed but not opened.
        if (tracksPlaying && !exitWindow.activeSelf) return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            exitWindow.SetActive(!exitWindow.activeSelf);

            // The time scale follows the window's new state, so an open window gives 0 and a
            // closed one gives 1, and the published flag is derived from it.
            Time.timeScale = exitWindow.activeSelf ? 0 : 1;
            gameEvents.Publish(GAME_EVENT.GamePaused, Time.timeScale == 0f);
        }
    }

    public void OnResume()
    {
        exitWindow.SetActive(false);
        Time.timeScale = 1f;
        gameEvents.Publish(GAME_EVENT.GamePaused, false);
    }

    public void OnExitToMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    void onTracksPlaying(bool tracksPlaying)
    {
        this.tracksPlaying = tracksPlaying;
    }
}
