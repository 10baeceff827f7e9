/*
 * Drives the hint store and ad-reward panels: shows how many hints are missing and their gem cost,
 * refills hints or opens the gem store, and grants one hint for a fully watched rewarded ad. The
 * last rewarded-ad time is saved to PlayerPrefs as a binary DateTime string and reloaded in Start.
 * Update uses it every frame to keep the ad button locked for adWaitTime minutes. The store and
 * refill panels hand over to each other, and the game stays frozen until the refill panel is
 * hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class HintStoreController : MonoBehaviour {
	public Text hintAmountText;
	public Text gemAmountText;
	public CanvasGroup hintGroup;
	public CanvasGroup refillGroup;
	public StoreController gemStore;
	public Text hintRefillMessage;
	public Text nextHintText;
	public Tutorial tut;
	public Image blurImgStore;
	public Image blurImgRefill;
	public Button adButton;
	public Text availableText;
	public Image adImg;
	
	/// <summary>
	/// Defaults to DateTime.MinValue when nothing was saved, so the ad button is available on first
	/// run.
	/// </summary>
	private System.DateTime lastAdTime;
	/// <summary>
	/// Cooldown in minutes between rewarded ads.
	/// </summary>
	private int adWaitTime = 15;

	/// <summary>
	/// Gem price per missing hint.
	/// </summary>
	private int hintCost = 10;


	// Use this for initialization
	void Start () 
	{
		HideHintStore();
		HideRefillMessage();
	
		if(PlayerPrefs.HasKey("lastAdTime"))
		{
			// Reverses the ToBinary string written in HandleShowResult.
			lastAdTime = System.DateTime.FromBinary(System.Int64.Parse(PlayerPrefs.GetString("lastAdTime")));
		}
	}

	/// <summary>
	/// Raises alpha by 0.1 each frame, so a full fade takes about ten frames.
	/// </summary>
	IEnumerator FadeIn(CanvasGroup group)
	{
		group.alpha = 0;
		while(group.alpha < 1)
		{
			group.alpha += 0.1f;
			yield return null;
		}
	}

	IEnumerator FadeOut(CanvasGroup group)
	{
		while(group.alpha > 0)
		{
			group.alpha -= 0.1f;
			yield return null;			
		}
		// Clamps float overshoot, then disables input and deactivates the group once it is
		// invisible.
		group.alpha = 0;
		group.interactable = false;
		group.blocksRaycasts = false;
		group.gameObject.SetActive(false);
	}

	IEnumerator BlurOut(Image blurImg)
	{
		// Works on a copy so the shared material asset is not modified.
		Material blurMat = Instantiate<Material>(blurImg.material);
		float blurAmount = blurMat.GetFloat("_Size");
		while(blurMat.GetFloat("_Size") > 0)
		{
			blurMat.SetFloat("_Size", blurAmount);
			// Tint grey level is 1 - size/2: size 1 gives 0.5 grey and size 0 gives white.
			blurMat.SetColor("_Color", new Color(1 - blurAmount / 2, 1 - blurAmount / 2, 1 - blurAmount / 2));
			blurAmount -= 0.1f;
			blurImg.material = blurMat;
			yield return null;			
		}
	}

	IEnumerator BlurIn(Image blurImg)
	{
		Material blurMat = Instantiate<Material>(blurImg.material);
		blurMat.SetFloat("_Size", 0.1f);
		float blurAmount = 0.1f;
		while(blurMat.GetFloat("_Size") < 1f)
		{
			blurMat.SetFloat("_Size", blurAmount);
			blurMat.SetColor("_Color", new Color(1 - blurAmount / 2, 1 - blurAmount / 2, 1 - blurAmount / 2));
			blurAmount += 0.1f;
			blurImg.material = blurMat;
			yield return null;			
		}
	}

	
	/// <summary>
	/// Disables all other UI and shows the hint store group.
	/// </summary>
	public void ShowHintStore()
	{
		// Does nothing when no hints are missing.
		if(HintController.IsFull())
			return;
		GameManager.freezeGame = true;
		if(tut != null)
			tut.PressedPlus();
		hintGroup.gameObject.SetActive(true);
		hintGroup.alpha = 1;
		hintGroup.interactable = true;
		hintGroup.blocksRaycasts = true;
		// Cost is missing hints times hintCost; with a maximum of 5 and 2 held, the panel shows
		// "+3" and 30.
		gemAmountText.text = ((HintController.GetMaxHints() - HintController.GetHintAmount()) * hintCost).ToString();
		hintAmountText.text = "+" + (HintController.GetMaxHints() - HintController.GetHintAmount()).ToString();
	}

	public void ShowRefillGroup()
	{
		refillGroup.gameObject.SetActive(true);
		refillGroup.alpha = 1;
		refillGroup.interactable = true;
		refillGroup.blocksRaycasts = true;
	}

	/// <summary>
	/// Hides the refill message after a hint has been bought
	/// </summary>
	public void HideRefillMessage()
	{
		refillGroup.alpha = 0;
		refillGroup.interactable = false;
		refillGroup.blocksRaycasts = false;
		refillGroup.gameObject.SetActive(false);
		GameManager.freezeGame = false;
	}

	/// <summary>
	/// Hides the store group.
	/// </summary>
	public void HideHintStore()
	{
		hintGroup.alpha = 0;
		hintGroup.interactable = false;
		hintGroup.blocksRaycasts = false;
		hintGroup.gameObject.SetActive(false);
		GameManager.freezeGame = false;
	}

	/// <summary>
	/// Unlike HideHintStore, this leaves GameManager.freezeGame set, because the refill panel
	/// replaces the store and unfreezes on close.
	/// </summary>
	void HideHintStoreFast()
	{
		hintGroup.alpha = 0;
		hintGroup.interactable = false;
		hintGroup.blocksRaycasts = false;
		hintGroup.gameObject.SetActive(false);
	}

	/// <summary>
	/// Rewards the player with 1 hint when they watch an ad.
	/// </summary>
	public void WatchAd()
	{
		if(tut != null && tut.inTutorial)
			return;
		
		if(Advertisement.IsReady ("rewardedVideo")) 
		{
			var options = new ShowOptions {resultCallback = HandleShowResult};
			Advertisement.Show("rewardedVideo", options);
		}
	}

	private void HandleShowResult(ShowResult result) {
		switch(result)
		{
		// The cooldown starts only on a finished ad; a skipped or failed ad only logs and grants
		// nothing.
		case ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");
			lastAdTime = System.DateTime.Now;
			PlayerPrefs.SetString("lastAdTime", lastAdTime.ToBinary().ToString());
			HintController.AddHint();
			HideHintStoreFast();
			ShowRefillGroup();
			hintRefillMessage.text = "You have been given 1 hint!";
			Analytics.CustomEvent("WatchedAd", new Dictionary<string, object>{
				{"Gems", Gems.GetInstance().GetGemAmount()},
				{"SessionHintsUsed", SessionManager.GetInstance().GetHintsUsed() },
				{"SessionMinutes", SessionManager.GetInstance().GetSessionMinutes() },
				{"SessionLevelsCompleted", SessionManager.GetInstance().GetLevelsCompleted()}
			});

			break;
		case ShowResult.Skipped:
			Debug.Log ("The ad was skipped before reaching the end.");
			break;
		case ShowResult.Failed:
			Debug.LogError ("The ad failed to be shown.");
			break;
		}
	}

	/// <summary>
	/// Adds hints if the player has enough gems.
	/// </summary>
	public void AddHintsButton()
	{
		if(tut != null)
			tut.BoughtHint();
		if(!HintController.IsFull())
		{
			// When RefillHints returns false, the gem store opens instead of the refill message.
			if(!HintController.RefillHints())
			{
				gemStore.Show();
			}
			else
			{
				HideHintStore();
				ShowRefillGroup();
				hintRefillMessage.text = "Your hints have been refilled!";
			}
		}
	}

	private string GetFormattedTimeLeft()
	{
		// Counts down from adWaitTime: 3:20 elapsed gives 14 - 3 = 11 minutes and 60 - 20 = 40
		// seconds, which reads "11:40".
		int minutesLeft = (adWaitTime - 1) - (int)System.DateTime.Now.Subtract(lastAdTime).TotalMinutes;
		int secondsLeft = 60 - System.DateTime.Now.Subtract(lastAdTime).Seconds;
		// A whole number of elapsed minutes leaves 60 seconds; 3:00 elapsed becomes "12:00"
		// instead of "11:60".
		if(secondsLeft == 60)
		{
			minutesLeft++;
			secondsLeft = 0;
		}
		string formattedSeconds;
		// Pads to two digits, so 55 seconds elapsed shows ":05".
		if(secondsLeft < 10)
		{
			formattedSeconds = "0" + secondsLeft. ToString();
		}
		else
		{
			formattedSeconds = secondsLeft.ToString();
		}
		return minutesLeft.ToString() + ":" + formattedSeconds;
	}

	void Update()
	{
		nextHintText.text = "Free hint in " + HintController.GetFormattedTimeLeft();
		// The button stays locked while fewer than adWaitTime minutes have passed since the last
		// finished ad.
		if(adWaitTime - (System.DateTime.Now - lastAdTime).TotalMinutes > 0)
		{
			availableText.text = "Available in " + GetFormattedTimeLeft();
			adButton.interactable = false;
			adImg.gameObject.SetActive(false);
		}
		else
		{
			availableText.text = string.Empty;
			adButton.interactable = true;
			adImg.gameObject.SetActive(true);
		}
	}
}
