/*
 * Lazily created singleton holding the multiplayer state: the signed-in player, the friends and
 * matches the server answered, and the match being played. A match's puzzles are split into three
 * equal rounds; roundNum counts turns (player 1 plays at even values, player 2 at odd), so the
 * round being played is roundNum / 2 + 1. SetMatch starts a round at its first puzzle.
 * CompleteLevel moves to the next puzzle, or, once time is out, stores the words solved as this
 * player's score for the round, sends it to the server and passes the turn.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerController
{
	private MultiplayerController() { }
	static MultiplayerController instance = null;

	public List<Player> friends = new List<Player>();
	public List<MultiplayerMatch> Matches = new List<MultiplayerMatch>();

	public MultiplayerMatch currMatch;
	public int levelNum = 1;
	public int wordSolvedCount;
	public float startRoundTime;

	private Player me;
	private Level currLevel;

	public static MultiplayerController GetInstance()
	{
		if (instance == null)
		{
			instance = new MultiplayerController();
			instance.me = new Player();
			instance.me.Trophies = PlayerPrefs.GetInt("trophies", 0);
		}
		return instance;
	}

	/// <summary>
	/// The signed-in player, with name and ids as Facebook and Cognito know them now.
	/// </summary>
	public Player Me
	{
		get
		{
			me.Name = FBHelper.name;
			me.FbId = FBHelper.id;
			me.CogId = AWSManager.Instance.UserID;
			return me;
		}
	}

	public Player GetPlayer(string cogId)
	{
		Player self = Me;
		if (cogId == self.CogId)
			return self;

		foreach (Player p in friends)
		{
			if (p.CogId == cogId)
				return p;
		}
		return null;
	}

	public void SetMatch(MultiplayerMatch m)
	{
		currMatch = m;
		levelNum = 1;
		wordSolvedCount = 0;
		currLevel = null;
		GameManager.outOfTime = false;
	}

	public int GetNumberOfLevels()
	{
		return currMatch.rounds.Count / 3;
	}

	/// <summary>
	/// The puzzle levelNum of the round being played; the same object until levelNum or the match
	/// changes, so hints placed on it stay with it.
	/// </summary>
	public Level GetCurrLevel()
	{
		if (currLevel == null || currLevel.levelNum != levelNum)
		{
			Round r = currMatch.rounds[(currMatch.roundNum / 2) * GetNumberOfLevels() + levelNum - 1];
			currLevel = new Level();
			currLevel.levelNum = levelNum;
			currLevel.overallNum = levelNum;
			currLevel.theme = r.theme;
			currLevel.word1 = r.word1;
			currLevel.word2 = r.word2;
			currLevel.word3 = r.word3;
			currLevel.word4 = r.word4;
			currLevel.intersectingLetter = r.intersection ?? string.Empty;
			currLevel.word1Intersection1 = r.word1Intersection1;
			currLevel.word1Intersection2 = r.word1Intersection2;
			currLevel.word2Intersection = r.word2Intersection;
			currLevel.word3Intersection = r.word3Intersection;
			currLevel.word4Intersection = r.word4Intersection;
			currLevel.varIntersection = r.varIntersection;
			currLevel.is2Word = r.is2Word;
			currLevel.numWords = r.numWords;
			currLevel.word1IsHorizontal = r.word1IsHorizontal;
			currLevel.intWord = r.intWord;
			currLevel.unlocked = true;
		}
		return currLevel;
	}

	public void CompleteLevel()
	{
		if (!GameManager.outOfTime)
		{
			levelNum++;
			return;
		}

		MultiplayerMatch m = currMatch;
		int round = m.roundNum / 2 + 1;
		bool p1 = m.IsPlayer1();
		if (round == 1)
		{
			if (p1) m.player1Score1 = wordSolvedCount; else m.player2Score1 = wordSolvedCount;
		}
		else if (round == 2)
		{
			if (p1) m.player1Score2 = wordSolvedCount; else m.player2Score2 = wordSolvedCount;
		}
		else
		{
			if (p1) m.player1Score3 = wordSolvedCount; else m.player2Score3 = wordSolvedCount;
		}

		if (m.roundNum == 0)
		{
			m.player1Name = GetPlayer(m.player1Id).Name;
			m.player2Name = GetPlayer(m.player2Id).Name;
			AWSManager.Instance.DoNewMatch(m, (string error, string matchId) => {
				if (error == null)
					m.matchID = matchId;
				else
					Debug.Log("new match error: " + error);
			});
		}
		else if (round == 1)
		{
			AWSManager.Instance.DoAdvanceRounds1(m, LogAdvanceError);
		}
		else if (round == 2)
		{
			AWSManager.Instance.DoAdvanceRounds2(m, LogAdvanceError);
		}
		else
		{
			AWSManager.Instance.DoAdvanceRounds3(m, LogAdvanceError);
		}
		m.roundNum++;
	}

	void LogAdvanceError(string error)
	{
		if (error != null)
			Debug.Log("advance round error: " + error);
	}
}
