/*
 * Lazily created singleton counting what happened in this run of the app: levels completed,
 * hints used, and the minutes since it was first asked for.
 */
using UnityEngine;

public class SessionManager
{
	private SessionManager() { }
	static SessionManager instance = null;

	public int levelsCompleted;
	public int hintsUsed;
	float startTime;

	public static SessionManager GetInstance()
	{
		if (instance == null)
		{
			instance = new SessionManager();
			instance.startTime = Time.time;
		}
		return instance;
	}

	public void CompleteLevel()
	{
		levelsCompleted++;
	}

	public void UseHint()
	{
		hintsUsed++;
	}

	public int GetHintsUsed()
	{
		return hintsUsed;
	}

	public int GetLevelsCompleted()
	{
		return levelsCompleted;
	}

	public int GetSessionMinutes()
	{
		return (int)((Time.time - startTime) / 60);
	}
}
