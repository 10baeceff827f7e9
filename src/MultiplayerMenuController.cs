/*
 * The match list. Start asks the server for the friends' Cognito ids (so opponents have names and
 * pictures), then for the player's matches, and shows one MultiplayerButton per match: first the
 * matches where it is the player's turn, then those waiting on the opponent, then finished ones.
 * Clicking a match on the player's turn plays its round; clicking a finished match flags it as
 * viewed and shows its result between rounds. NewGame opens the match setup; Back the main menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MultiplayerMenuController : MonoBehaviour {

	public GameObject matchButton; //prefab
	public RectTransform matchContent;
	public GameObject noMatchesText;

	void Start () {
		PlayerPrefs.SetInt("VisitedMultiplayer", 1);
		noMatchesText.SetActive(false);

		AWSManager.Instance.GetFriendsCognitoIdsAsync((string error, List<Player> players) => {
			if (error != null) {
				Debug.Log("get friends error: " + error);
			} else {
				foreach (Player p in players) {
					FBHelper.LoadProfilePic(p.FbId);
				}
			}
			AWSManager.Instance.DoGetMatches(ShowMatches);
		});
	}

	void ShowMatches(string error, List<MultiplayerMatch> matches)
	{
		// The answer may come after this scene has been left, e.g. on a retry from the
		// no-network panel.
		if (this == null)
			return;
		if (error != null) {
			Debug.Log("get matches error: " + error);
			return;
		}

		List<MultiplayerMatch> ordered = new List<MultiplayerMatch>();
		ordered.AddRange(matches.FindAll(m => m.IsMyTurn()));
		ordered.AddRange(matches.FindAll(m => !m.IsMyTurn() && !m.IsGameOver()));
		ordered.AddRange(matches.FindAll(m => m.IsGameOver()));

		foreach (MultiplayerMatch m in ordered)
		{
			m.isHistory = m.IsGameOver();
			GameObject obj = Instantiate(matchButton);
			obj.transform.SetParent(matchContent);
			obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			obj.GetComponent<MultiplayerButton>().SetupButton(m);
			AddListener(obj.GetComponent<Button>(), m);
		}
		noMatchesText.SetActive(ordered.Count == 0);
	}

	void AddListener(Button b, MultiplayerMatch m)
	{
		b.onClick.AddListener(() => MatchClick(m));
	}

	void MatchClick(MultiplayerMatch m)
	{
		if (m.isHistory)
		{
			UISoundManager.GetInstance().playClick();
			MultiplayerController.GetInstance().SetMatch(m);
			AWSManager.Instance.FlagMatchAsViewed(m, (string error) => {
				if (error != null)
					Debug.Log("flag match error: " + error);
			});
			SceneManager.LoadScene("BetweenRoundScene");
		}
		else if (m.IsMyTurn())
		{
			UISoundManager.GetInstance().playClick();
			MultiplayerController.GetInstance().SetMatch(m);
			GameManager.isMultiplayer = true;
			GameManager.fromPlayScene = false;
			SceneManager.LoadScene("PlayScene");
		}
	}

	public void NewGame()
	{
		UISoundManager.GetInstance().playClick();
		SceneManager.LoadScene("SetupGame");
	}

	public void Back()
	{
		UISoundManager.GetInstance().playClick();
		MenuController.currMenu = 0;
		SceneManager.LoadScene("MenuScene");
	}
}
