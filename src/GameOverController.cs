/*
 * The between-rounds screen of a match: shows both players' names, their round scores ("-" for a
 * round not yet played) and totals, shows the interstitial ad if one has loaded and the player
 * has bought nothing, and starts the win reveal once the match is over. Continue goes back to the
 * match list; Rematch opens the match setup with the same opponent chosen. The interstitial is
 * static so it can load during play and be shown here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;

public class GameOverController : MonoBehaviour {

	public static InterstitialAd admobInterstitial = null;

	public Text player1NameText;
	public Text player2NameText;
	public Text p1s1Text;
	public Text p1s2Text;
	public Text p1s3Text;
	public Text p2s1Text;
	public Text p2s2Text;
	public Text p2s3Text;
	public Text p1TotalText;
	public Text p2TotalText;

	public WinRevealController winReveal;

	public static void RequestGoogleInterstitial()
	{
		string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

		admobInterstitial = new InterstitialAd(adUnitId);
		AdRequest request = new AdRequest.Builder().Build();
		admobInterstitial.LoadAd(request);
	}

	void Start () {
		MultiplayerMatch match = MultiplayerController.GetInstance().currMatch;

		player1NameText.text = match.player1Name;
		player2NameText.text = match.player2Name;
		p1s1Text.text = ScoreText(match.player1Score1);
		p1s2Text.text = ScoreText(match.player1Score2);
		p1s3Text.text = ScoreText(match.player1Score3);
		p2s1Text.text = ScoreText(match.player2Score1);
		p2s2Text.text = ScoreText(match.player2Score2);
		p2s3Text.text = ScoreText(match.player2Score3);
		p1TotalText.text = match.GetPlayer1OverallTime().ToString();
		p2TotalText.text = match.GetPlayer2OverallTime().ToString();

		if (admobInterstitial != null && admobInterstitial.IsLoaded() && !PlayerPrefs.HasKey("HasPurchased"))
		{
			admobInterstitial.Show();
		}

		// A history match starts its own reveal in WinRevealController.Start.
		if (match.IsGameOver() && !match.isHistory)
		{
			winReveal.StartWinAnimate(match);
		}
	}

	string ScoreText(int score)
	{
		return score < 0 ? "-" : score.ToString();
	}

	public void Continue()
	{
		UISoundManager.GetInstance().playClick();
		SceneManager.LoadScene("MultiplayerMenu");
	}

	public void Rematch()
	{
		UISoundManager.GetInstance().playClick();
		MultiplayerController mc = MultiplayerController.GetInstance();
		SetupGameController.rematchPlayer = mc.GetPlayer(mc.currMatch.GetOtherID());
		SceneManager.LoadScene("SetupGame");
	}
}
