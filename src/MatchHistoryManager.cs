/*
 * Keeps the last MAX_MATCHES match JSON strings in a PlayerPrefs ring buffer. The head slot,
 * stored under LOOPED_INDEX_KEY, moves back one slot on each put and always holds the newest
 * entry.
 */
using UnityEngine;

public class MatchHistoryManager 
{
	static string LOOPED_INDEX_KEY = "looped_index_key";
	static string MATCH_HISTORY_KEY_PREFIX = "match_history_";

	public static int MAX_MATCHES = 5;

	static int loopedIndex;

	public static string GetMatchJSON(int number)
	{
		if(number >= MAX_MATCHES || number < 0)
		{
			return "";
		}
		loopedIndex = PlayerPrefs.GetInt (LOOPED_INDEX_KEY, 0);
		// Position 0 is the newest entry: with head 3, number 0 reads slot 3 and number 2 reads
		// slot 0. Empty slots and out-of-range numbers give an empty string.
		string realNumber = ((number + loopedIndex)%MAX_MATCHES).ToString();

		string json = PlayerPrefs.GetString(MATCH_HISTORY_KEY_PREFIX + realNumber, "");
		return json;
	}	

	public static void PutNewMatchJSON(string json)
	{
		loopedIndex = PlayerPrefs.GetInt (LOOPED_INDEX_KEY, 0);
		loopedIndex--;
		if(loopedIndex < 0)
		{
			loopedIndex += MAX_MATCHES;
		}
		PlayerPrefs.SetString(MATCH_HISTORY_KEY_PREFIX + loopedIndex.ToString(), json);
		PlayerPrefs.SetInt (LOOPED_INDEX_KEY, loopedIndex);
	}

	public static string DebugPrintKeyOrder()
	{
		return "Head index: " + loopedIndex.ToString() + "data: " + PlayerPrefs.GetString (MATCH_HISTORY_KEY_PREFIX + loopedIndex.ToString (), "DEFAULTED <NOT FOUND>");
	}

}
