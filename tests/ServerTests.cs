/*
 * Drives the game's server-facing code (AWSManager, ServerSettings, match history and cached round
 * state) against a stub server whose whole state is the server.json file in a data folder. Most
 * tests open one Play after another on the same folder, so each run is a different signed-in user
 * or a restart, and then check both the callbacks' answers and the JSON left on disk. The calls
 * answer asynchronously: each is started, then a "wait" script line lets the host run before the
 * captured result is read. EditServer rewrites the file between calls to set up a state the calls
 * alone would not reach.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

public class ServerTests
{
	/// <summary>
	/// The identity ids that the stub gives to runs signed in as Bob and Alice, as the sign-in test
	/// checks against UserID.
	/// </summary>
	const string Bob = "us-east-1:fb-10002";
	const string Alice = "us-east-1:fb-10001";

	/// <summary>
	/// Reads the file again on every call, so a read right after a call sees what the stub just
	/// wrote.
	/// </summary>
	static JsonObject Server (string data)
	{
		return JsonNode.Parse (File.ReadAllText (Path.Combine (data, "server.json"))).AsObject ();
	}

	/// <summary>
	/// Read, edit, write back: the whole file is replaced by the edited tree.
	/// </summary>
	static void EditServer (string data, Action<JsonObject> edit)
	{
		JsonObject db = Server (data);
		edit (db);
		File.WriteAllText (Path.Combine (data, "server.json"), db.ToJsonString ());
	}

	/// <summary>A signed-in run of user on the shared data, its first answers in.</summary>
	static Play SignedIn (string user, string data)
	{
		Play p = new Play (fbUser: user, data: data);
		// The wait lets the sign-in's answers arrive before the run is handed back.
		p.Run ("press LoginController.FBLogin", "wait 0.3");
		return p;
	}

	static MultiplayerMatch Mine (Play p)
	{
		// got stays null until the callback runs, which needs the wait below; the Same check then
		// shows DoGetMatches also stores its list on the controller, and Single requires exactly
		// one match.
		List<MultiplayerMatch> got = null;
		AWSManager.Instance.DoGetMatches ((error, matches) => got = matches);
		p.Run ("wait 0.1");
		Assert.Same (got, MultiplayerController.GetInstance ().Matches);
		return got.Single ();
	}

	[Fact]
	public void TheMatchCallsReachTheServerAndAnswerTheCaller ()
	{
		string data;
		using (Play bob = SignedIn ("Bob", null))
		{
			data = bob.Data;
		}
		using (Play p = SignedIn ("Alice", data))
		{
			// The friend's name is spelled unlike the stub's "Bob Baker", so the assert below
			// shows that player2Name is taken from this list.
			MultiplayerController.GetInstance ().friends.Add (new Player { CogId = Bob, Name = "Bob Bäker" });
			// Sent at round 0; the match read back is at round 1, with the id the stub numbers
			// from its counter.
			MultiplayerMatch m = new MultiplayerMatch { player1Id = Alice, player2Id = Bob, roundNum = 0, player1Score1 = 4 };
			// Rounds are split by commas, and each round's theme and words by spaces, so
			// rounds[0].word1 is "carrot".
			m.AddRounds ("Food carrot grape r,Pets cat dog x");
			string id = null;
			AWSManager.Instance.DoNewMatch (m, (error, matchId) => id = matchId);
			p.Run ("wait 0.1");
			Assert.Equal ("match-1", id);

			MultiplayerMatch got = Mine (p);
			Assert.Equal (("match-1", 1, 4, "Bob Bäker", "carrot"), (got.matchID, got.roundNum, got.player1Score1, got.player2Name, got.rounds [0].word1));
			Assert.False (got.IsMyTurn ());
		}
		using (Play p = SignedIn ("Bob", data))
		{
			MultiplayerMatch m = Mine (p);
			Assert.True (m.IsMyTurn ());
			m.player2Score1 = 5;
			string error = "none";
			// error starts as "none", so the Null check shows that the callback ran and passed
			// null.
			AWSManager.Instance.DoAdvanceRounds1 (m, e => error = e);
			p.Run ("wait 0.1");
			Assert.Null (error);
		}
		List<string> errors = new List<string> ();
		using (Play p = SignedIn ("Alice", data))
		{
			MultiplayerMatch m = Mine (p);
			Assert.Equal ((2, 5), (m.roundNum, m.player2Score1));
			m.player1Score2 = 6;
			AWSManager.Instance.DoAdvanceRounds2 (m, errors.Add);
			p.Run ("wait 0.1");
			// Sets the server's round to 4 before round 3 is sent; the 5 read back below is one
			// past this edited value.
			EditServer (data, db => db ["matches"] [0] ["roundNum"] = 4);
			m.player1Score3 = 2;
			AWSManager.Instance.DoAdvanceRounds3 (m, errors.Add);
			p.Run ("wait 0.1");
			m = Mine (p);
			Assert.Equal ((5, 6, 2), (m.roundNum, m.player1Score2, m.player1Score3));

			// Resigning puts the match at round 6, which counts as game over; FlagMatchAsViewed
			// marks only Alice, who is player 1.
			AWSManager.Instance.ResignMatch (m, errors.Add);
			p.Run ("wait 0.1");
			AWSManager.Instance.FlagMatchAsViewed (m, errors.Add);
			p.Run ("wait 0.1");
			m = Mine (p);
			Assert.True (m.IsGameOver ());
			Assert.Equal ((6, true, false), (m.roundNum, m.player1HasViewed, m.player2HasViewed));

			AWSManager.Instance.DeclineMatch (m, errors.Add);
			p.Run ("wait 0.1");
			// Declining removes the match from the file itself.
			Assert.Empty (Server (data) ["matches"].AsArray ());
			// Five nulls: every one of the five calls answered without an error.
			Assert.Equal (new string[5], errors);
		}
	}

	[Fact]
	public void ThePlayerCallsLinkIdsTrophiesAndCredentials ()
	{
		string data;
		List<string> errors = new List<string> ();
		using (Play bob = SignedIn ("Bob", null))
		{
			data = bob.Data;
			// Bob stores 9 trophies on the stub, which Alice's run later reads through the friends
			// list.
			AWSManager.Instance.SyncTrophies (new Player { Trophies = 9 }, errors.Add);
			bob.Run ("wait 0.1");
		}
		using (Play p = new Play (fbUser: "Alice", data: data))
		{
			// A run that has not signed in yet has an empty UserID; the login sets it and writes
			// settings.gd.
			Assert.Equal ("", AWSManager.Instance.UserID);
			p.Run ("press LoginController.FBLogin", "wait 0.3");
			Assert.Equal (Alice, AWSManager.Instance.UserID);
			Assert.True (File.Exists (Path.Combine (data, "settings.gd")));

			List<Player> players = null;
			AWSManager.Instance.GetFriendsCognitoIdsAsync ((e, ps) => players = ps);
			p.Run ("wait 0.1");
			Player bob = Assert.Single (players);
			Assert.Equal ((Bob, "10002", "Bob Baker", 9), (bob.CogId, bob.FbId, bob.Name, bob.Trophies));
			Assert.Same (players, MultiplayerController.GetInstance ().friends);

			// The pref starts at 3 and Me.Trophies is zeroed, so the two 7s below show that the
			// pull overwrites both.
			UnityEngine.PlayerPrefs.SetInt ("trophies", 3);
			AWSManager.Instance.SyncTrophies (new Player { Trophies = 7 }, errors.Add);
			p.Run ("wait 0.1");
			MultiplayerController.GetInstance ().Me.Trophies = 0;
			AWSManager.Instance.PullTrophies (null, (e, ps) => errors.Add (e));
			p.Run ("wait 0.1");
			Assert.Equal (7, MultiplayerController.GetInstance ().Me.Trophies);
			Assert.Equal (7, UnityEngine.PlayerPrefs.GetInt ("trophies"));
			// Three nulls: Bob's sync, Alice's sync and the pull.
			Assert.Equal (new string[3], errors);

			AWSManager.Instance.ClearCredentialsCache ();
			Assert.Equal ("", AWSManager.Instance.UserID);
		}
	}

	[Fact]
	public void PushRegistrationSendsTheEndpointWithTheIdAndARestartKeepsIt ()
	{
		string data;
		using (Play p = new Play (fbUser: "Dan"))
		{
			data = p.Data;
			Assert.False (AWSManager.arnIsReady);
			p.Run ("press LoginController.FBLogin", "wait 0.3");
			Assert.True (AWSManager.arnIsReady);
		}
		// Finds Dan's stored record by the fb id that the stub derives for him.
		Func<JsonNode> stored = () => Server (data) ["players"].AsArray ().Single (pl => (string)pl ["fbId"] == "10004");
		JsonNode dan = stored ();
		// The endpoint name ends with the user's fb id.
		Assert.Equal ("arn:aws:sns:us-east-1:endpoint/YOUR_ANDROID_PLATFORM_APPLICATION_ARN/gcm-YOUR_GOOGLE_CONSOLE_PROJECT_ID-10004", (string)dan ["arn"]);
		Assert.Equal ("us-east-1:fb-10004", (string)dan ["cogId"]);
		// A restart that signs itself in must leave the stored record unchanged; the two records
		// are compared as JSON text.
		using (Play p = new Play (fbUser: "Dan", data: data))
		{
			p.Run ("wait 1");
		}
		Assert.Equal (dan.ToJsonString (), stored ().ToJsonString ());
	}

	[Fact]
	public void OfflineCallsShowThePopupAndRetryRunsThemAgain ()
	{
		using (Play p = new Play (fbUser: "Alice"))
		{
			// A sign-in whose identity fetch fails caches no identity, so the next look-up fetches it.
			Environment.SetEnvironmentVariable ("STUBS_OFFLINE", "1");
			p.Run ("press LoginController.FBLogin", "wait 0.3");
			// Play clears this variable when a run starts, but within a run it stays set until it
			// is cleared here.
			Environment.SetEnvironmentVariable ("STUBS_OFFLINE", null);
			Assert.Equal ("", AWSManager.Instance.UserID);
			p.Run ("wait 0.1");
			Assert.Equal (Alice, AWSManager.Instance.UserID);
		}
		using (Play p = SignedIn ("Alice", null))
		{
			Environment.SetEnvironmentVariable ("STUBS_OFFLINE", "1");
			// Loading the menu while offline shows the network panel and keeps the no-matches text
			// hidden.
			p.Run ("load MultiplayerMenu", "wait 0.1");
			Assert.True (NetworkController.Instance.panel.activeSelf);
			Assert.False (Play.Find<MultiplayerMenuController> ().noMatchesText.activeSelf);

			Environment.SetEnvironmentVariable ("STUBS_OFFLINE", null);
			// Retry runs the failed call again once the stub is online: the panel closes and the
			// empty list shows its text.
			p.Run ("press NetworkController.Retry", "wait 0.1");
			Assert.False (NetworkController.Instance.panel.activeSelf);
			Assert.True (Play.Find<MultiplayerMenuController> ().noMatchesText.activeSelf);

			string error = null;
			// An unknown match makes the stub answer "Unhandled"; such an error does not open the
			// network panel.
			AWSManager.Instance.DoAdvanceRounds1 (new MultiplayerMatch { matchID = "match-9" }, e => error = e);
			p.Run ("wait 0.1");
			Assert.Equal ("Unhandled", error);
			Assert.False (NetworkController.Instance.panel.activeSelf);
		}
	}

	[Fact]
	public void DownloadedSettingsApplyAndAreLoadedOnTheNextStart ()
	{
		string data;
		using (Play p = new Play ())
		{
			data = p.Data;
			ServerSettings s = ServerSettings.GetInstance ();
			// Built-in defaults, checked before any download replaces them.
			Assert.Equal ((1, 3), (s.GetHints (1, 5, 2), s.GetHints (70, 16, 4)));
			Assert.Equal ((1, 0, -1, 0, 3), (s.GetHintsMultiplayer (5, 2, 3, 0), s.GetHintsMultiplayer (5, 2, 6, 0), s.GetHintsMultiplayer (5, 2, 8, 0), s.GetHintsMultiplayer (5, 2, 8, 9), s.GetHintsMultiplayer (5, 2, 1, 9)));
			Assert.Equal ((false, true, false, true), (s.IsHard (10), s.IsHard (20), s.IsHard (46), s.IsHard (48)));
			Assert.Equal ((0, 0, 1, 2), (s.GetRubberBandingHints (0, 3), s.GetRubberBandingHints (3, 1), s.GetRubberBandingHints (5, 1), s.GetRubberBandingHints (20, 1)));
			Assert.Equal ((5, 5, 19, 30), (s.GetDailyReward (0), s.GetDailyReward (1), s.GetDailyReward (4), s.GetDailyReward (9)));
			MultiplayerMatch m = new MultiplayerMatch ();
			// The match answers the same multiplayer hint counts as ServerSettings for the same
			// arguments.
			Assert.Equal ((1, 0, -1, 0, 3), (m.GetHintsMultiplayer (5, 2, 3, 0), m.GetHintsMultiplayer (5, 2, 6, 0), m.GetHintsMultiplayer (5, 2, 8, 0), m.GetHintsMultiplayer (5, 2, 8, 9), m.GetHintsMultiplayer (5, 2, 1, 9)));

			JsonObject settings = JsonNode.Parse ("{\"gem_small\":200,\"daily_reward\":\"1,2,3\",\"difficulty_pattern\":\"99,4,2\",\"difficulty_tiers\":\"1,2,3,4\",\"tier5_difficulty\":\"9,7\",\"rubber_band_start_hints\":\"3\",\"multiplayer_difficulty_tiers\":\"1,2\"}").AsObject ();
			// A complete server file whose settings override only some keys; GemMedium keeps its
			// 550 afterwards.
			File.WriteAllText (Path.Combine (data, "server.json"), new JsonObject { ["nextId"] = 0, ["matches"] = new JsonArray (), ["players"] = new JsonArray (), ["settings"] = settings }.ToJsonString ());
			s.DownloadSettings ();
			// Loading turns on as soon as the download starts and turns off once the wait lets the
			// answer arrive.
			Assert.True (s.Loading);
			p.Run ("wait 0.1");
			Assert.False (s.Loading);
		}
		// No download in this run: the values below come from what the first run saved in the data
		// folder.
		using (new Play (data: data))
		{
			ServerSettings s = ServerSettings.GetInstance ();
			Assert.Equal (200, s.GemSmall);
			Assert.Equal (550, s.GemMedium);
			Assert.Equal ((9, 7), (s.GetHints (70, 5, 2), s.GetHints (70, 5, 3)));
			Assert.Equal ((true, false), (s.IsHard (24), s.IsHard (25)));
			Assert.Equal ((3, 0), (s.GetRubberBandingHints (5, 1), s.GetRubberBandingHints (0, 3)));
			// daily_reward "1,2,3": day 1 gets 1, and day 9, past the three entries, gets 3.
			Assert.Equal ((1, 3), (s.GetDailyReward (1), s.GetDailyReward (9)));
			Assert.Equal (4, s.GetHintsMultiplayer (5, 2, 1, 9));
		}
	}

	[Fact]
	public void ALevelWithAHintRecordsItsEventsAndSessionCounts ()
	{
		using (Play p = new Play ())
		{
			// The hint's tile is drawn at random; this seed leaves the dragged tiles where they are.
			string logged = Play.Logged (() => p.Run ("load PlayScene", "wait 1", "press Tutorial.Next", "press Tutorial.Next"));
			UnityEngine.Random.InitState (2);
			logged += Play.Logged (() => p.Run ("press UIController.GiveHint", "wait 1", "drag 2.31 -3.75 -0.81 2.46", "drag -2.31 -2.95 -0.04 0.92", "wait 0.5"));
			Assert.Contains ("analytics: StartLvl1 {}", logged);
			Assert.Contains ("analytics: Win {theme=Food,puzzleNum=1,hintsUsed=1,", logged);
			Assert.Contains ("analytics: LevelComplete Theme=Food LevelNumber=1 NumberWords=2 PuzzleLen=10 StartHints=0 SettingsGroup=0 SolveTime=", logged);
			// A fresh run holds 70 gems and the hint costs 10, leaving 60.
			Assert.Contains (" HintsUsed=1 GemAmount=60", logged);
			Assert.Equal ((1, 1), (SessionManager.GetInstance ().GetLevelsCompleted (), SessionManager.GetInstance ().GetHintsUsed ()));
		}
	}

	[Fact]
	public void MatchHistoryCachedRoundAndMatchRules ()
	{
		string data;
		using (Play p = SignedIn ("Alice", null))
		{
			data = p.Data;
			// Six matches are put but only five are kept, newest at index 0, so index 5 answers
			// "".
			for (int i = 1; i <= 6; i++)
			{
				MatchHistoryManager.PutNewMatchJSON ("m" + i);
			}
			Assert.Equal (new[] { "m6", "m5", "m4", "m3", "m2", "" }, new[] { 0, 1, 2, 3, 4, 5 }.Select (MatchHistoryManager.GetMatchJSON));
			MultiplayerCachedRoundState.SetMatchId ("match-3");
			MultiplayerCachedRoundState.SetTimer (42);
			// The cached round state is saved to the data folder and read back by LoadFastData in
			// the next run.
			MultiplayerCachedRoundState.SetRoundNum (2);

			List<MultiplayerMatch> ms = MultiplayerMatch.CreateMatches ("{\"matches\":[{\"matchId\":\"match-3\",\"player1Id\":\"" + Bob + "\",\"player2Id\":\"" + Alice
				+ "\",\"roundNum\":3,\"player1Score1\":4,\"player2Score1\":2,\"player1Score2\":5,\"words\":\"Food carrot grape r\",\"startTime\":5,\"player1Name\":\"A\",\"player2Name\":\"B\",\"player1HasViewed\":false,\"player2HasViewed\":false},"
				+ "{\"matchId\":\"match-4\",\"player1Id\":\"" + Alice + "\",\"player2Id\":\"" + Bob + "\",\"roundNum\":2,\"words\":\"Food carrot grape r\",\"startTime\":5,\"player1Name\":\"A\",\"player2Name\":\"B\",\"player1HasViewed\":false,\"player2HasViewed\":true}]}");
			MultiplayerMatch m = ms [0];
			// Alice is player 2 of match-3 at round 3, so it is her turn and the other id is Bob.
			Assert.Equal ((true, false, Bob, false), (m.IsMyTurn (), m.IsGameOver (), m.GetOtherID (), m.IsPlayer1 ()));
			// Her round-1 score is player2Score1 (2); round 3 is unplayed (-1); the overall times
			// sum each player's scores: 4+5=9 and 2.
			Assert.Equal ((2, -1, 9, 2), (m.GetMyScoreRound1 (), m.GetMyScoreRound3 (), m.GetPlayer1OverallTime (), m.GetPlayer2OverallTime ()));
			Assert.Equal ((false, true, Bob), (ms [1].IsMyTurn (), ms [1].IsGameOver (), ms [1].GetOtherID ()));
			m.roundNum = 6;
			// UpdateJSON rewrites json with the new round and keeps the words; round 6 is game
			// over.
			m.UpdateJSON ();
			Assert.Contains ("\"roundNum\": 6", m.json);
			Assert.Contains ("\"words\": \"Food carrot grape r\"", m.json);
			Assert.True (m.IsGameOver ());
		}
		using (new Play (data: data))
		{
			MultiplayerCachedRoundState.LoadFastData ();
			Assert.Equal (("match-3", 42, 2), (MultiplayerCachedRoundState.GetCachedMatchId (), MultiplayerCachedRoundState.GetCachedTimer (), MultiplayerCachedRoundState.GetCachedRoundNum ()));
			// Answers true for the cached match's id, and false for another match and for null.
			Assert.Equal ((true, false, false), (MultiplayerCachedRoundState.GetIsAbandoned ("match-3"), MultiplayerCachedRoundState.GetIsAbandoned ("match-4"), MultiplayerCachedRoundState.GetIsAbandoned (null)));
			Assert.Equal ("m6", MatchHistoryManager.GetMatchJSON (0));
		}
	}
}
