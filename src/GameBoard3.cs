/*
 * Lays out and checks three words for IGameBoard. word1 is the spine, horizontal or vertical as
 * chosen. word2 and word3 cross it at its 1-based letters x1 and x2, at their own letters y1 and
 * y2. The crossing tiles are shared objects, not copies. SetBoard must run before any getter or
 * check. The fourth-word members return empty or false because this board has three words.
 * SetReady counts calls against the number of distinct tiles, and Start resets that static
 * counter.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameBoard3 : MonoBehaviour, IGameBoard {
	
	private const float boardSize = 2.7f;
	private const int numTiles = 7;
	
	public GameObject TileObj;


	/// <summary>
	/// Fixed at 0.77, close to 5.4 / 7. The literal 5.4 is the full board width, and boardSize is
	/// half of it, used as an offset from the centre.
	/// </summary>
	private float tileSize =0.77f;
	private int x1,x2;
	private int y1,y2;

	private List<GameObject> word1Tiles = new List<GameObject>();
	private List<GameObject> word2Tiles = new List<GameObject>();
	private List<GameObject> word3Tiles = new List<GameObject>();

	public Tile intersectedTile1;
	public Tile intersectedTile2;

	public static bool isReady = false;

	private static int readyCount;
	private static int maxReadyCount;
	

	// Use this for initialization
	void Start () {
		
		isReady = false;
		readyCount = 0;
	}

	// Update is called once per frame
	void Update () {
	
	}


	//firstIsHorizontal determines orientation
	public void SetBoard(string word1,string word2, string word3, int x1, int x2 , int y1, int y2, bool firstIsHorizontal){
		
		float word1X,word1Y;
		
		bool horizFirst = firstIsHorizontal;
		
		if(horizFirst){
			
			int word1L = word1.Length;
			
			// up1 is the furthest any crossing word reaches on one side of word1 and down1 on the
			// other; e.g. word2 of length 4 crossed at y1 2 and word3 of length 5 at y2 3 give up1
			// 2, down1 2 and spread1 5.
			int up1 = Mathf.Max(y1-1,y2-1);
			
			int down1 = Mathf.Max(word2.Length - y1,word3.Length - y2);
			
			int spread1 = up1+down1+1;
			
			// Centres word1 horizontally; with 5 letters, -2.7 + (5.4 - 3.85)/2 + 0.33 = -1.595.
			word1X = -boardSize+(5.4f-word1L*tileSize)/2 + 0.33f;
			
			// Puts word1's row up1 tiles below the top of the vertically centred spread; with up1
			// 2 and spread1 5, 2.7 - 1.54 - 0.775 + 0.1 = 0.485.
			word1Y = boardSize-up1*tileSize - (5.4f-spread1*tileSize)/2 + 0.1f;
			
		}else{
			
			int word1L = word1.Length;
			
			int up1 = Mathf.Max(y1-1,y2-1);
			
			int down1 = Mathf.Max(word2.Length - y1,word3.Length - y2);
			
			int spread1 = up1+down1+1;

            // Mirror of the horizontal case: word1 becomes a column, and the crossing words extend
            // up1 tiles to its left and down1 to its right.
            word1X = -boardSize + up1 * tileSize + (5.4f - spread1 * tileSize) / 2 + 0.38f;

            word1Y = boardSize - (5.4f - word1L * tileSize) / 2 + 0.38f;
			
		}
		
		
		
		
		
		//Loop through 1st word Letters
		for (int i=word1.Length-1;i>=0;i--) {
			
			GameObject tile = (GameObject) GameObject.Instantiate (TileObj);
			Tile t = tile.GetComponent<Tile>();
			
			t.answer = word1 [i] + "";
			
			float x,y;
			
			if(horizFirst){
				x = word1X+i*tileSize;
				y = word1Y;	
			}else{
				x = word1X;
				y = word1Y-i*tileSize;
			}
			
			tile.transform.position = new Vector2 (x, 6);
			
			
			// Remembers word1's crossing tiles by the 1-based x1 and x2; if the two are equal,
			// only intersectedTile1 is set.
			if(i==x1-1)
				intersectedTile1 = t;
			else if(i==x2-1)
				intersectedTile2 = t;
			
			t.transform.position = new Vector3(x,y,0);
			word1Tiles.Insert(0, tile);
			
		}
		
		
		
		
		
		float word2X, word2Y;
		if(horizFirst){
			// Offsets word2 so that its y1-th letter lands on word1's x1-th letter: horizontally
			// it starts (y1-1) tiles above the crossing and runs downward.
			word2X = word1X+(x1-1)*tileSize;
			word2Y = word1Y + (y1-1)*tileSize;
		}else{
			word2X = word1X - (y1-1)*tileSize;
			word2Y = word1Y - (x1-1)*tileSize;
		}
		//Loop through 2nd word Letters
		for (int i=word2.Length-1;i>=0;i--) {			
			// The crossing letter is not created again; word1's tile is inserted instead. Because
			// the loop runs backwards and inserts at the front, word2Tiles ends in word order.
			if(i!=y1-1){
				GameObject tile = (GameObject) GameObject.Instantiate (TileObj);
				Tile t = tile.GetComponent<Tile>();
				
				t.answer = word2 [i] + "";
				
				float x,y;
				if(horizFirst){
					x = word2X;
					y = word2Y-i*tileSize;
				}else{
					x = word2X+i*tileSize;
					y = word2Y;
				}
				
				tile.transform.position = new Vector2 (x, 6);
				t.transform.position = new Vector3(x,y,0);
				
				word2Tiles.Insert(0,tile);
				
				
			}else{

                // Depends on intersectedTile1 having been set in the word1 loop, which needs x1 to
                // lie within word1.
                word2Tiles.Insert(0, intersectedTile1.gameObject);
			}
		}

		
		float word3X, word3Y;
		if(horizFirst){
			word3X = word1X+(x2-1)*tileSize;
			word3Y = word1Y + (y2-1)*tileSize;
		}else{
			word3X = word1X - (y2-1)*tileSize;
			word3Y = word1Y - (x2-1)*tileSize;
		}
		
		//Loop through 3rd word Letters
		for (int i=word3.Length-1;i>=0;i--) {			
			// Same as for word2, but crossing at y2 and sharing intersectedTile2.
			if(i!=y2-1){
				GameObject tile = (GameObject) GameObject.Instantiate (TileObj);
				Tile t = tile.GetComponent<Tile>();
				
				t.answer = word3 [i] + "";
				
				float x,y;
				if(horizFirst){
					x = word3X;
					y = word3Y-i*tileSize;
				}else{
					x = word3X+i*tileSize;
					y = word3Y;
				}
				
				tile.transform.position = new Vector2 (x, 6);
				t.transform.position = new Vector3(x,y,0);
				
				word3Tiles.Insert(0,tile);
				
				
			}else{

               word3Tiles.Insert(0, intersectedTile2.gameObject);
				
			}
		}


        // Each shared tile appears in two lists, so two are subtracted; e.g. lengths 5, 4 and 5
        // give 14 entries and 12 distinct tiles.
        maxReadyCount = word1Tiles.Count + word2Tiles.Count + word3Tiles.Count-2;
    }







	
	/// <summary>
	/// Shared crossing tiles appear twice in the result, once for each word they belong to.
	/// </summary>
	public List<GameObject> GetAllTiles(){

        List<GameObject> result = new List<GameObject>();

        result.AddRange(word1Tiles);

        result.AddRange(word2Tiles);

        result.AddRange(word3Tiles);

        return result;
	}

	/// <summary>
	/// Reads the player's current letters in word order; the check methods below compare these
	/// strings.
	/// </summary>
	public string getWord1Letters(){
		string result = string.Empty;
		
		for (int i =0; i<word1Tiles.Count; i++) {
			
			Tile t = word1Tiles[i].GetComponent<Tile>();
			
			result += t.GetLetter();
		}
		
		return result;
	}
	
	public string getWord2Letters(){
		string result = string.Empty;
		
		for (int i =0; i<word2Tiles.Count; i++) {
			
			Tile t = word2Tiles[i].GetComponent<Tile>();
			
			result += t.GetLetter();
		}
		
		return result;
	}
	
	public string getWord3Letters(){
		string result = string.Empty;
		
		for (int i =0; i<word3Tiles.Count; i++) {
			
			Tile t = word3Tiles[i].GetComponent<Tile>();
			
			result += t.GetLetter();
		}
		
		return result;
	}

	public List<GameObject> getWord1Tiles(){
		return this.word1Tiles;
	}
	
	public List<GameObject> getWord2Tiles(){
		return this.word2Tiles;
	}

	public List<GameObject> getWord3Tiles(){
		return this.word3Tiles;
	}

	/// <summary>
	/// Always returns a new empty list, because this board has no fourth word.
	/// </summary>
	public List<GameObject> getWord4Tiles(){ 
		return new List<GameObject>();
	}
	
	
	/* Winning conditions */
	
	public bool correctLength(int len1, int len2, int len3,int len4 = 0){
		
		// len4 is ignored because only three words exist.
		return (len1 == getWord1Letters().Length && len2 == getWord2Letters().Length && len3 == getWord3Letters().Length);
    }
	
	public bool word1IsCorrect(string correct){
		
		return (getWord1Letters() == correct);
	}
	
	public bool word2IsCorrect(string correct){
		
		return (getWord2Letters() == correct);
	}
	
	public bool word3IsCorrect(string correct){

		return (getWord3Letters() == correct) ;
	}

	public bool word4IsCorrect(string correct){	
		return false;
	}
	
	/// <summary>
	/// Exact, case-sensitive comparison of all three words; correct4 is ignored.
	/// </summary>
	public bool isCorrect(string correct1,string correct2,string correct3, string correct4 = ""){

		return (correct1 == getWord1Letters() && correct2 == getWord2Letters() && correct3 == getWord3Letters());
	}


	 /// <summary>
	 /// The fields are static, so calls from every instance count together; isReady stays true once
	 /// the count reaches maxReadyCount.
	 /// </summary>
	 public static void SetReady()
    {
        readyCount++;

        if(readyCount>=maxReadyCount)
            isReady=true;
    }
}
