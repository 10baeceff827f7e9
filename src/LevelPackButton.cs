/*
 * Sets up one level-pack button in the menu. SetPack stores the pack and picks the icon, tint and
 * progress bar for its locked, in-progress or completed state. It also fills up to two
 * profile-picture slots from FBHelper scores in the pack's level range. Start reads the stored
 * pack, so SetPack must run before Start. The button registers with FBHelper while it exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelPackButton : MonoBehaviour, Subscriber{

	public GameObject icon;
	public GameObject nameText;
	public GameObject circle;
	public GameObject progressMask;
	public GameObject progressBar;
	public Sprite lockImg;
	public Sprite checkImg;
	public Sprite arrowImg;
	public Button button;
	public GameObject bkground;
	public GameObject lockAnim;
	public Image profilePic;
	public Image profilePic2;
	public GameObject profilePicMask1;
	public GameObject profilePicMask2;

	private LevelPack pack;

	// Use this for initialization
	void Start () {
		FBHelper.Attach(this);

		// Plays the unlock animation for a pack that is unlocked but not yet started.
		if(pack.unlocked && pack.GetPercentCompleted() == 0)
		{
			DoLockAnim();
		}
	}

	void OnDestroy()
	{
		FBHelper.Detach(this);
	}
		
	public void UpdateSubscriber()
	{
	}

	private void UpdateProfilPic()
	{
		int firstLevel = 1;
		int lastLevel = 5;
		if(pack.packNum > 1)
		{
			// Pack 1 covers levels 1–5, and each later pack spans 20 levels; pack 3 gives (1*20)+6
			// = 26 through (2*20)+5 = 45.
			firstLevel = (pack.packNum - 2) * 20 + 6;
			lastLevel = (pack.packNum - 1) * 20 + 5;
		}
		List<string> ids = FBHelper.GetIDsForScoreRange (firstLevel, lastLevel);
		string playerID = string.Empty;
 		foreach(string id in ids)
		{
			if(id == FBHelper.id)
			{
				playerID = id;
				break;
			}
		}
		// Drops the player's own ID so the friend slots show only other players.
		if(playerID != string.Empty)
			ids.Remove(playerID);


		Texture2D texture1 = null;
		Texture2D texture2 = null;
		// When the player's highest level is in this pack, the first slot shows the player's own
		// picture, or the sprite already set if FBHelper has none.
		if(LevelController.GetPackNumForLevelNum(LevelController.highestLevel) == pack.packNum)
		{
			if(FBHelper.profilePic != null)
			{
				texture1 = FBHelper.profilePic;
			}
			else
			{
				texture1 = profilePic.sprite.texture;
			}

		}
		else if(ids.Count > 0)
		{
			texture1 = FBHelper.GetProfilePic(ids[0]);
			ids.RemoveAt(0);
		}
		if(ids.Count > 0)
		{
			texture2 = FBHelper.GetProfilePic(ids[0]);
		}
		if(texture1 != null)
		{
			profilePicMask1.gameObject.SetActive(true);
			profilePic.gameObject.SetActive(true);
			// Uses the bottom-left 128×128 region, so textures smaller than that do not fit this
			// rect.
			profilePic.sprite = Sprite.Create(texture1, new Rect(0, 0, 128, 128), new Vector2(0,0));
			profilePic.enabled = true;
		}
		else
		{
			profilePic.enabled = false;
			profilePicMask1.gameObject.SetActive(false);
		}
		if(texture2 != null)
		{
			profilePicMask2.gameObject.SetActive(true);
			profilePic2.gameObject.SetActive(true);
			profilePic2.sprite = Sprite.Create(texture2, new Rect(0, 0, 128, 128), new Vector2(0,0));
			profilePic2.enabled = true;
		}
		else
		{
			profilePic2.enabled = false;
			profilePicMask2.gameObject.SetActive(false);
		}
	}

	public void DoLockAnim()
	{
		// The flag is cleared after one play, so only the first qualifying button animates.
		if(LevelController.unlockedNewLevel)
		{
			GameObject anim = Instantiate(lockAnim, new Vector3(-230, 0, 0), Quaternion.identity) as GameObject;
			// With worldPositionStays false, (-230,0,0) and scale 2 apply relative to the ancestor
			// three levels up.
			anim.transform.SetParent(transform.parent.parent.parent, false);
			anim.transform.localScale = new Vector3(2, 2, 2);
			icon.GetComponent<Image>().sprite = arrowImg;
			LevelController.unlockedNewLevel = false;
		}
	}

	public void SetName(string s)
	{
		nameText.GetComponent<Text>().text = s;
	}

	public void SetPack(LevelPack p)
	{
		pack = p;
		// Only unlocked, unfinished packs keep the progress bar; the others hide its mask.
		if(pack.unlocked && !pack.IsCompleted())
		{
			float percentage = pack.GetPercentCompleted();
			progressBar.GetComponent<ProgressBar>().SetPercent(percentage);
		}
		else
		{
			progressMask.SetActive(false);
		}
		nameText.transform.localScale = new Vector2(1, 1);
		if(pack.unlocked)
		{
			if(pack.IsCompleted())
			{
				icon.GetComponent<Image>().sprite = checkImg;
			}
			else
			{
				Color c = new Color(1f, 1f, 1f, 1);
				bkground.GetComponent<Image>().color = c;
				icon.GetComponent<Image>().sprite = arrowImg;
			}
		}
		else
		{
			icon.GetComponent<Image>().sprite = lockImg;
			// Locked packs are dimmed: background alpha 0.4 and name text black at alpha 0.3.
			Color c = new Color(1f, 1f, 1f, 0.4f);
			bkground.GetComponent<Image>().color = c;
			nameText.GetComponent<Text>().color = new Color(0f, 0f, 0f, 0.3f);

		}
		UpdateProfilPic();

	}

	// Update is called once per frame
	void Update () {
	
	}
}
