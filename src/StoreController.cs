/*
 * Drives the store panel. It shows and hides it by switching a CanvasGroup and the global
 * GameManager.freezeGame flag, passes gem pack buttons to Purchaser, starts a referral share and
 * offers a rewarded video ad on a cooldown. Pack amounts and labels come from ServerSettings. If
 * settings are still loading at Start, Update copies them once loading ends and hides the loading
 * indicator. The time of the last finished ad is kept in lastAdTime and in PlayerPrefs. Every
 * frame Update measures it against adWaitTime minutes, either enabling the ad button or showing a
 * countdown.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using System.Collections.Generic;

public class StoreController : MonoBehaviour {

    /// <summary>
    /// Cooldown between rewarded ads, in minutes.
    /// </summary>
    private int adWaitTime = 15;

    public Purchaser purchaser;

    public CanvasGroup storeGroup;
    public Image blurImg;
    public Text gemText;
    public Tutorial tut;

    public Text availableText;

    public Button adButton;

    public CanvasGroup refGroup;

    public Text smallGemsText;
    public Text mediumGemsText;
    public Text largeGemsText;

    public GameObject loadingObj;
    public Text largeLabel;
    public Text mediumLabel;

	// Use this for initialization
	void Start () {
        // The store starts closed, which also clears the freeze flag.
        _hide();
        ReferExit();

        if (loadingObj != null && ServerSettings.GetInstance().Loading)
        {
            loadingObj.SetActive(true);
            // Tells Update to refresh the pack texts when loading finishes.
            startedLoading = true;
        }
        else
        {
            if (loadingObj != null)
            {
                loadingObj.SetActive(false);
            }
        }

        if(PlayerPrefs.HasKey("lastAdTime"))
        {
            // HandleShowResult stores this as DateTime.ToBinary text. Without the key, lastAdTime
            // stays DateTime.MinValue, so the ad is available at once.
            lastAdTime = DateTime.FromBinary(Int64.Parse(PlayerPrefs.GetString("lastAdTime")));
        }

        smallGemsText.text = ServerSettings.GetInstance().GemSmall.ToString();
        mediumGemsText.text = ServerSettings.GetInstance().GemMedium.ToString();
        largeGemsText.text = ServerSettings.GetInstance().GemLarge.ToString();
        largeLabel.text = ServerSettings.GetInstance().GemLargeLabel;
        mediumLabel.text = ServerSettings.GetInstance().GemMediumLabel;
    }

    /// <summary>
    /// Closes instantly with no click sound and releases the game freeze; Start and Hide both use
    /// it.
    /// </summary>
    void _hide()
    {
        storeGroup.alpha = 0;
        storeGroup.interactable = false;
        storeGroup.blocksRaycasts = false;
        // The gem counter text is black while the store is closed and white while it is open.
        gemText.color = Color.black;
        storeGroup.gameObject.SetActive(false);

        GameManager.freezeGame = false;
    }

    public void Hide()
    {
        UISoundManager.GetInstance().playClick();
        _hide();
    }

    public void Show()
    {
        // The store cannot open during the win UI or while the tutorial wants the game paused.
        if (GameManager.disableUIForWin)
        {
            return;
        }

        if (tut != null && tut.ShouldPauseGame())
        {
            return;
        }

        UISoundManager.GetInstance().playClick();
        // Gameplay stays frozen until _hide clears the flag.
        GameManager.freezeGame = true;

        storeGroup.gameObject.SetActive(true);
        storeGroup.alpha = 1;
        storeGroup.interactable = true;
        storeGroup.blocksRaycasts = true;
        gemText.color = Color.white;
        
    }

    /// <summary>
    /// Raises alpha by 0.1 per frame, reaching full opacity in about ten frames.
    /// </summary>
    private IEnumerator FadeIn()
    {
        storeGroup.alpha = 0;
        while (storeGroup.alpha < 1)
        {
            storeGroup.alpha += 0.1f;
            yield return null;
        }
    }

    private IEnumerator FadeOut()
    {
        while (storeGroup.alpha > 0)
        {
            storeGroup.alpha -= 0.1f;
            yield return null;
        }
        // Float steps can end slightly below zero, so alpha is set to exactly 0 before input is
        // blocked.
        storeGroup.alpha = 0;
        storeGroup.interactable = false;
        storeGroup.blocksRaycasts = false;
        storeGroup.gameObject.SetActive(false);
    }

    private IEnumerator BlurOut()
    {
        // Works on a copy of the material so the shared asset is untouched. Each frame _Size drops
        // by 0.1 and each colour channel is set to 1 - size/2: size 1 gives 0.5 grey, size 0 gives
        // white.
        Material blurMat = Instantiate(blurImg.material);
        float blurAmount = blurMat.GetFloat("_Size");
        while(blurMat.GetFloat("_Size") > 0)
        {
            blurMat.SetFloat("_Size", blurAmount);
            blurMat.SetColor("_Color", new Color(1 - blurAmount / 2, 1 - blurAmount / 2, 1 - blurAmount / 2));
            blurAmount -= .1f;
            blurImg.material = blurMat;
            yield return null;
        }
    }

    private IEnumerator BlurIn()
    {
        // Grows _Size from 0.1 by 0.1 per frame until it reaches 1, using the same tint formula as
        // BlurOut.
        Material blurMat = Instantiate(blurImg.material);
        blurMat.SetFloat("_Size", 0.1f);
        float blurAmount = .1f;
        while (blurMat.GetFloat("_Size") < 1)
        {
            blurMat.SetFloat("_Size", blurAmount);
            blurMat.SetColor("_Color", new Color(1 - blurAmount / 2, 1 - blurAmount / 2, 1 - blurAmount / 2));
            blurAmount += .1f;
            blurImg.material = blurMat;
            yield return null;
        }
    }

    public void ReferPopup()
    {
        refGroup.gameObject.SetActive(true);
    }

    public void ReferExit()
    {
        refGroup.gameObject.SetActive(false);
    }

    public void ReferFriend()
    {
        UISoundManager.GetInstance().playClick();

        // Share content uses a fixed identifier, title, description and image. The callback only
        // logs the error or the shared parameters.
        BranchUniversalObject buo = new BranchUniversalObject();
        buo.canonicalIdentifier = "invite_id1";
        buo.title = "Mini Crossword Genius";
        buo.contentDescription = "Download Mini Crossword Genius!";
        buo.imageUrl = "http://game-assets.example/fbimages/facebook_invite.png";

        BranchLinkProperties blp = new BranchLinkProperties();

        Branch.shareLink(buo, blp, "Hey! I'm playing Mini Crossword Genius and think you'd like it!", delegate(Dictionary<string, object> url, string error) {
            if (error != null)
            {
                Debug.LogError("Branch.shareLink failed: " + error);
            }
            else
            {
                Debug.Log("Branch.shareLink shared params: " + url);
            }
        });

        // The popup closes right after the share is requested, without waiting for the callback.
        ReferExit();
    }

    public void BuySmall()
    {
        UISoundManager.GetInstance().playClick();
        purchaser.BuySmallGemPack();
    }

    public void BuyMedium()
    {
        UISoundManager.GetInstance().playClick();
        purchaser.BuyMediumGemPack();
    }

    public void BuyLarge()
    {
        UISoundManager.GetInstance().playClick();
        purchaser.BuyLargeGemPack();
    }

    // Watch Ad
    public void WatchAd()
    {
        UISoundManager.GetInstance().playClick();
        // If no rewarded video is ready, the click only plays its sound.
        if(Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            // Only a finished ad grants 10 gems, records an analytics event and starts the
            // cooldown. The event carries levels completed, gems, settings group and hints used.
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                Gems.GetInstance().AddGems(10);

                Amazon.MobileAnalytics.MobileAnalyticsManager.CustomEvent watchedAdEvent = new Amazon.MobileAnalytics.MobileAnalyticsManager.CustomEvent("WatchedAd");
                watchedAdEvent.AddAttribute("LevelsCompleted", SessionManager.GetInstance().levelsCompleted.ToString());
                watchedAdEvent.AddAttribute("Gems", Gems.GetInstance().GetGemAmount().ToString());
                watchedAdEvent.AddAttribute("SettingsGroup", ServerSettings.GetInstance().SettingsGroup.ToString());
                watchedAdEvent.AddAttribute("HintsUsed", SessionManager.GetInstance().hintsUsed.ToString());
                AWSManager.Instance.AnalyticsManager.RecordEvent(watchedAdEvent);

                // Local time, saved as ToBinary text so Start can restore the cooldown after a
                // restart.
                lastAdTime = DateTime.Now;
                PlayerPrefs.SetString("lastAdTime", lastAdTime.ToBinary().ToString());

                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    private string GetFormattedTimeLeft()
    {
        // 3 min 20 s after an ad, minutesLeft = 15 - 1 - 3 = 11 and seconds = 60 - 20 = 40, giving
        // "11:40".
        int minutesLeft = adWaitTime - 1 - (int)DateTime.Now.Subtract(lastAdTime).TotalMinutes;
        int seconds = 60 - DateTime.Now.Subtract(lastAdTime).Seconds;
        // On an exact minute, seconds comes out as 60, so it becomes 0 and the minute is added
        // back: 3:00 elapsed gives "12:00".
        if (seconds == 60)
        {
            minutesLeft++;
            seconds = 0;
        }
        string secondsStr = "";
        // Pads single-digit seconds so 5 shows as "05".
        if (seconds < 10)
        {
            secondsStr = "0" + seconds.ToString();
        }
        else
        {
            secondsStr = seconds.ToString();
        }
        return minutesLeft.ToString() + ":" + secondsStr;
    }

    private DateTime lastAdTime;

    private bool startedLoading;

    // Update is called once per frame
    void Update () {
        // Runs once after loading ends, filling in the values Start could not set.
        if(startedLoading && !ServerSettings.GetInstance().Loading)
        {
            startedLoading = false;
            smallGemsText.text = ServerSettings.GetInstance().GemSmall.ToString();
            mediumGemsText.text = ServerSettings.GetInstance().GemMedium.ToString();
            largeGemsText.text = ServerSettings.GetInstance().GemLarge.ToString();
            largeLabel.text = ServerSettings.GetInstance().GemLargeLabel;
            mediumLabel.text = ServerSettings.GetInstance().GemMediumLabel;
            if (loadingObj != null)
            {
                loadingObj.SetActive(false);
            }
        }


        // TotalMinutes is fractional, so the button stays disabled until the full cooldown has
        // passed.
        if (adWaitTime - (DateTime.Now - lastAdTime).TotalMinutes > 0)
        {
            availableText.text = "Available in " + GetFormattedTimeLeft();
            adButton.interactable = false;
        }
        else
        {
            availableText.text = "Watch Ad";
            adButton.interactable = true;
        }
    }
}
