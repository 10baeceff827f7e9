/*
 * These tests sign a Facebook test user in through the menu, in one Play session or two sharing a
 * data folder, and check what the login left behind. They check FBHelper's profile, names,
 * pictures and scores, AWSManager's user id, the access token's permissions and the friend rows on
 * the board. Scores is called before the login command because the login reads the score file. Row
 * finds a board row by the name it shows. Logout, invites and shares are checked through the lines
 * that Play.Logged captures.
 */
using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FacebookTests
{
	/// <summary>Scores as the Facebook stand-in keeps them, by user id.</summary>
	static void Scores (string data, string json)
	{
		// Overwrites any earlier score file in that session's data folder; each key is a Facebook
		// user id and each value is that user's level.
		File.WriteAllText (Path.Combine (data, "fb-scores.json"), json);
	}

	static Transform Row (string name)
	{
		// Returns the NameText's parent, so the row's siblings ScoreText, RankText and
		// ImgMask/ProfileImage can be found from it; First throws if no active row shows that
		// name.
		return EngineHost.AllObjects ().First (o => o.activeInHierarchy && o.name == "NameText" && o.GetComponent<Text> ().text == name).transform.parent;
	}

	[Fact]
	public void SigningInFromTheMenuLoadsTheProfileAndPostsTheLevel ()
	{
		using (Play p = new Play (fbUser: "Alice"))
		{
			LoginController login = Play.Find<LoginController> ();
			// While signed out, the login button only opens the legal group; the login itself
			// starts after Accept and FBLogin.
			p.Run ("press LoginController.FBLoginButton");
			Assert.True (Play.Find<LoginLegal> ().legalGroup.activeSelf);
			p.Run ("press LoginLegal.Accept", "press LoginController.FBLogin");
			Assert.False (Play.Find<LoginLegal> ().legalGroup.activeSelf);
			// The loading object stays up until the profile arrives, which takes one 0.5 s wait.
			Assert.True (login.loadingObj.activeSelf);

			p.Run ("wait 0.5");
			Assert.False (login.loadingObj.activeSelf);
			Assert.Equal ("Alice", FBHelper.name);
			// Three names are known (the user and two friends), though later tests show a board
			// row only for ids that have a score.
			Assert.Equal (3, FBHelper.nameDict.Count);
			// The AWS user id carries the Facebook id 10001 after a region prefix, so it shows
			// which Facebook user signed in.
			Assert.Equal ("us-east-1:fb-10001", AWSManager.Instance.UserID);
			Assert.NotNull (FBHelper.profilePic);
			Assert.NotEqual ("defaultProfilePic", login.profilePic.sprite.name);
			// With no saved progress the user's level is 1, and the login posts it as "10001":1.
			Assert.Contains ("\"10001\":1", File.ReadAllText (Path.Combine (p.Data, "fb-scores.json")));
			// The first login grants no publish permission; the next 0.5 s wait adds
			// publish_actions alongside user_friends.
			Assert.DoesNotContain ("publish_actions", AccessToken.CurrentAccessToken.Permissions);

			p.Run ("wait 0.5");
			Assert.Contains ("publish_actions", AccessToken.CurrentAccessToken.Permissions);
			Assert.Contains ("user_friends", AccessToken.CurrentAccessToken.Permissions);
		}
	}

	[Fact]
	public void TheBoardShowsEachScoredFriendAndMyOwnLevel ()
	{
		using (Play p = new Play (fbUser: "Alice"))
		{
			// The file gives the user 3 and friend 10002 30, but the local highest level is 12;
			// the user's own row shows 12, so the board takes the user's score from local
			// progress.
			Scores (p.Data, "{\"10001\":3,\"10002\":30}");
			LevelController.SetHighestLevel (12);
			p.Run ("press LoginController.FBLogin", "wait 0.5");
			// Once signed in, the same login button offers invites instead.
			Assert.Equal ("Invite Friends", Play.Find<LoginController> ().fbLoginButton.transform.Find ("Text").GetComponent<Text> ().text);
			Assert.Equal ("Newbie", Play.Text ("rankText"));
			// Two panels for the two scored ids; friend 10003 has no score in the file, so no row.
			Assert.Equal (2, EngineHost.AllObjects ().Count (o => o.activeInHierarchy && o.GetComponent<FBFriendPanel> () != null));

			Transform bob = Row ("Bob Baker");
			Assert.Equal ("30", bob.Find ("ScoreText").GetComponent<Text> ().text);
			Assert.Equal ("Rookie", bob.Find ("RankText").GetComponent<Text> ().text);
			Assert.Equal ("10002", bob.GetComponent<FBFriendPanel> ().FBID);
			// Assert.Same checks that the row's sprite wraps the texture cached in picDict under
			// the friend's id.
			Assert.Same (FBHelper.picDict ["10002"], bob.Find ("ImgMask/ProfileImage").GetComponent<Image> ().sprite.texture);
			Assert.Equal ("12", Row ("Alice Archer").Find ("ScoreText").GetComponent<Text> ().text);
		}
	}

	[Fact]
	public void MyPostedScoreRaisesMyLevelAndFriendsShowOnLevelsAndPacks ()
	{
		using (Play p = new Play (fbUser: "Alice"))
		{
			Scores (p.Data, "{\"10001\":12,\"10002\":30,\"10003\":3}");
			p.Run ("press LoginController.FBLogin", "wait 0.5");
			// The posted server score of 12 is above the default level of 1 and becomes the local
			// highest level.
			Assert.Equal (12, LevelController.GetHighesetLevel ());

			p.Run ("press LoginController.PlayThemedButton");
			// Packs come in the order that EngineHost.AllObjects gives them. Friend 10003 (level
			// 3) lands in pack 0, the user (12) in pack 1 and friend 10002 (30) in pack 2. Pack 3
			// has nobody, so its picture is turned off.
			LevelPackButton[] packs = EngineHost.AllObjects ().Where (o => o.activeInHierarchy).Select (o => o.GetComponent<LevelPackButton> ()).Where (b => b != null).ToArray ();
			Assert.Same (FBHelper.picDict ["10003"], packs [0].profilePic.sprite.texture);
			Assert.Same (FBHelper.profilePic, packs [1].profilePic.sprite.texture);
			Assert.Same (FBHelper.picDict ["10002"], packs [2].profilePic.sprite.texture);
			Assert.False (packs [3].profilePic.enabled);

			// Keeps only parented clones, so the LevelButton template itself is left out. Level 3
			// is the third button of pack 0, where friend 10003 shows; level 2 has nobody.
			LevelButton[] levels = EngineHost.AllObjects ().Select (o => o.GetComponent<LevelButton> ()).Where (b => b != null && b.transform.parent != null && b.gameObject.name.EndsWith ("(Clone)")).ToArray ();
			Assert.Same (FBHelper.picDict ["10003"], levels [2].profilePic.sprite.texture);
			Assert.False (levels [1].profilePic.enabled);
		}
	}

	[Fact]
	public void InvitesSharesAndLogOut ()
	{
		using (Play p = new Play (fbUser: "Alice"))
		{
			Scores (p.Data, "{\"10002\":30}");
			// Pressing the login button while signed in sends an app invite and also logs an
			// AppInvite analytics event.
			string logged = Play.Logged (() => p.Run ("press LoginController.FBLogin", "wait 0.5", "press LoginController.FBLoginButton", "wait 0.1"));
			Assert.Contains ("facebook: app invite https://fb.me/YOUR_APP_LINK_ID", logged);
			Assert.Contains ("analytics: AppInvite", logged);

			// The settings Facebook button logs out while signed in. That clears the scores, the
			// names and the AWS user id, puts back the connect label and removes every friend
			// panel.
			p.Run ("press SettingsController.ShowSettings", "press SettingsController.FBLogin");
			Assert.False (FB.IsLoggedIn);
			Assert.Empty (FBHelper.scoreList);
			Assert.Empty (FBHelper.nameDict);
			Assert.Equal ("", AWSManager.Instance.UserID);
			Assert.Equal ("Connect to facebook", Play.Find<LoginController> ().fbLoginButton.transform.Find ("Text").GetComponent<Text> ().text);
			Assert.DoesNotContain (EngineHost.AllObjects (), o => o.activeInHierarchy && o.GetComponent<FBFriendPanel> () != null);

			// These run after the logout: a feed share, two AskFriend presses around two tutorial
			// pages, and an invite from SetupGame.
			logged = Play.Logged (() => p.Run ("load PlayScene", "wait 1", "press UIController.FBShare", "press UIController.AskFriend",
				"press Tutorial.Next", "press Tutorial.Next", "press UIController.AskFriend", "load SetupGame", "press SetupGameController.Invite", "wait 0.1"));
			Assert.Contains ("facebook: feed share http://games.example/minicrosswordgenius.html", logged);
			// Only one native share line appears over both AskFriend presses.
			Assert.Single (logged.Split ('\n'), l => l.StartsWith ("share: \"Can you help me solve this puzzle?\""));
			Assert.Contains ("facebook: app invite", logged);
		}
	}

	[Fact]
	public void MultiplayerAsksForTheLoginThenOpensOnceFriendsNameAndIdAreIn ()
	{
		using (Play p = new Play (fbUser: "Bob"))
		{
			// Before login, Multiplayer shows a message instead of opening the menu.
			p.Run ("press LoginController.Multiplayer");
			Assert.True (Play.Find<LoginController> ().MultiplayerMessage.activeSelf);
			// Right after FBLogin the friends' names and ids are not loaded yet, so Multiplayer
			// leaves the scene unchanged until the 0.5 s wait has passed.
			p.Run ("press LoginController.FBLogin", "press LoginController.Multiplayer");
			Assert.Equal ("MenuScene", Play.Scene);
			p.Run ("wait 0.5", "press LoginController.Multiplayer");
			Assert.Equal ("MultiplayerMenu", Play.Scene);
		}
	}

	[Fact]
	public void ASecondStartKeepsTheLogin ()
	{
		string data;
		using (Play first = new Play (fbUser: "Carol"))
		{
			first.Run ("press LoginController.FBLogin", "wait 1");
			data = first.Data;
		}
		// The second session reuses the first one's data folder. It shows the loading object at
		// once and resumes the login with no button pressed.
		using (Play p = new Play (fbUser: "Carol", data: data))
		{
			Assert.True (Play.Find<LoginController> ().loadingObj.activeSelf);
			p.Run ("wait 0.5");
			Assert.True (FB.IsLoggedIn);
			Assert.Equal ("Carol", FBHelper.name);
			Assert.Equal ("Carol Cruz", Row ("Carol Cruz").Find ("NameText").GetComponent<Text> ().text);
			Assert.NotEqual ("defaultProfilePic", Play.Find<LoginController> ().profilePic.sprite.name);
			Assert.Equal ("us-east-1:fb-10003", AWSManager.Instance.UserID);
		}
	}
}
