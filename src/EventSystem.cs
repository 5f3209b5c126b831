/*
 * Declares the game event kinds and the callback interface that receivers implement.
 */
using UnityEngine;

public enum GAME_EVENT
{
    GameStarted,
    LevelComplete,
    GameLost,
    GamePaused,
    TracksPlaying,
}

public interface IGameEventReceiver
{
    void OnGameEvent(GAME_EVENT gameEvent, object args);
}
