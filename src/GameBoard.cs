/*
 * Places tile objects for two crossing words. word1 runs vertically and word2 horizontally, and
 * they share one tile at the first occurrence of the crossing letter in each word. SetBoard must
 * run before the getters. The played-letter getters read each tile's current letter in order so
 * that callers can compare them with the answers. SetReady counts calls against the number of
 * distinct tiles, and Start resets that shared static counter.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameBoard : MonoBehaviour {

	/// <summary>
	/// tileSize becomes boardSize / numTiles, about 0.771 units, so seven tiles span the board.
	/// </summary>
	private const float boardSize = 5.4f;
	private const int numTiles = 7;

	public GameObject tileObj;

	//All spaces
	private List<GameObject> vertTiles = new List<GameObject>();
	private List<GameObject> horTiles = new List<GameObject>();

	private int vertInt =-1;
	private int horzInt =-1;
	
	private float tileSize;

	public Tile intersectedTile;

    public static bool isReady = false;

    private static int readyCount;
    private static int maxReadyCount;

    // Use this for initialization
    void Start () {

        isReady = false;
        readyCount = 0;
		
	}
	



	public List<GameObject> GetAllTiles(){
		
		List<GameObject> result = new List<GameObject> ();

		foreach (GameObject g in vertTiles) {
			result.Add (g);
		}

		
		foreach (GameObject g in horTiles) {
			result.Add (g);
		}

		return result;
	}

	public void SetBoard(string word1,string word2, string intersectingLetter){
				
		tileSize = boardSize / numTiles;
		
		// IndexOf takes the first occurrence, so a repeated letter crosses at its first position;
		// e.g. word1 "APPLE" with letter "P" gives vertInt 1.
		vertInt = word1.IndexOf (intersectingLetter.ToCharArray () [0]);
		horzInt = word2.IndexOf (intersectingLetter.ToCharArray () [0]);
		
		
		//top
		float startXh = (boardSize - word2.Length*tileSize)/2 + 0.35f;
		//left
		float startYv = boardSize - ((boardSize - word1.Length*tileSize)/2) + 0.15f;
		
		
		// The column sits under word2's crossing letter and the row at word1's crossing letter, so
		// both pass through the same cell; e.g. a 5-letter word2 starts at (5.4 - 3.857)/2 + 0.35
		// ≈ 1.121. The later -2.7 shifts move board coordinates from 0..5.4 to centre on the
		// origin.
		float vertX = startXh + horzInt * tileSize;
		float horzY = startYv - vertInt * tileSize;
		

		//Loop through verticle Letters
		for (int i=word1.Length-1;i>=0;i--) {
			
			// Built from the last letter to the first and inserted at the front, so vertTiles ends
			// in word order, top to bottom.
			float y =startYv - i * tileSize;
			
			GameObject tile = (GameObject) GameObject.Instantiate (tileObj);
			Tile t = tile.GetComponent<Tile>();
			
			t.answer = word1 [i] + "";
			tile.transform.position = new Vector2 (vertX - 2.7f, 6);
			t.transform.position = new Vector3(vertX - 2.7f,y - 2.7f,0);
			vertTiles.Insert(0, tile);
			
		}

		
		//Loop through horz Letters
		for (int i=0;i<word2.Length;i++) {
		
			// The crossing cell reuses the vertical tile instead of creating a new one, so both
			// lists hold the same object there.
			if(i!=horzInt){
				float x =startXh + i * tileSize;
				GameObject tile = (GameObject) GameObject.Instantiate (tileObj);
				Tile t = tile.GetComponent<Tile>();
				t.answer = word2 [i] + "";
				
				
				tile.transform.position = new Vector2 (x - 2.7f, 6);
				t.transform.position = new Vector2(x - 2.7f,horzY - 2.7f);
				horTiles.Add(tile);
			}
			else{
				horTiles.Add(vertTiles[vertInt]);
				intersectedTile = vertTiles[vertInt].GetComponent<Tile>();
			}
			
			
		}

        // Counts distinct tiles, so the shared one is counted once; e.g. words of 5 and 4 letters
        // give 9 list entries and 8 tiles.
        maxReadyCount = vertTiles.Count + horTiles.Count-1;

    }

    public static void SetReady()
    {
        readyCount++;

        if(readyCount>=maxReadyCount)
            isReady=true;
    }

	/// <summary>
	/// Joins each horizontal tile's current letter from left to right, including the shared tile.
	/// </summary>
	public string getPlayedHorizontalLetters(){
		string result = string.Empty;
		
		for (int i =0; i<horTiles.Count; i++) {
			
			Tile t = horTiles[i].GetComponent<Tile>();
			
			result += t.GetLetter();
		}
		
		return result;
	}

	public List<GameObject> GetHorzTiles(){
		return horTiles;
	}


	public List<GameObject> GetVertTiles(){
		return vertTiles;
	}

	public string getPlayedVerticalLetters(){
		string result = string.Empty;

		for (int i =0; i<vertTiles.Count; i++) {

			Tile t = vertTiles[i].GetComponent<Tile>();

			result += t.GetLetter();
		}

		return result;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
