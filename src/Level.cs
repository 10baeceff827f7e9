/*
 * Serializable description of one level: up to four words with the indices where they cross,
 * orientation and word-count flags, unlock and completion state, and the saved hint positions.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Level
{
    public int levelNum = 1;
    public int overallNum = 1;
    public string theme = string.Empty;


    //word1 is top or left, word2 is bottom or right
    public string word1 = " ";
    public string word2 = " ";
    public string word3 = " ";
    public string word4 = " ";


    public string intersectingLetter = string.Empty;

    public string backgroundName = string.Empty;

    public int word1Intersection1;
    public int word1Intersection2;
    public int word2Intersection;
    public int word3Intersection;
    public int word4Intersection;
    public int varIntersection;




    public bool is2Word = true;
    public int numWords = 2;
    public bool word1IsHorizontal = true;
    public int intWord = 1;

    public bool unlocked = false;
    public bool completed = false;
    public List<int> hintLocations = new List<int>();

    public void AddHintLocation(int x)
    {
        hintLocations.Add(x);
    }

    public List<int> GetHintLocations()
    {
        return hintLocations;
    }


    public void ClearHints()
    {
        hintLocations.Clear();
    }

    public bool IsCompleted()
    {
        return completed;
    }

    public bool CheckAnswer(string w1, string w2)
    {
        // Accepts the two words in either order, so it does not matter which word was entered
        // first; the comparison is exact and case-sensitive.
        return (w1.Equals(word1) && w2.Equals(word2)) || (w1.Equals(word2) && w2.Equals(word1));
    }

    public GameObject GetBackground()
    {
        // Loads a prefab from a Resources folder by backgroundName; the "as" cast yields null if
        // nothing is found or the asset is not a GameObject.
        return Resources.Load(backgroundName) as GameObject;
    }
}
