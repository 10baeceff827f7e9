/*
 * Runs one round of a crossword-style letter puzzle whose two, three or four words cross on shared
 * cells. Start loads the level from LevelController or MultiplayerController, lays out the
 * matching board, builds fourteen tray slots in two rows, then calls StartGame. StartGame spawns
 * one tile per letter of the combined words with shared letters counted once, pre-places crossing
 * letters and starting hints, and spreads the rest over the tray. Each unpaused frame, Update
 * checks the played letters and locks finished words. It calls Win once the whole answer matches
 * or the multiplayer 120-second limit passes, plays the end-of-round sequence, and otherwise
 * routes pointer input through HandleInput. The static letterTiles list holds only tiles the
 * player can still move: hinting or locking a tile removes it from that list, while allLetterTiles
 * keeps every tile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;   // Required when Using UI elements.
using Amazon.MobileAnalytics;
using Amazon.MobileAnalytics.MobileAnalyticsManager;

public class GameManager : MonoBehaviour
{
	private const int NONE = 0;
	private const int EASY = 1;
	private const int REGULAR = 2;
	private const int HARD = 3;
	/// <summary>
	/// Bonus amount shown as "+N" by StartGame while winAnimShouldDisplay is set; StartGame clears
	/// the flag, so the bonus shows for one round only.
	/// </summary>
	public static int winAnimAmount = 2;
	public static bool winAnimShouldDisplay = false;

	public WordController wc;

	public GameBoard gameBoard;
	public GameBoard3 gameBoard3;
	public GameBoard4 gameBoard4;

	public GameObject letterTile;

	public GameObject blankTile;
	public GameObject tileHolderObj;

	public AudioSource tileDropSound;

	public AudioSource winSound;
	public AudioSource winSoundPersistent;
	public AudioSource popSound;
	public AudioSource stageWinSound;

	public UIController uiController;
	public Transform parent;

	public Tutorial tut;

	public Sprite blankImg;

	// These are needed in iPad land, to centre things on screen (economically)
	public RectTransform multiplayerCenterer;

	/// <summary>
	/// Copied from currLevel.completed in Win before the level counter advances, so later screens
	/// can tell whether this level had been finished before.
	/// </summary>
	public static bool lastLevelWasCompleted;

	// Will hold game board of the current game type.
	private IGameBoard currGameboard;

	/// <summary>
	/// Number of starting hints to hand out; also sent as the StartHints attribute in Win's
	/// analytics events.
	/// </summary>
	private int startHints = 0;
	/// <summary>
	/// Length of the combined letter string in StartGame, i.e. the number of distinct letters on
	/// the board once shared cells are counted once.
	/// </summary>
	private int puzzleLen = 0;

	public Text lastRound;
	public Text thisRound;

	public Text lastRoundQ;
	public Text thisRoundQ;

	public Animator endRoundAnim;
	public Animator multiEndRoundAnim;

	public GameObject endRoundParent;
	public GameObject endQuickParent;
	public GameObject endMultiParent;

	public Text wrongText;
	public LoonyTunesPlayCam loonyCam;
	public Text winAnimAmtText;
	public GameObject winAnimAmtObj;
	public GameObject slot;

	private string horizontalWord;
	private string verticalWord;
	private string intersectingLetter;
	/// <summary>
	/// Set by Update only when the full answer is correct and just before Win, so the CheckLock
	/// methods that run afterwards in the same frame pop the final letters with WinPop instead of
	/// locking them as hints.
	/// </summary>
	private bool winLockIn = false;

	private string lastVert = String.Empty;
	private string lastHorz = String.Empty;
	/// <summary>
	/// World-unit width of the tray; Start divides it into seven equal columns per row.
	/// </summary>
	private float width = 5.4f;

	private String word1;
	private String word2;
	private String word3;

	private static int levelsSinceHard = 0;
	private static int levelsSinceEasy = 0;
	/// <summary>
	/// While true, Update returns at once, so no checks, timers or input run.
	/// </summary>
	public static bool freezeGame = false;
	/// <summary>
	/// Static so the static FindLetterTileForHolder can search it. Tiles leave this list when they
	/// become hints or belong to a locked word, so every lookup that goes through it ignores fixed
	/// letters.
	/// </summary>
	public static List<GameObject> letterTiles;
	/// <summary>
	/// Board cells taken from the active game board; a cell's index in this list is the hint
	/// location stored on the level and replayed by GiveHintAtLocation.
	/// </summary>
	private List<GameObject> tileHolders;
	/// <summary>
	/// Fourteen tray slots built by Start: indices 0–6 form the upper row and 7–13 the lower row,
	/// each row laid out left to right.
	/// </summary>
	private List<Tile> blankTiles;
	/// <summary>
	/// Every spawned letter tile, including pre-placed crossings and hints that have been removed
	/// from letterTiles.
	/// </summary>
	public static List<GameObject> allLetterTiles;

	private List<GameObject> finalTiles;

	/// <summary>
	/// The tile currently picked up or tapped; HandleInput moves it, and hint or lock code clears
	/// it so a dragged tile is never left half-held.
	/// </summary>
	private GameObject selectedLetterTile = null;

	public static bool freeplay = false;
	public bool won = false;
	private bool springAnimation = false;
	private int animationNum = 0;
	private float animationTimer;

	private bool wrongFeedback = false;

	/// <summary>
	/// Vertical offset added to the pointer position while dragging, both for where the tile is
	/// drawn and for which board cell is highlighted.
	/// </summary>
	private float yOffset;
	private bool isDragging = false;

	private LetterTile dragTile = null;
	private Vector3 dragStart;
	private List<int> hintLocations = new List<int> ();

	// Really important!
	public static int numWords = 2;

	/// <summary>
	/// Static so the timer survives scene reloads; in multiplayer Start resets it only on level 1,
	/// so GetTime and the 120-second limit count from the first puzzle of the match.
	/// </summary>
	private static float startTime;
	/// <summary>
	/// Set by ResetTime and consumed by Update on its next running frame, which then restarts
	/// startTime.
	/// </summary>
	private static bool shouldResetTime = false;
	public float solveTime;
	public bool hasStarted = false;

	private int hintsUsed;

	private bool winPopAnimation = false;

	private Level currLevel;

	public static bool fromPlayScene = false;

	public static bool isMultiplayer = false;

	//Count of word locks/pops to ensure sound does not play before the words are finished popping!
	public static int winPopCount = 0;

	private bool isEndRoundAnim = false;
	private bool isEndRoundAnimQuick = false;
	private bool isEndRoundMulti = false;
	private bool playWinSound = false;

	public static int playCount = 1;
	public static int freePlayCount = 1;
	/// <summary>
	/// Reset to zero by GiveHint and raised by one in Win.
	/// </summary>
	private static int levelsSinceHint = 0;
	private static int lastDifficuly = 0;
	private static int currDifficuly = 2;
	private static int lastLevelHintsUsed = 0;
	/// <summary>
	/// Running total of hints across levels; Win adds each level's hintsUsed.
	/// </summary>
	private static int hintsUsedInCycle = 0;
	private static int regularInARow = 0;
	/// <summary>
	/// Per-word lock flags. CheckLock2 uses word1Locked for the horizontal word and word2Locked for
	/// the vertical one, so each word locks once. They are instance fields, so each new GameManager
	/// starts with them false.
	/// </summary>
	private bool word1Locked = false;
	private bool word2Locked = false;
	private bool word3Locked = false;
	private bool word4Locked = false;

	/// <summary>
	/// Set when the multiplayer time runs out or the match's last level is won; Win keeps the end
	/// animation at its default speed and Update skips MultiplayerDelayedShrinkAndDelete while it
	/// is set.
	/// </summary>
	public static bool outOfTime = false;

	/// <summary>
	/// Raised at the very start of Win, before Win's early returns, and cleared by Start and
	/// StartGame.
	/// </summary>
	public static bool disableUIForWin = false;


	/// <summary>
	/// Builds the tiles for the round and must run after Start has filled tileHolders' board and
	/// blankTiles. It strings the words together with shared letters removed and spawns one
	/// LetterTile per character. Crossing letters are fixed on their cells, starting hints are
	/// applied, and the remaining movable tiles are shuffled into the tray. The body reads
	/// verticalWord, horizontalWord, intersectingLetter and currLevel rather than its parameters.
	/// </summary>
	public void StartGame(string word1, string word2, string letter)
	{
		disableUIForWin = false;

		if (winAnimShouldDisplay)
		{
			winAnimAmtText.text = "+" + winAnimAmount.ToString();
			winAnimAmtObj.SetActive(true);
			winAnimShouldDisplay = false;
		}

		if (numWords == 2)
		{
			tileHolders = gameBoard.GetAllTiles ();
		}
		else if (numWords == 3)
		{
			tileHolders = gameBoard3.GetAllTiles ();
		}
		else
		{
			tileHolders = gameBoard4.GetAllTiles ();
		}

		letterTiles = new List<GameObject> ();
		allLetterTiles = new List<GameObject> ();

		String compWord;

		if (numWords == 2)
		{
			// Removing the last occurrence of the crossing letter leaves one tile for the shared
			// cell. Example: "hello" + "world" = "helloworld"; the last 'o' is at index 6, giving
			// "hellowrld", 9 letters for the 5 + 5 − 1 board cells.
			compWord = verticalWord + horizontalWord;
			compWord = compWord.Remove (compWord.LastIndexOf (intersectingLetter.ToCharArray () [0]), 1);

			bool usedInter = false;
			LetterTile t = null;

			for (int i = 0; i < compWord.Length; i++)
			{
				string textVal = compWord [i].ToString ();
				GameObject l = Instantiate (letterTile) as GameObject;
				l.transform.SetParent (transform.parent);

				LetterTile tile = l.GetComponent<LetterTile> ();
				tile.letter = textVal;

				letterTiles.Add (l);
				allLetterTiles.Add (l);
				// The first tile whose letter matches the crossing letter (ignoring case) becomes
				// the fixed tile on the intersection; in the example above that is the 'o' from
				// "hello" at index 4.
				if (textVal.Equals (intersectingLetter, StringComparison.OrdinalIgnoreCase) && !usedInter)
				{
					t = tile;
					usedInter = true;
				}
			}

			if (t != null)
			{
				t.SetHint (gameBoard.intersectedTile);
				GameObject lt = null;

				// Finds the GameObject that owns the fixed crossing tile so it can be dropped from
				// letterTiles while staying in allLetterTiles.
				foreach (GameObject l in letterTiles)
				{
					LetterTile cur = l.GetComponent<LetterTile> ();
					if (cur == t)
					{
						lt = l;
					}
				}
				letterTiles.Remove (lt);

			}
		}
		else if (numWords == 3)
		{
			// Intersection positions are 1-based. word2 and word3 each lose their crossing letter,
			// while word1 stays whole, so compWord indices word1Intersection1 − 1 and
			// word1Intersection2 − 1 are word1's own crossing letters. Example: word2 "cat" with
			// word2Intersection 2 becomes "ct".
			String remWord2 = currLevel.word2.Remove (currLevel.word2Intersection - 1, 1);
			String remWord3 = currLevel.word3.Remove (currLevel.word3Intersection - 1, 1);

			compWord = currLevel.word1 + remWord2 + remWord3;

			print ("word len " + compWord.Length);
			for (int i = 0; i < compWord.Length; i++)
			{
				string textVal = compWord [i].ToString ();
				GameObject l = Instantiate (letterTile) as GameObject;
				l.transform.SetParent (transform.parent);

				LetterTile tile = l.GetComponent<LetterTile> ();
				tile.letter = textVal;

				allLetterTiles.Add (l);
				// Crossing letters are pinned on their board cells and never enter letterTiles, so
				// the player cannot move them.
				if (i == currLevel.word1Intersection1 - 1)
				{
					tile.SetHint (gameBoard3.intersectedTile1);
				}
				else if (i == currLevel.word1Intersection2 - 1)
				{
					tile.SetHint (gameBoard3.intersectedTile2);
				}
				else
				{
					letterTiles.Add (l);
				}
			}
		}

		else
		{
			// Same layout as the three-word case plus word4; a third crossing tile is pinned where
			// the compWord index equals varIntersection − 1.
			String remWord2 = currLevel.word2.Remove (currLevel.word2Intersection - 1, 1);
			String remWord3 = currLevel.word3.Remove (currLevel.word3Intersection - 1, 1);
			String remWord4 = currLevel.word4.Remove (currLevel.word4Intersection - 1, 1);

			compWord = currLevel.word1 + remWord2 + remWord3 + remWord4;



			print ("word len " + compWord.Length);
			print ("comb word " + compWord);

			for (int i = 0; i < compWord.Length; i++)
			{
				string textVal = compWord [i].ToString ();
				GameObject l = Instantiate (letterTile) as GameObject;
				l.transform.SetParent (transform.parent);

				LetterTile tile = l.GetComponent<LetterTile> ();
				tile.letter = textVal;

				allLetterTiles.Add (l);
				if (i == currLevel.word1Intersection1 - 1)
				{
					tile.SetHint (gameBoard4.intersectedTile1);
				}
				else if (i == currLevel.word1Intersection2 - 1)
				{
					tile.SetHint (gameBoard4.intersectedTile2);
				}
				else if (i == currLevel.varIntersection - 1)
				{
					tile.SetHint (gameBoard4.intersectedTile3);
				}
				else
				{
					letterTiles.Add (l);
				}
			}
		}
		puzzleLen = compWord.Length;

		print ("hints saved num" + currLevel.GetHintLocations ().Count);
		// Multiplayer start hints depend on the score gap. Player 1 gets a gap-aware count on
		// rounds 2 and 4, player 2 on rounds 3 and 5. scoreDif is the opponent's earlier total
		// minus the player's own; other rounds pass a gap of 0.
		if (isMultiplayer)
		{
			int levelNum = MultiplayerController.GetInstance ().levelNum;
			MultiplayerMatch match = MultiplayerController.GetInstance ().currMatch;

			if (match.IsPlayer1 ())
			{
				if (match.roundNum == 2 || match.roundNum == 4)
				{
					int scoreDif = 0;
					if (match.roundNum == 2)
					{
						scoreDif = match.player2Score1 - match.player1Score1;
					}
					else
					{
						scoreDif = (match.player2Score1 + match.player2Score2) - (match.player1Score1 + match.player1Score2);
					}

					if (MultiplayerController.GetInstance ().currMatch.roundNum == 0)
					{
						startHints = ServerSettings.GetInstance ().GetHintsMultiplayer (puzzleLen, currLevel.numWords, levelNum, scoreDif);
					}
					else
					{
						startHints = MultiplayerController.GetInstance ().currMatch.GetHintsMultiplayer (puzzleLen, currLevel.numWords, levelNum, scoreDif);
					}
				}
				else
				{
					startHints = ServerSettings.GetInstance ().GetHintsMultiplayer (puzzleLen, currLevel.numWords, levelNum, 0);
				}
			}
			else
			{
				if (match.roundNum == 3 || match.roundNum == 5)
				{
					int scoreDif = 0;
					if (match.roundNum == 3)
					{
						scoreDif = match.player1Score1 - match.player2Score1;
					}
					else
					{
						scoreDif = (match.player1Score1 + match.player1Score2) - (match.player2Score1 + match.player2Score2);
					}
					if (MultiplayerController.GetInstance ().currMatch.roundNum == 0)
					{
						startHints = ServerSettings.GetInstance ().GetHintsMultiplayer (puzzleLen, currLevel.numWords, levelNum, scoreDif);
					}
					else
					{
						startHints = MultiplayerController.GetInstance ().currMatch.GetHintsMultiplayer (puzzleLen, currLevel.numWords, levelNum, scoreDif);
					}
				}
				else
				{
					startHints = ServerSettings.GetInstance ().GetHintsMultiplayer (puzzleLen, currLevel.numWords, levelNum, 0);
				}
			}

			print ("start hints: " + startHints);
			// Keeps giving hints after startHints runs out while more than 14 tiles are movable,
			// because the tray has only 14 slots. Each successful GiveStartHint removes one tile
			// from letterTiles.
			while (startHints > 0 || letterTiles.Count > 14)
			{
				GiveStartHint ();
				startHints--;
			}
		}
		else
		{
			// Overall level 1 uses a fixed set of board cell indices; GiveHintAtLocation ignores
			// any index outside tileHolders.
			if (currLevel.overallNum == 1)
			{
				GiveHintAtLocation (1);
				GiveHintAtLocation (3);
				GiveHintAtLocation (4);
				GiveHintAtLocation (5);
				GiveHintAtLocation (6);
				GiveHintAtLocation (9);
				GiveHintAtLocation (10);
			}
			else
			if (!currLevel.IsCompleted () && currLevel.GetHintLocations ().Count > 0 && currLevel.overallNum != 3)
			{
				// Replays hint locations stored on an unfinished level, so reopening it shows the
				// same pre-placed letters. Overall level 3 always gets fresh hints instead.
				for (int i = 0; i < currLevel.GetHintLocations ().Count; i++)
				{
					GiveHintAtLocation (currLevel.GetHintLocations () [i]);
				}
			}
			else
			{
				// Fresh hints scale with puzzleLen on early levels. Example with puzzleLen 9:
				// levels 1–2 give round(6.75) = 7 hints and levels 3–5 give round(4.95) = 5. Later
				// levels ask ServerSettings.
				if (currLevel.overallNum <= 2)
				{
					startHints = (int)Mathf.Round (0.75f * puzzleLen);
				}
				else if (currLevel.overallNum <= 5)
				{
					startHints = (int)Mathf.Round (0.55f * puzzleLen);
				}
				else
				{
					startHints = ServerSettings.GetInstance ().GetHints (currLevel.overallNum, puzzleLen, currLevel.numWords);
				}

				if (ServerSettings.GetInstance ().IsHard (currLevel.overallNum))
				{
					startHints--;
				}
				print ("start hints:" + startHints);
				while (startHints > 0 || letterTiles.Count > 14)
				{
					GiveStartHint ();
					startHints--;
				}

				// Persists the hint locations that GiveHintToWord recorded on currLevel, so the
				// replay branch above can restore them.
				LevelController.SaveCurrPack ();
			}
		}
		print ("letter tiles: " + letterTiles.Count);

		// Copies the movable tiles so they can be drawn at random without disturbing letterTiles.
		List<GameObject> newLetterTiles = new List<GameObject> ();
		List<GameObject> letterTilesLeft = new List<GameObject> ();

		for (int i = 0; i < letterTiles.Count; i++)
		{
			letterTilesLeft.Add (letterTiles [i]);
		}

		if (isMultiplayer || currLevel.overallNum != 1)
		{
			while (letterTilesLeft.Count > 0)
			{
				int idx = UnityEngine.Random.Range (0, letterTilesLeft.Count);
				newLetterTiles.Add (letterTilesLeft [idx]);
				letterTilesLeft.RemoveAt (idx);
			}
		}
		else
		{
			// Single-player level 1 places only the second and first movable tiles, in that order,
			// so it needs at least two to remain after its fixed hints.
			newLetterTiles.Add (letterTilesLeft [1]);
			newLetterTiles.Add (letterTilesLeft [0]);
		}

		// The first half of the tiles take the first open slots scanning from index 0 (upper row,
		// left to right). The rest scan from index 13 downward, filling the lower row from the
		// right. Example: 9 tiles put 4 in slots 0–3 and 5 in slots 13 down to 9, provided each
		// placement fills its slot.
		for (int i = 0; i < newLetterTiles.Count / 2; i++)
		{
			GameObject cur = newLetterTiles [i];
			LetterTile curLt = cur.GetComponent<LetterTile> ();
			foreach(Tile t in blankTiles)
			{
				if (t.IsOpen())
				{
					curLt.SetOrigHolder(t);
					curLt.transform.position = t.transform.position;
					curLt.PopInDelay();
					break;
				}
			}
		}

		for (int i = newLetterTiles.Count / 2; i < newLetterTiles.Count; i++)
		{
			GameObject cur = newLetterTiles [i];
			LetterTile curLt = cur.GetComponent<LetterTile> ();
			for (int j = blankTiles.Count - 1; j >= 0; j--) 
			{
				Tile blank = blankTiles[j];
				if (blank.IsOpen ())
				{
					curLt.SetOrigHolder (blank);
					curLt.transform.position = blank.transform.position;
					curLt.PopInDelay ();
					break;
				}
			}
		}

		// Update, Shuffle and Reset do nothing until this is set.
		hasStarted = true;
	}

	/// <summary>
	/// Unity entry point. It resets win state, starts the timer, loads the level, sets up the board
	/// for the word count and creates the tray before calling StartGame, which depends on
	/// blankTiles already existing.
	/// </summary>
	void Start()
	{
		disableUIForWin = false;
		winPopCount = 0;

		if (isMultiplayer)
		{
			// Multiplayer rounds make sure an interstitial ad request is pending when none is
			// loaded.
			if (GameOverController.admobInterstitial == null || (!GameOverController.admobInterstitial.IsLoaded ()))
			{
				GameOverController.RequestGoogleInterstitial ();
			}
		}
		// In multiplayer the timer starts only on level 1, so later levels keep measuring from the
		// match start.
		if (!isMultiplayer || MultiplayerController.GetInstance ().levelNum == 1)
		{

			startTime = Time.time;
			if (isMultiplayer)
			{
				MultiplayerController.GetInstance ().startRoundTime = Time.time;
			}
		}

		wrongText.text = String.Empty;
		if (isMultiplayer)
		{
			currLevel = MultiplayerController.GetInstance ().GetCurrLevel ();
			verticalWord = currLevel.word1;
			horizontalWord = currLevel.word2;
			intersectingLetter = currLevel.intersectingLetter;
			numWords = currLevel.numWords;

			print ("multi numwords" + numWords);

			Analytics.CustomEvent ("StartMultiplayer");
		}
		else
		{
			currLevel = LevelController.GetCurrLevel ();
			numWords = currLevel.numWords;

			verticalWord = currLevel.word1;
			horizontalWord = currLevel.word2;
			intersectingLetter = currLevel.intersectingLetter;

			// Single-player levels with an empty word fall back to a fixed two-word pair.
			// Multiplayer levels are used as loaded.
			if (verticalWord.Length <= 0 || horizontalWord.Length <= 0)
			{
				verticalWord = "hello";
				horizontalWord = "world";
				intersectingLetter = "o";
			}

			// Contains with a string argument is an ordinal, case-sensitive check, so a crossing
			// letter that differs in case from both words also triggers the fallback pair.
			if (!verticalWord.Contains (intersectingLetter) || !horizontalWord.Contains (intersectingLetter))
			{
				verticalWord = "hello";
				horizontalWord = "world";
				intersectingLetter = "o";
			}

			// Separate start events fire only for these milestone levels; the generic StartLvl
			// event below fires for every single-player level.
			if (currLevel.overallNum == 1)
			{
				Analytics.CustomEvent ("StartLvl1");
			}
			else if (currLevel.overallNum == 2)
			{
				Analytics.CustomEvent ("StartLvl2");
			}
			else if (currLevel.overallNum == 3)
			{
				Analytics.CustomEvent ("StartLvl3");
			}
			else if (currLevel.overallNum == 4)
			{
				Analytics.CustomEvent ("StartLvl4");
			}
			else if (currLevel.overallNum == 5)
			{
				Analytics.CustomEvent ("StartLvl5");
			}
			else if (currLevel.overallNum == 6)
			{
				Analytics.CustomEvent ("StartLvl6");
			}
			else if (currLevel.overallNum == 10)
			{
				Analytics.CustomEvent ("StartLvl10");
			}
			else if (currLevel.overallNum == 20)
			{
				Analytics.CustomEvent ("StartLvl20");
			}
			else if (currLevel.overallNum == 50)
			{
				Analytics.CustomEvent ("StartLvl50");
			}
			else if (currLevel.overallNum == 100)
			{
				Analytics.CustomEvent ("StartLvl100");
			}
			else if (currLevel.overallNum == 200)
			{
				Analytics.CustomEvent ("StartLvl200");
			}
			else if (currLevel.overallNum == 300)
			{
				Analytics.CustomEvent ("StartLvl300");
			}
			else if (currLevel.overallNum == 500)
			{
				Analytics.CustomEvent ("StartLvl500");
			}

			Analytics.CustomEvent ("StartLvl");
		}

		print ("level" + currLevel.overallNum);
		print ("num words: " + currLevel.numWords);

		// The two-word board is always reached through gameBoard directly; currGameboard is
		// assigned only for three and four words, and the three- and four-word code paths go
		// through it.
		if (numWords == 2)
		{
			gameBoard.SetBoard (verticalWord, horizontalWord, intersectingLetter);
		}
		else if (numWords == 3)
		{
			currGameboard = gameBoard3;
			gameBoard3.SetBoard (currLevel.word1, currLevel.word2, currLevel.word3, currLevel.word1Intersection1,
				currLevel.word1Intersection2, currLevel.word2Intersection, currLevel.word3Intersection,
				currLevel.word1IsHorizontal);
		}
		else
		{
			currGameboard = gameBoard4;
			gameBoard4.SetBoard (currLevel);
		}

		blankTiles = new List<Tile> ();
		for (int i = 0; i < 7; i++)
		{

			// Centres seven columns of width/7 on x = 0. With width 5.4 the step is about 0.771,
			// so x runs from about −2.314 at i = 0 to +2.314 at i = 6.
			float x = -1.0f * (width - width / 7f) / 2.0f + (width / 7f) * i;
			Vector2 spot = new Vector2 (x, -2.95f);
			GameObject hold = Instantiate (tileHolderObj, spot, transform.rotation) as GameObject;
			Color trans = new Color (1f, 1f, 1f, 0.75f);
			hold.GetComponent<SpriteRenderer> ().color = trans;
			Tile cur = hold.GetComponent<Tile> ();
			blankTiles.Add (cur);
		}
		for (int i = 0; i < 7; i++)
		{

			float x = -1.0f * (width - width / 7f) / 2.0f + (width / 7f) * i;
			Vector2 spot = new Vector2 (x, -3.75f);
			GameObject hold = Instantiate (tileHolderObj, spot, transform.rotation) as GameObject;
			Color trans = new Color (1f, 1f, 1f, 0.75f);
			hold.GetComponent<SpriteRenderer> ().color = trans;
			Tile cur = hold.GetComponent<Tile> ();
			blankTiles.Add (cur);
		}

		// Only word counts of 2, 3 or 4 start a game; any other value leaves hasStarted false, so
		// Update keeps returning early.
		if (numWords == 2)
		{
			StartGame (verticalWord, horizontalWord, intersectingLetter);
			tut.StartTut ();

		}

		if (numWords == 3)
		{
			print ("is ready, start game");
			StartGame (string.Empty, string.Empty, string.Empty);
			tut.StartTut ();
		}

		if (numWords == 4)
		{
			print ("is ready, start game");
			StartGame (string.Empty, string.Empty, string.Empty);
			tut.StartTut ();

		}
	}

	/// <summary>
	/// Easy tuning: below overall level 25 it adds one hint to the easy table. Like the other
	/// tables these results are not clamped, so short puzzles with three or four words can go
	/// negative.
	/// </summary>
	int GetEasyHintsForLevel (int len)
	{
		print ("easy");
		if (currLevel.overallNum < 25)
		{
			return GetNumHintsEasy (len) + 1;
		}
		else
		{
			return GetNumHintsEasy (len);
		}
	}

	/// <summary>
	/// Regular tuning: the easy table below level 25, the normal table from level 25 on.
	/// </summary>
	public int GetRegularHintsForLevel (int len)
	{
		print ("regular");

		if (currLevel.overallNum < 25)
		{
			return GetNumHintsEasy (len);
		}
		else
		{
			return GetNumHintsNormal (len);
		}
	}

	/// <summary>
	/// Hard tuning: one fewer hint than the regular choice.
	/// </summary>
	public int GetHardHintsForLevel (int len)
	{
		print ("hard");

		if (currLevel.overallNum < 25)
		{
			return GetNumHintsEasy (len) - 1;
		}
		else
		{
			return GetNumHintsNormal (len) - 1;
		}
	}

	/// <summary>
	/// Very hard tuning: the normal table minus one below level 25, otherwise the hard table minus
	/// one.
	/// </summary>
	public int GetVeryHardHintsForLevel (int len)
	{
		print ("very hard");
		if (currLevel.overallNum < 25)
		{
			return GetNumHintsNormal (len) - 1;
		}
		else
		{
			return GetNumHintsHard (len) - 1;
		}
	}

	/// <summary>
	/// Level-scaled table: the offset raises every length threshold as the level grows. Example:
	/// len 10 at level 100 gives offset 1; 10 is over 6 and 8 but within 10, so 2 hints, or 1 with
	/// three or four words. The result is clamped at 0.
	/// </summary>
	int GetNumHints (int len, int lvl)
	{
		int offset = 0;
		if (lvl <= 15)
		{
			offset = -2;
		}
		else if (lvl <= 55)
		{
			offset = 0;
		}
		else if (lvl <= 125)
		{
			offset = 1;
		}
		else if (lvl <= 225)
		{
			offset = 2;
		}
		else if (lvl <= 560)
		{
			offset = 3;
		}
		else
		{
			offset = 4;
		}

		int numHints = 0;
		if (len <= 5 + offset)
		{
			numHints = 0;
		}
		else if (len <= 7 + offset)
		{
			numHints = 1;
		}
		else if (len <= 9 + offset)
		{
			numHints = 2;
		}
		else if (len <= 11 + offset)
		{
			numHints = 3;
		}
		else if (len <= 15 + offset)
		{
			numHints = 4;
		}
		else
		{
			numHints = 5;
		}

		if (numWords != 2)
		{
			numHints--;
		}

		return Mathf.Max (0, numHints);
	}

	/// <summary>
	/// Easy length table, e.g. len 8 gives 3 hints. Every table drops one hint for boards with
	/// other than two words, and none of them except GetNumHints clamps at zero.
	/// </summary>
	int GetNumHintsEasy (int len)
	{
		int numHints = 0;
		if (len <= 4)
		{
			numHints = 0;
		}
		else if (len <= 5)
		{
			numHints = 1;
		}
		else if (len <= 7)
		{
			numHints = 2;
		}
		else if (len <= 9)
		{
			numHints = 3;
		}
		else if (len <= 14)
		{
			numHints = 4;
		}
		else
		{
			numHints = 5;
		}
		if (numWords != 2)
		{
			numHints--;
		}
		return numHints;
	}

	/// <summary>
	/// Normal length table; it matches GetNumHints with offset 0, minus the clamp. Example: len 10
	/// gives 3 hints.
	/// </summary>
	int GetNumHintsNormal (int len)
	{
		int numHints = 0;
		if (len <= 5)
		{
			numHints = 0;
		}
		else if (len <= 7)
		{
			numHints = 1;
		}
		else if (len <= 9)
		{
			numHints = 2;
		}
		else if (len <= 11)
		{
			numHints = 3;
		}
		else if (len <= 15)
		{
			numHints = 4;
		}
		else
		{
			numHints = 5;
		}
		if (numWords != 2)
		{
			numHints--;
		}
		return numHints;
	}

	/// <summary>
	/// Hard length table, e.g. len 10 gives 2 hints and len 6 gives 0 (−1 with three or four
	/// words).
	/// </summary>
	int GetNumHintsHard (int len)
	{
		int numHints = 0;
		if (len <= 6)
		{
			numHints = 0;
		}
		else if (len <= 8)
		{
			numHints = 1;
		}
		else if (len <= 10)
		{
			numHints = 2;
		}
		else if (len <= 14)
		{
			numHints = 3;
		}
		else
		{
			numHints = 4;
		}
		if (numWords != 2)
		{
			numHints--;
		}
		return numHints;
	}

	/// <summary>
	/// Expert length table, e.g. len 12 gives 2 hints.
	/// </summary>
	int GetNumHintsExpert (int len)
	{
		int numHints = 0;
		if (len <= 7)
		{
			numHints = 0;
		}
		else if (len <= 9)
		{
			numHints = 1;
		}
		else if (len <= 12)
		{
			numHints = 2;
		}
		else if (len <= 17)
		{
			numHints = 3;
		}
		else
		{
			numHints = 4;
		}
		if (numWords != 2)
		{
			numHints--;
		}
		return numHints;
	}

	/// <summary>
	/// Genius length table, e.g. len 12 gives 1 hint and len 20 gives 3.
	/// </summary>
	int GetNumHintsGenius (int len)
	{
		int numHints = 0;
		if (len <= 9)
		{
			numHints = 0;
		}
		else if (len <= 12)
		{
			numHints = 1;
		}
		else if (len <= 19)
		{
			numHints = 2;
		}
		else 
		{
			numHints = 3;
		}
		if (numWords != 2)
		{
			numHints--;
		}
		return numHints;
	}

	/// <summary>
	/// Builds a random order of all tray slots, then moves each movable tile now in the tray (its
	/// holder's answer is empty) to the next slot in that order. The inner loop acts only on the
	/// first remaining entry: it moves into that slot if open, otherwise swaps with its occupant,
	/// and removes the slot either way.
	/// </summary>
	public void Shuffle()
	{
		if (!hasStarted || won || tut.inTutorial)
		{
			return;
		}
		UISoundManager.GetInstance ().playClick ();

		List<Tile> newSpots = new List<Tile>();
		List<Tile> visitedSpots = new List<Tile>();
		visitedSpots.AddRange(blankTiles);

		while (visitedSpots.Count > 0)
		{

			int idx = UnityEngine.Random.Range(0, visitedSpots.Count);
			newSpots.Add(visitedSpots[idx]);
			visitedSpots.RemoveAt(idx);
		}

		foreach (GameObject l in letterTiles)
		{
			LetterTile cur = l.GetComponent<LetterTile>();

			if (cur.GetHolder().answer == String.Empty)
			{
				for (int i = 0; i < newSpots.Count; i++) 
				{
					Tile t = newSpots [i];
					if (t.IsOpen ())
					{
						cur.SetHolderEase (t);
						newSpots.RemoveAt(i);
						break;
					} 
					else
					{
						LetterTile occupant = FindLetterTileForHolder (t);
						LetterTile.SwapTiles (cur, occupant);
						newSpots.RemoveAt(i);
						break;
					}
				}

			}
		}
	}

	/// <summary>
	/// Returns every movable tile sitting on a board cell (non-empty answer) to the first open tray
	/// slot; hints and locked letters are not in letterTiles and stay put.
	/// </summary>
	public void Reset()
	{
		if (!hasStarted || won || tut.inTutorial)
		{
			return;
		}
		UISoundManager.GetInstance ().playClick ();

		foreach (GameObject l in letterTiles)
		{
			LetterTile cur = l.GetComponent<LetterTile>();

			if (cur.GetHolder().answer != String.Empty)
			{

				for (int i = 0; i < blankTiles.Count; i++)
				{
					Tile t = blankTiles[i];
					if (t.IsOpen())
					{
						cur.SetHolderEase(t);
						break;
					}
				}

			}
		}
	}

	/// <summary>
	/// Pins a tile with the letter of board cell idx onto that cell. The loop keeps the last
	/// matching movable tile. Out-of-range indices and letters with no movable tile left do
	/// nothing. Unlike GiveHintToWord, it does not record the location again.
	/// </summary>
	public void GiveHintAtLocation (int idx)
	{
		if (idx >= 0 && idx < tileHolders.Count)
		{
			Tile hintTile = tileHolders [idx].GetComponent<Tile> ();
			LetterTile myTile = null;
			foreach (GameObject l in letterTiles)
			{
				LetterTile cur = l.GetComponent<LetterTile> ();
				if (cur.letter == hintTile.answer)
				{
					myTile = cur;
				}
			}

			if (myTile == null)
			{
				return;
			}

			myTile.SetHintDelayPop (hintTile);
			letterTiles.Remove (myTile.gameObject);
		}
	}

	/// <summary>
	/// A word can take another hint only while its hinted cells are fewer than its length minus
	/// two. Example: a 5-letter word with 2 hints passes (2 &lt; 3), with 3 it does not, so each
	/// word keeps at least two cells for the player.
	/// </summary>
	bool ShouldGiveHintToWord (List<GameObject> wTiles)
	{
		int numHints = 0;
		foreach (GameObject g in wTiles)
		{
			Tile tile = g.GetComponent<Tile> ();
			if (tile.isHint)
			{
				numHints++;
			}
		}

		return numHints < wTiles.Count - 2;
	}

	/// <summary>
	/// Picks a random non-hinted cell of the word by counting only non-hint cells up to randIdx. It
	/// pins the last matching non-hint movable tile there. In single player it stores the cell's
	/// index on the level so a restart can replay it.
	/// </summary>
	void GiveHintToWord (List<GameObject> wTiles)
	{
		int numHints = 0;
		foreach (GameObject g in wTiles)
		{
			Tile tile = g.GetComponent<Tile> ();
			if (tile.isHint)
			{
				numHints++;
			}
		}

		int randIdx;
		if (wTiles.Count - numHints - 1 == 0) //for some reason i can't figure out why, I get divide by zero, so need this
		{
			randIdx = 0;
		}
		else
		{
			randIdx = UnityEngine.Random.Range (0, wTiles.Count - numHints);
		}

		Tile randTile = null;
		int curNum = 0;

		foreach (GameObject g in wTiles)
		{
			Tile tile = g.GetComponent<Tile> ();
			if (!tile.isHint)
			{
				if (curNum == randIdx)
				{
					randTile = tile;
				}
				curNum++;
			}
		}

		if (randTile == null)
		{
			return;
		}

		LetterTile myTile = null;
		foreach (GameObject l in letterTiles)
		{
			LetterTile cur = l.GetComponent<LetterTile> ();
			if (!cur.isHint && cur.letter == randTile.answer)
			{
				myTile = cur;
			}
		}

		if (myTile == null)
		{
			return;
		}

		myTile.SetHintDelayPop (randTile);
		letterTiles.Remove (myTile.gameObject);

		int loc = tileHolders.IndexOf (randTile.gameObject);
		if (!isMultiplayer) {
			currLevel.AddHintLocation (loc);
		}

	}

	/// <summary>
	/// Gives at most one starting hint. It returns when one or no movable tile is left, drops any
	/// current selection first, then chooses which word to try first with probability proportional
	/// to its size. The chained checks advance curSpot within a pass, so over the two passes every
	/// word is tried.
	/// </summary>
	void GiveStartHint ()
	{
		if (letterTiles.Count <= 1)
		{
			return;
		}

		if (selectedLetterTile != null)
		{
			selectedLetterTile.GetComponent<LetterTile> ().SetDefault ();
		}
		selectedLetterTile = null;

		int num = UnityEngine.Random.Range (0, letterTiles.Count);

		//Hintable word pick section
		if (numWords == 2)
		{
			// Example: a 5-tile horizontal and a 4-tile vertical word give horzPer 5/9 ≈ 0.556, so
			// the horizontal word is tried first about 56% of the time.
			float rand = UnityEngine.Random.value;
			int horzNum = gameBoard.GetHorzTiles ().Count;
			int vertNum = gameBoard.GetVertTiles ().Count;
			int total = horzNum + vertNum;

			float horzPer = horzNum / (total * 1f);
			int curSpot; //which word to check first , 0 = hor, 1 = ver

			if (rand < horzPer)
			{
				curSpot = 0;
			}
			else
			{
				curSpot = 1;
			}

			for (int i = 0; i < 2; i++)
			{
				if (curSpot == 0)
				{
					List<GameObject> wordTiles = gameBoard.GetHorzTiles ();
					if (ShouldGiveHintToWord (wordTiles))
					{
						GiveHintToWord (wordTiles);
						break;
					}
					curSpot = (curSpot + 1) % 2;
				}

				if (curSpot == 1)
				{
					List<GameObject> wordTiles = gameBoard.GetVertTiles ();
					if (ShouldGiveHintToWord (wordTiles))
					{
						GiveHintToWord (wordTiles);
						break;
					}
					curSpot = (curSpot + 1) % 2;
				}
			}
		}
		else if (numWords == 3)
		{
			float rand = UnityEngine.Random.value;
			// word1's weight is its tile count less 2 here (less 3 in the four-word branch).
			// Example: 6, 4 and 5 tiles weigh 4, 4 and 5 out of 13, giving thresholds 0.308 and
			// 0.615.
			int w1 = currGameboard.getWord1Tiles ().Count - 2;
			int w2 = currGameboard.getWord2Tiles ().Count;
			int w3 = currGameboard.getWord3Tiles ().Count;
			int total = w1 + w2 + w3;

			float w1Per = w1 / (total * 1f);
			float w2Per = w1Per + (w2 / (total * 1f));

			int curSpot; //which word to check first 	   0=w1, 1 = w2, 2 = w3

			if (rand < w1Per)
			{
				curSpot = 0;
			}
			else if (rand < w2Per)
			{
				curSpot = 1;
			}
			else
			{
				curSpot = 2;
			}

			for (int i = 0; i < 2; i++)
			{
				if (curSpot == 0)
				{
					List<GameObject> wordTiles = currGameboard.getWord1Tiles ();
					if (ShouldGiveHintToWord (wordTiles))
					{
						GiveHintToWord (wordTiles);
						break;
					}
					curSpot = (curSpot + 1) % 3;
				}

				if (curSpot == 1)
				{
					List<GameObject> wordTiles = currGameboard.getWord2Tiles ();
					if (ShouldGiveHintToWord (wordTiles))
					{
						GiveHintToWord (wordTiles);
						break;
					}
					curSpot = (curSpot + 1) % 3;
				}

				if (curSpot == 2)
				{
					List<GameObject> wordTiles = currGameboard.getWord3Tiles ();
					if (ShouldGiveHintToWord (wordTiles))
					{
						GiveHintToWord (wordTiles);
						break;
					}
					curSpot = (curSpot + 1) % 3;
				}
			}
		}
		else
		{
			float rand = UnityEngine.Random.value;
			int w1 = currGameboard.getWord1Tiles ().Count - 3;
			int w2 = currGameboard.getWord2Tiles ().Count;
			int w3 = currGameboard.getWord3Tiles ().Count;
			int w4 = currGameboard.getWord4Tiles ().Count;
			int total = w1 + w2 + w3 + w4;

			float w1Per = w1 / (total * 1f);
			float w2Per = w1Per + (w2 / (total * 1f));
			float w3Per = w2Per + (w3 / (total * 1f));

			int curSpot; //which word to check first 	   0=w1, 1 = w2, 2 = w3, 3 = w4

			if (rand < w1Per)
			{
				curSpot = 0;
			}
			else if (rand < w2Per)
			{
				curSpot = 1;
			}
			else if (rand < w3Per)
			{
				curSpot = 2;
			}
			else
			{
				curSpot = 3;
			}

			for (int i = 0; i < 2; i++)
			{
				if (curSpot == 0)
				{
					List<GameObject> wordTiles = currGameboard.getWord1Tiles ();
					if (ShouldGiveHintToWord (wordTiles))
					{
						GiveHintToWord (wordTiles);
						break;
					}
					curSpot = (curSpot + 1) % 4;
				}

				if (curSpot == 1)
				{
					List<GameObject> wordTiles = currGameboard.getWord2Tiles ();
					if (ShouldGiveHintToWord (wordTiles))
					{
						GiveHintToWord (wordTiles);
						break;
					}
					curSpot = (curSpot + 1) % 4;
				}

				if (curSpot == 2)
				{
					List<GameObject> wordTiles = currGameboard.getWord3Tiles ();
					if (ShouldGiveHintToWord (wordTiles))
					{
						GiveHintToWord (wordTiles);
						break;
					}
					curSpot = (curSpot + 1) % 4;
				}

				if (curSpot == 3)
				{
					List<GameObject> wordTiles = currGameboard.getWord4Tiles ();
					if (ShouldGiveHintToWord (wordTiles))
					{
						GiveHintToWord (wordTiles);
						break;
					}
					curSpot = (curSpot + 1) % 4;
				}
			}

		}
	}

	/// <summary>
	/// Player-requested hint. It picks a random movable tile and finds a non-hint board cell
	/// needing its letter (the last such cell). Any tile sitting there is bounced to the tray
	/// unless it is the chosen tile, then the chosen tile is pinned. The location is recorded in
	/// both modes, hintsUsed rises and the pack is saved.
	/// </summary>
	public void GiveHint ()
	{
		UISoundManager.GetInstance ().playClick ();
		int idx = UnityEngine.Random.Range (0, letterTiles.Count);
		GameObject ltObj = letterTiles [idx];
		LetterTile lt = ltObj.GetComponent <LetterTile> ();
		// Stops any movement the tile is running before it is pinned as a hint.
		lt.StopAllCoroutines ();

		if (selectedLetterTile != null)
		{
			LetterTile t = selectedLetterTile.GetComponent <LetterTile> ();
			t.SetDefault ();
			isDragging = false;
			dragTile = null;
			t.SnapReset ();
		}
		selectedLetterTile = null;

		levelsSinceHint = 0;

		Tile hintTile = null;

		foreach (GameObject go in tileHolders)
		{
			Tile thisTile = go.GetComponent<Tile> ();
			if (thisTile.answer == lt.letter && !thisTile.isHint)
			{
				hintTile = thisTile;
			}
		}

		tut.hintPos = hintTile.transform.position;
		tut.UsedHint ();

		LetterTile myTile = GetLetterTile (hintTile);

		if (myTile != lt)
		{
			ResetTile (hintTile);
		}

		lt.SetHint (hintTile);
		letterTiles.Remove (ltObj);

		int loc = tileHolders.IndexOf (hintTile.gameObject);
		currLevel.AddHintLocation (loc);

		hintsUsed++;

		LevelController.SaveCurrPack ();

	}

	/// <summary>
	/// Linear search of movable tiles only; returns null when the holder is empty or holds a hint
	/// or locked letter.
	/// </summary>
	public static LetterTile FindLetterTileForHolder (Tile t)
	{
		foreach (GameObject ltGO in letterTiles)
		{
			LetterTile cur = ltGO.GetComponent<LetterTile> ();
			if (cur.holderTile == t)
			{
				return cur;
			}
		}
		return null;
	}

	/// <summary>
	/// Like FindLetterTileForHolder, but it also returns null when no tray slot is open, even if a
	/// movable tile sits in t.
	/// </summary>
	LetterTile GetLetterTile(Tile t)
	{
		foreach (GameObject ltGO in letterTiles)
		{
			LetterTile cur = ltGO.GetComponent<LetterTile>();
			if (cur.holderTile == t)
			{
				for (int i = 0; i < blankTiles.Count; i++)
				{
					Tile blank = blankTiles[i];
					if (blank.IsOpen())
					{
						return cur;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Sends the movable tile in t to the first open tray slot; with no open slot the tile stays.
	/// </summary>
	void ResetTile(Tile t)
	{
		foreach (GameObject ltGO in letterTiles)
		{
			LetterTile cur = ltGO.GetComponent<LetterTile>();
			if (cur.holderTile == t)
			{
				for (int i = 0; i < blankTiles.Count; i++)
				{
					Tile blank = blankTiles[i];
					if (blank.IsOpen())
					{
						cur.SetHolderEase(blank);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// The previous tile is deselected only after the new one accepts selection, so a failed
	/// SetSelected leaves the old selection in place.
	/// </summary>
	void SetNewSelectedLetterTile (GameObject tileObj)
	{
		LetterTile lt = tileObj.GetComponent<LetterTile> ();

		// Do not proceed to update the tile if set selected returns false b/c it has no holder!
		if (!lt.SetSelected ())
		{
			return;
		}

		if (selectedLetterTile != null)
		{
			selectedLetterTile.GetComponent<LetterTile> ().SetDefault ();
		}
		selectedLetterTile = tileObj;
		lt.SetSelected ();
	}

	/// <summary>
	/// Pointer handling in four phases within one frame. A press picks the nearest movable tile as
	/// a drag candidate. Holding past 0.1 units starts or continues a drag. A release after a drag
	/// drops the tile. A release without a drag is treated as a tap.
	/// </summary>
	void HandleInput ()
	{
		if (letterTiles == null || tileHolders == null)
		{
			return;
		}

		// Remembers where the press began so the hold phase can tell a tap from a drag.
		if (Input.GetMouseButtonDown (0))
		{
			Vector2 pos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			GameObject letter = GetClosestLetterTile (pos);

			if (letter != null)
			{
				dragTile = letter.GetComponent<LetterTile> ();
			}
			dragStart = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		}

		if (Input.GetMouseButton (0))
		{
			Vector3 mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);

			BoxCollider2D selectedBox = null;
			if (selectedLetterTile != null)
			{
				selectedBox = selectedLetterTile.GetComponent<BoxCollider2D> ();
			}

			BoxCollider2D dragBox = null;
			if (dragTile != null)
			{
				dragBox = dragTile.GetComponent<BoxCollider2D> ();
			}

			// Moving more than 0.1 world units from dragStart counts as a drag.
			if ((mousePos - dragStart).magnitude > 0.1f)
			{
				// Pressing inside the candidate tile while another is selected drops the old
				// selection, so the pressed tile becomes the dragged one.
				if ((selectedLetterTile != null) && (dragBox != null) && dragBox.bounds.Contains (new Vector2 (dragStart.x, dragStart.y)))
				{
					selectedLetterTile.GetComponent<LetterTile> ().SetDefault ();
					selectedLetterTile = null;
				}

				// A drag may start or continue when nothing is selected, a drag is already
				// running, or the pointer is over the selected tile. A tile mid-swap is never
				// picked up.
				if ((selectedLetterTile == null) ||
				    isDragging || (selectedBox != null) && selectedBox.bounds.Contains (new Vector2 (mousePos.x, mousePos.y)))
				{
					if (dragTile != null && !dragTile.swapping)
					{
						SetNewSelectedLetterTile (dragTile.gameObject);
						if (selectedLetterTile != null)
						{
							if (!isDragging)
							{
								selectedLetterTile.transform.position = new Vector3 (mousePos.x, mousePos.y + yOffset, 0);
								iOSHapticController.instance.TriggerImpactLight ();
							}
							isDragging = true;
						}
					}
				}
			}

			// The held tile follows the pointer plus yOffset. Board cells under that point are
			// highlighted, but only when a tile was already selected at the start of this frame.
			if (isDragging)
			{
				selectedLetterTile.transform.position = new Vector3 (mousePos.x, mousePos.y + yOffset, 0);

				foreach (GameObject go in tileHolders)
				{
					BoxCollider2D box = go.GetComponent <BoxCollider2D> ();
					Tile holder = go.GetComponent<Tile> ();
					if (selectedBox != null && box.bounds.Contains (new Vector2 (mousePos.x, mousePos.y + yOffset)))
					{
						holder.SetHover ();
					}
					else
					{
						holder.SetNormal ();
					}
				}
				// Moving dragStart each frame measures the next frame's movement from here rather
				// than from the first press.
				dragStart = mousePos;
			}
		}

		// Drop order: a board cell within 1.2 units, then a tray slot within 1.2 units, otherwise
		// the tile returns through Reset. Each accepted drop returns from the method.
		if (Input.GetMouseButtonUp (0) && isDragging)
		{
			Vector2 mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			bool found = false;
			GameObject pickedTile = GetClosestTile (mousePos);
			if (pickedTile != null)
			{
				Tile pickedHolder = pickedTile.GetComponent<Tile> ();

				if (selectedLetterTile != null)
				{
					tileDropSound.Play ();
					iOSHapticController.instance.TriggerImpactLight ();
					LetterTile t = selectedLetterTile.GetComponent<LetterTile> ();

					// Allows for dragging from one position into an open spot without swap
					if (pickedHolder.IsOpen ())
					{
						// Records for the tutorial that a tile has been placed.
						tut.hasPlacedATile = true;
						t.SetHolder (pickedHolder);
						selectedLetterTile = null;
						found = true;
						isDragging = false;
						dragTile = null;
						pickedHolder.SetNormal ();
						return;
					}
					else
					{
						// Essentially, this case is: first, we dragged an open tile, taking it off the board
						// (and out of its holder); then we dragged it back onto a tile which is taken.
						// Thus, we want to switch the two tiles.
						// Iterative approach to finding holder.
						foreach (GameObject l in letterTiles)
						{
							// Only movable tiles are searched, so dropping onto a hint or locked
							// letter swaps nothing and falls through to the tray check.
							LetterTile other = l.GetComponent<LetterTile> ();
							if (other.GetHolder () == pickedHolder && selectedLetterTile != l)
							{
								LetterTile.SwapTiles (l.GetComponent<LetterTile> (), t);
								selectedLetterTile.GetComponent<LetterTile> ().SetDefault ();
								selectedLetterTile = null;
								dragTile = null;
								isDragging = false;
								pickedHolder.SetNormal ();
								return;
							}
						}
					}
				}
			}

			// Tray fallback for drops that missed every board cell or landed on a fixed letter.
			Tile closestblankTile = GetClosestBlankTile (mousePos);

			if (selectedLetterTile != null && closestblankTile != null)
			{
				LetterTile curTile = selectedLetterTile.GetComponent<LetterTile> ();

				tileDropSound.Play ();
				iOSHapticController.instance.TriggerImpactLight ();

				if (closestblankTile.IsOpen ())
				{
					isDragging = false;
					dragTile = null;
					curTile.SetHolder (closestblankTile);
					selectedLetterTile = null;
					found = true;
					return;
				}
				else
				{
					// Essentially, this case is: first, we dragged an open tile, taking it off the board
					// (and out of its holder); then we dragged it back onto a tile which is taken.
					// Thus, we want to switch the two tiles.
					// Iterative approach to finding holder.
					foreach (GameObject l in letterTiles)
					{
						LetterTile other = l.GetComponent<LetterTile> ();
						if (other.GetHolder () == closestblankTile && selectedLetterTile != l)
						{
							LetterTile.SwapTiles (l.GetComponent<LetterTile> (), curTile);
							selectedLetterTile.GetComponent<LetterTile> ().SetDefault ();
							selectedLetterTile = null;
							dragTile = null;
							isDragging = false;
							closestblankTile.SetNormal ();
							return;
						}
					}
				}
			}

			// Reached only when no target accepted the tile, since every successful drop above
			// returns first.
			if (!found)
			{
				isDragging = false;
				LetterTile tile = selectedLetterTile.GetComponent<LetterTile> ();
				tile.Reset ();
				selectedLetterTile = null;
				dragTile = null;
				tileDropSound.Play ();
				iOSHapticController.instance.TriggerImpactLight ();
				return;
			}
			else
			{
				isDragging = false;
			}
		}

		// Tap release. It moves the selected tile to a tapped open board cell or open tray slot.
		// Otherwise it swaps with a tapped tile, selects the tapped tile, or, on empty space,
		// clears the selection.
		if (Input.GetMouseButtonUp (0) && !isDragging)
		{
			Vector2 mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			GameObject pickedTile = GetClosestTile (mousePos);
			if (pickedTile != null)
			{
				Tile pickedHolder = pickedTile.GetComponent<Tile> ();

				if (selectedLetterTile != null)
				{
					LetterTile curTile = selectedLetterTile.GetComponent<LetterTile> ();

					tileDropSound.Play ();
					iOSHapticController.instance.TriggerImpactLight ();

					// Allows for dragging from one position into an open spot without swap
					if (pickedHolder.IsOpen ())
					{
						// An occupied board cell is ignored here; the tap then falls through to
						// the tray and tile checks below.
						curTile.SetHolderEase (pickedHolder);
						selectedLetterTile = null;
						return;
					}

				}
			}

			Tile closestblankTile = GetClosestBlankTile (mousePos);

			if (selectedLetterTile != null && closestblankTile != null)
			{
				LetterTile curTile = selectedLetterTile.GetComponent<LetterTile> ();


				if (closestblankTile.IsOpen ())
				{
					curTile.SetHolderEase (closestblankTile);
					selectedLetterTile = null;
					dragTile = null;
					tileDropSound.Play ();
					iOSHapticController.instance.TriggerImpactLight ();
					return;
				}
			}

			GameObject pickedLetterTile = GetClosestLetterTile (mousePos);
			if (pickedLetterTile != null)
			{
				LetterTile pickedLt = pickedLetterTile.GetComponent<LetterTile> ();

				// A tapped tile that already has a holder swaps places with the selected one.
				if (selectedLetterTile != null && pickedLt.GetHolder () != null)
				{
					tileDropSound.Play ();
					iOSHapticController.instance.TriggerImpactLight ();
					LetterTile.SwapTiles (selectedLetterTile.GetComponent<LetterTile> (), pickedLt);
					selectedLetterTile.GetComponent<LetterTile> ().SetDefault ();
					selectedLetterTile = null;
				}
				else
				if (!pickedLetterTile.GetComponent<LetterTile> ().swapping)
				{
					// Selection is refused for a tile still running a swap.
					SetNewSelectedLetterTile (pickedLetterTile);
					iOSHapticController.instance.TriggerImpactLight ();
				}
			}
			else if (selectedLetterTile != null)
			{
				// Tapping empty space with a tile selected deselects it.
				LetterTile t = selectedLetterTile.GetComponent<LetterTile> ();
				selectedLetterTile = null;
				dragTile = null;
				t.SetDefault ();
			}

		}
	}

	/// <summary>
	/// Nearest movable tile to the pointer, accepted within 0.8 world units. An empty list leaves
	/// the distance at 10000, so the result is null.
	/// </summary>
	public GameObject GetClosestLetterTile (Vector2 mousePos)
	{
		GameObject found = null;
		float closest = 10000.0f;
		foreach (GameObject l in letterTiles)
		{
			Vector2 cur = new Vector2(l.transform.position.x, l.transform.position.y);
			if ((cur - mousePos).magnitude < closest)
			{
				closest = (cur - mousePos).magnitude;
				found = l;
			}
		}

		if (closest < 0.8f)
		{
			return found;
		}

		return null;
	}

	/// <summary>
	/// Nearest board cell, accepted within 1.2 world units, whether or not it is occupied.
	/// </summary>
	public GameObject GetClosestTile (Vector2 mousePos)
	{
		GameObject found = null;
		float closest = 10000.0f;
		foreach (GameObject l in tileHolders)
		{
			Vector2 cur = new Vector2 (l.transform.position.x, l.transform.position.y);

			if ((cur - mousePos).magnitude < closest)
			{
				closest = (cur - mousePos).magnitude;
				found = l;
			}
		}

		if (closest < 1.2f)
		{
			return found;
		}

		return null;
	}

	/// <summary>
	/// Nearest tray slot, accepted within 1.2 world units, whether or not it is open.
	/// </summary>
	public Tile GetClosestBlankTile(Vector2 mousePos)
	{
		Tile closest = null;
		float closestDist = 10000.0f;
		foreach (Tile t in blankTiles)
		{
			Vector2 cur = new Vector2(t.transform.position.x, t.transform.position.y);

			if ((cur - mousePos).magnitude < closestDist)
			{
				closestDist = (cur - mousePos).magnitude;
				closest = t;
			}
		}

		if (closestDist < 1.2f)
		{
			return closest;
		}

		return null;
	}

	/// <summary>
	/// Deferred so the timer restarts on Update's next running frame rather than at the call.
	/// </summary>
	public static void ResetTime ()
	{
		shouldResetTime = true;
	}

	/// <summary>
	/// Ends the round. It waits, returning early, while any movable tile is still swapping; Update
	/// calls it again next frame because the board still matches. It runs only once per round. It
	/// records time and hint stats, sends analytics, picks which end panel to use, then starts
	/// WinAnimation.
	/// </summary>
	public void Win ()
	{
		disableUIForWin = true;
		foreach (GameObject l in letterTiles)
		{
			LetterTile cur = l.GetComponent<LetterTile> ();
			if (cur.swapping)
			{
				return;
			}
		}

		if (won)
		{
			return;
		}

		print ("win");

		// Trigget iOS taptic feedback
		iOSHapticController.instance.TriggerNotificationSuccess ();

		lastLevelWasCompleted = currLevel.completed;
		playWinSound = true;

		levelsSinceHint++;
		SessionManager.GetInstance ().CompleteLevel ();
		// In multiplayer startTime marks the match start, so solveTime and the reported times span
		// all rounds so far.
		solveTime = Time.time - startTime;
		lastLevelHintsUsed = hintsUsed;
		hintsUsedInCycle += hintsUsed;
		if (isMultiplayer)
		{
			Analytics.CustomEvent ("WinMultiplayer", new Dictionary<string, object> {
				{ "hintsUsed", hintsUsed },
				{ "time", Time.time - startTime }
			});
			MobileAnalyticsManager.CustomEvent analyticsEvent = new MobileAnalyticsManager.CustomEvent ("LevelCompleteMultiplayer");
			analyticsEvent.AddAttribute ("Theme", currLevel.theme);
			analyticsEvent.AddAttribute ("RoundNumber", MultiplayerController.GetInstance ().currMatch.roundNum.ToString ());
			analyticsEvent.AddAttribute ("PuzzleNumber", MultiplayerController.GetInstance().GetCurrLevel().levelNum.ToString ());
			analyticsEvent.AddAttribute ("NumberWords", currLevel.numWords.ToString ());
			analyticsEvent.AddAttribute ("PuzzleLen", puzzleLen.ToString ());
			analyticsEvent.AddAttribute ("StartHints", startHints.ToString ());
			analyticsEvent.AddAttribute ("SettingsGroup", ServerSettings.GetInstance ().SettingsGroup.ToString ());
			analyticsEvent.AddAttribute ("MatchId", MultiplayerController.GetInstance ().currMatch.matchID ?? "NA");
			analyticsEvent.AddMetric ("SolveTime", Time.time - startTime);
			analyticsEvent.AddMetric ("HintsUsed", hintsUsed);
			AWSManager.Instance.AnalyticsManager.RecordEvent (analyticsEvent);
		}
		else
		{
			Analytics.CustomEvent ("Win", new Dictionary<string, object> {
					{ "theme", currLevel.theme },
					{ "puzzleNum", currLevel.overallNum },
					{ "hintsUsed", hintsUsed },
					{ "time", Time.time - startTime }
				});
			MobileAnalyticsManager.CustomEvent analyticsEvent = new MobileAnalyticsManager.CustomEvent ("LevelComplete");
			analyticsEvent.AddAttribute ("Theme", currLevel.theme);
			analyticsEvent.AddAttribute ("LevelNumber", currLevel.overallNum.ToString ());
			analyticsEvent.AddAttribute ("NumberWords", currLevel.numWords.ToString ());
			analyticsEvent.AddAttribute ("PuzzleLen", puzzleLen.ToString ());
			analyticsEvent.AddAttribute ("StartHints", startHints.ToString ());
			analyticsEvent.AddAttribute ("SettingsGroup", ServerSettings.GetInstance ().SettingsGroup.ToString ());
			analyticsEvent.AddMetric ("SolveTime", Time.time - startTime);
			analyticsEvent.AddMetric ("HintsUsed", hintsUsed);
			analyticsEvent.AddMetric ("GemAmount", Gems.GetInstance().GetGemAmount());
			AWSManager.Instance.AnalyticsManager.RecordEvent (analyticsEvent);
		}

		won = true;
		playCount++;
		if (isMultiplayer)
		{
			isEndRoundMulti = true;
			if (!outOfTime)
			{
				multiEndRoundAnim.speed = 1.8f;
			}

			// Only the multiplayer panel is kept; the two single-player panels are destroyed.
			Destroy (endRoundParent);
			Destroy (endQuickParent);
			
			// extra check for analytics
			if (MultiplayerController.GetInstance().levelNum >= MultiplayerController.GetInstance().GetNumberOfLevels())
			{
				// Winning the match's final level also sets outOfTime, so Update skips the delayed
				// shrink for that round.
				outOfTime = true;
			}
		}
		else if (LevelController.IncLevel ())
		{
			// A solve under 30 seconds uses the quick panel and destroys the others; slower solves
			// use the regular panel. Both show this level's number and the next.
			if (solveTime < 30)
			{
				isEndRoundAnimQuick = true;
				Destroy (endMultiParent);
				Destroy (endRoundParent);
			}
			else
			{
				isEndRoundAnim = true;
				Destroy (endMultiParent);
				Destroy (endQuickParent);
			}
			lastRound.text = currLevel.overallNum.ToString ();
			thisRound.text = (currLevel.overallNum + 1).ToString ();

			lastRoundQ.text = currLevel.overallNum.ToString ();
			thisRoundQ.text = (currLevel.overallNum + 1).ToString ();
		}
		else if (LevelController.IncLevelPack ())
		{
		}
		WinAnimation ();
	}

	public void multiplayerDisableRoundNumberAnim()
	{
		lastRound.text = "3";
		thisRound.text = "Round Complete!";
	}

	/// <summary>
	/// Sets the delay before Update shows the end screen: none in multiplayer, 1 s when the
	/// stage-complete path applies (currLevelNum ≤ currLevel.levelNum), otherwise 4.5 s. The
	/// countdown starts only after winPopCount drops to zero.
	/// </summary>
	public void WinAnimation()
	{
		springAnimation = true;
		if (isMultiplayer)
		{
			animationTimer = 0.0f;
		}
		else if (LevelController.currLevelNum <= currLevel.levelNum)
		{
			animationTimer = 1f;
		}
		else
		{
			animationTimer = 4.5f;
		}
		animationNum = 0;
	}

	/// <summary>
	/// Seconds since startTime; Update compares it with the 120-second multiplayer limit.
	/// </summary>
	public float GetTime ()
	{
		return Time.time - startTime;
	}

	/// <summary>
	/// Locks each two-word answer once its played letters match. It drops any held tile, then
	/// visits the word's cells with a 0.1 s step per cell. The delay grows even past skipped hint
	/// cells, so timing follows cell position: a 5-letter word uses 0 to 0.4 s. Each locked tile
	/// leaves letterTiles; in multiplayer its cell is recorded too.
	/// </summary>
	void CheckLock2 ()
	{
		bool atLeastOne = false;
		if (!word1Locked && gameBoard.getPlayedHorizontalLetters () == horizontalWord)
		{
			if (selectedLetterTile != null)
			{
				LetterTile t = selectedLetterTile.GetComponent <LetterTile> ();
				t.SetDefault ();
				isDragging = false;
				dragTile = null;
				t.SnapReset ();
			}
			selectedLetterTile = null;
			float delay = 0;
			List<GameObject> w1tiles = gameBoard.GetHorzTiles ();
			foreach (GameObject g in w1tiles)
			{
				Tile horzTile = g.GetComponent<Tile> ();
				LetterTile l = GetLetterTile (horzTile);
				if (l != null && !l.isHint)
				{
					if (winLockIn)
					{
						l.WinPop (delay);
					}
					else
					{
						l.SetHintWithDelay (horzTile, delay);
					}
					letterTiles.Remove (l.gameObject);

					if (isMultiplayer) {
						int loc = tileHolders.IndexOf (horzTile.gameObject);
						currLevel.AddHintLocation (loc);
					}
				}
				delay += 0.1f;
			}
			word1Locked = true;
			atLeastOne = true;
		}

		if (!word2Locked && gameBoard.getPlayedVerticalLetters () == verticalWord)
		{
			if (selectedLetterTile != null)
			{
				LetterTile t = selectedLetterTile.GetComponent <LetterTile> ();
				t.SetDefault ();
				isDragging = false;
				dragTile = null;
				t.SnapReset ();
			}
			selectedLetterTile = null;
			List<GameObject> w2tiles = gameBoard.GetVertTiles ();
			float delay = 0;
			foreach (GameObject g in w2tiles)
			{
				Tile vertTile = g.GetComponent<Tile> ();
				LetterTile l = GetLetterTile (vertTile);
				if (l != null && !l.isHint)
				{
					if (winLockIn)
					{
						l.WinPop (delay);
					}
					else
					{
						l.SetHintWithDelay (vertTile, delay);
					}
					letterTiles.Remove (l.gameObject);
					if (isMultiplayer) {
						int loc = tileHolders.IndexOf (vertTile.gameObject);
						currLevel.AddHintLocation (loc);
					}
				}
				delay += 0.1f;
			}
			word2Locked = true;
			atLeastOne = true;
		}

		// One save, or one multiplayer solved-word increment, per call, even when both words lock
		// in the same frame.
		if (atLeastOne)
		{
			if (isMultiplayer)
			{
				MultiplayerController.GetInstance ().wordSolvedCount++;
			}
			else
			{
				LevelController.SaveCurrPack ();
			}
		}
	}

	/// <summary>
	/// Same locking as CheckLock2 for the three- and four-word boards, asking currGameboard whether
	/// each word is correct.
	/// </summary>
	void CheckLock3or4 ()
	{
		bool atLeastOne = false;
		if (!word1Locked && currGameboard.word1IsCorrect (currLevel.word1))
		{
			if (selectedLetterTile != null)
			{
				LetterTile t = selectedLetterTile.GetComponent <LetterTile> ();
				t.SetDefault ();
				isDragging = false;
				dragTile = null;
				t.SnapReset ();
			}
			selectedLetterTile = null;
			List<GameObject> w1tiles = currGameboard.getWord1Tiles ();
			float delay = 0;
			foreach (GameObject g in w1tiles)
			{
				Tile wordTile = g.GetComponent<Tile> ();
				LetterTile l = GetLetterTile (wordTile);
				if (l != null && !l.isHint)
				{
					if (winLockIn)
					{
						l.WinPop (delay);
					}
					else
					{
						l.SetHintWithDelay (wordTile, delay);
					}
					letterTiles.Remove (l.gameObject);
					if (isMultiplayer) {
						int loc = tileHolders.IndexOf (wordTile.gameObject);
						currLevel.AddHintLocation (loc);
					}
				}
				delay += 0.1f;
			}
			word1Locked = true;
			atLeastOne = true;
		}

		if (!word2Locked && currGameboard.word2IsCorrect (currLevel.word2))
		{
			if (selectedLetterTile != null)
			{
				LetterTile t = selectedLetterTile.GetComponent <LetterTile> ();
				t.SetDefault ();
				isDragging = false;
				dragTile = null;
				t.SnapReset ();
			}
			selectedLetterTile = null;
			
			float delay = 0;
			List<GameObject> w2tiles = currGameboard.getWord2Tiles ();
			foreach (GameObject g in w2tiles)
			{
				Tile wordTile = g.GetComponent<Tile> ();
				LetterTile l = GetLetterTile (wordTile);
				if (l != null && !l.isHint)
				{
					if (winLockIn)
					{
						l.WinPop (delay);
					}
					else
					{
						l.SetHintWithDelay (wordTile, delay);
					}
					letterTiles.Remove (l.gameObject);
					if (isMultiplayer) {
						int loc = tileHolders.IndexOf (wordTile.gameObject);
						currLevel.AddHintLocation (loc);
					}
				}
				delay += 0.1f;
			}
			word2Locked = true;
			atLeastOne = true;
		}

		if (!word3Locked && currGameboard.word3IsCorrect (currLevel.word3))
		{
			if (selectedLetterTile != null)
			{
				LetterTile t = selectedLetterTile.GetComponent <LetterTile> ();
				t.SetDefault ();
				isDragging = false;
				dragTile = null;
				t.SnapReset ();
			}
			selectedLetterTile = null;
			
			float delay = 0;
			List<GameObject> w3tiles = currGameboard.getWord3Tiles ();
			foreach (GameObject g in w3tiles)
			{
				Tile wordTile = g.GetComponent<Tile> ();
				LetterTile l = GetLetterTile (wordTile);
				if (l != null && !l.isHint)
				{
					if (winLockIn)
					{
						l.WinPop (delay);
					}
					else
					{
						l.SetHintWithDelay (wordTile, delay);
					}
					letterTiles.Remove (l.gameObject);
					if (isMultiplayer) {
						int loc = tileHolders.IndexOf (wordTile.gameObject);
						currLevel.AddHintLocation (loc);
					}
				}
				delay += 0.1f;
			}
			word3Locked = true;
			atLeastOne = true;
		}

		if (!word4Locked && currGameboard.word4IsCorrect (currLevel.word4))
		{
			if (selectedLetterTile != null)
			{
				LetterTile t = selectedLetterTile.GetComponent <LetterTile> ();
				t.SetDefault ();
				isDragging = false;
				dragTile = null;
				t.SnapReset ();
			}
			selectedLetterTile = null;
			
			float delay = 0;
			List<GameObject> w4tiles = currGameboard.getWord4Tiles ();
			foreach (GameObject g in w4tiles)
			{
				Tile wordTile = g.GetComponent<Tile> ();
				LetterTile l = GetLetterTile (wordTile);
				if (l != null && !l.isHint)
				{
					if (winLockIn)
					{
						l.WinPop (delay);
					}
					else
					{
						l.SetHintWithDelay (wordTile, delay);
					}
					letterTiles.Remove (l.gameObject);
					if (isMultiplayer) {
						int loc = tileHolders.IndexOf (wordTile.gameObject);
						currLevel.AddHintLocation (loc);
					}
				}
				delay += 0.1f;
			}
			word4Locked = true;
			atLeastOne = true;
		}

		if (atLeastOne)
		{
			if (isMultiplayer)
			{
				MultiplayerController.GetInstance ().wordSolvedCount++;
			}
			else
			{
				LevelController.SaveCurrPack ();
			}
		}
	}

	/// <summary>
	/// Per-frame order matters. Pause checks come first, then the deferred timer reset and the
	/// multiplayer time limit. The end screen and countdown wait for winPopCount to reach zero. The
	/// answer check runs before the lock check, so a final correct move sets winLockIn before the
	/// last words lock. Input runs only until the round is won.
	/// </summary>
	void Update ()
	{
		if (freezeGame)
		{
			return;
		}
		if (!hasStarted || tut.ShouldPauseGame ())
		{
			return;
		}
		if (shouldResetTime)
		{
			shouldResetTime = false;
			startTime = Time.time;
		}

		// After 120 seconds a multiplayer round ends through Win with outOfTime set, whether or
		// not it was solved.
		if (!won && isMultiplayer && GetTime () > 120f)
		{
			outOfTime = true;
			Win ();
		}

		// End panels and the win sound wait until all win pops have finished.
		if (won && winPopCount <= 0)
		{
			if (isEndRoundAnim)
			{
				endRoundParent.SetActive (true);
				isEndRoundAnim = false;
			}
			else if (isEndRoundAnimQuick)
			{
				endQuickParent.SetActive (true);
				isEndRoundAnimQuick = false;
			}
			else if (isEndRoundMulti)
			{
				isEndRoundMulti = false;
				endMultiParent.SetActive (true);
			}
			if (playWinSound)
			{
				if (!isMultiplayer)
				{
					loonyCam.Expand ();
					winSound.Play ();
					playWinSound = false;
				}
				else
				{
					loonyCam.Expand ();
					winSoundPersistent.Play ();
					playWinSound = false;
				}
			}
		}
		// When the countdown reaches zero, exactly one branch runs and clears springAnimation, so
		// the end UI opens once.
		if (springAnimation && winPopCount <= 0)
		{
			if (animationTimer <= 0)
			{
				animationTimer = 0.1f;
				if (isMultiplayer)
				{
					print ("is multiplayer");
					if (!outOfTime)
					{
						loonyCam.MultiplayerDelayedShrinkAndDelete ();
					}
					uiController.EndLevelMultiplayer ();
					springAnimation = false;
				}
				else if (LevelController.currLevelNum <= currLevel.levelNum)
				{
					// Stage-complete screen; otherwise the regular UI, with the camera shrink only
					// when the now-current level was already completed.
					print ("show stage comp");
					stageWinSound.Play ();
					uiController.ShowStageComplete ();
					springAnimation = false;
				}
				else if (LevelController.GetCurrLevel ().completed)
				{
					loonyCam.DelayedShrinkAndDelete (0.0f);
					uiController.Show ();
					springAnimation = false;
				}
				else
				{
					uiController.Show ();
					springAnimation = false;
				}
				animationNum++;
			}
			animationTimer -= Time.deltaTime;
		}

		if (numWords == 2)
		{
			string word2 = gameBoard.getPlayedHorizontalLetters ();
			string word1 = gameBoard.getPlayedVerticalLetters ();

			// The answer is judged only when both words are fully filled. A wrong full board shows
			// a message and gives one haptic error; the feedback flag re-arms once the board is
			// incomplete again.
			if (currLevel != null && word2.Length == horizontalWord.Length && word1.Length == verticalWord.Length)
			{
				if (CheckAnswer (word1, word2))
				{
					wrongText.text = String.Empty;
					winLockIn = true;
					Win ();
				}
				else
				{
					wrongText.text = "That's not right";
					if (!wrongFeedback)
					{
						wrongFeedback = true;
						iOSHapticController.instance.TriggerNotificationError ();
					}
				}
			}
			else
			{
				wrongFeedback = false;
				wrongText.text = String.Empty;
			}
			CheckLock2 ();
		}
		else
		{
			// Three- and four-word boards follow the same judge-when-full rule through
			// currGameboard.
			if (currGameboard.correctLength(currLevel.word1.Length, currLevel.word2.Length, currLevel.word3.Length, currLevel.word4.Length))
			{
				if (currGameboard.isCorrect (currLevel.word1, currLevel.word2, currLevel.word3, currLevel.word4))
				{
					wrongText.text = String.Empty;
					winLockIn = true;
					Win ();
				}
				else
				{
					wrongText.text = "That's not right";
					if (!wrongFeedback)
					{
						wrongFeedback = true;
						iOSHapticController.instance.TriggerNotificationError ();
					}
				}
			}
			else
			{
				wrongFeedback = false;
				wrongText.text = String.Empty;
			}
			CheckLock3or4 ();
		}
		if (!won)
		{
			HandleInput ();
		}
	}

	/// <summary>
	/// Accepts the played pair in either orientation. Example: with vertical "hello" and horizontal
	/// "world", playing "world" vertically and "hello" horizontally also wins.
	/// </summary>
	bool CheckAnswer (string w1, string w2)
	{
		return (w1.Equals (horizontalWord) && w2.Equals (verticalWord)) || (w1.Equals (verticalWord) && w2.Equals (horizontalWord));
	}

}
