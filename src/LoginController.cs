/*
 * Runs the main menu's social and account panel, tying the Facebook session, referral rewards,
 * multiplayer match alerts and the friend leaderboard to the UI. Start sets the notification
 * badge, hides overlays, shows the player's rank, registers with FBHelper through Attach, and
 * calls Load, which refreshes Facebook data when logged in and asks Branch for referral credits.
 * UpdateSubscriber redraws everything that depends on Facebook state and rebuilds the leaderboard
 * rows from FBHelper.scoreList and FBHelper.picDict. Update polls every frame to refresh the gem
 * count, request publish permission shortly after a fresh login, count multiplayer matches needing
 * attention once, and show or hide the loading spinner. The static flags fromTutorial and
 * justLoggedIn are shared with other classes; LoginLegal clears fromTutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using UnityEngine.Analytics;

public class LoginController : MonoBehaviour, Subscriber
{
	public MenuController mc;
	public Button fbLoginButton;
	public Text gemText;
	public Image profilePic;
	public Text rankText;
	public GameObject scorePanel;
	public GameObject requestPanel;
	public RectTransform scrollPanelContent;
	public Text facebookText;
	public CanvasGroup fbSuccessGroup;
	public GameObject MultiplayerMessage;
	public ReferralController refCont;
	public GameObject multiNotification;
	//only used when they haven't logged into facebook
	public Text facebookMessageText;
	public LoginLegal loginLegal;

	public Sprite defaultProfilePic;
	/// <summary>
	/// Set together with shouldShowPub in UpdateSubscriber; Update waits until 0.75 s have passed
	/// since this time before requesting publish permission.
	/// </summary>
	private float fbLoginStartTime;
	private bool shouldShowPub;
	private bool hasLoaded;
	public static bool fromTutorial;
	private bool fbReadyForMultiplayer;
	/// <summary>
	/// Makes the badge count in Update run once, on the first frame with at least one match.
	/// </summary>
	private bool hasUpdatedNotificationNumber;

	/// <summary>
	/// Consumed by UpdateSubscriber, which resets it and schedules the publish-permission request
	/// when the user is logged in.
	/// </summary>
	public static bool justLoggedIn = false;

	/// <summary>
	/// Leaderboard rows created by UpdateSubscriber; the next rebuild destroys the rows listed
	/// here.
	/// </summary>
	private List<GameObject> scorePanels = new List<GameObject> ();
	private List<GameObject> requestPanels = new List<GameObject> ();

	public GameObject loadingObj;

	private bool tryLogIn;

	public void UpdateMenu ()
	{
	}

	public void HideFBSuccess ()
	{
		fbSuccessGroup.alpha = 0;
		fbSuccessGroup.interactable = false;
		fbSuccessGroup.blocksRaycasts = false;
	}

	public void ShowReferralGift (int rewardAmount)
	{
		refCont.Show (rewardAmount);
	}

	/// <summary>
	/// Branch.loadRewards answers through the callback; a positive credit count opens the referral
	/// gift with that amount.
	/// </summary>
	private void Load ()
	{
		ReloadFB ();
		Branch.loadRewards ((bool changed, string error) => {
			int credits = Branch.getCredits ();
			print (error);
			print (credits);
			if (credits > 0)
			{
				ShowReferralGift (credits);
			}
		});
	}

	void Start ()
	{
		GameManager.disableUIForWin = false;
		if (fromTutorial)
		{
			loginLegal.Show ();
		}
		loadingObj.SetActive (false);
        
		GetComponent<Canvas> ().renderMode = RenderMode.ScreenSpaceOverlay;

		// The badge stays visible while PlayerPrefs has no "VisitedMultiplayer" key; Update may
		// later fill it with a match count.
		if (!PlayerPrefs.HasKey ("VisitedMultiplayer")) {
			multiNotification.SetActive (true);
		} else {
			multiNotification.SetActive (false);
		}

		if (FB.IsLoggedIn)
		{

		} else
		{
			print ("fb not logged in");
		}
		Load ();
		MultiplayerMessage.SetActive (false);
		fbSuccessGroup.alpha = 0;
		fbSuccessGroup.interactable = false;
		fbSuccessGroup.blocksRaycasts = false;
		// Shows the pack of the locally highest level; UpdateSubscriber later replaces it with the
		// pack for FBHelper.GetUserScore().
		rankText.text = LevelController.GetPackName (LevelController.GetHighesetLevel ());
		// Paired with Detach in OnDestroy so FBHelper stops referring to this destroyed object.
		FBHelper.Attach (this);
		if (FB.IsLoggedIn) {
			var fbLoginText = fbLoginButton.transform.Find ("Text").GetComponent<Text> ();
			print (fbLoginText.text);
			fbLoginText.text = "Invite Friends";
		}
	}

	void OnDestroy ()
	{
		FBHelper.Detach (this);
	}

	void Update ()
	{
		gemText.text = Gems.GetInstance ().GetGemAmount ().ToString ();

		// The publish request comes 0.75 s after the login handling in UpdateSubscriber and fires
		// once, because shouldShowPub is then cleared.
		if (shouldShowPub && Time.time - fbLoginStartTime > 0.75f) {
			FBHelper.LogInPublish ();
			shouldShowPub = false;
		}

		// A match counts if it is this player's turn, or if it is over and this player's viewed
		// flag is false; for example, one match on my turn, one finished and unviewed, and one
		// awaiting the opponent give 2. A count of zero leaves the badge as Start set it.
		if (!hasUpdatedNotificationNumber && MultiplayerController.GetInstance ().Matches.Count > 0) {
			hasUpdatedNotificationNumber = true;

			List<MultiplayerMatch> matches = MultiplayerController.GetInstance ().Matches;
			print ("notif matches" + matches.Count);
			int totalNotifications = 0;
			foreach (MultiplayerMatch match in matches) {
				if (match.IsMyTurn ()) {
					totalNotifications++;
				} else if (match.IsGameOver ()) {
					if ((match.IsPlayer1 () && !match.player1HasViewed) || (!match.IsPlayer1 () && !match.player2HasViewed)) {
						totalNotifications++;
					}
				}
			}
			if (totalNotifications > 0) {
				multiNotification.SetActive (true);
				multiNotification.transform.FindChild ("NumberText").GetComponent<Text> ().text = totalNotifications.ToString ();
			}
		}
		// The spinner stays on while logged in until friends, name and id are all loaded; it turns
		// off once they are, or whenever the user is not logged in.
		if (FB.IsLoggedIn && !FBHelper.hasLoadedFriends ) {
			if (!loadingObj.activeSelf) {
				loadingObj.SetActive (true);
			}
		} 
		else if (FB.IsLoggedIn && (FBHelper.name == null || FBHelper.id == null)) {
			if (!loadingObj.activeSelf) {
				loadingObj.SetActive (true);
			}
		}
		else if ((loadingObj.activeSelf && FBHelper.hasLoadedFriends && FBHelper.name != null && FBHelper.id != null ) || !FB.IsLoggedIn )
		{
			loadingObj.SetActive (false);
		}
	}

	/// <summary>
	/// A logged-in user sends an app invite; otherwise the legal dialog opens, and the actual login
	/// starts from FBLogin.
	/// </summary>
	public void FBLoginButton ()
	{
		UISoundManager.GetInstance ().playClick ();
		if (FB.IsLoggedIn) {
			Analytics.CustomEvent ("FBInvite");
			FBHelper.FBAppInvite ();
		} else {
			loginLegal.Show ();
		}
	}

	public void FBLogin ()
	{
		FBHelper.LogInRead ();
		// Update hides the spinner again once friends, name and id are loaded, or if the login
		// does not take effect.
		loadingObj.SetActive (true);
	}

	public void PlayThemedButton ()
	{
		UISoundManager.GetInstance ().playWoosh ();
		// Once the slide begins, the level pack buttons reload if an object tagged "LevelPackUI"
		// exists.
		mc.SlideRight ();
		var levelPackUI = GameObject.FindGameObjectWithTag ("LevelPackUI");
		if (levelPackUI != null) {
			levelPackUI.GetComponent<LevelPackUIController> ().LoadButtons ();
		}
	}

	public void Legal ()
	{
		SceneManager.LoadScene ("FinePrint");
	}

	public void GivePublishPerm ()
	{
		FBHelper.LogInPublish ();
		HideFBSuccess ();
	}

	public void MultiplayerFBLogin ()
	{
		UISoundManager.GetInstance ().playClick ();
		loginLegal.Show ();
		HideMultiplayerMessage ();
	}

	public void HideMultiplayerMessage ()
	{
		UISoundManager.GetInstance ().playClick ();
		MultiplayerMessage.SetActive (false);
	}

	/// <summary>
	/// Starts any Facebook loads still missing. The scene opens only when friends are loaded, the
	/// AWS user id is non-empty and the name is known, so an early press just starts the loads and
	/// the player must press again.
	/// </summary>
	public void Multiplayer ()
	{
		UISoundManager.GetInstance ().playClick ();
		if (FB.IsLoggedIn) {
			if (!FBHelper.hasLoadedFriends) {
				FBHelper.GetFriends (null);
			}
			if (AWSManager.Instance.UserID == string.Empty)
			{
				string userID = AWSManager.Instance.UserID;
			}
			if (FBHelper.name == null) {
				FBHelper.GetName ();
			}
			if (FBHelper.hasLoadedFriends && AWSManager.Instance.UserID != string.Empty && FBHelper.name != null) {
				SceneManager.LoadScene ("MultiplayerMenu");
			}
		} else {
			MultiplayerMessage.SetActive (true);
		}
	}

	/// <summary>
	/// Only acts when logged in; requests name, scores, profile picture and friends, and shows the
	/// spinner until Update sees them loaded.
	/// </summary>
	private void ReloadFB ()
	{

		if (FB.IsLoggedIn)
		{
			UpdateSubscriber();
			FBHelper.GetName();
			FBHelper.LoadScores();
			FBHelper.LoadProfilePic();
			FBHelper.GetFriends(null);
			FBHelper.GetName();
			loadingObj.SetActive(true);
		}
	}


	/// <summary>
	/// Sets the Facebook button label and the not-logged-in message from the login state, then
	/// redraws the profile picture, rank and leaderboard.
	/// </summary>
	public void UpdateSubscriber ()
	{
		if (FB.IsLoggedIn ) {
			var fbLoginText = fbLoginButton.transform.Find ("Text").GetComponent<Text> ();
			fbLoginText.text = "Invite Friends";
			facebookMessageText.gameObject.SetActive (false);
		} else {
			var fbLoginText = fbLoginButton.transform.Find ("Text").GetComponent<Text> ();
			fbLoginText.text = "Connect to facebook";
			facebookMessageText.gameObject.SetActive (true);

		}

		if (FB.IsLoggedIn && justLoggedIn) {
			justLoggedIn = false;
			shouldShowPub = true;
			fbLoginStartTime = Time.time;
		}

		if (FBHelper.profilePic != null) {
			// Builds the sprite from the 128x128 region at the texture's bottom-left corner,
			// pivoted at (0, 0).
			profilePic.sprite = Sprite.Create (FBHelper.profilePic, new Rect (0, 0, 128, 128), new Vector2 (0, 0));
		} else {
			profilePic.sprite = defaultProfilePic;
		}
		rankText.text = LevelController.GetPackName (FBHelper.GetUserScore ());
		foreach (GameObject panel in scorePanels) {
			Destroy (panel);
		}
		foreach (GameObject panel in requestPanels) {
			Destroy (panel);
		}

		// One row per score entry, each made from the scorePanel prefab under the scroll content.
		if (FBHelper.scoreList.Count > 0) {
			scorePanels.Clear ();
			foreach (Dictionary<string,string> entry in FBHelper.scoreList) {
				GameObject entryPanel = Instantiate (scorePanel);
				entryPanel.transform.SetParent (scrollPanelContent);
				entryPanel.transform.Find ("NameText").GetComponent<Text> ().text = entry ["name"];

				// The rank label is the pack name for the entry's score, so "score" must parse as
				// an integer.
				entryPanel.transform.Find ("RankText").GetComponent<Text> ().text = LevelController.GetPackName (int.Parse (entry ["score"]));

				// The player's own row shows the local highest level instead of the stored score.
				if (entry.ContainsKey ("id") && FBHelper.id != null && FBHelper.id == entry ["id"]) {
					entryPanel.transform.Find ("ScoreText").GetComponent<Text> ().text = LevelController.GetHighesetLevel ().ToString ();
				} else {
					entryPanel.transform.Find ("ScoreText").GetComponent<Text> ().text = entry ["score"];
				}

				entryPanel.GetComponent<FBFriendPanel> ().FBID = entry ["id"];

				entryPanel.transform.Find ("HintButton").gameObject.SetActive (false);

				if (FBHelper.picDict.ContainsKey (entry ["id"])) {
					entryPanel.transform.Find ("ImgMask").transform.Find ("ProfileImage").GetComponent<Image> ().sprite = Sprite.Create (FBHelper.picDict [entry ["id"]], new Rect (0, 0, 128, 128), new Vector2 (0, 0));
				}

				// SetParent keeps world scale by default, so the scale is reset to (1, 1) to match
				// the content panel.
				entryPanel.transform.localScale = new Vector2 (1, 1);
				scorePanels.Add (entryPanel);
			}
			facebookText.enabled = false;

		} else {
			if (FB.IsLoggedIn)
				facebookText.text = "Word Cross Genius is better with friends! Invite some friends for a better experience.";
		}
			
		scrollPanelContent.anchoredPosition = new Vector2 (scrollPanelContent.anchoredPosition.x, scrollPanelContent.anchoredPosition.y + 1);
	}
}
