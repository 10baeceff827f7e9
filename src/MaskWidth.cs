using UnityEngine;

public class MaskWidth : MonoBehaviour
{

        public int width;

	// Use this for initialization
	void Start ()
	{
		print (Screen.width + "/" + Screen.height);
		GetComponent<RectTransform> ().sizeDelta = new Vector2 (width * (1280.0f / 720.0f) / (((float)Screen.height / (float)Screen.width)) + 4, GetComponent<RectTransform> ().sizeDelta.y);
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
