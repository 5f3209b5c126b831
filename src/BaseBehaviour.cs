/*
 * Gives derived behaviours logging helpers that format the message with its arguments and prefix
 * it with the runtime class name.
 */
using UnityEngine;

public class BaseBehaviour : MonoBehaviour 
{
	public void Log(string message, params object[] args)
	{
		// GetType returns the derived class, so a call from TrackPlayer logs as "TrackPlayer -
		// text".
		string classMessage = string.Format("{0} - {1}", GetType().Name, string.Format(message, args));
		Debug.Log(classMessage);
	}

	public void LogWarning(string message, params object[] args)
	{
		string classMessage = string.Format("{0} - {1}", GetType().Name, string.Format(message, args));
		Debug.LogWarning(classMessage);
	}

	public void LogError(string message, params object[] args)
	{
		string classMessage = string.Format("{0} - {1}", GetType().Name, string.Format(message, args));
		Debug.LogError(classMessage);
	}

}
