/*
 * A MonoBehaviour holding one request's type, sender id and request id; HINT_REQUEST is 1 and
 * HINT_GIFT defaults to 0.
 */
using UnityEngine;

public class FBMessage : MonoBehaviour {

	public static int HINT_REQUEST =1;
	public static int HINT_GIFT;
	
	public int type;
	public string fromID = string.Empty;
	public string requestID = string.Empty;                             
	// Use this for initialization
	void Start () {
	}

	void Update () {
	}
	
}
