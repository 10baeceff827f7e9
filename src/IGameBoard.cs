/*
 * Contract for a board of up to four word rows: tile lists per row, per-word checks and
 * whole-board checks. The fourth word and length default to empty and zero.
 */
using System.Collections.Generic;
using UnityEngine;

interface IGameBoard
{
    List<GameObject> GetAllTiles();
    bool isCorrect(string correct1, string correct2, string correct3, string correct4 = "");
    bool correctLength(int len1, int len2, int len3, int len4 = 0);
    bool word1IsCorrect(string correct);
    bool word2IsCorrect(string correct);
    bool word3IsCorrect(string correct);
    bool word4IsCorrect(string correct);
    List<GameObject> getWord1Tiles();
    List<GameObject> getWord2Tiles();
    List<GameObject> getWord3Tiles();
    List<GameObject> getWord4Tiles();
   
}
