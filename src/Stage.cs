/*
 * Holds one stage's list of word puzzles, the player's current puzzle index and the hint positions
 * used on each puzzle. The constructor loads progress at once: hint positions come from a binary
 * file in the persistent data folder named after the stage, and the puzzle index and unlocked flag
 * come from PlayerPrefs. AddHintLocation and SetUnlocked save straight away, but IncLevel only
 * changes memory, so the new index is stored at the next SaveData call. Puzzle access uses the
 * index modulo the word count, so a finished stage keeps serving earlier puzzles. Hint lists are
 * built lazily from words.Count, so words must be set before any hint method runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[System.Serializable]
public class Stage
{
    public bool isLocked = true;

    public string name;

    /// <summary>
    /// Each entry needs at least three strings. CheckAnswer compares against the first two, and
    /// GetWords returns the first three.
    /// </summary>
    public List<string[]> words;
    /// <summary>
    /// Counts puzzles advanced past and can exceed words.Count. It is stored in PlayerPrefs under
    /// name + "_currPuzzle".
    /// </summary>
    private int currPuzzle;
    public GameObject background;

    /// <summary>
    /// One inner list per puzzle, indexed by GetCurrPuzzle. It stays null until read from file or
    /// built lazily.
    /// </summary>
    private List<List<int>> hintLocations;

    public Stage(string name)
    {
        this.name = name;
        LoadData();
    }

    public bool Completed()
    {
        // With 5 puzzles, the fifth IncLevel makes the index 5, and the stage counts as complete.
        return currPuzzle >= words.Count;
    }

    public string[] GetWords()
    {
        // Wraps around after completion: with 5 puzzles and index 7, puzzle 2 is returned. The new
        // array means callers can't replace strings in the stored entry.
        int ind = currPuzzle % words.Count;
        return new string[] { words[ind][0], words[ind][1], words[ind][2] };
    }

    public void SetWords(List<string[]> wordsList)
    {
        words = wordsList;
    }

    // Puzzle Hints
    public void AddHintLocation(int x)
    {
        // Creates one empty list per puzzle on first use, so the current index has a slot to add
        // to.
        if(hintLocations == null)
        {
            hintLocations = new List<List<int>>();
            for(int i = 0; i < words.Count; i++)
            {
                hintLocations.Add(new List<int>());
            }
        }
        hintLocations[GetCurrPuzzle()].Add(x);
        // Saving here also writes the puzzle index and the unlocked flag.
        SaveData();
    }

    public List<int> GetHintLocations()
    {
        if(hintLocations == null)
        {
            hintLocations = new List<List<int>>();
            for(int i = 0; i < words.Count; i++)
            {
                hintLocations.Add(new List<int>());
            }
        }
        return hintLocations[GetCurrPuzzle()];
    }

    public void LoadData()
    {
        // With no file, hintLocations keeps its value, so a new stage builds empty lists lazily
        // later.
        if(File.Exists(Application.persistentDataPath + "/" + name + "stageHintData.gd"))
        {
            try
            {
                using (BinaryReader reader = new BinaryReader(File.Open(Application.persistentDataPath + "/" + name + "stageHintData.gd", FileMode.Open)))
                {
                    hintLocations = ReadHintLocations(reader);
                }
            }
            catch (IOException)
            {
                // Discards a partly read file; the next hint call rebuilds empty lists.
                hintLocations = null;
            }
        }
        // GetInt returns 0 for an absent key, so a new stage starts at its first puzzle.
        currPuzzle = PlayerPrefs.GetInt(name + "_currPuzzle");
        if(PlayerPrefs.GetInt(name + "_unlocked") == 1)
        {
            isLocked = false;
        }
    }

    /// <summary>
    /// Reads the layout SaveData writes: an int32 list count, then for each list an int32 length
    /// followed by that many int32 values.
    /// </summary>
    private static List<List<int>> ReadHintLocations(BinaryReader reader)
    {
        // No count can exceed the number of 4-byte ints the file could hold: a 40-byte file allows
        // at most 10. A bad count returns null. A truncated file throws EndOfStreamException, an
        // IOException that LoadData catches.
        long maxCount = reader.BaseStream.Length / 4;
        int count = reader.ReadInt32();
        if(count < 0 || count > maxCount)
        {
            return null;
        }
        List<List<int>> result = new List<List<int>>(count);
        for(int i = 0; i < count; i++)
        {
            int hintCount = reader.ReadInt32();
            if(hintCount < 0 || hintCount > maxCount)
            {
                return null;
            }
            List<int> puzzleHints = new List<int>(hintCount);
            for(int j = 0; j < hintCount; j++)
            {
                puzzleHints.Add(reader.ReadInt32());
            }
            result.Add(puzzleHints);
        }
        return result;
    }

    public void SaveData()
    {
        if(hintLocations == null)
        {
            hintLocations = new List<List<int>>();
            for(int i = 0; i < words.Count; i++)
            {
                hintLocations.Add(new List<int>());
            }
        }

        // File.Create replaces any earlier file for this stage.
        using (BinaryWriter writer = new BinaryWriter(File.Create(Application.persistentDataPath + "/" + name + "stageHintData.gd")))
        {
            writer.Write(hintLocations.Count);
            foreach(List<int> puzzleHints in hintLocations)
            {
                writer.Write(puzzleHints.Count);
                foreach(int location in puzzleHints)
                {
                    writer.Write(location);
                }
            }
        }

        PlayerPrefs.SetInt(name + "_currPuzzle", currPuzzle);
        // Writes the flag only when unlocked; a locked stage never clears a flag stored earlier.
        if(!isLocked)
        {
            PlayerPrefs.SetInt(name + "_unlocked", 1);
        }
    }

    public void SetUnlocked()
    {
        isLocked = false;
        SaveData();
    }

    public int GetCurrPuzzle()
    {
        // Same wrap as GetWords; this value indexes hintLocations.
        return currPuzzle % words.Count;
    }

    public int GetCompletedPuzzleCount()
    {
        // Clamps so a wrapped stage reports at most its puzzle count.
        return Mathf.Min(words.Count, currPuzzle);
    }

    public int GetNumPuzzles()
    {
        return words.Count;
    }

    public void IncLevel()
    {
        // Held in memory only until the next SaveData call.
        currPuzzle++;
    }

    public bool CheckAnswer(string w1, string w2)
    {
        int ind = currPuzzle % words.Count;
        // The two words match in either order. The comparison is exact and case-sensitive, and the
        // third word is not checked.
        if((w1 == words[ind][0] && w2 == words[ind][1]) ||
            (w2 == words[ind][0] && w1 == words[ind][1]))
        {
            return true;
        }
        return false;
    }
}
