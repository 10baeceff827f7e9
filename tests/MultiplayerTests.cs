/*
 * These tests play whole matches through Play sessions that share a temporary data folder. Small
 * helpers build each step: sign-in, starting a match, solving a puzzle by dragging tiles, playing
 * a round, and a quick turn. Solve and PlayRound play real puzzles, while Turn sets a score and
 * calls MultiplayerController.CompleteLevel directly, so that six turns take few frames. The tests
 * cover match creation, the round clock and hints, turn order across three rounds, the win reveal,
 * rematches and the start-hint formula in MultiplayerMatch.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Whole matches: two Plays with different FB users sharing one data folder are two phones on one
/// game server. A round ends on its clock in one test; the others end a round the way the game
/// does when time is out (GameManager.outOfTime) on the next solved puzzle, to keep frames few.
/// </summary>
public class MultiplayerTests
{
	static string NewData ()
	{
		// Each test gets a fresh folder, so no matches or sign-ins carry over from other tests.
		return Directory.CreateTempSubdirectory ("multi").FullName;
	}

	/// <summary>A player's phone on the menu, signed in (which makes the player known to the server).</summary>
	static Play SignedIn (string user, string data)
	{
		Play p = new Play (fbUser: user, data: data);
		// The 2 s wait lets the login finish before the session is used or disposed.
		p.Run ("press LoginController.FBLogin", "wait 2");
		return p;
	}

	/// <summary>Bob signs in once; Alice starts a match against him and is on its first puzzle.</summary>
	static Play NewMatch (string data)
	{
		// Bob only needs to have signed in once to be listed as Alice's friend; his session is
		// closed at once.
		SignedIn ("Bob", data).Dispose ();
		Play alice = SignedIn ("Alice", data);
		// Clicking FriendButton picks the only friend. The final 3 s covers the camera expand and
		// both scene loads: SetupGame after about 2.3 s, then PlayScene about 0.3 s later.
		alice.Run ("press LoginController.Multiplayer", "wait 1", "press MultiplayerMenuController.NewGame", "wait 0.5",
			"click FriendButton(Clone)", "press SetupGameController.StartNewGame", "wait 3");
		return alice;
	}

	/// <summary>Drags a loose letter tile onto each open board square that wants its letter until the puzzle is won and the next scene has come.</summary>
	static void Solve (Play p)
	{
		GameManager solving = Play.Find<GameManager> ();
		// At most 40 moves. GameManager is looked up again on each pass, because a won puzzle
		// gives way to a new scene.
		for (int n = 0; n < 40 && !Play.Find<GameManager> ().won; n++)
		{
			// A target is an open board square that has an answer; squares with an empty answer
			// take no letter.
			Tile square = EngineHost.AllObjects ().Where (o => o.activeInHierarchy && o.name == "BoardTile(Clone)").Select (o => o.GetComponent<Tile> ())
				.FirstOrDefault (t => t.answer != string.Empty && t.IsOpen ());
			// When no square is open yet, the loop waits and tries again, and that pass still
			// counts toward the 40.
			if (square == null)
			{
				p.Run ("wait 0.5");
				continue;
			}
			// A tile with the wanted letter is free when nothing holds it or its holder has no
			// answer; First throws if no such tile exists.
			Vector3 from = GameManager.letterTiles.Select (o => o.GetComponent<LetterTile> ())
				.First (l => l.letter == square.answer && (l.GetHolder () == null || l.GetHolder ().answer == string.Empty)).transform.position;
			Vector3 to = square.transform.position;
			// InvariantCulture writes the coordinates with a '.' decimal point whatever the
			// machine's locale.
			p.Run (string.Format (CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", from.x, from.y, to.x, to.y), "wait 0.3");
		}
		// Waits until the GameManager found at the start is replaced, at most 100 × 0.1 s = 10 s.
		for (int n = 0; n < 100 && ReferenceEquals (Play.Find<GameManager> (), solving); n++)
		{
			p.Run ("wait 0.1");
		}
		p.Run ("wait 0.1");
	}

	/// <summary>Solves puzzles of the round being played, time running out during the last; answers the round's score.</summary>
	static int PlayRound (Play p, int puzzles)
	{
		for (int i = 1; i <= puzzles; i++)
		{
			// With 3 puzzles the flag is false, false, true, so only the last solve ends the
			// round.
			GameManager.outOfTime = i == puzzles;
			Solve (p);
		}
		Assert.Equal ("BetweenRoundScene", Play.Scene);
		// The round's score is the solved-word count that MultiplayerController holds after the
		// round.
		return MultiplayerController.GetInstance ().wordSolvedCount;
	}

	/// <summary>A turn ended as PlayScene ends it when time is out, with the given score; a new match for the first.</summary>
	static Play Turn (string data, string user, int score)
	{
		Play p = SignedIn (user, data);
		p.Run ("press LoginController.Multiplayer", "wait 1");
		MultiplayerController mc = MultiplayerController.GetInstance ();
		// On the first turn there is no match yet, so one is built with this player as player1,
		// the first friend as player2, round 0, and rounds from Words.GetMultiplayerWords.
		MultiplayerMatch m = mc.Matches.FirstOrDefault ();
		if (m == null)
		{
			m = new MultiplayerMatch { player1Id = mc.Me.CogId, player2Id = mc.friends [0].CogId, roundNum = 0 };
			m.AddRounds (Words.GetMultiplayerWords ());
		}
		mc.SetMatch (m);
		// No puzzle is played: the score is set, time is marked out and the level completed
		// directly, and one short wait lets the result be handled.
		mc.wordSolvedCount = score;
		GameManager.outOfTime = true;
		mc.CompleteLevel ();
		p.Run ("wait 0.1");
		return p;
	}

	[Fact]
	public void NewGamePicksAFriendAndStartsTheMatch ()
	{
		string data = NewData ();
		SignedIn ("Bob", data).Dispose ();
		using (Play alice = SignedIn ("Alice", data))
		{
			alice.Run ("press LoginController.Multiplayer", "wait 1");
			Assert.Equal ("MultiplayerMenu", Play.Scene);
			// The only friend is the one with Facebook id 10002.
			Assert.Equal (new[] { "us-east-1:fb-10002" }, MultiplayerController.GetInstance ().friends.Select (f => f.CogId));
			Assert.Equal ("", Play.Text ("noMatchesText"));

			string shown = alice.Run ("press MultiplayerMenuController.NewGame", "wait 0.5", "show");
			Assert.Contains ("meText (0, 0) scale 1 rot 0 \"Alice\"", shown);
			Assert.Contains ("meTrophiesText (0, 0) scale 1 rot 0 \"0\"", shown);
			Assert.Contains ("nameText (0, 0) scale 1 rot 0 \"Bob Baker\"", shown);
			Assert.Equal (Vector3.one, EngineHost.AllObjects ().Single (o => o.name == "FriendButton(Clone)").transform.localScale);
			// With no friend chosen, StartNewGame slides the friend picker up instead.
			alice.Run ("press SetupGameController.StartNewGame", "wait 0.1");
			Assert.True (Play.Find<SetupGameController> ().selectFriendObj.transform.localPosition.y > -650);
			Assert.Null (MultiplayerController.GetInstance ().currMatch);
			alice.Run ("click FriendButton(Clone)", "wait 0.1");
			Assert.Equal ("Bob Baker", Play.Text ("themText"));

			alice.Run ("press SetupGameController.StartNewGame");
			// With a friend picked, StartNewGame starts the camera expand and creates the match at
			// once: round 0 of 39 rounds, this user as player1.
			Assert.True (Play.Find<LoonyTunesPlayCam> ().isExpanding);
			MultiplayerMatch m = MultiplayerController.GetInstance ().currMatch;
			Assert.Equal (("us-east-1:fb-10001", "us-east-1:fb-10002", 0, 39), (m.player1Id, m.player2Id, m.roundNum, m.rounds.Count));
			alice.Run ("wait 2.3");
			Assert.Equal ("SetupGame", Play.Scene);
			alice.Run ("wait 0.3");
			Assert.Equal ("PlayScene", Play.Scene);
			Assert.True (GameManager.isMultiplayer);
			Assert.Equal (m.rounds [0].theme, Play.Text ("name"));
		}
	}

	[Fact]
	public void ARoundRunsTwoMinutesOfPuzzlesThenSendsTheScore ()
	{
		using (Play alice = NewMatch (NewData ()))
		{
			// The hint waits 5 seconds from each puzzle's start.
			alice.Run ("press UIController.GiveHint");
			// Within the first 5 s the hint button is off and shows the countdown, and the 70 gems
			// stay. After that, a hint costs 10 gems (70 → 60) and starts the 5 s wait again.
			Assert.Equal (("5", false, 70), (Play.Text ("hintTimeText"), Play.Find<UIController> ().hintButton.interactable, Gems.GetInstance ().GetGemAmount ()));
			alice.Run ("wait 5");
			Assert.Equal (("", true), (Play.Text ("hintTimeText"), Play.Find<UIController> ().hintButton.interactable));
			alice.Run ("press UIController.GiveHint");
			Assert.Equal (("5", 60), (Play.Text ("hintTimeText"), Gems.GetInstance ().GetGemAmount ()));

			Solve (alice);
			int score = MultiplayerController.GetInstance ().wordSolvedCount;
			Assert.True (score > 0);
			Assert.Equal (score.ToString (), Play.Text ("wordsSolvedText"));
			MultiplayerMatch m = MultiplayerController.GetInstance ().currMatch;
			// Solving the first puzzle moves levelNum to 2 and shows the theme of rounds[1].
			Assert.Equal ((2, "PlayScene", m.rounds [1].theme), (MultiplayerController.GetInstance ().levelNum, Play.Scene, Play.Text ("name")));
			// The clock runs on from the first puzzle.
			float t = Play.Find<GameManager> ().GetTime ();
			Assert.True (t > 6);
			// The clock counts down two minutes. For t = 7.4, 120 − 7.4 = 112.6 s are left, so
			// left = 112 − 60 = 52 and the timer reads 1:52, or 1:53 if it rounds up.
			int left = (int)(120 - t) - 60;
			Assert.Contains (Play.Text ("timerText"), new[] { "1:" + left.ToString ("00"), "1:" + (left + 1).ToString ("00") });

			// Waiting to t = 109.5 puts the countdown sound between t = 109.9 and t = 110.1, that
			// is at 10 s left, with the timer then at 0:09.
			alice.Run ("wait " + (109.5f - t).ToString (CultureInfo.InvariantCulture));
			Assert.DoesNotContain ("sound: timeCountdownSound", Play.Logged (() => alice.Run ("wait 0.4")));
			Assert.Contains ("sound: timeCountdownSound", Play.Logged (() => alice.Run ("wait 0.2")));
			Assert.Equal ("0:09", Play.Text ("timerText"));
			string shown = null;
			// Twelve more seconds pass the end of the clock: an interstitial ad plays and
			// BetweenRoundScene shows this user's score, with a dash for the opponent who has not
			// played.
			Assert.Contains ("ad: interstitial", Play.Logged (() => shown = alice.Run ("wait 10", "wait 2", "show")));
			Assert.Contains ("BetweenRoundScene", shown);
			Assert.Contains ("p1s1Text (0, 0) scale 1 rot 0 \"" + score + "\"", shown);
			Assert.Contains ("p2s1Text (0, 0) scale 1 rot 0 \"-\"", shown);
			Assert.Contains ("player2NameText (0, 0) scale 1 rot 0 \"Bob Baker\"", shown);

			alice.Run ("press GameOverController.Continue", "wait 1");
			MultiplayerMatch held = MultiplayerController.GetInstance ().Matches.Single ();
			// After Continue the stored match has id match-1, roundNum 1 and the score as
			// player1Score1.
			Assert.Equal (("match-1", 1, score), (held.matchID, held.roundNum, held.player1Score1));
			Assert.Equal (("vs Bob Baker", ""), (Play.Text ("playersText"), Play.Text ("subtitleText")));
		}
	}

	[Fact]
	public void PlayersTakeTurnsUntilRoundThreeOfBoth ()
	{
		string data = NewData ();
		int[] scores = new int[6];
		using (Play alice = NewMatch (data))
		{
			scores [0] = PlayRound (alice, 1);
		}
		// Odd turns are Bob's and even turns Alice's; each entry is the subtitle that the player
		// on that turn sees.
		string[] subtitles = { null, "View Game Invite", "Play Round 2", "Play Round 2", "Play Round 3", "Play Round 3" };
		for (int turn = 1; turn < 6; turn++)
		{
			using (Play p = new Play (fbUser: turn % 2 == 0 ? "Alice" : "Bob", data: data))
			{
				p.Run ("wait 1", "press LoginController.Multiplayer", "wait 1");
				Assert.Equal ((turn % 2 == 0 ? "vs Bob Baker" : "vs Alice", subtitles [turn]), (Play.Text ("playersText"), Play.Text ("subtitleText")));
				p.Run ("click MatchButton(Clone)", "wait 1");
				MultiplayerMatch m = MultiplayerController.GetInstance ().currMatch;
				// The rounds come in blocks of 13, one block per round number, so the theme is at
				// index turn/2*13: turn 1 uses 0, turns 2 and 3 use 13, turns 4 and 5 use 26.
				Assert.Equal (m.rounds [turn / 2 * 13].theme, Play.Text ("name"));
				// turn % 3 + 1 gives 2, 3, 1, 2, 3 puzzles for turns 1 to 5. The score lands in
				// the label for player turn%2+1 and round turn/2+1; for example, turn 3 gives
				// p2s2Text.
				scores [turn] = PlayRound (p, turn % 3 + 1);
				Assert.Equal (scores [turn].ToString (), Play.Text ("p" + (turn % 2 + 1) + "s" + (turn / 2 + 1) + "Text"));
			}
		}
		using (Play alice = new Play (fbUser: "Alice", data: data))
		{
			alice.Run ("wait 1", "press LoginController.Multiplayer", "wait 1");
			MultiplayerMatch m = MultiplayerController.GetInstance ().Matches.Single ();
			Assert.Equal (scores, new[] { m.player1Score1, m.player2Score1, m.player1Score2, m.player2Score2, m.player1Score3, m.player2Score3 });
			// After six turns roundNum is 6 and the match is offered as details to view.
			Assert.Equal ((6, "View Match Details"), (m.roundNum, Play.Text ("subtitleText")));
		}
	}

	[Fact]
	public void TheFinishedMatchIsRevealedThenKeptAsHistory ()
	{
		string data = NewData ();
		SignedIn ("Bob", data).Dispose ();
		// Rounds: Alice 4, 1, 2 and Bob 2, 2, 2; Alice wins 7 to 6.
		foreach ((string user, int score) in new[] { ("Alice", 4), ("Bob", 2), ("Alice", 1), ("Bob", 2), ("Alice", 2) })
		{
			Turn (data, user, score).Dispose ();
		}
		using (Play bob = new Play (fbUser: "Bob", data: data))
		{
			// Bob's third round is still open, so opening the match starts play, and leaving it
			// still shows Play Round 3.
			bob.Run ("wait 1", "press LoginController.Multiplayer", "wait 1", "click MatchButton(Clone)", "wait 1");
			Assert.Equal ("PlayScene", Play.Scene);
			bob.Run ("press UIController.MenuButton", "wait 1");
			Assert.Equal ("MultiplayerMenu", Play.Scene);
			Assert.Equal ("Play Round 3", Play.Text ("subtitleText"));
		}
		// Bob's last turn of 2 finishes the match. The boxes light each 0.5 s in order: round 1
		// goes to player 1 (4 > 2), round 2 to player 2 (1 < 2), and round 3, a tie at 2, lights
		// both. Last comes player 1's total box, 7 > 6.
		using (Play bob = Turn (data, "Bob", 2))
		{
			bob.Run ("load BetweenRoundScene", "wait 0.3");
			WinRevealController win = Play.Find<WinRevealController> ();
			GameObject[] boxes = { win.p1s1Winbox, win.p1s2Winbox, win.p1s3Winbox, win.p2s1Winbox, win.p2s2Winbox, win.p2s3Winbox, win.p1tWinbox, win.p2tWinbox };
			Func<string> lit = () => string.Join (",", boxes.Where (b => b.activeSelf).Select (b => b.name));
			Assert.Equal (("", "7", "6"), (lit (), Play.Text ("p1TotalText"), Play.Text ("p2TotalText")));
			bob.Run ("wait 0.3");
			Assert.Equal ("p1s1Winbox", lit ());
			Assert.True (win.p1s1Bouncer.transform.localScale.x > 1);
			bob.Run ("wait 0.5");
			Assert.Equal ("p1s1Winbox,p2s2Winbox", lit ());
			bob.Run ("wait 0.5");
			Assert.Equal ("p1s1Winbox,p1s3Winbox,p2s2Winbox,p2s3Winbox", lit ());
			string heard = Play.Logged (() => bob.Run ("wait 0.5"));
			Assert.Equal ("p1s1Winbox,p1s3Winbox,p2s2Winbox,p2s3Winbox,p1tWinbox", lit ());
			// Bob is player 2 and lost, so the lose sound plays and the win particles stay off.
			Assert.Contains ("sound: loseSound", heard);
			Assert.False (win.winParticles.gameObject.activeSelf);
		}
		using (Play alice = new Play (fbUser: "Alice", data: data))
		{
			alice.Run ("wait 1", "press LoginController.Multiplayer", "wait 1");
			Assert.Equal ("View Match Details", Play.Text ("subtitleText"));
			// The winner's own viewing plays revealSound4 and no lose sound. Continue then marks
			// the match viewed by player1 and moves it to history.
			string heard = Play.Logged (() => alice.Run ("click MatchButton(Clone)", "wait 2.5"));
			Assert.Equal ("BetweenRoundScene", Play.Scene);
			Assert.True (Play.Find<WinRevealController> ().p1tWinbox.activeSelf);
			Assert.Contains ("sound: revealSound4", heard);
			Assert.DoesNotContain ("loseSound", heard);
			alice.Run ("press GameOverController.Continue", "wait 1");
			MultiplayerMatch m = MultiplayerController.GetInstance ().Matches.Single ();
			Assert.True (m.player1HasViewed && m.isHistory);
			Assert.Equal ("View Match Details", Play.Text ("subtitleText"));
		}
	}

	[Fact]
	public void ARematchStartsANewMatchAgainstTheSameFriend ()
	{
		string data = NewData ();
		SignedIn ("Bob", data).Dispose ();
		// Six turns finish the match. Rematch opens SetupGame with the same friend already chosen,
		// and starting it gives a new match at round 0 with the same two players.
		foreach ((string user, int score) in new[] { ("Alice", 4), ("Bob", 2), ("Alice", 1), ("Bob", 2), ("Alice", 2), ("Bob", 2) })
		{
			Turn (data, user, score).Dispose ();
		}
		using (Play alice = new Play (fbUser: "Alice", data: data))
		{
			alice.Run ("wait 1", "press LoginController.Multiplayer", "wait 1", "click MatchButton(Clone)", "wait 2.5", "press GameOverController.Rematch", "wait 0.5");
			Assert.Equal ("SetupGame", Play.Scene);
			Assert.Equal ("Bob Baker", Play.Text ("themText"));
			alice.Run ("press SetupGameController.StartNewGame", "wait 3");
			Assert.Equal ("PlayScene", Play.Scene);
			MultiplayerMatch m = MultiplayerController.GetInstance ().currMatch;
			Assert.Equal (("us-east-1:fb-10001", "us-east-1:fb-10002", 0), (m.player1Id, m.player2Id, m.roundNum));
		}
	}

	[Fact]
	public void StartHintsFollowTheMatchDifficultyAndRubberBand ()
	{
		// A MultiplayerMatch with default fields is enough for this calculation.
		MultiplayerMatch m = new MultiplayerMatch ();
		// "0000001122334445" for two words: 3 at length 10, its last digit past the end, plus 1 on the first 5 puzzles, minus 1 after the 7th.
		Assert.Equal (4, m.GetHintsMultiplayer (10, 2, 1, 0));
		// Puzzle 6 is past the first five, so 3 alone; puzzle 8 is past the seventh, so 3 − 1 = 2.
		Assert.Equal (3, m.GetHintsMultiplayer (10, 2, 6, 0));
		Assert.Equal (2, m.GetHintsMultiplayer (10, 2, 8, 0));
		// Length 40 runs past the table's end and takes its last digit 5, plus 1 on puzzle 1,
		// giving 6.
		Assert.Equal (6, m.GetHintsMultiplayer (40, 2, 1, 0));
		// Behind by 5 on puzzle 1: "0,0,0,0,1,1,2" [5] adds 1; far behind adds the last, 2.
		Assert.Equal (5, m.GetHintsMultiplayer (10, 2, 1, 5));
		// Far behind: 3 + 1 on the first puzzle + 2 gives 6.
		Assert.Equal (6, m.GetHintsMultiplayer (10, 2, 1, 20));
		// Behind by 10 on puzzle 8: no start hint, and the late-puzzle cut waits 7 more puzzles.
		Assert.Equal (3, m.GetHintsMultiplayer (10, 2, 8, 10));
	}
}
