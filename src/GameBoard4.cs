/*
 * Builds a crossword-style board from a Level. The first word is a horizontal row of spawned
 * tiles, and the second, third and fourth words run down through it, each reusing the row tile at
 * its crossing instead of spawning another. SetBoard must run first, because it fills the four
 * per-word tile lists that the letter, length and correctness checks read in reading order. Each
 * call to the static SetReady counts one tile, and isReady turns true once the count reaches the
 * number of distinct tiles SetBoard made; Start clears that shared count.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameBoard4 : MonoBehaviour, IGameBoard {
	/// <summary>
	/// Half the width and height of the square play area; the 5.4 in SetBoard's layout formulas is
	/// twice this.
	/// </summary>
	const float boardSize = 2.7f;
	const int numTiles = 7;
	public GameObject TileObj;

	/// <summary>
	/// Static, so every board instance shares these counters and the ready flag.
	/// </summary>
	public static bool isReady = false;
	static int readyCount = 0;
	static int maxReadyCount;

	/// <summary>
	/// Distance between neighbouring tile centres in world units, used for both spacing and
	/// centring.
	/// </summary>
	private float tileSize = 0.77f;
	/// <summary>
	/// Each list holds one word's tiles in reading order, and a crossing tile appears in two lists.
	/// </summary>
	private List<GameObject> word1Tiles = new List<GameObject>();
	private List<GameObject> word2Tiles = new List<GameObject>();
	private List<GameObject> word3Tiles = new List<GameObject>();
	private List<GameObject> word4Tiles = new List<GameObject>();

	private int x1;
	private int x2;
	private int x3;
	private int y1;
	private int y2;
	private int y3;
	public Tile intersectedTile1;
	public Tile intersectedTile2;
	public Tile intersectedTile3;

	void Start() {
		isReady = false;
		readyCount = 0;
	}

	void Update() {
	}

	public void SetBoard(Level level) {
		string word1 = level.word1;
		string word2 = level.word2;
		string word3 = level.word3;
		string word4 = level.word4;
		int word1Intersection1 = level.word1Intersection1;
		int word2Intersection = level.word2Intersection;
		int word1Intersection2 = level.word1Intersection2;
		int word3Intersection = level.word3Intersection;
		int varIntersection = level.varIntersection;
		int word4Intersection = level.word4Intersection;


		int word1Len = word1.Length;
		// Crossing positions are 1-based. lenLeft is the most letters any vertical word has above
		// the row, and lenRight the most below it; for example, crossings at 3, 2 and 1 give
		// lenLeft 2.
		int lenLeft = Mathf.Max(word2Intersection-1, word3Intersection-1, word4Intersection-1);
		int lenRight = Mathf.Max(word2.Length - word2Intersection, word3.Length - word3Intersection, word4.Length - word4Intersection);
		int numRows = lenLeft + lenRight + 1;

		// Centres the row horizontally: with 5 letters, (5.4 - 3.85) / 2 = 0.775, so left = -2.7 +
		// 0.775 + 0.33 = -1.595.
		float left = -boardSize + (5.4f - word1Len * tileSize) / 2 + 0.33f;
		// The row's y is pushed down by lenLeft rows, then the whole column span is centred. With
		// lenLeft 2 and lenRight 3, numRows is 6 and top = 2.7 - 1.54 - 0.39 + 0.1 = 0.87.
		float top = boardSize - lenLeft * tileSize - (5.4f - numRows * tileSize) / 2 + 0.1f;

		// Walking backwards and inserting at index 0 leaves the list in left-to-right order.
		for (int i = word1.Length - 1; i >= 0; i--) {
			GameObject tileObj = Instantiate (TileObj) as GameObject;
			Tile tile = tileObj.GetComponent<Tile> ();
			tile.answer = word1 [i].ToString();
			float x = left + i * tileSize;
			float y = top;

			tileObj.transform.position = new Vector2 (x, 6f); // move it up so it doesn't reposition after spawning in
			// Keeps the row tiles at the three crossing columns so the vertical words can share
			// them instead of stacking a second tile there.
			if (i == word1Intersection1-1) {
				intersectedTile1 = tile;
			} else if (i == word1Intersection2-1) {
				intersectedTile2 = tile;
			} else if (i == varIntersection-1) {
				intersectedTile3 = tile;
			}

			tile.transform.position = new Vector3(x, y, 0);
			word1Tiles.Insert (0, tileObj);
		}

		// Each column lines up with its crossing row tile, and word2y puts the crossing letter
		// exactly at top; y falls as i grows, so earlier letters sit above the row.
		float word2x = left + (word1Intersection1 - 1) * tileSize;
		float word2y = top + (word2Intersection - 1) * tileSize;
		for (int i = word2.Length - 1; i >= 0; i--) {
			if (i != word2Intersection-1) {
				GameObject tileObj = Instantiate (TileObj) as GameObject;
				Tile tile = tileObj.GetComponent<Tile> ();
				tile.answer = word2 [i].ToString();
				float x = word2x;
				float y = word2y - i * tileSize;

				tileObj.transform.position = new Vector2 (x, 6f); // move it up so it doesn't reposition after spawning in
				tile.transform.position = new Vector3(x, y, 0);
				word2Tiles.Insert (0, tileObj);
			}
			else {
				// The shared row tile goes into this list already placed, so the crossing cell
				// holds a single tile object.
				word2Tiles.Insert (0, intersectedTile1.gameObject);
			}
		}	

		float word3x = left + (word1Intersection2 - 1) * tileSize;
		float word3y = top + (word3Intersection - 1) * tileSize;
		for (int i = word3.Length - 1; i >= 0; i--) {
			if (i != word3Intersection-1) {
				GameObject tileObj = Instantiate (TileObj) as GameObject;
				Tile tile = tileObj.GetComponent<Tile> ();
				tile.answer = word3 [i].ToString();
				float x = word3x;
				float y = word3y - i * tileSize;

				tileObj.transform.position = new Vector2 (x, 6f); // move it up so it doesn't reposition after spawning in
				tile.transform.position = new Vector3(x, y, 0);
				word3Tiles.Insert (0, tileObj);
			}
			else {
				word3Tiles.Insert (0, intersectedTile2.gameObject);
			}
		}	

		float word4x = left + (varIntersection - 1) * tileSize;
		float word4y = top + (word4Intersection - 1) * tileSize;
		for (int i = word4.Length - 1; i >= 0; i--) {
			if (i != word4Intersection-1) {
				GameObject tileObj = Instantiate (TileObj) as GameObject;
				Tile tile = tileObj.GetComponent<Tile> ();
				tile.answer = word4 [i].ToString();
				float x = word4x;
				float y = word4y - i * tileSize;

				tileObj.transform.position = new Vector2 (x, 6f); // move it up so it doesn't reposition after spawning in
				tile.transform.position = new Vector3(x, y, 0);
				word4Tiles.Insert (0, tileObj);
			}
			else {
				word4Tiles.Insert (0, intersectedTile3.gameObject);
			}
		}

		// The three shared tiles are counted in two lists each, so subtracting 3 gives the number
		// of distinct tiles. For example, lengths 5, 4, 3 and 4 give 16 - 3 = 13.
		maxReadyCount = word1Tiles.Count + word2Tiles.Count + word3Tiles.Count + word4Tiles.Count - 3;
		print ("max ready count: " + maxReadyCount);
	}

	/// <summary>
	/// Crossing tiles appear twice in the combined result.
	/// </summary>
	public List<GameObject> GetAllTiles() {
		List<GameObject> result = new List<GameObject> ();

		result.AddRange (word1Tiles);
		result.AddRange (word2Tiles);
		result.AddRange (word3Tiles);
		result.AddRange (word4Tiles);

		return result;
	}

	/// <summary>
	/// Concatenates each tile's GetLetter in list order; this gives an empty string before SetBoard
	/// has filled the list.
	/// </summary>
	public string getWord1Letters() {
		string word = string.Empty;
		for (int i = 0; i < word1Tiles.Count; i++) {
			Tile tile = word1Tiles [i].GetComponent<Tile> ();
			word += tile.GetLetter();
		}
		return word;
	}
	public string getWord2Letters() {
		string word = string.Empty;
		for (int i = 0; i < word2Tiles.Count; i++) {
			Tile tile = word2Tiles [i].GetComponent<Tile> ();
			word += tile.GetLetter();
		}
		return word;
	}
	public string getWord3Letters() {
		string word = string.Empty;
		for (int i = 0; i < word3Tiles.Count; i++) {
			Tile tile = word3Tiles [i].GetComponent<Tile> ();
			word += tile.GetLetter();
		}
		return word;
	}
	public string getWord4Letters() {
		string word = string.Empty;
		for (int i = 0; i < word4Tiles.Count; i++) {
			Tile tile = word4Tiles [i].GetComponent<Tile> ();
			word += tile.GetLetter();
		}
		return word;
	}

	/// <summary>
	/// Returns the list itself, so changes the caller makes alter the board's own list.
	/// </summary>
	public List<GameObject> getWord1Tiles() {
		return word1Tiles;
	}

	public List<GameObject> getWord2Tiles() {
		return word2Tiles;
	}

	public List<GameObject> getWord3Tiles() {
		return word3Tiles;
	}

	public List<GameObject> getWord4Tiles() {
		return word4Tiles;
	}

	public bool word1IsCorrect(string correct) {
		return getWord1Letters () == correct;
	}

	public bool word2IsCorrect(string correct) {
		return getWord2Letters () == correct;
	}

	public bool word3IsCorrect(string correct) {
		return getWord3Letters () == correct;
	}

	public bool word4IsCorrect(string correct) {
		return getWord4Letters () == correct;
	}

	/// <summary>
	/// With len4 left at its default of 0, the check passes only when the fourth word's letters
	/// come back empty.
	/// </summary>
	public bool correctLength(int len1, int len2, int len3, int len4 = 0) {
		bool len1Correct = len1 == getWord1Letters().Length;
		bool len2Correct = len2 == getWord2Letters().Length;
		bool len3Correct = len3 == getWord3Letters().Length;
		bool len4Correct = len4 == getWord4Letters().Length;
		return len1Correct && len2Correct && len3Correct && len4Correct;
	}

	/// <summary>
	/// correct4 defaults to "", so it matches only when the fourth word's letters are empty.
	/// </summary>
	public bool isCorrect(string correct1, string correct2, string correct3, string correct4 = "") {
        return correct1 == getWord1Letters() && correct2 == getWord2Letters() && correct3 == getWord3Letters() && correct4 == getWord4Letters();
	}

	/// <summary>
	/// Once set, isReady stays true until Start resets the counters. Before any SetBoard runs,
	/// maxReadyCount is 0, so the first call sets it at once.
	/// </summary>
	public static void SetReady() {
		readyCount++;
		if (readyCount >= maxReadyCount) {
			isReady = true;
		}
	}
}
