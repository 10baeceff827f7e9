/*
 * Slides a row of menus sideways, one screen width apart under a parent. The parent is moved to
 * -Screen.width * currMenu to show a menu. SlideLeft and SlideRight change currMenu, activate the
 * target and record the start time and position. FixedUpdate then eases the parent over 0.6 s,
 * snaps it to the final place and deactivates the other menus. currMenu and the sliding flags are
 * static, so the menu index survives a scene reload.
 */
using UnityEngine;

public class MenuController : MonoBehaviour {

	public GameObject parent;
	public GameObject[] menus;
	/// <summary>
	/// Static, so Start restores the last shown menu when the scene loads again.
	/// </summary>
	public static int currMenu = 0;
	private static bool slidingLeft;
	private static bool slidingRight;
	private float startSlideTime;
	private float startX;
	// Use this for initialization
	void Start () {
		print ("curr menu num " + currMenu);
		parent.transform.position = new Vector3 (0, 0, 0);
		for (int i = 0; i < menus.Length; i++) 
		{
			menus[i].transform.localPosition = new Vector3(Screen.width * i,0,0);

		}
		DisableMenus();
		for(int i = 0; i < menus.Length; i++)
		{
			if(i == currMenu)
			{
				menus[i].SetActive(true);
			}
		}
		parent.transform.position = new Vector2 (-Screen.width * currMenu, 0);
	}

	public static bool IsSliding()
	{
		return slidingLeft || slidingRight;
	}


	public void SlideRight()
	{
		// Does nothing at the last menu; SlideLeft does the same at index 0.
		if(currMenu + 1 <= menus.Length - 1)
		{
			currMenu ++;
			slidingRight = true;
			slidingLeft = false;
			for(int i = 0; i < menus.Length; i++)
			{
				if(i == currMenu)
				{
					menus[i].gameObject.SetActive(true);
				}
			}
			startSlideTime = Time.time;
			startX = parent.transform.position.x;
		}	
	}

	public void SlideLeft()
	{
		if(currMenu - 1 >= 0 )
		{
			currMenu--;
			slidingLeft = true;
			slidingRight = false;
			for(int i =0; i < menus.Length; i++)
			{
				if(i == currMenu)
				{
					menus[i].gameObject.SetActive(true);
				}
			}
			startSlideTime = Time.time;
			startX = parent.transform.position.x;

		}
	}

	private void DisableMenus()
	{
		for(int i = 0; i < menus.Length; i++)
		{
			if(i!=currMenu)
			{
				menus[i].SetActive(false);
			}
		}
	}

	private float Ease(float startTime, float duration)
	{
		float x = (Time.time - startTime) / duration;
		x = Mathf.Clamp (x, 0, 1);
		// An ease-out curve 1 - (x - 1)^2 over normalized time clamped to [0, 1]; for example,
		// halfway (x = 0.5) gives 0.75 of the distance, and the end gives 1.
		return -1 * Mathf.Pow (x - 1, 2) + 1;
	}

	void FixedUpdate ()
	{
		if (slidingLeft) {
			float x = Ease (startSlideTime, 0.6f);
			// Interpolates from the recorded startX to the target -Screen.width * currMenu; at x =
			// 1 the parent snaps exactly and the other menus are hidden.
			if (x < 1) { 
				parent.transform.position = new Vector2 (startX + x * (-Screen.width * currMenu - startX), parent.transform.position.y);
			} else {
				parent.transform.position = new Vector3 (-Screen.width * currMenu, parent.transform.position.y, parent.transform.position.z);
				slidingLeft = false;
				DisableMenus ();
			}
		} else if (slidingRight) {
			float x = Ease (startSlideTime, 0.6f); 
			if (x < 1) {
				parent.transform.position = new Vector2 (startX + x * (-Screen.width * currMenu - startX), parent.transform.position.y);
			} else {
				parent.transform.position = new Vector3 (-Screen.width * currMenu, parent.transform.position.y, parent.transform.position.z);
				slidingRight = false;
				DisableMenus ();
			}
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
