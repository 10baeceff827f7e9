/*
 * Holds one puzzle round as filled by MultiplayerMatch.CreateRounds. The defaults describe a
 * two-word round, with word4 a single space and is2Word true, until a three- or four-word layout
 * overrides them.
 */
using UnityEngine;

public class Round {
	public int roundNum;
	public string word1;
	public string word2;
	public string word3;
	public int word1Intersection1;
	public int word1Intersection2;
	public int word2Intersection;
	public int word3Intersection;
	public int word4Intersection;

	public int varIntersection;
	public string intersection;
	public string theme;
	public string word4 = " ";
	public bool is2Word = true;
	public int numWords = 2;

	public bool word1IsHorizontal = true;
	public int intWord = 1;


	/// <summary>
	/// Initializes a new instance of the <see cref="Round"/> class.
	/// </summary>
	public Round() {}
}	
