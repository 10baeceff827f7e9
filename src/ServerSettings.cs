/*
 * Holds tunable game values (gem and slot amounts, daily rewards, labels and digit-string hint
 * tables) and turns them into per-level answers such as hint counts, hard-level checks and daily
 * rewards. One persistent instance is kept: Awake builds a SettingsSaver with built-in values,
 * replaces it with whatever LoadSettings reads from settings.gd, and registers itself for
 * GetInstance. DownloadSettings later fetches a JSON payload through AWSManager, overwrites each
 * key it contains, writes the whole set back to disk with SaveSettings and then clears Loading.
 * The property getters all read the shared settings object and fall back to the class constants
 * only when a field is null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Net.NetworkInformation;
using SimpleJSON;

using System.IO;

using Amazon;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.CognitoIdentity;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Amazon.SimpleNotificationService;
using Amazon.SimpleNotificationService.Util;

public class ServerSettings : MonoBehaviour {
	/// <summary>
	/// Fallbacks returned by the getters only when the matching SettingsSaver field is null, which
	/// can happen when LoadSettings reads back a stored null marker.
	/// </summary>
	private const string tier1DifficultyDefault = "0000011223344455556,00000011223334445,0000000011223334445";
	private const string tier2DifficultyDefault = "00000001122334445,0000000011223334445,000000000011223334445";
	private const string tier3DifficultyDefault = "00000000112223334445,00000000011122233344445,00000000001112223334";
	private const string tier4DifficultyDefault = "00000000011122233334,000000000011112223,00000000000111122223";
	private const string tier5DifficultyDefault = "000000000011112222223,00000000000111112,000000000000001111112";
	private const string difficultyTiersDefault = "15,65,145,500";
	private const string multiplayerDifficultyDefault = "00000001122334445,0000000011223334445,000000000011223334445";
	private const string difficultyPatternDefault = "99,5,3";
	private const string difficultyPatternTiersDefault = "15,45";
	private const string dailyRewardDefault = "5,15,17,19,21,23,30";
	private const int gemSmallDefault = 100;
	private const int gemMediumDefault = 550;
	private const int gemLargeDefault = 1150;
	private const int slotLargeDefault = 10;
	private const int slotSmallDefault = 40;
	private const int slotNoneDefault = 50;
	private const int slotRewardSmallDefault = 2;
	private const int slotRewardLargeDefault = 10;
	private const int multiplayerWinGemsDefault = 15;
	private const int dailyGemsCapDefault = 30;
	private const int settingsGroupDefault = 0;
	private const int nextGroupDefault = 1;
	private const string gemMediumLabelDefault = "50\nfree!";
	private const string gemLargeLabelDefault = "150\nfree!";
	private const string multiplayerDifficultyTiersDefault = "2,4";
	private const string rubberBandStartHintsDefault = "0,0,1,1,2";

	/// <summary>
	/// Mutable container for every setting; its initializers are the values in use when neither
	/// settings.gd nor the server supplies one. The ints are nullable so the binary format can
	/// record an absent value, which the getters then replace with a constant.
	/// </summary>
	[System.Serializable]
	private class SettingsSaver {
		public int? gemSmall = 100;
		
		public int? gemMedium = 550;

		public int? gemLarge = 1150;
		public int? slotLarge = 10;	
		public int? slotSmall = 40;
		public int? slotNone = 50;

		public int? slotRewardSmall = 2;
		public int? slotRewardLarge = 10;
		public int? multiplayerWinGems = 15;
		public int? dailyGemsCap = 30;

        /// <summary>
        /// Each tier string holds comma-separated digit strings; GetHints picks entry numWords-2
        /// and _GetHintsHelper reads one digit from it, indexed by word length.
        /// </summary>
        public string tier1Difficulty = "0000011223344455556,00000011223334445,0000000011223334445";
        public string tier2Difficulty = "00000001122334445,0000000011223334445,000000000011223334445";
        public string tier3Difficulty = "00000000112223334445,00000000011122233344445,00000000001112223334";
        public string tier4Difficulty = "00000000011122233334,000000000011112223,00000000000111122223";
        public string tier5Difficulty = "000000000011112222223,00000000000111112,000000000000001111112";

        /// <summary>
        /// Four ascending, inclusive level thresholds read by GetHints; levels above the fourth use
        /// tier 5.
        /// </summary>
        public string difficultyTiers = "15,65,145,500";
        public string multiplayerDifficulty = "00000001122334445,0000000011223334445,000000000011223334445";
        /// <summary>
        /// Three moduli used by IsHard, chosen by the two thresholds in difficultyPatternTiers.
        /// </summary>
        public string difficultyPattern = "99,5,3";
        public string difficultyPatternTiers = "15,45";
        /// <summary>
        /// Per-day rewards indexed by day minus one in GetDailyReward, with days past the end
        /// reusing the last entry.
        /// </summary>
        public string dailyReward = "5,15,17,19,21,23,30";
		
		public int? settingsGroup = 0;
		public int? nextGroup = 1;
		public string gemMediumLabel = "50\nfree!";
		public string gemLargeLabel = "150\nfree!";

        /// <summary>
        /// Two thresholds for GetHintsMultiplayer: a level at or below the first adds a hint, a
        /// level above the second plus the rubber-band offset removes one.
        /// </summary>
        public string multiplayerDifficultyTiers = "5,7";
        /// <summary>
        /// Extra hints per step of rubber banding, indexed by pointsBehind - mLvlNum + 1 and
        /// clamped to the last entry.
        /// </summary>
        public string rubberBandStartHints = "0,0,0,0,1,1,2";
	}

	/// <summary>
	/// Current values shared by every getter; replaced as a whole by LoadSettings and updated field
	/// by field by DownloadSettings.
	/// </summary>
	private ServerSettings.SettingsSaver settings;

	private bool _loading;

	/// <summary>
	/// Set by the first Awake; later copies destroy themselves, so GetInstance returns null until
	/// that first Awake has run.
	/// </summary>
	private static ServerSettings instance = null;

	public int GemSmall {
		// Only a null stored value falls back to the constant; a value of 0 from disk or the
		// server is returned as 0.
		get{ return this.settings.gemSmall ?? gemSmallDefault;
		}
	}

	public int GemMedium {
		get{ return this.settings.gemMedium ?? gemMediumDefault;
		}
	}

	public int GemLarge {
		get{ return this.settings.gemLarge ?? gemLargeDefault;
		}
	}

	public int SlotLarge {
		get{ return this.settings.slotLarge ?? slotLargeDefault;
		}
	}

	public int SlotSmall {
		get{ return this.settings.slotSmall ?? slotSmallDefault;
		}
	}

	public int SlotNone {
		get{ return this.settings.slotNone ?? slotNoneDefault;
		}
	}

	public int SlotRewardSmall {
		get{ return this.settings.slotRewardSmall ?? slotRewardSmallDefault;
		}
	}
	public int SlotRewardLarge {
		get{ return this.settings.slotRewardLarge ?? slotRewardLargeDefault;
		}
	}

	public int MultiplayerWinGems {
		get{ return this.settings.multiplayerWinGems ?? multiplayerWinGemsDefault;
		}
	}
	public int DailyGemsCap {
		get{ return this.settings.dailyGemsCap ?? dailyGemsCapDefault;
		}
	}
	public int SettingsGroup {
		get{ return this.settings.settingsGroup ?? settingsGroupDefault;
		}
	}

	public int NextGroup {
		get{ return this.settings.nextGroup ?? nextGroupDefault;
		}
	}
	public string DailyReward {
		get{ return this.settings.dailyReward ?? dailyRewardDefault;
		}
	}

	public string GemMediumLabel {
		get{ return this.settings.gemMediumLabel ?? gemMediumLabelDefault;
		}
	}

	public string GemLargeLabel {
		get{ return this.settings.gemLargeLabel ?? gemLargeLabelDefault;
		}
	}

	public string DifficultyPattern {
		get{ return this.settings.difficultyPattern ?? difficultyPatternDefault;
		}
	}

	public string DifficultyPatternTiers {
		get{ return this.settings.difficultyPatternTiers ?? difficultyPatternTiersDefault;
		}
	}

	public string Tier1Difficulty{
		get{ return this.settings.tier1Difficulty ?? tier1DifficultyDefault;
		}
	}

	public string Tier2Difficulty{
		get{ return this.settings.tier2Difficulty ?? tier2DifficultyDefault;
		}
	}

	public string Tier3Difficulty{
		get{ return this.settings.tier3Difficulty ?? tier3DifficultyDefault;
		}
	}

	public string Tier4Difficulty{
		get{ return this.settings.tier4Difficulty ?? tier4DifficultyDefault;
		}
	}

	public string Tier5Difficulty{
		get{ return this.settings.tier5Difficulty ?? tier5DifficultyDefault;
		}
	}

	public string DifficultyTiers{
		get{ return this.settings.difficultyTiers ?? difficultyTiersDefault;
		}
	}

	public string MultiplayerDifficulty{
		get{ return this.settings.multiplayerDifficulty ?? multiplayerDifficultyDefault;
		}
	}

	public string MultiplayerDifficultyTiers{
		get{ return this.settings.multiplayerDifficultyTiers ?? multiplayerDifficultyTiersDefault; 
		}
	}

    public string RubberBandStartHints{
		get{ return this.settings.rubberBandStartHints ?? rubberBandStartHintsDefault; 
		}
	}

	/// <summary>
	/// True from the start of DownloadSettings until its callback finishes, whether the request
	/// succeeded or failed.
	/// </summary>
	public bool Loading {
		get {
			return this._loading;
		}
		private set {
			this._loading = value;
		}
	}

	/// <summary>
	/// settings is created before LoadSettings so that a missing or unreadable file leaves the
	/// built-in values in place. DontDestroyOnLoad keeps the one instance alive across scene loads.
	/// </summary>
	private void Awake(){
		if (ServerSettings.instance == null) {
			this.settings = new SettingsSaver();
			this.LoadSettings ();
            ServerSettings.instance = this;
			UnityEngine.Object.DontDestroyOnLoad (base.gameObject);
		} else {
			UnityEngine.Object.Destroy (base.gameObject);
		}
	}

	public static ServerSettings GetInstance(){
		return ServerSettings.instance;
	}

	private void Start () {
    }
	/// <summary>
	/// Loading is set before the request and cleared only inside the callback, so it tells other
	/// code whether a download is still pending.
	/// </summary>
	public void DownloadSettings(){
		Loading = true;
		AWSManager.Instance.GetSettings ((payload, error) => {
			if(error == null){
				Debug.Log("Finished Downloading Settings");
				// Each key is applied only when its lookup is non-null, so keys missing from the
				// payload keep their current values. An exception partway through leaves the
				// earlier keys applied and is swallowed, and the save below still runs.
				try{
					var list = JSON.Parse(payload);
					// Numeric keys go through AsInt and string keys below go through Value, each
					// written straight into the shared settings object.
					if(list["gem_small"] != null){ settings.gemSmall = list["gem_small"].AsInt; }
					if (list["gem_medium"] != null) { this.settings.gemMedium = list["gem_medium"].AsInt; }
					if (list["gem_large"] != null) { this.settings.gemLarge = list["gem_large"].AsInt; }
					if (list["slot_large"] != null) { settings.slotLarge = list["slot_large"].AsInt; }
					if (list["slot_small"] != null) { this.settings.slotSmall = list["slot_small"].AsInt; }
					if (list["slot_none"] != null) { this.settings.slotNone = list["slot_none"].AsInt; }
					if (list["slotaward_small"] != null) { this.settings.slotRewardSmall = list["slotaward_small"].AsInt; }
					if (list["slotaward_large"] != null) { this.settings.slotRewardLarge = list["slotaward_large"].AsInt; }
					if (list["multiplayer_gems"] != null) {  this.settings.multiplayerWinGems = list["multiplayer_gems"].AsInt; }
					if (list["daily_gems_cap"] != null) {  this.settings.dailyGemsCap = list["daily_gems_cap"].AsInt; }
                    if (list["tier1_difficulty"] != null) { this.settings.tier1Difficulty = list["tier1_difficulty"].Value; }
                    if (list["tier2_difficulty"] != null) { this.settings.tier2Difficulty = list["tier2_difficulty"].Value; }
                    if (list["tier3_difficulty"] != null) { this.settings.tier3Difficulty = list["tier3_difficulty"].Value; }
                    if (list["tier4_difficulty"] != null) { this.settings.tier4Difficulty = list["tier4_difficulty"].Value; }
                    if (list["tier5_difficulty"] != null) { this.settings.tier5Difficulty = list["tier5_difficulty"].Value; }

                    if (list["difficulty_tiers"] != null) { this.settings.difficultyTiers = list["difficulty_tiers"].Value; }
                    if (list["multiplayer_difficulty"] != null) { this.settings.multiplayerDifficulty = list["multiplayer_difficulty"].Value; }
					if (list["daily_reward"] != null) { this.settings.dailyReward = list["daily_reward"].Value; }
					if (list["settingsGroup"] != null) {  this.settings.settingsGroup = list["settingsGroup"].AsInt; }
					if (list["nextGroup"] != null) {  this.settings.nextGroup = list["nextGroup"].AsInt; }
					if (list["gem_medium_label"] != null) {  this.settings.gemMediumLabel = list["gem_medium_label"].Value; }
					if (list["gem_large_label"] != null) {  this.settings.gemLargeLabel = list["gem_large_label"].Value; }
					if (list["difficulty_pattern"] != null) {  this.settings.difficultyPattern = list["difficulty_pattern"].Value; }
					if (list["difficulty_pattern_tiers"] != null) {  this.settings.difficultyPatternTiers = list["difficulty_pattern_tiers"].Value; }

                    if (list["multiplayer_difficulty_tiers"] != null) { this.settings.multiplayerDifficultyTiers = list["multiplayer_difficulty_tiers"].Value; }
                    if (list["rubber_band_start_hints"] != null) { this.settings.rubberBandStartHints = list["rubber_band_start_hints"].Value; }


				}catch{
				}
				// Writes the full set, including values that came from disk or from the
				// initializers, so the next launch starts from the merged result.
				this.SaveSettings ();
				Loading = false;
			}
			else{
				// On error the settings are left untouched and nothing is written to disk.
				print(error);
				Loading = false;
			}
		});
	}

	/// <summary>
	/// Picks a modulus by level band and reports a hard level when it divides the level evenly.
	/// With tiers "15,45" and pattern "99,5,3": level 10 gives 10 % 99 != 0, so false; level 20
	/// gives 20 % 5 == 0, true; level 48 gives 48 % 3 == 0, true. Expects at least two tier entries
	/// and three pattern entries that int.Parse accepts.
	/// </summary>
	public bool IsHard(int level){
        // The expression ","[0] is the comma character, so Split uses its single-char overload
        // here and in every method below.
        List<string> diffTiers = new List<string>(DifficultyPatternTiers.Split(","[0]));
        List<string> diffPatterns = new List<string>(DifficultyPattern.Split(","[0]));

        if (level < int.Parse(diffTiers [0])){
			return (level % int.Parse(diffPatterns[0]) == 0);
		} else if(level < int.Parse(diffTiers[1])){
			return (level % int.Parse (diffPatterns [1]) == 0);
		}else{
			return (level % int.Parse (diffPatterns [2]) == 0);
		}
	}

    /// <summary>
    /// Returns only the rubber-band bonus. The index is pointsBehind - mLvlNum + 1: with
    /// pointsBehind 4 and mLvlNum 2 it is 3. A negative index returns 0, an index past the list
    /// uses the last entry, and an unparsable entry yields 0.
    /// </summary>
    public int GetRubberBandingHints(int pointsBehind, int mLvlNum) {
        print("mLvlNum:" + mLvlNum);
        int startRubberBanding = pointsBehind - mLvlNum + 1;
        if (startRubberBanding < 0){
            return 0;
        }

        List<string> rubberBandStartHints = new List<string>(RubberBandStartHints.Split(","[0]));
        if (rubberBandStartHints.Count == 0){
            return 0;
        } else if (startRubberBanding >= rubberBandStartHints.Count){
            int rbVal;
            bool successParseRB = int.TryParse(rubberBandStartHints[rubberBandStartHints.Count-1], out rbVal);
            if (successParseRB){
                return rbVal;
            }
            return 0;
        }else{
            int rbVal;
            bool successParseRB = int.TryParse(rubberBandStartHints[startRubberBanding], out rbVal);
            if (successParseRB){
                return rbVal;
            }
            return 0;
        }
    }

    /// <summary>
    /// Base hints come from multiplayerDifficulty entry numWords-2 at the given word length, or 1
    /// when numWords falls outside that table. A rubber-band bonus is added as in
    /// GetRubberBandingHints, except that index 0 adds nothing here because the block needs a start
    /// above zero. Finally the level thresholds add or remove one hint.
    /// </summary>
    public int GetHintsMultiplayer(int len, int numWords, int mLvlNum, int pointsBehind){
        List<string> diffPerWord = new List<string>(MultiplayerDifficulty.Split(","[0]));
        print("MultiplayerDifficulty: " + MultiplayerDifficulty);
        int hints = 1;
        if (numWords-2 >= 0 && numWords-2 < diffPerWord.Count){
            string diff = diffPerWord[numWords -2];
            hints = this._GetHintsHelper(diff, len);
        }

        //rubber band hints
        int rbPlayerDiffOffset = 0;
        int startRubberBanding = pointsBehind - mLvlNum +1;
        if (startRubberBanding > 0){
            List<string> rubberBandStartHints = new List<string>(RubberBandStartHints.Split(","[0]));
            if (rubberBandStartHints.Count > 0){
                if (startRubberBanding >= rubberBandStartHints.Count){
                    int rbVal;
                    bool successParseRB = int.TryParse(rubberBandStartHints[rubberBandStartHints.Count-1], out rbVal);
                    if (successParseRB){
                        print("rubber banding +"+rbVal);
                        hints += rbVal;
                    }
                }else{
                    int rbVal;
                    bool successParseRB = int.TryParse(rubberBandStartHints[startRubberBanding], out rbVal);
                    if (successParseRB){
                        print("rubber banding +"+rbVal);
                        hints += rbVal;
                    }
                }

                //make it harder if they are far behind
                rbPlayerDiffOffset = 0;
                // Counts positive entries at indices 0 through pointsBehind, then adds one per
                // point beyond the list's end. With the seven-entry initializer list and
                // pointsBehind 8: three positive entries give 3, plus 8 - 7 + 1 = 2, so the offset
                // is 5 and the subtract threshold moves from mediumToHard to mediumToHard + 5.
                for (int i = 0; i < rubberBandStartHints.Count; i ++){
                    if (i <= pointsBehind){
                        int rbVal;
                        bool successParseRB = int.TryParse(rubberBandStartHints[i], out rbVal);
                        if (successParseRB && rbVal > 0){
                            rbPlayerDiffOffset++;
                        }
                    }
                }
                if (rubberBandStartHints.Count-1 < pointsBehind){
                    rbPlayerDiffOffset += pointsBehind - rubberBandStartHints.Count + 1;
                }
            }
        }

        print("diff offset:"+rbPlayerDiffOffset);


        List<string> diffPerTier = new List<string>(MultiplayerDifficultyTiers.Split(","[0]));
        // Fewer than two entries, or one that does not parse, skips the adjustment. With "5,7" and
        // offset 0, mLvlNum 5 adds one, 6 and 7 change nothing and 8 subtracts one, so the result
        // drops below zero when the base was 0.
        if (diffPerTier.Count >= 2){
            int easyToMedium;
            int mediumToHard;
            bool ok1 = int.TryParse(diffPerTier[0], out easyToMedium);
            bool ok2 = int.TryParse(diffPerTier[1], out mediumToHard);
            if (ok1 && ok2){
                if (mLvlNum <= easyToMedium){
                    //level is too low so add hints
                    print("added 1");
                    hints +=1;

                }else if(mLvlNum > mediumToHard +rbPlayerDiffOffset){
                    //level is high therefore subtract a hint
                    print("subtract 1");
                    hints-=1;
                }
            }
        }
        return hints;
    }

	/// <summary>
	/// Chooses a tier by comparing level with the four DifficultyTiers thresholds, takes that
	/// tier's entry numWords-2, and reads one digit by word length. With "15,65,145,500", level 65
	/// uses tier 2 and level 501 uses tier 5. DifficultyTiers needs at least four entries that
	/// int.Parse accepts.
	/// </summary>
	public int GetHints(int level, int len, int numWords){
        List<string> diffTiers = new List<string>(DifficultyTiers.Split(","[0]));
		int tier1 = int.Parse(diffTiers[0]);
		int tier2 = int.Parse(diffTiers[1]);
		int tier3 = int.Parse(diffTiers[2]);
		int tier4 = int.Parse(diffTiers[3]);

		// Used whenever numWords falls outside the chosen tier's list.
		string diff = "00000001122334445";
		print("numword get hints: " + numWords);
		if (level <= tier1){
			List<string> diffPerWord = new List<string>(Tier1Difficulty.Split(","[0]));
			if (numWords - 2 >= 0 && numWords - 2 < diffPerWord.Count){
				diff = diffPerWord[numWords -2];
			}
		}else if (level <= tier2){
			List<string> diffPerWord = new List<string>(Tier2Difficulty.Split(","[0]));
			if (numWords - 2 >= 0 && numWords - 2 < diffPerWord.Count){
				diff = diffPerWord[numWords -2];
			}
		}else if (level <= tier3){
			List<string> diffPerWord = new List<string>(Tier3Difficulty.Split(","[0]));
			if (numWords - 2 >= 0 && numWords - 2 < diffPerWord.Count){
				diff = diffPerWord[numWords -2];
			}
		}else if (level <= tier4){
			List<string> diffPerWord = new List<string>(Tier4Difficulty.Split(","[0]));
			if (numWords - 2 >= 0 && numWords - 2 < diffPerWord.Count){
				diff = diffPerWord[numWords -2];
			}
		}else{
			List<string> diffPerWord = new List<string>(Tier5Difficulty.Split(","[0]));
			if (numWords - 2 >= 0 && numWords - 2 < diffPerWord.Count){
				diff = diffPerWord[numWords -2];
			}
		}
		print("diff after: " + diff);
        return _GetHintsHelper(diff, len);
	}

    /// <summary>
    /// Reads one digit of difficulty at index len, clamped to the last character when len runs past
    /// the end; an empty string or a len of 0 or less gives 0. With "0135": len 2 returns 3, len 9
    /// returns 5, len 0 returns 0. Every character that gets read must be a digit for int.Parse.
    /// </summary>
    private int _GetHintsHelper(string difficulty, int len){
        print("difficulty: "+ difficulty + " len: "+ len);
        if (difficulty.Length == 0){
            return 0;
        }else if (len > difficulty.Length - 1){
            return int.Parse("" + difficulty[difficulty.Length-1]);
        }else if (len > 0){
            return int.Parse("" + difficulty[len]);
        }
        return 0;
    }

	/// <summary>
	/// Day numbers are 1-based: day 1 reads entry 0. Days below 1 clamp to the first entry and days
	/// past the end to the last, so with "5,15,17,19,21,23,30" day 0 gives 5 and day 12 gives 30.
	/// </summary>
	public int GetDailyReward(int day){
		int idx = day - 1;
		List<string> rewards = new List<string>(this.DailyReward.Split(","[0]));
		if (rewards.Count == 0){
			return 10;
		} else if (idx < 0) {
			return int.Parse(rewards[0]);
		} else if (idx >= rewards.Count) {
			return int.Parse(rewards[rewards.Count-1]);
		}else{
			return int.Parse(rewards[idx]);
		}
	}

	// Data I/O
	private void LoadSettings(){
		// Reads the fields in exactly the order SaveSettings writes them; a change to one method
		// must be mirrored in the other, or every later field is misread. The result is assigned
		// only after all reads succeed, so a short or corrupt file throws into the empty catch and
		// the current settings stay as they were.
		if (File.Exists(Application.persistentDataPath + "/settings.gd"))
		{
			try {
				using (BinaryReader reader = new BinaryReader(File.Open(Application.persistentDataPath + "/settings.gd", FileMode.Open))) {
					SettingsSaver loaded = new SettingsSaver();
					loaded.gemSmall = ReadInt(reader);
					loaded.gemMedium = ReadInt(reader);
					loaded.gemLarge = ReadInt(reader);
					loaded.slotLarge = ReadInt(reader);
					loaded.slotSmall = ReadInt(reader);
					loaded.slotNone = ReadInt(reader);
					loaded.slotRewardSmall = ReadInt(reader);
					loaded.slotRewardLarge = ReadInt(reader);
					loaded.multiplayerWinGems = ReadInt(reader);
					loaded.dailyGemsCap = ReadInt(reader);
					loaded.tier1Difficulty = ReadString(reader);
					loaded.tier2Difficulty = ReadString(reader);
					loaded.tier3Difficulty = ReadString(reader);
					loaded.tier4Difficulty = ReadString(reader);
					loaded.tier5Difficulty = ReadString(reader);
					loaded.difficultyTiers = ReadString(reader);
					loaded.multiplayerDifficulty = ReadString(reader);
					loaded.difficultyPattern = ReadString(reader);
					loaded.difficultyPatternTiers = ReadString(reader);
					loaded.dailyReward = ReadString(reader);
					loaded.settingsGroup = ReadInt(reader);
					loaded.nextGroup = ReadInt(reader);
					loaded.gemMediumLabel = ReadString(reader);
					loaded.gemLargeLabel = ReadString(reader);
					loaded.multiplayerDifficultyTiers = ReadString(reader);
					loaded.rubberBandStartHints = ReadString(reader);
					this.settings = loaded;
				}
			} catch {
			}
		}
		else{
			return;
		}
	}
	/// <summary>
	/// Recreates settings.gd from scratch on each call; every field is a presence flag followed by
	/// its value, in the order LoadSettings expects.
	/// </summary>
	private void SaveSettings () {
		using (BinaryWriter writer = new BinaryWriter(File.Create(Application.persistentDataPath + "/settings.gd"))) {
			WriteInt(writer, this.settings.gemSmall);
			WriteInt(writer, this.settings.gemMedium);
			WriteInt(writer, this.settings.gemLarge);
			WriteInt(writer, this.settings.slotLarge);
			WriteInt(writer, this.settings.slotSmall);
			WriteInt(writer, this.settings.slotNone);
			WriteInt(writer, this.settings.slotRewardSmall);
			WriteInt(writer, this.settings.slotRewardLarge);
			WriteInt(writer, this.settings.multiplayerWinGems);
			WriteInt(writer, this.settings.dailyGemsCap);
			WriteString(writer, this.settings.tier1Difficulty);
			WriteString(writer, this.settings.tier2Difficulty);
			WriteString(writer, this.settings.tier3Difficulty);
			WriteString(writer, this.settings.tier4Difficulty);
			WriteString(writer, this.settings.tier5Difficulty);
			WriteString(writer, this.settings.difficultyTiers);
			WriteString(writer, this.settings.multiplayerDifficulty);
			WriteString(writer, this.settings.difficultyPattern);
			WriteString(writer, this.settings.difficultyPatternTiers);
			WriteString(writer, this.settings.dailyReward);
			WriteInt(writer, this.settings.settingsGroup);
			WriteInt(writer, this.settings.nextGroup);
			WriteString(writer, this.settings.gemMediumLabel);
			WriteString(writer, this.settings.gemLargeLabel);
			WriteString(writer, this.settings.multiplayerDifficultyTiers);
			WriteString(writer, this.settings.rubberBandStartHints);
		}
	}

	/// <summary>
	/// Writes a bool flag and then the Int32 only when a value is present, so a null round-trips
	/// through ReadInt as null.
	/// </summary>
	private static void WriteInt(BinaryWriter writer, int? value){
		writer.Write(value.HasValue);
		if (value.HasValue){
			writer.Write(value.Value);
		}
	}

	private static int? ReadInt(BinaryReader reader){
		if (reader.ReadBoolean()){
			return reader.ReadInt32();
		}
		return null;
	}

	/// <summary>
	/// BinaryWriter.Write(string) stores a length prefix before the text, which ReadString relies
	/// on to know how much to read.
	/// </summary>
	private static void WriteString(BinaryWriter writer, string value){
		writer.Write(value != null);
		if (value != null){
			writer.Write(value);
		}
	}

	private static string ReadString(BinaryReader reader){
		if (reader.ReadBoolean()){
			return reader.ReadString();
		}
		return null;
	}
	
	void Update () {
	}
}
