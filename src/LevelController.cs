/*
 * Builds and tracks the player's progress through crossing-word puzzle levels. LoadLevels creates
 * pack 1 (overall levels 1–5) from an inline string and packs 2–35 from the Words tables, spaced
 * 20 overall numbers apart. Each pack is merged with its saved file through LevelPack.LoadData and
 * SetupPack. Static state holds the pack list plus a 1-based current pack and level; IncLevel and
 * IncLevelPack advance these, save the pack, recompute unlocks and report the highest unlocked
 * level to FBHelper.SetScore. LevelPack persists only its level list, as one binary file per pack
 * number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class LevelController
{
	
	/// <summary>
	/// Index 0 holds pack 1, and GetPack converts 1-based pack numbers into this index. LoadLevels
	/// fills it, and GetPack, GetLevelPacks and IsUnlocked call LoadLevels when it is empty.
	/// </summary>
	public static List<LevelPack> levelPacks = new List<LevelPack> ();
	/// <summary>
	/// Set true by IncLevelPack and false by IncLevel.
	/// </summary>
	public static bool unlockedNewLevel = false;

	/// <summary>
	/// 1-based number of the current pack; currLevelNum below is the 1-based level within it, and
	/// GetCurrLevel resolves the two together.
	/// </summary>
	public static int currLevelPackNum = 1;

	/// <summary>
	/// Number of level slots per pack after pack 1; it drives pack numbering, overall numbering and
	/// the bound in IncLevel.
	/// </summary>
	const int levelsPerPack = 20;
	const int randomFreq = 4;
	public static int currLevelNum = 1;

	public static Color packColorL;
	public static Color packColorR;

	/// <summary>
	/// Cached highest unlocked overall level number; SetHighestLevel only accepts values at or
	/// above it.
	/// </summary>
	public static int highestLevel = 0;

	static List<string> packNames = new List<string> ();
	static List<List<string[]>> allThemedWords;
	static List<string[]> randomWords;

	/// <summary>
	/// Pack names are indexed by 0-based pack index, so entry 0 names pack 1; LoadLevels uses
	/// entries 0 through 34, one per pack.
	/// </summary>
	static LevelController()
	{
		packNames.Add ("Newbie");
		packNames.Add ("Novice");
		packNames.Add ("Rookie");
		packNames.Add ("Pro");
		packNames.Add ("Scholar");
		packNames.Add ("Expert");
		packNames.Add ("Master");
		packNames.Add ("Hero");
		packNames.Add ("Ninja");
		packNames.Add ("Samurai");
		packNames.Add ("Wizard");
		packNames.Add ("Chief");
		packNames.Add ("King");
		packNames.Add ("Hotshot");
		packNames.Add ("Whiz");
		packNames.Add ("Prodigy");
		packNames.Add ("Brainiac");
		packNames.Add ("Guru");
		packNames.Add ("Genius");
		packNames.Add ("Knight");
		packNames.Add ("Captain");
		packNames.Add ("Champion");
		packNames.Add ("Star");
		packNames.Add ("Magician");
		packNames.Add ("Governor");
		packNames.Add ("President");
		packNames.Add ("Pharoah");
		packNames.Add ("Emperor");
		packNames.Add ("Legend");
		packNames.Add ("Arbiter");
		packNames.Add ("Giant");
		packNames.Add ("Celeb");
		packNames.Add ("Tycoon");
		packNames.Add ("Mogul");
		packNames.Add ("Titan");	
	}

	public static void Setup ()
	{
		Debug.Log ("Setup Level Controller");

		LoadLevels ();		


	}

	/// <summary>
	/// Takes an overall level number. Levels 1–5 form pack 1, and from 6 on each block of 20 is one
	/// pack: level 6 gives 0/20+2 = 2, level 25 gives 19/20+2 = 2, and level 26 gives 20/20+2 = 3.
	/// Zero and negative numbers also return 1.
	/// </summary>
	public static int GetPackNumForLevelNum(int levelNum)
	{
		if (levelNum <= 5)
			return 1;
		
		return (levelNum - 6 ) /levelsPerPack + 2;
	}

	/// <summary>
	/// Same mapping as GetPackNumForLevelNum, but 0-based so it can index packNames: level 26 gives
	/// 20/20+1 = 2, which is "Rookie". Past the last name (level 686 gives 35) it returns an empty
	/// string.
	/// </summary>
	public static string GetPackName(int levelNum)
	{
		int realPackNum;
		if (levelNum <= 5)
			realPackNum = 0;
		else
			realPackNum = (levelNum-6)/levelsPerPack + 1;
		
		if (realPackNum < 0 || realPackNum >= packNames.Count)
			return string.Empty;
		
		return packNames [realPackNum];
	}

	/// <summary>
	/// Raises progress to overall level levelNum: every earlier level becomes unlocked and
	/// completed, that level becomes unlocked, and each pack containing any of them is unlocked.
	/// Every pack is saved, but only the level flags reach the file, not pack.unlocked. Values
	/// below highestLevel are ignored, while an equal value reruns the pass.
	/// </summary>
	public static void SetHighestLevel(int levelNum)
	{
		if (levelNum < highestLevel)
			return;

		foreach (LevelPack pack in levelPacks)
		{
			bool unlocked = false;
			foreach (Level level in pack.levels)
			{
				if (level.overallNum < levelNum)
				{
					level.unlocked = true;
					level.completed = true;
					unlocked = true;
				}
				else if (level.overallNum == levelNum)
				{
					level.unlocked = true;
					unlocked = true;
				}
			}
			if (unlocked)
				pack.unlocked = true;

			pack.SaveData ();
		}
		highestLevel = levelNum;
	}

	/// <summary>
	/// Tracks currPack, the last unlocked pack seen, until a locked pack appears, then scans
	/// currPack for the last unlocked level before its first locked one. Example: pack 2 unlocked
	/// with its first 7 levels unlocked and pack 3 locked gives 6+6 = 12. If no pack is locked, the
	/// trailing loop scans the final pack. At least one pack must be loaded, since it starts from
	/// levelPacks[0]; it returns 1 if no level qualifies.
	/// </summary>
	public static int GetHighesetLevel()
	{
		LevelPack currPack = levelPacks [0];

		int highestLevel = 1;

		//find the first locked pack
		foreach (LevelPack pack in levelPacks)
		{
			if (pack.unlocked == false)
			{
				foreach (Level level in currPack.levels)
				{
					if (level.unlocked)
						highestLevel = level.overallNum;
					else
						return highestLevel;
				}
			}
			else
				currPack = pack;
		}

		//go through the final pack
		foreach (Level level in currPack.levels)
		{
			if (level.unlocked)
				highestLevel = level.overallNum;
			else
				return highestLevel;
		}

		return highestLevel;
	}

	/// <summary>
	/// Resolves the current position through GetPack and LevelPack.GetLevel; GetLevel yields null
	/// for a level number outside the pack.
	/// </summary>
	public static Level GetCurrLevel()
	{
		LevelPack currPack = GetPack (currLevelPackNum);
		Level currLevel = currPack.GetLevel (currLevelNum);
		return currLevel;
	}

	public static List<LevelPack> GetLevelPacks()
	{
		if (levelPacks.Count == 0)
			LoadLevels ();
		
		return levelPacks;
	}

	public static void ReloadHighestLevel()
	{
		// Recomputes the value from the level flags instead of keeping the cached number.
		highestLevel = GetHighesetLevel ();
	}

	/// <summary>
	/// Completes the current level and moves to the next one in the same pack. The move is refused
	/// at level 20, and at level 5 in pack 1; it then returns false, leaving the level marked
	/// completed but not saved, and IncLevelPack is the step that crosses packs. On success the new
	/// level is unlocked, the pack saved, pack unlocks refreshed and the new highest level sent to
	/// FBHelper.SetScore.
	/// </summary>
	public static bool IncLevel()
	{
		GetCurrLevel ().completed = true;
		if (currLevelNum + 1 <= levelsPerPack)
		{
			// Pack 1 ends after its fifth level, so level 5 of pack 1 cannot advance here.
			if (!(currLevelPackNum == 1 && currLevelNum >= 5))
			{
				currLevelNum++;
				GetCurrLevel ().unlocked = true;
				GetPack (currLevelPackNum).SaveData ();
				UpdateUnlocks ();
				unlockedNewLevel = false;

				int newScore = GetHighesetLevel ();
				FBHelper.SetScore (newScore);
				highestLevel = newScore;
				return true;
			}
		}
		return false;
	}

	public static void SaveCurrPack()
	{
		GetPack (currLevelPackNum).SaveData ();
	}

	/// <summary>
	/// Saves the current pack, then moves to level 1 of the next pack and saves that too. It
	/// returns false and changes nothing when already on the last loaded pack. currLevelPackNum
	/// advances either way, while the new pack's unlocked flag comes from UpdateUnlocks.
	/// </summary>
	public static bool IncLevelPack()
	{
		if (currLevelPackNum + 1 <= levelPacks.Count)
		{
			GetPack (currLevelPackNum).SaveData ();

			currLevelPackNum++;
			currLevelNum = 1;
			GetPack (currLevelPackNum).SaveData ();
			UpdateUnlocks ();

			unlockedNewLevel = true;

			int newScore = GetHighesetLevel ();
			FBHelper.SetScore (newScore);
			highestLevel = newScore;
			return true;
		}
		return false;
	}

	static void UpdateUnlocks()
	{
		// Walks the packs in order: the first is always unlocked, and each later pack is unlocked
		// when the pack before it reports IsCompleted. It never locks a pack, so flags set by
		// SetHighestLevel remain.
		bool last = true;
		foreach (LevelPack pack in levelPacks)
		{
			if (last)
				pack.unlocked = true;

			last = pack.IsCompleted ();
		}
	}

	/// <summary>
	/// packNum is 1-based; values outside 1..Count return null.
	/// </summary>
	public static LevelPack GetPack(int packNum)
	{
		if (levelPacks.Count == 0)
			LoadLevels ();

		if (packNum-1 < 0 || packNum-1 >= levelPacks.Count)
			return null;
		
		return levelPacks [packNum - 1];
	}

	/// <summary>
	/// Returns the level's unlocked flag, or false when the pack number is out of range.
	/// </summary>
	static bool IsUnlocked(int levelPackNum, int levelNum)
	{
		if (levelPacks.Count == 0)
			LoadLevels ();

		LevelPack currPack = GetPack (levelPackNum);
		if (currPack != null)
		{
			Level currLevel = currPack.GetLevel (levelNum);
			return currLevel.unlocked;
		}
		return false;
	}

	static void LoadLevels()
	{
		// Rebuilds levelPacks from scratch. Each pack is constructed (which loads its saved
		// levels) and loaded again, then SetupPack overlays the word data on the saved list so
		// completion and unlock flags survive. All packs are then written back, unlocks
		// recomputed, and the highest level cached and reported.
		Debug.Log ("Load Levels");
		levelPacks.Clear ();

		//Filling in the array


		List<string[]> pack1 = Words.GetArr (Words.pack1);
		List<string[]> pack2 = Words.GetArr (Words.pack2);
		List<string[]> pack3 = Words.GetArr (Words.pack3);
		List<string[]> pack4 = Words.GetArr (Words.pack4);
		List<string[]> pack5 = Words.GetArr (Words.pack5);
		List<string[]> pack6 = Words.GetArr (Words.pack6);
		List<string[]> pack7 = Words.GetArr (Words.pack7);
		List<string[]> pack8 = Words.GetArr (Words.pack8);
		List<string[]> pack9 = Words.GetArr (Words.pack9);
		List<string[]> pack10 = Words.GetArr (Words.pack10);
		List<string[]> pack11 = Words.GetArr (Words.pack11);
		List<string[]> pack12 = Words.GetArr (Words.pack12);
		List<string[]> pack13 = Words.GetArr (Words.pack13);
		List<string[]> pack14 = Words.GetArr (Words.pack14);
		List<string[]> pack15 = Words.GetArr (Words.pack15);
		List<string[]> pack16 = Words.GetArr (Words.pack16);
		List<string[]> pack17 = Words.GetArr (Words.pack17);
		List<string[]> pack18 = Words.GetArr (Words.pack18);
		List<string[]> pack19 = Words.GetArr (Words.pack19);
		List<string[]> pack20 = Words.GetArr (Words.pack20);
		List<string[]> pack21 = Words.GetArr (Words.pack21);
		List<string[]> pack22 = Words.GetArr (Words.pack22);
		List<string[]> pack23 = Words.GetArr (Words.pack23);
		List<string[]> pack24 = Words.GetArr (Words.pack24);
		List<string[]> pack25 = Words.GetArr (Words.pack25);
		List<string[]> pack26 = Words.GetArr (Words.pack26);
		List<string[]> pack27 = Words.GetArr (Words.pack27);
		List<string[]> pack28 = Words.GetArr (Words.pack28);
		List<string[]> pack29 = Words.GetArr (Words.pack29);
		List<string[]> pack30 = Words.GetArr (Words.pack30);
		List<string[]> pack31 = Words.GetArr (Words.pack31);
		List<string[]> pack32 = Words.GetArr (Words.pack32);
		List<string[]> pack33 = Words.GetArr (Words.pack33);
		List<string[]> pack34 = Words.GetArr (Words.pack34);

		List<List<string[]>> allPacks = new List<List<string[]>> (){ pack1, pack2, pack3, pack4, pack5, pack6, pack7, pack8, pack9, pack10, pack11, pack12, pack13, pack14, pack15, pack16, pack17, pack18, pack19, pack20,
			pack21, pack22, pack23, pack24, pack25, pack26, pack27, pack28, pack29, pack30, pack31, pack32, pack33, pack34};

		// Pack 1's levels are written inline and parsed by Words.GetArr into rows for SetupPack;
		// overall numbering for this pack starts at 1.
		string firstPackStr = "Food carrot grape r,Sports dive dunk d,Music chorus encore o,3 Ocean whale water clam 1 4 1 2 V,4 Animals gorilla tiger lion rat 1 3 5 1 1 7 2";

		LevelPack pack = new LevelPack (1);

		// Pack 1 is always open; later packs get their unlock state from UpdateUnlocks.
		pack.unlocked = true;
		pack.name = packNames [0];
		pack.LoadData ();

		List<string[]> words = Words.GetArr (firstPackStr);
		pack.SetupPack (words, 1);

		levelPacks.Add (pack);

		int overallNum = 6;

		for (int i = 0; i < allPacks.Count; i++)
		{
			int packNum = i + 2;
			LevelPack newPack = new LevelPack (packNum);
			newPack.LoadData ();
			// Name index i+1 matches GetPackName's 0-based index for this pack.
			newPack.name = packNames [i + 1];

			// Pack i+2 starts at overall number 6 + 20i; for example the third pack (i = 1) starts
			// at 26, matching GetPackNumForLevelNum.
			overallNum = 6 + (i * levelsPerPack);
			newPack.SetupPack (allPacks [i], overallNum);

			levelPacks.Add (newPack);
		}

		// Saving every pack writes the merged data, including newly appended levels, so the next
		// load sees them.
		foreach (LevelPack p in levelPacks)
		{
			p.SaveData ();
		}

		UpdateUnlocks ();



		highestLevel = GetHighesetLevel ();
		FBHelper.SetScore (highestLevel);
	}


}
/// <summary>
/// Marked serializable, but SaveData and LoadData only write and read the levels list, so packNum,
/// unlocked and name are rebuilt by LevelController on each load.
/// </summary>
[Serializable]
public class LevelPack
{
	#pragma warning disable 0219
	public int packNum;

	public bool unlocked;

	public List<Level> levels = new List<Level>();

	public string name = string.Empty;

	/// <summary>
	/// Loads any saved levels for this number at once so that SetupPack can merge into them.
	/// </summary>
	public LevelPack (int packNum)
	{
		this.packNum = packNum;
		LoadData ();
	}

	public void AddLevel(Level level)
	{
		levels.Add (level);
	}

	public Level GetLevel(int levelNum)
	{
		if (levelNum-1 < 0 || levelNum-1 >= levels.Count)
			return null;
		
		return levels [levelNum - 1];
	}

	/// <summary>
	/// True for an empty pack; otherwise every level must report IsCompleted.
	/// </summary>
	public bool IsCompleted()
	{
		foreach (Level level in levels)
		{
			if (!level.IsCompleted())
				return false;
		}
		return true;
	}

	/// <summary>
	/// Counts the completed field directly: 5 of 20 completed gives 0.25, and an empty pack gives
	/// 0f/0, which is NaN.
	/// </summary>
	public float GetPercentCompleted()
	{
		int numCompleted = 0;
		foreach (Level lvl in levels)
		{
			if (lvl.completed)
				numCompleted++;
		}
		return (float)numCompleted / levels.Count;
	}

	//pass in the array and the overall number for this pack
	public void SetupPack (List<string[]> lvlsArr, int overallNumStart)
	{
		//create new levels and instantiate all the relevant parameters

		//is this already setinitialized?
		for (int i = 0; i < lvlsArr.Count; ++i)
		{
			// Each row becomes level i+1 with overall number overallNumStart+i. Rows at an index
			// already present in levels (from the saved file) update that Level in place, keeping
			// its unlocked and completed flags; later rows append new Levels. A first field of "3"
			// or "4" means a three- or four-word level with the theme in field 1, and any other
			// first field means a two-word row with the theme in field 0. Underscores in themes
			// become spaces, and saved levels beyond the row count are kept.
			if (i < levels.Count)
			{

				//find the level in the file
				Level lvl = levels [i];

				// Three-word row: fields 2 to 4 are words, 5 to 8 are intersection indexes, and
				// field 9 is "H" for a horizontal word1 (anything else means vertical). Hints are
				// cleared if the level was completed or its theme or words changed. int.Parse
				// throws on a non-number, which aborts the whole setup.
				if (lvlsArr[i][0] == "3")
				{
					//did the start value or the theme change?
					if (lvl.completed || (!lvl.theme.Equals(lvlsArr [i][1].Replace ("_", " "))) || 
						(!lvl.word1.Equals(lvlsArr [i][2])) ||
						(!lvl.word2.Equals(lvlsArr [i][3])) ||
						(!lvl.word3.Equals(lvlsArr [i][4])))
					{
						lvl.ClearHints ();
					}

					int overallNumber = overallNumStart + i;
					lvl.overallNum = overallNumber;
					lvl.levelNum = i+1;
					lvl.theme = lvlsArr [i][1].Replace ("_", " ");;
					lvl.word1 = lvlsArr [i][2];
					lvl.word2 = lvlsArr [i][3];
					lvl.word3 = lvlsArr [i][4];
					// A single space rather than null, so the word4.Equals check in the "4" branch
					// can run if this row later changes to four words.
					lvl.word4 = " ";

					lvl.word1Intersection1 = int.Parse(lvlsArr [i][5]);
					lvl.word1Intersection2 = int.Parse(lvlsArr [i][6]);
					lvl.word2Intersection = int.Parse(lvlsArr [i][7]);
					lvl.word3Intersection = int.Parse(lvlsArr [i][8]);

					string horz = lvlsArr [i][9];

					if (horz == "H")
						lvl.word1IsHorizontal = true;
					else
						lvl.word1IsHorizontal = false;

					lvl.is2Word = false;

					lvl.numWords = 3;
					// The first level of every pack is set unlocked, whatever the saved data said.
					if (i == 0)
						lvl.unlocked = true;
				}
				else if (lvlsArr[i][0] == "4")
				{
					//did the start value or the theme change?
					if (lvl.completed || (!lvl.theme.Equals(lvlsArr [i][1].Replace ("_", " "))) || 
						(!lvl.word1.Equals(lvlsArr [i][2])) ||
						(!lvl.word2.Equals(lvlsArr [i][3])) ||
						(!lvl.word3.Equals(lvlsArr [i][4])) ||
						(!lvl.word4.Equals(lvlsArr [i][5])))
					{
						lvl.ClearHints ();
					}

					int overallNumber = overallNumStart + i;
					lvl.overallNum = overallNumber;
					lvl.levelNum = i+1;
					lvl.theme = lvlsArr [i][1].Replace ("_", " ");
					lvl.word1 = lvlsArr [i][2];
					lvl.word2 = lvlsArr [i][3];
					lvl.word3 = lvlsArr [i][4];
					lvl.word4 = lvlsArr [i][5];

					// Four-word rows read their numbers in a different order from three-word rows:
					// 6 is word1Intersection1, 7 is word2Intersection, 8 is word1Intersection2 and
					// 9 is word3Intersection. Field 10 is skipped, and fields 11 and 12 give
					// varIntersection and word4Intersection, so a row needs at least 13 fields.
					lvl.word1Intersection1 = int.Parse(lvlsArr [i][6]);
					lvl.word2Intersection = int.Parse(lvlsArr [i][7]);
					lvl.word1Intersection2 = int.Parse(lvlsArr [i][8]);
					lvl.word3Intersection = int.Parse(lvlsArr [i][9]);
					//[10] is V or R
					lvl.varIntersection = int.Parse(lvlsArr [i][11]);
					lvl.word4Intersection = int.Parse(lvlsArr [i][12]);


					lvl.is2Word = false;

					lvl.numWords = 4;
					if (i == 0)
						lvl.unlocked = true;
				}
				else
				{ 
					//did the start value or the theme change?
					if (lvl.completed || (!lvl.is2Word) || (!lvl.theme.Equals(lvlsArr [i][0].Replace ("_", " "))) || 
						(!lvl.word1.Equals(lvlsArr [i][1])) ||
						(!lvl.word2.Equals(lvlsArr [i][2])) ||
						(!lvl.intersectingLetter.Equals(lvlsArr [i][3])))
					{
						// Besides completion and changed content, a saved level that was not
						// already two-word also triggers this reset.
						lvl.ClearHints ();
					}

					int overallNumber = overallNumStart + i;
					lvl.overallNum = overallNumber;
					lvl.levelNum = i+1;
					lvl.theme = lvlsArr [i][0].Replace ("_", " ");;
					// Two-word row: fields 1 and 2 are the words and field 3 is the shared letter,
					// kept as a string.
					lvl.word1 = lvlsArr [i][1];
					lvl.word2 = lvlsArr [i][2];
					lvl.intersectingLetter = lvlsArr [i][3];

					lvl.is2Word = true;

					lvl.numWords = 2;
					if (i == 0)
						lvl.unlocked = true;
				}


			}
			else
			{
				//new level
				if (lvlsArr[i][0] == "3")
				{
					// New levels start from Level's own defaults and are unlocked here only for
					// the pack's first row; the field layout matches the update branch above.
					Level lvl = new Level ();
					int overallNumber = overallNumStart + i;
					lvl.overallNum = overallNumber;
					lvl.levelNum = i+1;
					lvl.theme = lvlsArr [i][1].Replace ("_", " ");;
					lvl.word1 = lvlsArr [i][2];
					lvl.word2 = lvlsArr [i][3];
					lvl.word3 = lvlsArr [i][4];
					lvl.word4 = " ";

					lvl.word1Intersection1 = int.Parse(lvlsArr [i][5]);
					lvl.word1Intersection2 = int.Parse(lvlsArr [i][6]);
					lvl.word2Intersection = int.Parse(lvlsArr [i][7]);
					lvl.word3Intersection = int.Parse(lvlsArr [i][8]);

					string horz = lvlsArr [i][9];

					if (horz == "H")
						lvl.word1IsHorizontal = true;
					else
						lvl.word1IsHorizontal = false;

					lvl.is2Word = false;

					lvl.numWords = 3;
					if (i == 0)
						lvl.unlocked = true;

					levels.Add (lvl);
				}
				else if (lvlsArr[i][0] == "4")
				{
					Level lvl = new Level ();
					int overallNumber = overallNumStart + i;
					lvl.overallNum = overallNumber;
					lvl.levelNum = i+1;
					lvl.theme = lvlsArr [i][1].Replace ("_", " ");
					lvl.word1 = lvlsArr [i][2];
					lvl.word2 = lvlsArr [i][3];
					lvl.word3 = lvlsArr [i][4];
					lvl.word4 = lvlsArr [i][5];

					lvl.word1Intersection1 = int.Parse(lvlsArr [i][6]);
					lvl.word2Intersection = int.Parse(lvlsArr [i][7]);
					lvl.word1Intersection2 = int.Parse(lvlsArr [i][8]);
					lvl.word3Intersection = int.Parse(lvlsArr [i][9]);
					//[10] is V or R
					lvl.varIntersection = int.Parse(lvlsArr [i][11]);
					lvl.word4Intersection = int.Parse(lvlsArr [i][12]);


					lvl.is2Word = false;

					lvl.numWords = 4;
					if (i == 0)
						lvl.unlocked = true;

					levels.Add (lvl);
				}
				else
				{ 
					//new level
					Level lvl = new Level ();
					int overallNumber = overallNumStart + i;
					lvl.overallNum = overallNumber;
					lvl.levelNum = i+1;
					lvl.theme = lvlsArr [i][0].Replace ("_", " ");;
					lvl.word1 = lvlsArr [i][1];
					lvl.word2 = lvlsArr [i][2];
					lvl.intersectingLetter = lvlsArr [i][3];

					lvl.is2Word = true;

					lvl.numWords = 2;
					if (i == 0)
						lvl.unlocked = true;

					levels.Add (lvl);
				}

			}
		}
	}


	/// <summary>
	/// Reads &lt;persistentDataPath&gt;/&lt;packNum&gt;levelPackData.gd with BinaryFormatter into
	/// levels. It returns false, leaving levels unchanged, when the file is missing or
	/// deserialization throws; the finally block closes the stream in both the success and failure
	/// cases.
	/// </summary>
	public bool LoadData()
	{
		if (File.Exists (Application.persistentDataPath + "/" + packNum.ToString() + "levelPackData.gd")) {
			BinaryFormatter bf = new BinaryFormatter ();
			FileStream file = File.Open (Application.persistentDataPath + "/" + packNum.ToString() + "levelPackData.gd", FileMode.Open);
			try {
				levels = (List<Level>)bf.Deserialize (file);
			} catch (Exception) {
				return false;
			} finally {
				file.Close ();
			}
			return true;
		}
		return false;
	}

	public void SaveData ()
	{
		// Overwrites this pack's file, under the same name LoadData reads, with the levels list;
		// pack number 0 is never written.
		if (packNum != 0) {
			BinaryFormatter bf = new BinaryFormatter ();
			FileStream file = File.Create (Application.persistentDataPath + "/" + packNum.ToString() + "levelPackData.gd");
			bf.Serialize (file, levels);
			file.Close ();
		}
	}
}
