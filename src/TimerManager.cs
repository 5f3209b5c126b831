/*
 * Counts down a game timer once per second and shows it as mm:ss, adding bonus time on each
 * LevelComplete event. When the timer reaches zero it shows the lose screen and publishes GameLost
 * with the seconds survived. Start launches the _Tick coroutine, which owns the countdown, and
 * onLevelComplete only raises timeLeft, which the loop sees on its next check.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TimerManager : BaseBehaviour, IGameEventReceiver
{
    [SerializeField]
    private Text timerLabel;

    [SerializeField]
    private GameObject loseScreen;

    [SerializeField]
    private Text loseLabel;

    // The time used at the start of the game
    [SerializeField]
    private int startingTime = 90;

    // The amount of time that will be added to the timer on a successful level
    [SerializeField]
    private int timeGainPerSuccess = 10;

    // Reference manager attached to scene controller
    GameEvents gameEvents;

    int timeLeft;
    int totalTimeLasted;

    void IGameEventReceiver.OnGameEvent(GAME_EVENT gameEvent, object args)
    {
        switch (gameEvent)
        {
            case GAME_EVENT.LevelComplete:
                {
                    onLevelComplete();
                    break;
                }
        }
    }

    // Called once on script load
    void Awake()
    {
        ReferenceManager.GetBehaviours(ref gameEvents);
        if (timerLabel == null) LogError("Timer label not set!");
        if (loseScreen == null) LogError("Lose screen not set!");
        if (loseLabel == null) LogError("Lose label not set!");

        gameEvents.Subscribe(GAME_EVENT.LevelComplete, this);
    }

    // Called before first frame
    void Start()
    {
        startGame();
    }

    void onLevelComplete()
    {
        // Increase timer
        timeLeft += timeGainPerSuccess;
    }

    void startGame()
    {
        StartCoroutine(_Tick());
    }

    public void OnExitToMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    IEnumerator _Tick()
    {
        totalTimeLasted = 0;
        // Each run of the coroutine starts from startingTime with the lasted count at zero.
        timeLeft = startingTime;
        updateTimerLabel();

        // Decrease timer each second
        while (timeLeft > 0)
        {
            // WaitForSeconds runs on scaled time, so the countdown stops while the pause window
            // holds Time.timeScale at 0.
            yield return new WaitForSeconds(1);
            timeLeft -= 1;
            totalTimeLasted += 1;
            updateTimerLabel();
        }

        // Notify lose
        displayLoseScreen();
        // The argument is the int total of seconds counted, not the time remaining.
        gameEvents.Publish(GAME_EVENT.GameLost, totalTimeLasted);
    }

    void updateTimerLabel()
    {
        // Integer division splits the seconds, so 90 gives 1 minute and 30 seconds, shown as
        // "01:30", and 5 gives "00:05".
        int minutes = timeLeft / 60;
        int seconds = timeLeft - minutes * 60;

        string minutesText = minutes.ToString();
        if (minutes < 10)
        {
            minutesText = "0" + minutesText;
        }

        string secondsText = seconds.ToString();
        if (seconds < 10)
        {
            secondsText = "0" + secondsText;
        }

        timerLabel.text = string.Format("{0}:{1}", minutesText, secondsText);
    }

    void displayLoseScreen()
    {
        loseScreen.SetActive(true);
        loseLabel.text = string.Format("You have run out of time\n\nYou lasted {0} seconds", totalTimeLasted);
    }
}
