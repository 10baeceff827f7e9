/*
 * Single-player play through the host: the boards of two, three and four words with their start
 * hints, placing tiles, locks and wins, level progress and saved packs, hints, the tutorial and
 * the gem slot.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts PlayScene on a chosen pack and level, finds the board's tiles by their clone
/// names, and plays by dragging or tapping tiles at their world positions.
/// </summary>
public class SinglePlayerTests
{
	/// <summary>
	/// The before action runs after Play resets the statics and before the host starts, so the
	/// scene reads this pack, level and seed; set any earlier, they would be wiped by the reset.
	/// </summary>
	static Play Level (int pack, int level, string data = null, int seed = 1, Action before = null)
	{
		return new Play ("PlayScene", data: data, before: () => {
			LevelController.currLevelPackNum = pack;
			LevelController.currLevelNum = level;
			// The second run of the saved-hints test passes another seed to show that the saved
			// data, not the random draw, decides the board.
			UnityEngine.Random.InitState (seed);
			before?.Invoke ();
		});
	}

	static Tile[] Board ()
	{
		// Board tiles are found by their clone name; only active ones count.
		return EngineHost.AllObjects ().Where (o => o.activeInHierarchy && o.name == "BoardTile(Clone)").Select (o => o.GetComponent<Tile> ()).ToArray ();
	}

	static LetterTile[] Tray ()
	{
		// The tray is the non-hint letter tiles whose holder has no answer, that is, tiles still
		// sitting in tray slots.
		return EngineHost.AllObjects ().Where (o => o.activeInHierarchy && o.name == "LetterTile(Clone)").Select (o => o.GetComponent<LetterTile> ())
			.Where (l => !l.isHint && l.holderTile != null && l.holderTile.answer == "").ToArray ();
	}

	static string At (Vector3 v)
	{
		// Invariant culture keeps the decimal point as "." whatever the machine's locale, as the
		// script's drag and tap coordinates use.
		return string.Format (CultureInfo.InvariantCulture, "{0} {1}", v.x, v.y);
	}

	/// <summary>Drags tray tiles onto the open tiles among these: each onto its answer, or, when wrong, each onto another's.</summary>
	static void Fill (Play p, IEnumerable<GameObject> tiles = null, bool wrong = false)
	{
		// Open tiles are sorted by answer; with no tiles given, the whole board is used.
		Tile[] open = (tiles?.Select (o => o.GetComponent<Tile> ()) ?? Board ()).Where (t => t.IsOpen ()).OrderBy (t => t.answer).ToArray ();
		LetterTile[] sorted = Tray ().OrderBy (l => l.letter).ToArray ();
		List<LetterTile> tray = sorted.ToList ();
		for (int i = 0; i < open.Length; i++)
		{
			// Right: the first tray tile with the answer's letter, removed below so that duplicate
			// letters go to different places. Wrong: sorted letters shifted by one, e.g. open
			// answers A,B,C receive B, C and A.
			LetterTile l = wrong ? sorted [(i + 1) % open.Length] : tray.First (l => l.letter == open [i].answer);
			tray.Remove (l);
			// Positions are read just before each drag, since earlier drags may have moved the
			// tiles.
			p.Run ("drag " + At (l.transform.position) + " " + At (open [i].transform.position));
		}
	}

	[Fact]
	public void LevelOneByTapThenTapIsWrongUntilTheTilesAreSwapped ()
	{
		using (Play p = new Play ("PlayScene"))
		{
			string log = Play.Logged (() => {
				p.Run ("wait 1", "press Tutorial.Next", "press Tutorial.Next");
				// A onto C's place, then C onto A's place: a full board, but wrong.
				p.Run ("tap -2.31 -2.95", "tap -0.81 2.46", "wait 0.5", "tap 2.31 -3.75", "tap -0.04 0.92", "wait 0.5");
				Assert.Equal ("That's not right", Play.Text ("wrongText"));
				Assert.False (Play.Find<GameManager> ().won);
				// Tapping the two placed board places in turn swaps their letters, which completes
				// the right answer and wins.
				p.Run ("tap -0.81 2.46", "tap -0.04 0.92", "wait 1");
			});
			Assert.True (Play.Find<GameManager> ().won);
			Assert.Equal ("", Play.Text ("wrongText"));
			// The game writes each haptic and sound to stderr, so the captured log shows which
			// effects were played.
			Assert.Contains ("haptic: notification error", log);
			Assert.Contains ("haptic: notification success", log);
			Assert.Contains ("haptic: impact light", log);
			Assert.Contains ("sound: tileDropSound", log);
			Assert.Contains ("sound: popSound", log);
			Assert.Contains ("sound: winSound", log);
			Assert.DoesNotContain ("exception", log);
		}
	}

	[Fact]
	public void ThreeWordBoardsStandBothWaysLockWordsAndWin ()
	{
		// Level 4 runs its first word down, level 6 (the next pack's first) across.
		foreach (var (pack, level, down) in new[] { (1, 4, true), (2, 1, false) })
		{
			using (Play p = Level (pack, level))
			{
				p.Run ("wait 1.5");
				GameBoard3 board = Play.Find<GameBoard3> ();
				List<GameObject> w1 = board.getWord1Tiles (), w2 = board.getWord2Tiles (), w3 = board.getWord3Tiles ();
				Func<GameObject, float> along = o => down ? o.transform.position.x : o.transform.position.y;
				Func<GameObject, float> across = o => down ? o.transform.position.y : o.transform.position.x;
				// All of word 1's tiles share one coordinate, so the word stands in a straight
				// line in the given direction.
				Assert.Single (w1.Select (along).Distinct ());
				Assert.Single (w2.Select (across).Distinct ());
				Assert.Equal (2, w1.Intersect (w2.Concat (w3)).Count ());
				// Word 1 crosses the others at two tiles, and both are hints.
				Assert.All (w1.Intersect (w2.Concat (w3)), o => Assert.True (o.GetComponent<Tile> ().isHint));
				Level lvl = LevelController.GetCurrLevel ();
				// The board's hints are the saved hint locations plus these two crossings.
				Assert.Equal (Board ().Count (t => t.isHint) - 2, lvl.GetHintLocations ().Count);

				Fill (p, w2);
				// After a reset, the completed word 2 stays locked: its tiles remain filled and
				// marked as hints.
				p.Run ("wait 1", "press GameManager.Reset", "wait 1");
				Assert.All (w2, o => Assert.False (o.GetComponent<Tile> ().IsOpen ()));
				Assert.All (w2, o => Assert.True (o.GetComponent<Tile> ().isHint));
				Fill (p);
				// After the win the next level has loaded and the Cylinder objects are no longer
				// active.
				p.Run ("wait 7");
				Assert.Equal ("Level: " + (lvl.overallNum + 1), Play.Text ("levelText"));
				Assert.DoesNotContain (EngineHost.AllObjects (), o => o.activeInHierarchy && o.name == "Cylinder");
				Assert.True (lvl.completed);
			}
		}
	}

	[Fact]
	public void TheFourWordBoardEndsThePackAndTheTutorial ()
	{
		using (Play p = Level (1, 5, before: () => {
			// Done in before so that the highest level is in place, after the statics reset, when
			// the scene starts.
			LevelController.GetLevelPacks ();
			LevelController.SetHighestLevel (5);
		}))
		{
			p.Run ("wait 1.5");
			GameBoard4 board = Play.Find<GameBoard4> ();
			List<GameObject> w1 = board.getWord1Tiles ();
			// Word 1 crosses the other three words at three tiles of a sixteen-tile board.
			Assert.Equal (3, w1.Intersect (board.getWord2Tiles ().Concat (board.getWord3Tiles ()).Concat (board.getWord4Tiles ())).Count ());
			Assert.Single (w1.Select (o => o.transform.position.y).Distinct ());
			Assert.Equal (16, Board ().Length);

			// A full board of shifted letters is wrong; the reset then clears it for the right
			// fill.
			Fill (p, null, true);
			p.Run ("wait 0.5");
			Assert.Equal ("That's not right", Play.Text ("wrongText"));
			p.Run ("press GameManager.Reset", "wait 1");
			Fill (p);
			p.Run ("wait 3");
			Assert.True (Play.Find<GameManager> ().won);
			// The win moves the current position on to the next pack and unlocks it.
			Assert.Equal ((2, 1), (LevelController.currLevelPackNum, LevelController.currLevelNum));
			Assert.True (LevelController.GetPack (2).unlocked);

			// The end of the tutorial instead of the stage panel: 70 gems, then TutComplete.
			Assert.Equal (140, Gems.GetInstance ().GetGemAmount ());
			Assert.Contains ("endTutText1", p.Run ("show endTut"));
			Assert.False (PlayerPrefs.HasKey ("TutComplete"));
			p.Run ("press Tutorial.Next");
			Assert.Contains ("endTutText2", p.Run ("show endTut"));
			Assert.True (PlayerPrefs.HasKey ("TutComplete"));
			// The tutorial's login leaves PlayScene for MenuScene on menu 0 and records that it
			// came from the tutorial.
			p.Run ("press TutFBLogin.FBLogin", "wait 0.5");
			Assert.Equal ("MenuScene", Play.Scene);
			Assert.True (LoginController.fromTutorial);
			Assert.Equal (0, MenuController.currMenu);
		}
	}

	[Fact]
	public void TheTutorialOnLevelThreeWaitsForAHint ()
	{
		// The 4 gems set before the start have become 14 by the time the tutorial stands.
		using (Play p = Level (1, 3, before: () => PlayerPrefs.SetInt ("gems", 4)))
		{
			p.Run ("wait 1");
			Tutorial tut = Play.Find<Tutorial> ();
			Assert.True (tut.ShouldPauseGame ());
			Assert.Equal (14, Gems.GetInstance ().GetGemAmount ());
			// While the tutorial pauses the game, a full right fill does not win.
			Fill (p);
			Assert.False (Play.Find<GameManager> ().won);

			p.Run ("press UIController.GiveHint", "wait 0.5");
			// The hint costs 10 gems: 14 becomes 4.
			Assert.Equal (4, Gems.GetInstance ().GetGemAmount ());
			Assert.Contains ("showHintObj", p.Run ("show showHint"));
			p.Run ("press Tutorial.Next");
			Assert.False (tut.ShouldPauseGame ());
			// Fill is called again because Tray reads afresh which tiles still sit in tray slots.
			Fill (p);
			p.Run ("wait 1");
			Assert.True (Play.Find<GameManager> ().won);
		}
	}

	[Fact]
	public void SavedHintsComeBackOnReplay ()
	{
		// Level 7's hints take location 0; level 293's theme is written with an underscore in the pack data.
		foreach (var (pack, level, hint) in new[] { (2, 2, 0), (16, 8, 5) })
		{
			// Each pair gets its own data folder, so the second run sees only that pair's saved
			// hint.
			string data = Directory.CreateTempSubdirectory ("play").FullName;
			string first;
			using (Play p = Level (pack, level, data))
			{
				p.Run ("wait 1", "press UIController.GiveHint", "wait 0.5");
				Assert.Contains (hint, LevelController.GetCurrLevel ().GetHintLocations ());
				// The board is recorded as each tile's answer, with "*" marking a hint.
				first = string.Join (" ", Board ().Select (t => t.answer + (t.isHint ? "*" : "")));
			}
			using (Play p = Level (pack, level, data, seed: 2))
			{
				p.Run ("wait 1");
				Assert.Equal (first, string.Join (" ", Board ().Select (t => t.answer + (t.isHint ? "*" : ""))));
			}
		}
	}

	[Fact]
	public void TheLastLevelOfAPackShowsStageCompleteAndTheNextStartKeepsIt ()
	{
		string data = Directory.CreateTempSubdirectory ("play").FullName;
		// Level 25 is a hard level: one start hint fewer than the settings give.
		using (Play p = Level (2, 20, data))
		{
			p.Run ("wait 1");
			// One saved hint location, with the crossing tiles not counted.
			Assert.Single (LevelController.GetCurrLevel ().GetHintLocations ());
			Fill (p);
			p.Run ("wait 3");
			Assert.True (Play.Find<UIController> ().stageCompleteGroup.gameObject.activeSelf);
			p.Run ("press UIController.CompleteStageButton", "wait 0.5");
			Assert.Equal ("MenuScene", Play.Scene);
			// Completing the stage returns to menu 1 of MenuScene.
			Assert.Equal (1, MenuController.currMenu);
		}
		using (new Play (data: data))
		{
			Assert.True (LevelController.GetPack (2).GetLevel (20).completed);
			Assert.True (LevelController.GetPack (3).GetLevel (1).unlocked);
			// Only the level that was played is marked completed, not the rest of the pack.
			Assert.False (LevelController.GetPack (2).GetLevel (19).completed);
		}
	}

	[Fact]
	public void ShuffleMovesOnlyTheTrayAndResetEmptiesTheBoard ()
	{
		using (Play p = Level (2, 1))
		{
			p.Run ("wait 1.5");
			Tile[] board = Board ();
			string hints = string.Join (" ", board.Select (t => t.GetLetter ()));
			LetterTile[] tray = Tray ();
			// Two open tiles of word 3 are filled, so the tray should be two tiles shorter after
			// the shuffle.
			Fill (p, Play.Find<GameBoard3> ().getWord3Tiles ().Where (o => o.GetComponent<Tile> ().IsOpen ()).Take (2));
			string placed = string.Join (" ", board.Select (t => t.GetLetter ()));
			string order = string.Join (" ", Tray ().Select (l => l.letter + At (l.transform.position)));

			p.Run ("press GameManager.Shuffle", "wait 1");
			Assert.NotEqual (order, string.Join (" ", Tray ().Select (l => l.letter + At (l.transform.position))));
			Assert.Equal (placed, string.Join (" ", board.Select (t => t.GetLetter ())));
			Assert.Equal (tray.Length - 2, Tray ().Length);
			// After the shuffle, every tray tile has its own holder and sits at that holder's
			// position.
			Assert.Equal (Tray ().Length, Tray ().Select (l => l.holderTile).Distinct ().Count ());
			Assert.All (Tray (), l => Assert.Equal (l.holderTile.transform.position, l.transform.position));

			p.Run ("press GameManager.Reset", "wait 1");
			Assert.Equal (hints, string.Join (" ", board.Select (t => t.GetLetter ())));
			Assert.Equal (tray.Length, Tray ().Length);
			// The reset brings the board back to its starting letters and every letter back to a
			// holder with the same letter.
			Assert.All (Tray (), l => Assert.Equal (l.letter, l.holderTile.GetLetter ()));
		}
	}

	[Fact]
	public void AHintCostsTenGemsAndWithTooFewTheStoreOpens ()
	{
		using (Play p = Level (2, 1))
		{
			p.Run ("wait 1");
			int hints = Board ().Count (t => t.isHint);
			p.Run ("press UIController.GiveHint", "wait 0.5");
			Assert.Equal ("60", Play.Text ("gemText"));
			Assert.Equal (hints + 1, Board ().Count (t => t.isHint));
			// Before the hint, locations = hints − 2; after it the count is hints − 1, so the new
			// hint was added to the saved locations.
			Assert.Equal (hints - 1, LevelController.GetCurrLevel ().GetHintLocations ().Count);

			// 55 of the 60 gems are spent, leaving 5, which is below a hint's cost of 10: no hint
			// is given, the game freezes and the store opens.
			Gems.GetInstance ().UseGems (55);
			p.Run ("press UIController.GiveHint", "wait 0.5");
			Assert.Equal ("5", Play.Text ("gemText"));
			Assert.Equal (hints + 1, Board ().Count (t => t.isHint));
			Assert.True (GameManager.freezeGame);
			Assert.True (Play.Find<StoreController> ().storeGroup.gameObject.activeSelf);
		}
	}

	[Fact]
	public void MuteTimerAndMenuButton ()
	{
		using (Play p = Level (1, 2))
		{
			p.Run ("wait 2.1");
			Assert.Equal ("0:02", Play.Text ("timerText"));
			p.Run ("press UIController.ToggleMute");
			Assert.Equal (0, AudioListener.volume);
			Assert.Equal (1, PlayerPrefs.GetInt ("isMuted"));
			Assert.Contains ("MuteButton (0, 0) scale 1 rot 0 image soundOffSprite", p.Run ("show MuteButton"));
			p.Run ("press UIController.ToggleMute");
			Assert.Equal (1, AudioListener.volume);
			p.Run ("press UIController.MenuButton", "wait 0.3");
			// Leaving is delayed: the scene is still PlayScene at 0.3 s and MenuScene on menu 2
			// after another 0.5 s.
			Assert.Equal ("PlayScene", Play.Scene);
			p.Run ("wait 0.5");
			Assert.Equal ("MenuScene", Play.Scene);
			Assert.Equal (2, MenuController.currMenu);
		}
	}

	[Fact]
	public void TheSlotAfterANewLevelPaysGemsByTheSettings ()
	{
		string data = Directory.CreateTempSubdirectory ("play").FullName;
		// The server's settings: every spin lands on the small prize, of 7 gems.
		File.WriteAllText (Path.Combine (data, "server.json"), "{\"nextId\":0,\"matches\":[],\"players\":[],\"settings\":{\"slot_large\":0,\"slot_small\":1,\"slot_none\":0,\"slotaward_small\":7}}");
		using (Play p = Level (1, 2, data))
		{
			// Pressing the button downloads the settings written above before the level is won.
			p.Run ("press ServerSettings.DownloadSettings", "wait 1.5");
			Fill (p);
			p.Run ("wait 5");
			Assert.EndsWith ("rot 0 image littleGem\n", p.Run ("show loot"));
			// 70 gems plus the 7 of the small prize.
			Assert.Equal ("77", Play.Text ("gemText"));
			p.Run ("wait 1");
			Assert.Equal ("Level: 3", Play.Text ("levelText"));
			Assert.Equal ("+7", Play.Text ("winAnimAmtText"));
		}
		// A level played again spins no slot.
		using (Play p = Level (1, 2, data))
		{
			p.Run ("wait 1.5");
			Fill (p);
			p.Run ("wait 4");
			Assert.DoesNotContain ("loot", p.Run ("show loot"));
			// The 77 gems won in the first run were saved and are unchanged in this one.
			Assert.Equal (77, Gems.GetInstance ().GetGemAmount ());
		}
	}

	[Fact]
	public void WordControllerKeepsAPairAndItsHints ()
	{
		string data = Directory.CreateTempSubdirectory ("play").FullName;
		string[] words;
		using (Play p = Level (1, 2, data))
		{
			WordController wc = Play.Find<WordController> ();
			words = wc.GetWords ();
			// The third entry's first letter appears in both words.
			Assert.Contains (words [2] [0], words [0]);
			Assert.Contains (words [2] [0], words [1]);
			wc.AddHintLocation (3);
			wc.AddHintLocation (0);
		}
		using (Play p = Level (1, 2, data))
		{
			WordController wc = Play.Find<WordController> ();
			Assert.Equal (words, wc.GetWords ());
			// Hint locations come back in the order they were added.
			Assert.Equal (new[] { 3, 0 }, wc.GetHintLocations ());
			wc.ResetGame ();
			Assert.NotEqual ("", wc.GetWords () [0]);
			// ResetGame clears the hints and still leaves a word pair in place.
			Assert.Empty (wc.GetHintLocations ());
		}
	}

	[Fact]
	public void StageKeepsItsHintsPuzzleAndUnlock ()
	{
		string data = Directory.CreateTempSubdirectory ("play").FullName;
		List<string[]> words = new List<string[]> { new[] { "carrot", "grape", "r" }, new[] { "dive", "dunk", "d" } };
		using (new Play (data: data))
		{
			Stage stage = new Stage ("Food");
			stage.SetWords (words);
			Assert.True (stage.isLocked);
			// The words were given as carrot, grape and are checked here as grape, carrot, so the
			// swapped order is accepted.
			Assert.True (stage.CheckAnswer ("grape", "carrot"));
			stage.AddHintLocation (4);
			stage.IncLevel ();
			// Location 4 was added at puzzle 0 and location 2 after IncLevel, at puzzle 1.
			stage.AddHintLocation (2);
			stage.SetUnlocked ();
		}
		using (new Play (data: data))
		{
			Stage stage = new Stage ("Food");
			stage.SetWords (words);
			Assert.False (stage.isLocked);
			Assert.Equal (1, stage.GetCurrPuzzle ());
			Assert.Equal (new[] { "dive", "dunk", "d" }, stage.GetWords ());
			Assert.Equal (new[] { 2 }, stage.GetHintLocations ());
			stage.IncLevel ();
			Assert.True (stage.Completed ());
			// After the last of the two puzzles the stage counts as completed, and the hint list
			// read back is the first puzzle's [4].
			Assert.Equal (new[] { 4 }, stage.GetHintLocations ());
		}
	}
}
