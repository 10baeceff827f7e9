/*
 * Holds one two-player match: its players, per-round times, progress and the rounds decoded from a
 * comma-separated word string. CreateMatches parses a server JSON list into matches. It fills each
 * match from its fields, decodes the rounds through AddRounds and CreateRounds, and caches a
 * hand-built JSON copy in json, which UpdateJSON rebuilds after local changes. Turn and score
 * queries compare AWSManager.Instance.UserID with the two player IDs. GetHintsMultiplayer turns
 * three tuning strings, which the server can override, into a hint count for a word.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class MultiplayerMatch {
	public string player1Id;
	public string player2Id;
	public string myID;

	public int roundNum = 1;
	/// <summary>
	/// A score of -1 marks a round not yet played; the overall-time methods count it as 0.
	/// </summary>
	public int player1Score1 = -1;
	public int player1Score2 = -1;
	public int player1Score3 = -1;
	public int player2Score1 = -1;
	public int player2Score2 = -1;
	public int player2Score3 = -1;
	public bool playedRound;
	public bool viewedResult;
	public string matchID;
	public int startTime;
	public string puzzleWords;
	public string player1Name = "Player 1";
	public string player2Name = "Player 2";
	public List<Round> rounds = new List<Round>();
	public bool player1HasViewed = false;
	public bool player2HasViewed = false;
	public string json;
	public bool isHistory = false;
	/// <summary>
	/// One digit string per word count (two, three, then four words), read by _GetHintsHelper with
	/// the word length as the index.
	/// </summary>
	public string multiplayerDifficulty = "0000001122334445,000000011223334445,00000000011223334445";
	/// <summary>
	/// Two level thresholds. Levels up to the first get one extra hint, and levels above the second
	/// plus the rubber-band count get one fewer.
	/// </summary>
	public string multiplayerDifficultyTiers = "5,7";
	/// <summary>
	/// Extra hints by how far the player trails, indexed by pointsBehind - mLvlNum + 1 and clamped
	/// to the last entry.
	/// </summary>
	public string rubberBandStartHints = "0,0,0,0,1,1,2";


	public bool IsPlayer1() {
		return AWSManager.Instance.UserID.Equals(player1Id);
	}

	/// <summary>
	/// Player 1 moves on even round numbers and player 2 on odd ones, so with roundNum starting at
	/// 1, player 2 plays first; no one has a turn once the game is over.
	/// </summary>
	public bool IsMyTurn() {
		return !IsGameOver() && 
			(
				(AWSManager.Instance.UserID.Equals(player1Id) && roundNum % 2 == 0)
				|| (AWSManager.Instance.UserID.Equals(player2Id) && roundNum % 2 != 0));
	}

	public int GetMyScoreRound1() {
		if(IsPlayer1())
			return player1Score1;
		else
			return player2Score1;
	}
	public int GetMyScoreRound2() {
		if(IsPlayer1())
			return player1Score2;
		else
			return player2Score2;
	}
	public int GetMyScoreRound3() {
		if(IsPlayer1())
			return player1Score3;
		else
			return player2Score3;
	}

	/// <summary>
	/// Unplayed rounds (-1) are clamped to 0, so scores 30, -1, -1 give 30.
	/// </summary>
	public int GetPlayer1OverallTime() {
		return Mathf.Max(0, player1Score1) + Mathf.Max(player1Score2, 0) + Mathf.Max(player1Score3, 0);
	}
	public int GetPlayer2OverallTime() {
		return Mathf.Max(0, player2Score1) + Mathf.Max(player2Score2, 0) + Mathf.Max(player2Score3, 0);
	}

	/// <summary>
	/// Either player having viewed the result ends the match, as does reaching round 6.
	/// </summary>
	public bool IsGameOver() {
			return roundNum == 6 || player1HasViewed || player2HasViewed;
	}

	public string GetOtherID() {
		if(AWSManager.Instance.UserID.Equals(player1Id))
			return player2Id;
		else
			return player1Id;
	}

	/// <summary>
	/// Keeps the raw string in puzzleWords so UpdateJSON can write it back.
	/// </summary>
	public void AddRounds(string words) {
		rounds = CreateRounds(words);
		puzzleWords = words;
	}

	private static List<Round> CreateRounds(string words) {
		List<Round> r = new List<Round>();

		// Rounds are comma-separated and each round's fields space-separated, and the list
		// position sets roundNum. A missing field or a non-numeric intersection throws, which
		// CreateMatches catches.
		List<string> ws = new List<string>(words.Split(","[0]));
		for(var i = 0; i < ws.Count; i++)
		{
			Round round = new Round();
			List<string> st = new List<string>(ws[i].Split(" "[0]));

			// Three-word layout: theme, three words, four intersection indexes and an H flag
			// making word1 horizontal, with any other flag making it vertical. Underscores in the
			// theme become spaces.
			if(st[0] == "3") {
				round.theme = st[1].Replace("_", " ");
				round.word1 = st[2];
				round.word2 = st[3];
				round.word3 = st[4];
				round.word4 = " ";

				round.word1Intersection1 = int.Parse(st[5]);
				round.word1Intersection2 = int.Parse(st[6]);

				round.word2Intersection = int.Parse(st[7]);
				round.word3Intersection = int.Parse(st[8]);

				string horz = st[9];
				if(horz == "H")
				{
					round.word1IsHorizontal = true;
				}
				else
				{
					round.word1IsHorizontal = false;
				}

				round.is2Word = false;
				round.numWords = 3;
				round.roundNum = 1 + i;
			}
			else if(st[0] == "4") {
				// Four-word layout: field 10 is skipped, and fields 11 and 12 give varIntersection
				// and word4Intersection. The intersection fields come in a different order than in
				// the three-word layout.
				round.theme = st[1].Replace("_", " ");
				round.word1 = st[2];
				round.word2 = st[3];
				round.word3 = st[4];
				round.word4 = st[5];

				round.word1Intersection1 = int.Parse(st[6]);
				round.word2Intersection = int.Parse(st[7]);
				round.word1Intersection2 = int.Parse(st[8]);
				round.word3Intersection = int.Parse(st[9]);

				round.varIntersection = int.Parse(st[11]);
				round.word4Intersection = int.Parse(st[12]);

				round.is2Word = false;
				round.numWords = 4;
				round.roundNum = 1 + i;
			}
			else
			{
				// Any other first field means a two-word round: theme, two words and an
				// intersection kept as a string. Round's defaults already mark it as two-word.
				string theme = st[0].Replace("_", " ");
				string word1 = st[1];
				string word2 = st[2];
				round.intersection = st[3];
				round.roundNum = 1 + i;

				round.word1 = word1;
				round.word2 = word2;
				round.theme = theme;
			}

			r.Add(round);
		}

		return r;
	}

	public static List<MultiplayerMatch> CreateMatches(string jsonString) {
		JSONNode matches = JSON.Parse(jsonString);
		List<MultiplayerMatch> ms = new List<MultiplayerMatch>();
		// A failure in any match stops the loop. Matches already added are returned, the failing
		// and later ones are dropped, and an analytics Error event is sent instead of rethrowing.
		try{
			for(int j = 0; j < matches["matches"].Count; j++) {
				MultiplayerMatch m = new MultiplayerMatch();
				m.player1Id = matches["matches"][j]["player1Id"].Value;
				m.player2Id = matches["matches"][j]["player2Id"].Value;

				m.player1Name = matches["matches"][j]["player1Name"].Value;
				m.player2Name = matches["matches"][j]["player2Name"].Value;
				m.matchID = matches["matches"][j]["matchId"].Value;
				Debug.Log("create match - id: " + m.matchID);
				m.startTime = matches["matches"][j]["startTime"].AsInt;
				m.roundNum = matches["matches"][j]["roundNum"].AsInt;

				m.player1HasViewed = matches["matches"][j]["player1HasViewed"].AsBool;
				m.player2HasViewed = matches["matches"][j]["player2HasViewed"].AsBool;

				string words = matches["matches"][j]["words"].Value;
				m.AddRounds(words);

				// The null checks leave the -1 default in place for scores the server did not
				// send.
				if(matches["matches"][j]["player1Score1"] != null)
					m.player1Score1 = matches["matches"][j]["player1Score1"].AsInt;
				if(matches["matches"][j]["player1Score2"] != null)
					m.player1Score2 = matches["matches"][j]["player1Score2"].AsInt;
				if(matches["matches"][j]["player1Score3"] != null)
					m.player1Score3 = matches["matches"][j]["player1Score3"].AsInt;
				if(matches["matches"][j]["player2Score1"] != null)
					m.player2Score1 = matches["matches"][j]["player2Score1"].AsInt;
				if(matches["matches"][j]["player2Score2"] != null)
					m.player2Score2 = matches["matches"][j]["player2Score2"].AsInt;
				if(matches["matches"][j]["player2Score3"] != null)
					m.player2Score3 = matches["matches"][j]["player2Score3"].AsInt;

				if(matches["matches"][j] != null) {
					// The cached copy holds IDs, scores, round, start time, viewed flags and
					// words, but not names or difficulty settings, and it is built before those
					// settings are read.
					m.json = 
						"{" + "\"player1HasViewed\": " + m.player1HasViewed.ToString() + 
						", \"startTime\": " + m.startTime.ToString()+
						", \"player2Id\": \"" + m.player2Id+ "\"" + 
						",  \"player1Score1\": " + m.player1Score1.ToString() + 
						",  \"player1Score2\": " + m.player1Score2.ToString() + 
						",  \"player1Score3\": " + m.player1Score3.ToString() + 
						",  \"player2Score1\": " + m.player2Score1.ToString() + 
						",  \"player2Score2\": " + m.player2Score2.ToString() + 
						",  \"player2Score3\": " + m.player2Score3.ToString() + 
						", \"matchId\": \"" + m.matchID + "\"" +
						", \"roundNum\": " + m.roundNum.ToString() + 
						", \"player1Id\": \"" + m.player1Id + "\"" +
						", \"words\": \"" + words + "\"" +
						", \"player2HasViewed\": " + m.player2HasViewed.ToString() +
						"}";

				}

				// Server values replace the tuning defaults only when present.
				if(matches["matches"][j]["multiplayerDifficulty"] != null)
					m.multiplayerDifficulty = matches["matches"][j]["multiplayerDifficulty"].Value;

				if(matches["matches"][j]["multiplayerDifficultyTiers"] != null)
					m.multiplayerDifficultyTiers = matches["matches"][j]["multiplayerDifficultyTiers"].Value;

				if(matches["matches"][j]["rubberBandStartHints"] != null)
					m.rubberBandStartHints = matches["matches"][j]["rubberBandStartHints"].Value;

				ms.Add(m);
			
		}
		}catch {
			UnityEngine.Analytics.Analytics.CustomEvent("Error", new Dictionary<string, object>(){ {"Message", "CreateMatchesError"}});
		}

		return ms;
	}

	/// <summary>
	/// Reads the digit at index len of one difficulty string. A len past the end uses the last
	/// digit, and a len of zero or less gives 0. With the default first string, len 8 gives 2 and
	/// len 20 gives 5.
	/// </summary>
	private int _GetHintsHelper(string difficulty, int len) {
		if(difficulty.Length == 0)
			return 0;

		if(len > (difficulty.Length - 1))
			return int.Parse(char.ToString(difficulty[difficulty.Length - 1]));

		if(len <= 0)
			return 0;
		else
			return int.Parse(char.ToString(difficulty [len]));

	}

	public int GetHintsMultiplayer(int len, int numWords, int mLvlNum, int pointsBehind) {
		List<string> ms = new List<string>(multiplayerDifficulty.Split(","[0]));

		// numWords 2, 3 and 4 pick the first, second and third difficulty string; with no matching
		// string the base is 1.
		int baseIntersectionHints = (numWords - 2 >= 0 && ms.Count > (numWords - 2)) ? _GetHintsHelper(ms[numWords - 2], len) : 1;
		int newPointsBehind = 0;

		// Rubber band: trailing by more than the level number minus one adds hints from
		// rubberBandStartHints.
		if(pointsBehind - mLvlNum + 1 > 0) {
			//RUB BAND START HINTS:
			List<string> rStartHints = new List<string>(rubberBandStartHints.Split(","[0]));
			if(rStartHints.Count > 0) {
				if((pointsBehind - mLvlNum + 1) >= rStartHints.Count) {
					int outVal = 0;
					bool didParse = int.TryParse(rStartHints[rStartHints.Count-1], out outVal);
					if(didParse) {
						baseIntersectionHints+=outVal;
					}
				} else {
					int outVal = 0;
					bool didParse = int.TryParse(rStartHints[pointsBehind - mLvlNum + 1], out outVal);
					if(didParse) {
						baseIntersectionHints+=outVal;
					}
				}

				// newPointsBehind counts the positive entries at indexes up to pointsBehind, plus
				// how far pointsBehind runs past the list. It raises the level at which the
				// hard-tier penalty applies.
				newPointsBehind=0;
				for(int i = 0; i < rStartHints.Count; i++) {
					if(i <= pointsBehind) {
						int outVal = 0;
						bool didParse = int.TryParse(rStartHints[i], out outVal);
						if(didParse) {
							if(outVal > 0)
								newPointsBehind++;
						}
					}
				}

				if(rStartHints.Count-1 < pointsBehind)
					newPointsBehind += (pointsBehind - rStartHints.Count + 1);
			}
			//END RUB BAND START HINTS
		}



		List<string> mDTiers = new List<string>(multiplayerDifficultyTiers.Split(","[0]));
		if(mDTiers.Count >= 2) {
			int easyToMedium = 0;
			int outVal = 0;
			bool didParseEasy = int.TryParse(mDTiers[0], out outVal);
			if(didParseEasy) {
				easyToMedium = outVal;
			}

			int mediumToHard = 0;
			outVal = 0;
			bool didParseHard = int.TryParse(mDTiers[1], out outVal);
			if(didParseHard) {
				mediumToHard = outVal;
			}

			// The tier adjustment applies only if both thresholds parse.
			if(didParseEasy && didParseHard) {
				if(mLvlNum <= easyToMedium) {
					baseIntersectionHints +=1;
				} else {
					if(mLvlNum > mediumToHard + newPointsBehind) {
						baseIntersectionHints -=1;
					}
				}
			}
		}

		// Take the defaults with len 8, numWords 2, mLvlNum 3 and pointsBehind 6. The base is 2,
		// trailing by 4 adds entry 4 (1) for 3, then level 3 ≤ 5 adds 1, returning 4. The result
		// is not clamped, so a base of 0 with the penalty gives -1.
		return baseIntersectionHints;
	}

	/// <summary>
	/// Call after changing scores, the round or the viewed flags so json matches the fields. It
	/// writes puzzleWords, which AddRounds sets.
	/// </summary>
	public void UpdateJSON() {
		MultiplayerMatch m = this;
		m.json = 
			"{" + "\"player1HasViewed\": " + m.player1HasViewed.ToString() + 
			", \"startTime\": " + m.startTime.ToString()+
			", \"player2Id\": \"" + m.player2Id+ "\"" + 
			",  \"player1Score1\": " + m.player1Score1.ToString() + 
			",  \"player1Score2\": " + m.player1Score2.ToString() + 
			",  \"player1Score3\": " + m.player1Score3.ToString() + 
			",  \"player2Score1\": " + m.player2Score1.ToString() + 
			",  \"player2Score2\": " + m.player2Score2.ToString() + 
			",  \"player2Score3\": " + m.player2Score3.ToString() + 
			", \"matchId\": \"" + m.matchID + "\"" +
			", \"roundNum\": " + m.roundNum.ToString() + 
			", \"player1Id\": \"" + m.player1Id + "\"" +
			", \"words\": \"" + m.puzzleWords + "\"" +
			", \"player2HasViewed\": " + m.player2HasViewed.ToString() +
			"}";
	}
}
