/*
 * Picks two dictionary words that share a letter, plus one of those shared letters, and keeps that
 * puzzle and its hint positions in two files in the persistent data path. GetWords loads the
 * comma-separated dictionary if it is missing, then restores the saved words and hints. It draws
 * and saves a new pair only when one of the three word slots is empty. AddHintLocation and
 * ResetGame save right after each change, and isWord needs the dictionary loaded first.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;

public class WordController : MonoBehaviour
{
    List<string> words;

    /// <summary>
    /// Holds word1, word2 and the shared letter; an empty string in any slot means no puzzle is in
    /// progress.
    /// </summary>
    string[] currWords = new string[]{string.Empty, string.Empty, string.Empty};

    List<int> hintLocations = new List<int>();

    // Use this for initialization
    void Start()
    {
        LoadDict();
    }

    void LoadDict()
    {
        try
        {
            // The separator is the comma character; if this throws, words stays null and the next
            // GetWords retries the load.
            words = new List<string>(Words.dict.Split(new char[]{","[0]}));
        }
        catch(Exception e)
        {
            Debug.Log("nothing");
        }
    }

    public string[] GetWords()
    {
        if(words == null)
        {
            LoadDict();
        }

        LoadData();

        if(currWords[0] == string.Empty ||
           currWords[1] == string.Empty ||
           currWords[2] == string.Empty)
        {//we don't currently have data, so go make some
            int word1Num = UnityEngine.Random.Range(0, words.Count);

            string word1 = words[word1Num];
            int word2Num = UnityEngine.Random.Range(1, words.Count);
            string word2 = string.Empty;
            string letter = string.Empty;
            word2 = words[word2Num%words.Count];

            List<char> intersection = word1.Intersect(word2).ToList<char>();

            // Redraws both words until their indexes differ and they share a letter, e.g. "cat"
            // and "act" share c, a and t.
            while(intersection.Count < 1 || word2Num % words.Count == word1Num)
            {
                word1Num = UnityEngine.Random.Range(0, words.Count);
                word1 = words[word1Num];
                word2Num = UnityEngine.Random.Range(0, words.Count);

                while(word2Num == word1Num)
                {
                    word2Num = UnityEngine.Random.Range(0, words.Count);
                }

                word2 = words[word2Num];
                intersection = word1.Intersect(word2).ToList<char>();
            }

            // Intersect yields distinct characters, so a letter that repeats inside a word gets no
            // extra weight.
            letter = intersection[UnityEngine.Random.Range(0, intersection.Count)].ToString();

            // Hints from the previous pair are cleared because they no longer apply.
            currWords = new string[]{word1.Trim(), word2.Trim(), letter.Trim()};
            hintLocations.Clear();
            SaveData();
        }

        return currWords;
    }

    public void SaveData()
    {
        // Saves the hints as comma-joined integers, e.g. [3, 7] becomes "3,7"; an empty list
        // writes an empty file.
        string hintData = string.Join(",", hintLocations.Select(h => h.ToString()).ToArray());
        File.WriteAllText(Application.persistentDataPath + "/endlessHintData.gd", hintData);

        File.WriteAllLines(Application.persistentDataPath + "/endlessWordsData.gd", currWords);
    }

    public void LoadData()
    {
        if (File.Exists(Application.persistentDataPath + "/endlessHintData.gd"))
        {
            List<int> loaded = new List<int>();
            bool valid = true;
            foreach (string part in File.ReadAllText(Application.persistentDataPath + "/endlessHintData.gd").Split(','))
            {
                // Empty parts are skipped, so an empty file loads zero hints; one non-integer part
                // discards the whole file and keeps the current list.
                if (part.Length == 0)
                    continue;

                int location;
                if (int.TryParse(part, out location))
                {
                    loaded.Add(location);
                }
                else
                {
                    valid = false;
                    break;
                }
            }

            if (valid)
            {
                hintLocations = loaded;
            }
        }

        if (File.Exists(Application.persistentDataPath + "/endlessWordsData.gd"))
        {
            string[] loadedWords = File.ReadAllLines(Application.persistentDataPath + "/endlessWordsData.gd");
            // Only a file with exactly three lines replaces the current words.
            if (loadedWords.Length == 3)
            {
                currWords = loadedWords;
            }
        }
    }

    public void AddHintLocation(int x)
    {
        hintLocations.Add(x);
        SaveData();
    }

    public void ResetGame()
    {
        currWords[0] = string.Empty;
        currWords[1] = string.Empty;
        currWords[2] = string.Empty;
        hintLocations.Clear();
        SaveData();
    }
   
    public List<int> GetHintLocations()
    {
        // Returns the live list, so a caller's changes reach the file at the next SaveData.
        return hintLocations;
    }

    public bool isWord(string word)
    {
        // Linear, case-sensitive search over the whole dictionary.
        return words.Contains(word);
    }

    // Update is called once per frame
    void Update()
    {
    
    }
}
