/*
 * Caches one match's id, timer and round number in static fields mirrored to PlayerPrefs. Each
 * setter updates both the field and PlayerPrefs, while only LoadFastData fills the fields from
 * PlayerPrefs. Until LoadFastData or a setter runs, the getters return null and zeros.
 */
using UnityEngine;
using System.Collections;


public class MultiplayerCachedRoundState {
	
    static string matchIdKey = "CachedRound_MatchId";
    static string timerKey = "CachedRound_Timer";
    static string roundNumKey = "CachedRound_RoundNum";
    static string jsonFullDataKey = "CachedRound_JSONFullData";
    
    static string matchId;
    static int timer;
    static int roundNum;
    
    private struct CachedMatchState
    {
		public string matchId;
		public int timer;
		public int roundNum;
    }

    ArrayList allMatches;
    
    public static void LoadFastData() {
        // Missing keys load as "none" for the id and 0 for the timer and round.
        matchId = PlayerPrefs.GetString(matchIdKey, "none");
        timer = PlayerPrefs.GetInt(timerKey, 0);
        roundNum = PlayerPrefs.GetInt(roundNumKey, 0);        
    }

    public static void LoadFullData() {
        
    }


    public static string GetCachedMatchId() 
	{
		return matchId;
	}
    public static int GetCachedTimer() 
	{
		return timer;
	}
    public static int GetCachedRoundNum() 
	{
		Debug.Log("Got round num " + roundNum);
		return roundNum;
	}

	public static void SetRoundNum(int round)
	{
		Debug.Log("Setting round to " + round);
		roundNum = round;
		PlayerPrefs.SetInt(roundNumKey, round);
	}

	public static void SetMatchId(string id)
	{
		Debug.Log("Setting match id to " + id);
		matchId = id;
		PlayerPrefs.SetString(matchIdKey, id);
	}

	public static void SetTimer(int time)
	{
		timer = time;
		PlayerPrefs.SetInt(timerKey, time);
	}

	/// <summary>
	/// True only when id matches the cached match id exactly; a null id always gives false, and
	/// before any load the cached id is null.
	/// </summary>
	public static bool GetIsAbandoned(string id)
	{
		if (id == null) {
			return false;
		}
		Debug.Log ("Checking id " + id + "is equal to cached " + matchId);
		Debug.Log (string.Equals (id, matchId));
		return string.Equals (id, matchId);
	}

}
