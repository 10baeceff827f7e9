using UnityEngine;

public class LoadingSpin : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		RectTransform trans = GetComponent<RectTransform> ();
		trans.Rotate (new Vector3 (0, 0, -8.0f));
	}
}
