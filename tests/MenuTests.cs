/*
 * These tests drive the menu, settings, legal screens, scene transitions and decoration scripts
 * through Play command scripts. Each then checks the scene, static game state or active objects by
 * name. Named gives active objects with a given name, and Child searches a page's children,
 * inactive ones included. Progress is set up with LevelController.SetHighestLevel before loading a
 * scene, and a settings test reuses a data folder to check what a second start keeps. The 720 px
 * page width shows in every slide check.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	static GameObject[] Named (string name)
	{
		// Only objects active in the hierarchy count, so pages and clones that are switched off
		// are left out.
		return EngineHost.AllObjects ().Where (o => o.activeInHierarchy && o.name == name).ToArray ();
	}

	static T Child<T> (GameObject o, string name) where T : Component
	{
		// The true argument includes inactive children, so a hidden progress bar can still be
		// found and checked; First throws if no child has that name.
		return o.GetComponentsInChildren<T> (true).First (c => c.name == name);
	}

	[Fact]
	public void LevelSelectOpensPacksAndStartsOnlyUnlockedLevels ()
	{
		using (Play play = new Play ())
		{
			// The 0.7 s wait lets the page slide finish before the clones are counted.
			play.Run ("press LoginController.PlayThemedButton", "wait 0.7");
			GameObject[] packs = Named ("LevelPackButton(Clone)");
			// At the default level 1, pack 0 is the current pack: arrow icon and a progress bar at
			// scale 0. Pack 1 is locked, and its bar is hidden.
			Assert.Equal (35, packs.Length);
			Assert.Equal ("Newbie", Child<Text> (packs [0], "nameText").text);
			Assert.Equal ("arrowImg", Child<Image> (packs [0], "icon").sprite.name);
			Assert.Equal (0, Child<ProgressBar> (packs [0], "progressBar").transform.localScale.x);
			Assert.Equal ("lockImg", Child<Image> (packs [1], "icon").sprite.name);
			Assert.False (Child<ProgressBar> (packs [1], "progressBar").gameObject.activeInHierarchy);

			// Clicking locked pack 1 keeps currMenu at 1, the pack page; unlocked pack 0 moves it
			// on to page 2, the level page.
			play.Run ("click LevelPackButton(Clone) 1", "wait 0.7");
			Assert.Equal (1, MenuController.currMenu);
			play.Run ("click LevelPackButton(Clone) 0", "wait 0.7");
			Assert.Equal (2, MenuController.currMenu);
			GameObject[] levels = Named ("LevelButton(Clone)");
			// Pack 0 has five levels; the current level 1 shows no number and level 2 hides its
			// icon.
			Assert.Equal (new[] { "", "2", "3", "4", "5" }, levels.Select (l => Child<Text> (l, "numText").text));
			Assert.False (Child<Transform> (levels [1], "icon").gameObject.activeSelf);

			// The locked level 2 leaves the menu scene as it was; level 1 loads PlayScene.
			play.Run ("click LevelButton(Clone) 1", "wait 0.1");
			Assert.Equal ("MenuScene", Play.Scene);
			play.Run ("click LevelButton(Clone) 0", "wait 0.2");
			Assert.Equal ("PlayScene", Play.Scene);
			Assert.Equal ("Level: 1", Play.Text ("levelText"));
		}
	}

	[Fact]
	public void LevelSelectShowsProgressAndStartsTheChosenLevel ()
	{
		using (Play play = new Play ())
		{
			LevelController.SetHighestLevel (8);
			play.Run ("load MenuScene", "wait 0.1");
			// A highest level of 8 gives the rank Novice.
			Assert.Equal ("Novice", Play.Text ("rankText"));
			play.Run ("press LoginController.PlayThemedButton", "wait 0.7");
			GameObject[] packs = Named ("LevelPackButton(Clone)");
			// Pack 0 is done, so it has a check and no bar. Pack 1 is current: it holds 20 levels
			// starting at level 6, and its bar at 0.1 matches (8 − 6) / 20.
			Assert.Equal ("checkImg", Child<Image> (packs [0], "icon").sprite.name);
			Assert.False (Child<ProgressBar> (packs [0], "progressBar").gameObject.activeInHierarchy);
			Assert.Equal ("arrowImg", Child<Image> (packs [1], "icon").sprite.name);
			Assert.Equal (0.1f, Child<ProgressBar> (packs [1], "progressBar").transform.localScale.x, 3);

			play.Run ("click LevelPackButton(Clone) 1", "wait 0.7");
			GameObject[] levels = Named ("LevelButton(Clone)");
			Assert.Equal (20, levels.Length);
			// Level 7 (index 1) is checked, the current level 8 shows no number, and level 9 shows
			// its number.
			Assert.Equal ("checkImg", Child<Image> (levels [1], "icon").sprite.name);
			Assert.Equal ("", Child<Text> (levels [2], "numText").text);
			Assert.Equal ("9", Child<Text> (levels [3], "numText").text);
			play.Run ("click LevelButton(Clone) 2", "wait 0.2");
			Assert.Equal ("PlayScene", Play.Scene);
			// Both numbers count from 1: level 8 is the third level of the second pack.
			Assert.Equal ((2, 3), (LevelController.currLevelPackNum, LevelController.currLevelNum));
		}
	}

	[Fact]
	public void ReturningFromPlayOpensThePageCurrMenuNames ()
	{
		using (Play play = new Play ("PlayScene"))
		{
			// Leaving play returns to the level page named by currMenu: five level buttons, and
			// the main menu page off.
			play.Run ("press UIController.MenuButton", "wait 1.5");
			Assert.Equal ("MenuScene", Play.Scene);
			Assert.Equal (5, Named ("LevelButton(Clone)").Length);
			Assert.Empty (Named ("MainMenu"));

			// CompleteStageButton returns to the pack page instead, and the level page stays off.
			play.Run ("load PlayScene", "press UIController.CompleteStageButton", "wait 0.2");
			Assert.Equal (35, Named ("LevelPackButton(Clone)").Length);
			Assert.Empty (Named ("LevelMenu"));
		}
	}

	[Fact]
	public void ANewlyUnlockedPackPlaysTheLockAnimOnce ()
	{
		using (Play play = new Play ("PlayScene"))
		{
			// IncLevelPack marks a new unlock; completing the stage shows one LockAnim and clears
			// unlockedNewLevel, so reloading the menu shows none.
			LevelController.SetHighestLevel (6);
			LevelController.IncLevelPack ();
			play.Run ("press UIController.CompleteStageButton", "wait 0.2");
			Assert.Single (Named ("LockAnim(Clone)"));
			Assert.False (LevelController.unlockedNewLevel);
			play.Run ("load MenuScene", "wait 0.1");
			Assert.Empty (Named ("LockAnim(Clone)"));
		}
	}

	[Fact]
	public void MenuPagesSlideWithEasingAndOffScreenPagesSwitchOff ()
	{
		using (Play play = new Play ())
		{
			Transform parent = Play.Find<MenuController> ().parent.transform;
			// Page n sits at x = −720·n. SlideLeft then SlideRight ends on page 1, so the
			// SlideLeft on page 0 leaves nothing behind. After 0.2 s the easing is between −200
			// and −719.
			play.Run ("press MenuController.SlideLeft", "press MenuController.SlideRight", "wait 0.2");
			Assert.InRange (parent.position.x, -719f, -200f);
			// During the slide both pages are on; once it settles, the page that left the screen
			// is switched off.
			Assert.True (Named ("MainMenu").Length == 1 && Named ("PackMenu").Length == 1);
			play.Run ("wait 0.5");
			Assert.Equal (-720, parent.position.x);
			Assert.Empty (Named ("MainMenu"));
			play.Run ("press MenuController.SlideRight", "press MenuController.SlideRight", "wait 0.7");
			// Two more right slides would pass the last page (2, x = −1440) and stop there, and
			// two left slides return to 0.
			Assert.Equal ((2, -1440f), (MenuController.currMenu, parent.position.x));
			play.Run ("press MenuController.SlideLeft", "press MenuController.SlideLeft", "wait 0.7");
			Assert.Equal ((0, 0f), (MenuController.currMenu, parent.position.x));
			Assert.Empty (Named ("LevelMenu"));
		}
	}

	[Fact]
	public void SettingsToggleSoundAndMusicAndKeepThemForTheNextStart ()
	{
		string data;
		using (Play play = new Play ())
		{
			// The data folder is kept so that the second Play starts with the same saved
			// preferences.
			data = play.Data;
			play.Run ("press SettingsController.ShowSettings");
			Assert.True (Play.Find<SettingsController> ().settingsGroup.gameObject.activeSelf);
			play.Run ("press SettingsController.MuteButton", "press SettingsController.MuteMusicButton");
			Assert.Equal (("Sound Off", "Music Off"), (Play.Text ("muteText"), Play.Text ("musicMuteText")));
			// Muted states are saved as PlayerPrefs ints, 1 for muted.
			Assert.Equal ((1, 1), (PlayerPrefs.GetInt ("isMuted"), PlayerPrefs.GetInt ("isMusicMuted")));
			string links = Play.Logged (() => play.Run ("press SettingsController.PrivacyLink", "press SettingsController.SupportButton", "press SettingsController.LikeButton"));
			// Each of the three link buttons logs its own open url line.
			Assert.Equal (3, links.Split ('\n').Count (l => l.StartsWith ("open url: http")));
			play.Run ("press SettingsController.HideSettings");
			Assert.False (Play.Find<SettingsController> ().settingsGroup.gameObject.activeSelf);
		}
		using (Play play = new Play (data: data))
		{
			// The second start reads the saved flags back: listener volume 0, background music
			// muted and the same labels.
			Assert.Equal (0, AudioListener.volume);
			Assert.True (UISoundManager.GetInstance ().backgroundMusic.mute);
			Assert.Equal (("Sound Off", "Music Off"), (Play.Text ("muteText"), Play.Text ("musicMuteText")));
			play.Run ("press SettingsController.MuteButton", "press SettingsController.MuteMusicButton");
			// Pressing both again unmutes: volume back to 1 and both prefs 0.
			Assert.Equal (1, AudioListener.volume);
			Assert.Equal ((0, 0), (PlayerPrefs.GetInt ("isMuted"), PlayerPrefs.GetInt ("isMusicMuted")));
		}
	}

	[Fact]
	public void SettingsFacebookButtonLogsInAndOut ()
	{
		using (Play play = new Play ())
		{
			play.Run ("press SettingsController.FBLogin", "wait 0.2", "press SettingsController.ShowSettings");
			// The label text starts with a space.
			Assert.Equal (" Facebook Log Out", Play.Text ("fbButtonText"));
			play.Run ("press SettingsController.FBLogin");
			Assert.False (Facebook.Unity.FB.IsLoggedIn);
			Assert.Equal (" Facebook Log In", Play.Text ("fbButtonText"));
		}
	}

	[Fact]
	public void LegalScreensOpenAndClose ()
	{
		using (Play play = new Play ())
		{
			GameObject group = Play.Find<LoginLegal> ().legalGroup;
			Assert.False (group.activeSelf);
			play.Run ("press LoginController.FBLoginButton");
			Assert.True (group.activeSelf);
			// Cancel also clears LoginController.fromTutorial, which is set here only to show
			// that.
			LoginController.fromTutorial = true;
			play.Run ("press LoginLegal.Cancel");
			Assert.False (group.activeSelf || LoginController.fromTutorial);
			play.Run ("press LoginLegal.Show");
			Assert.True (group.activeSelf);
			string links = Play.Logged (() => play.Run ("press LoginLegal.PrivacyPolicyLink", "press LoginLegal.TermsOfUseLink"));
			Assert.Equal (2, links.Split ('\n').Count (l => l.StartsWith ("open url: http")));
			play.Run ("press LoginLegal.Accept");
			Assert.False (group.activeSelf);

			play.Run ("press LoginController.Legal");
			Assert.Equal ("FinePrint", Play.Scene);
			// The class is named legalController, in lower case, as the game declares it.
			play.Run ("press legalController.Back");
			Assert.Equal ("MenuScene", Play.Scene);
		}
	}

	[Fact]
	public void TransitionsLoadTheirScenesAndSlideThePages ()
	{
		using (Play play = new Play ("PlayScene"))
		{
			// Each TransitionManager method, given a scene name, ends in that scene; PlayScene is
			// reloaded first so every run starts from the same place.
			play.Run ("press TransitionManager.PopInScene FinePrint");
			Assert.Equal ("FinePrint", Play.Scene);
			foreach (string method in new[] { "ChangeSceneDestroy", "GoForwardSlide", "GoBackSlide" })
			{
				play.Run ("load PlayScene", "press TransitionManager." + method + " FinePrint");
				Assert.Equal ("FinePrint", Play.Scene);
			}

			// SlideIn brings the page in from the right (x between 1 and 720) to 0 within 0.8 s,
			// and SlideOut takes it on to −720.
			play.Run ("load PlayScene", "press TransitionManager.GoForwardSlide PlayScene", "press TransitionManager.SlideIn");
			Transform page = Play.Find<TransitionManager> ().moveElement.transform;
			Assert.InRange (page.position.x, 1, 720);
			play.Run ("wait 0.8");
			Assert.Equal (0, page.position.x);
			play.Run ("press TransitionManager.SlideOut", "wait 0.8");
			Assert.Equal (-720, page.position.x);
		}
	}

	[Fact]
	public void LoonyCamExpandsShrinksAndGoesAway ()
	{
		using (Play play = new Play ("PlayScene"))
		{
			LoonyTunesPlayCam cam = Play.Find<LoonyTunesPlayCam> ();
			// Expand switches on the cylinder and the camera and grows the cylinder to a scale of
			// about 30 within 1 s.
			play.Run ("press LoonyTunesPlayCam.Expand", "wait 1");
			Assert.True (cam.cylinder.activeSelf && cam.GetComponent<Camera> ().enabled);
			Assert.InRange (cam.cylinder.transform.localScale.x, 30, 31);
			// DelayedShrinkAndDelete waits its 0.5 s argument, so at 0.4 s nothing has shrunk. The
			// cylinder is gone 1 s later and the camera object 1.5 s after that.
			play.Run ("press LoonyTunesPlayCam.DelayedShrinkAndDelete 0.5", "wait 0.4");
			Assert.InRange (cam.cylinder.transform.localScale.x, 30, 31);
			play.Run ("wait 1");
			Assert.False (cam.cylinder.activeSelf);
			play.Run ("wait 1.5");
			Assert.Null (Play.Find<LoonyTunesPlayCam> ());

			// The multiplayer variant has the camera gone within 3 s, and loading MenuScene after
			// PlayScene leaves no camera either.
			play.Run ("load PlayScene", "press LoonyTunesPlayCam.MultiplayerDelayedShrinkAndDelete", "wait 3");
			Assert.Null (Play.Find<LoonyTunesPlayCam> ());
			play.Run ("load PlayScene", "load MenuScene");
			Assert.Null (Play.Find<LoonyTunesPlayCam> ());
		}
	}

	[Fact]
	public void TheShrinkEventShrinksTheSetupGameCamInTheNextScene ()
	{
		using (Play play = new Play ("SetupGame"))
		{
			LoonyTunesPlayCam cam = Play.Find<LoonyTunesPlayCam> ();
			// The camera expanded in SetupGame lives on into PlayScene, where its shrink starts
			// between 0.3 s and 0.5 s after the load.
			play.Run ("press LoonyTunesPlayCam.Expand", "wait 2.5", "load PlayScene", "wait 0.3");
			Assert.False (cam.isShrinking);
			play.Run ("wait 0.2");
			Assert.True (cam.isShrinking);
			play.Run ("wait 1");
			Assert.False (cam.cylinder.activeSelf);
		}
	}

	[Fact]
	public void DecorationsMoveInTheirScenes ()
	{
		using (Play play = new Play (fbUser: "Alice"))
		{
			Assert.Equal (604, Play.Find<MaskWidth> ().GetComponent<RectTransform> ().sizeDelta.x, 2);
			Assert.NotNull (Play.Find<dontdestroy> ().GetComponentInChildren<iPhoneVersionManager> ().iosHaptic.GetComponent<iOSHapticController> ());
			Vector2 offset = Play.Find<TextureScroll> ().mr.material.GetTextureOffset ("_MainTex");
			play.Run ("press LoginController.FBLogin");
			Assert.Equal (352, Play.Find<LoadingSpin> ().transform.eulerAngles.z, 1);
			Assert.NotEqual (offset, Play.Find<TextureScroll> ().mr.material.GetTextureOffset ("_MainTex"));

			// The dontdestroy object survives the scene change.
			play.Run ("load BetweenRoundScene");
			Assert.NotNull (Play.Find<dontdestroy> ());
			Bouncer bouncer = Play.Find<Bouncer> ();
			// Spring 5 first scales the bouncer above 1.05, and it settles back to 1 within 1.5 s.
			play.Run ("press Bouncer.Spring 5", "wait 0.05");
			Assert.True (bouncer.transform.localScale.x > 1.05f);
			play.Run ("wait 1.5");
			Assert.Equal (1, bouncer.transform.localScale.x, 2);
		}
	}
}
