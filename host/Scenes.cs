/*
 * Builds in code what the game's scene files would hold: the objects that live for the whole app,
 * then MenuScene, PlayScene, MultiplayerMenu, SetupGame, BetweenRoundScene and FinePrint. Art is
 * blank. Prefabs, arrays, children found by name, references between the game's own components
 * and animation events are wired by hand; every other unset public field of an engine type gets a
 * blank placeholder child named after the field.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>Registers every scene and creates the objects that live for the whole app.</summary>
	public static void Boot ()
	{
		// Each scene name is tied to its builder below; Host.Start calls Boot before its first
		// LoadScene.
		EngineHost.RegisterScene ("MenuScene", MenuScene);
		EngineHost.RegisterScene ("PlayScene", PlayScene);
		EngineHost.RegisterScene ("MultiplayerMenu", MultiplayerMenu);
		EngineHost.RegisterScene ("SetupGame", SetupGame);
		EngineHost.RegisterScene ("BetweenRoundScene", BetweenRoundScene);
		EngineHost.RegisterScene ("FinePrint", FinePrint);

		LevelController.Setup ();
		GameObject app = Obj ("App", null);
		Fill (Obj ("AWSManager", null, typeof (AWSManager)));
		Fill (Obj ("ServerSettings", null, typeof (ServerSettings)));
		Fill (Obj ("UISoundManager", null, typeof (UISoundManager)));
		GameObject haptic = Obj ("iOSHaptic", app.transform, typeof (iOSHapticController));
		// This is wired before Fill(app) runs, and Fill only touches unset fields, so iosHaptic
		// keeps pointing at the haptic object rather than at a blank child.
		Obj ("iPhoneVersionManager", app.transform, typeof (iPhoneVersionManager)).GetComponent<iPhoneVersionManager> ().iosHaptic = haptic;
		Obj ("NetworkPopup", app.transform, typeof (NetworkController));
		app.AddComponent<dontdestroy> ();
		// AWSManager, ServerSettings and UISoundManager are roots outside App, so they were filled
		// one by one; this call covers App and its children.
		Fill (app);
	}

	static void MainCamera ()
	{
		GameObject cam = Obj ("Main Camera", null, typeof (Camera));
		// Camera.main looks for this tag.
		cam.tag = "MainCamera";
	}

	static void MenuScene ()
	{
		MainCamera ();
		// Its Start hides the popup, so it runs before LoginController's, which may show it.
		LoginLegal legal = Obj ("LoginLegal", null, typeof (LoginLegal)).GetComponent<LoginLegal> ();
		// The canvas also carries LoginController, whose fields are wired by hand below, before
		// Fill gives the rest blank children.
		GameObject canvas = Obj ("MenuCanvas", null, typeof (Canvas), typeof (LoginController));
		LoginController login = canvas.GetComponent<LoginController> ();
		login.fbLoginButton = ButtonObj ("FBLoginButton", canvas.transform);
		login.scorePanel = ScorePanel ();
		login.multiNotification = Obj ("multiNotification", canvas.transform);
		TextObj ("NumberText", login.multiNotification.transform);
		login.loadingObj = Obj ("loadingObj", canvas.transform, typeof (LoadingSpin));

		GameObject menus = Obj ("Menus", canvas.transform, typeof (MenuController));
		MenuController mc = menus.GetComponent<MenuController> ();
		mc.parent = Obj ("MenuParent", menus.transform);
		// The order matters: index 0 gets the mask, 1 receives the pack buttons and 2 the level
		// buttons, as wired further down.
		mc.menus = new[] {
			Obj ("MainMenu", mc.parent.transform),
			Obj ("PackMenu", mc.parent.transform),
			Obj ("LevelMenu", mc.parent.transform)
		};
		login.mc = mc;
		Obj ("Background", canvas.transform, typeof (MeshRenderer), typeof (TextureScroll)).GetComponent<TextureScroll> ().scroll = new Vector2 (0.001f, 0.001f);
		Obj ("Mask", mc.menus [0].transform, typeof (MaskWidth)).GetComponent<MaskWidth> ().width = 600;

		GameObject packUI = Obj ("LevelPackUI", mc.parent.transform, typeof (LevelPackUIController));
		packUI.tag = "LevelPackUI";
		LevelPackUIController packs = packUI.GetComponent<LevelPackUIController> ();
		packs.mc = mc;
		// Obj gives every object a RectTransform, so these lookups on plain menu objects find one.
		packs.packContent = mc.menus [1].GetComponent<RectTransform> ();
		packs.levelContent = mc.menus [2].GetComponent<RectTransform> ();
		packs.levelPackButton = PackButton ();
		packs.levelButton = LevelButtonPrefab ();

		login.loginLegal = legal;
		login.refCont = Obj ("Referral", canvas.transform, typeof (ReferralController)).GetComponent<ReferralController> ();
		Obj ("Settings", canvas.transform, typeof (SettingsController));
		Obj ("GemTimer", canvas.transform, typeof (GemTimer));
		Obj ("HintController", canvas.transform, typeof (HintController));
		GameObject store = Obj ("Store", canvas.transform, typeof (StoreController), typeof (Purchaser));
		store.GetComponent<StoreController> ().purchaser = store.GetComponent<Purchaser> ();
		// LoginLegal is a root, not under the canvas, so Fill(canvas) would not reach it.
		Fill (legal.gameObject);
		Fill (canvas);
	}

	static void PlayScene ()
	{
		MainCamera ();
		GameObject root = Obj ("Game", null, typeof (GameManager), typeof (WordController));
		GameManager gm = root.GetComponent<GameManager> ();
		gm.wc = root.GetComponent<WordController> ();
		gm.parent = root.transform;

		// One BoardTile prefab is shared by all three boards: GameBoard takes it as tileObj, the
		// other two as TileObj.
		GameObject boardTile = Prefab ("BoardTile", typeof (SpriteRenderer), typeof (BoxCollider2D), typeof (Tile));
		gm.gameBoard = Obj ("GameBoard", root.transform, typeof (GameBoard)).GetComponent<GameBoard> ();
		gm.gameBoard.tileObj = boardTile;
		gm.gameBoard3 = Obj ("GameBoard3", root.transform, typeof (GameBoard3)).GetComponent<GameBoard3> ();
		gm.gameBoard3.TileObj = boardTile;
		gm.gameBoard4 = Obj ("GameBoard4", root.transform, typeof (GameBoard4)).GetComponent<GameBoard4> ();
		gm.gameBoard4.TileObj = boardTile;
		gm.tileHolderObj = Prefab ("TileHolder", typeof (SpriteRenderer), typeof (BoxCollider2D), typeof (Tile));
		gm.letterTile = LetterTilePrefab ();

		GameObject ui = Obj ("UI", root.transform, typeof (Canvas), typeof (UIController), typeof (TransitionManager));
		UIController uic = ui.GetComponent<UIController> ();
		uic.gm = gm;
		gm.uiController = uic;
		ui.GetComponent<TransitionManager> ().moveElement = ui;
		uic.transition = ui.GetComponent<TransitionManager> ();
		uic.hintButton = ButtonObj ("HintButton", ui.transform);
		uic.muteButton = ButtonObj ("MuteButton", ui.transform);

		Tutorial tut = Obj ("Tutorial", ui.transform, typeof (Tutorial)).GetComponent<Tutorial> ();
		tut.tutGroup = Obj ("tutGroup", tut.transform, typeof (CanvasGroup)).GetComponent<CanvasGroup> ();
		tut.nextButton = ButtonObj ("NextButton", tut.tutGroup.transform);
		gm.tut = tut;
		uic.tut = tut;
		Obj ("TutFBLogin", tut.transform, typeof (TutFBLogin)).GetComponent<TutFBLogin> ().uicont = uic;

		// This is a separate object from MenuScene's store; it and the hint store both get the
		// tutorial wired in.
		GameObject store = Obj ("Store", ui.transform, typeof (StoreController), typeof (Purchaser));
		StoreController sc = store.GetComponent<StoreController> ();
		sc.purchaser = store.GetComponent<Purchaser> ();
		sc.tut = tut;
		uic.sc = sc;
		HintStoreController hints = Obj ("HintStore", ui.transform, typeof (HintStoreController)).GetComponent<HintStoreController> ();
		hints.gemStore = sc;
		hints.tut = tut;
		uic.hintStore = hints;
		Obj ("HintController", ui.transform, typeof (HintController));

		// The camera is built at the root, outside Game, so the Fill(root) below leaves LoonyCam
		// and Cylinder as built.
		LoonyTunesPlayCam cam = LoonyCam ();
		gm.loonyCam = cam;
		GameObject slotObj = Obj ("Slot", ui.transform, typeof (slot));
		slotObj.GetComponent<slot> ().loonyCam = cam;
		// The spin's first gap as set in the scene, so it stops before the next puzzle loads.
		slotObj.GetComponent<slot> ().delay = 0.02f;
		slotObj.SetActive (false);
		gm.slot = slotObj;
		// EndRound and EndQuick start the slot through a BeginSlot event one second into their
		// animation; EndMulti gets no slot.
		gm.endRoundParent = EndRound ("EndRound", ui.transform, slotObj, out gm.endRoundAnim);
		gm.endQuickParent = EndRound ("EndQuick", ui.transform, slotObj, out Animator quick);
		gm.endMultiParent = EndRound ("EndMulti", ui.transform, null, out gm.multiEndRoundAnim);

		Obj ("TileSound", root.transform, typeof (TileSoundManager));
		Obj ("PopSound", root.transform, typeof (PopSoundManager));
		// This runs after all the hand wiring because it only fills fields still unset; the loop
		// below moves the tutorial's blank children it creates.
		Fill (root);
		// The tutorial's texts and overlays sit under its canvas group, which Hide switches off.
		foreach (Transform child in tut.transform.Cast<Transform> ().ToArray ())
		{
			// The children were copied to an array first, because reparenting while iterating the
			// live child list would skip some; SetParent with false keeps their local position and
			// scale.
			if (child != tut.tutGroup.transform && child.name != "TutFBLogin")
			{
				child.SetParent (tut.tutGroup.transform, false);
			}
		}
	}

	static GameObject EndRound (string name, Transform parent, GameObject slotObj, out Animator anim)
	{
		// The object is returned inactive, with its Animator passed back through the out
		// parameter.
		GameObject end = Obj (name, parent, typeof (Animator));
		anim = end.GetComponent<Animator> ();
		if (slotObj != null)
		{
			end.AddComponent<startSlot> ().slot = slotObj.GetComponent<slot> ();
			// The event calls BeginSlot at one second, on the startSlot just added.
			EngineHost.AddAnimationEvent (anim, "BeginSlot", 1f);
		}
		end.SetActive (false);
		return end;
	}

	/// <summary>At the root: its Start keeps it across the scene change, as it keeps the cylinder.</summary>
	static LoonyTunesPlayCam LoonyCam ()
	{
		GameObject camObj = Obj ("LoonyCam", null, typeof (Camera), typeof (LoonyTunesPlayCam));
		LoonyTunesPlayCam cam = camObj.GetComponent<LoonyTunesPlayCam> ();
		// The cylinder is a root of its own, not a child of the camera.
		cam.cylinder = Obj ("Cylinder", null, typeof (SpriteRenderer));
		return cam;
	}

	static void MultiplayerMenu ()
	{
		MainCamera ();
		GameObject root = Obj ("MultiplayerMenu", null, typeof (Canvas), typeof (MultiplayerMenuController));
		MultiplayerMenuController mm = root.GetComponent<MultiplayerMenuController> ();
		mm.matchButton = MatchButton ();
		mm.matchContent = Obj ("MatchContent", root.transform).GetComponent<RectTransform> ();
		Fill (root);
	}

	static void SetupGame ()
	{
		MainCamera ();
		GameObject root = Obj ("SetupGame", null, typeof (Canvas), typeof (SetupGameController));
		// A camera-space canvas: a pixel is a hundredth of a world unit, which the picker's slide assumes.
		root.transform.localScale = new Vector3 (0.01f, 0.01f, 0.01f);
		SetupGameController setup = root.GetComponent<SetupGameController> ();
		setup.friendButtonObj = FriendButtonPrefab ();
		setup.loonyCam = LoonyCam ();
		// Unlike PlayScene's LoonyCam, this one is marked as not in the play scene.
		setup.loonyCam.isPlayScene = false;
		GameObject cylinder = setup.loonyCam.cylinder;
		cylinder.AddComponent<StartGameManageShrinkEvent> ().cam = setup.loonyCam;
		// The cylinder's Animator calls StartShrink three seconds in, and the
		// StartGameManageShrinkEvent that holds the camera handles it.
		EngineHost.AddAnimationEvent (cylinder.AddComponent<Animator> (), "StartShrink", 3f);
		Fill (root);
	}

	static void BetweenRoundScene ()
	{
		MainCamera ();
		GameObject root = Obj ("BetweenRound", null, typeof (Canvas), typeof (GameOverController), typeof (WinRevealController));
		WinRevealController win = root.GetComponent<WinRevealController> ();
		root.GetComponent<GameOverController> ().winReveal = win;
		// Each public Bouncer field gets its own child named after it; Fill skips the game's own
		// types, so these must be made by hand.
		foreach (FieldInfo f in typeof (WinRevealController).GetFields ().Where (f => f.FieldType == typeof (Bouncer)))
		{
			f.SetValue (win, Obj (f.Name, root.transform, typeof (Bouncer)).GetComponent<Bouncer> ());
		}
		// Fill creates the win boxes and winParticles that the loop below hides; if the loop ran
		// first, it would meet null fields.
		Fill (root);
		// The win boxes and the win particles wait hidden for the reveal.
		foreach (GameObject box in new[] { win.p1s1Winbox, win.p1s2Winbox, win.p1s3Winbox, win.p2s1Winbox, win.p2s2Winbox, win.p2s3Winbox, win.p1tWinbox, win.p2tWinbox, win.winParticles.gameObject })
		{
			box.SetActive (false);
		}
	}

	static void FinePrint ()
	{
		MainCamera ();
		Fill (Obj ("FinePrint", null, typeof (Canvas), typeof (legalController)));
	}

	// Prefabs: kept under an inactive holder, so they never run, while their clones start active.

	static GameObject holder;

	static GameObject Prefab (string name, params Type[] comps)
	{
		if (holder == null)
		{
			// The holder is made on first use; Unity's == also counts a destroyed holder as null,
			// so a new one is made if the old one is gone.
			holder = Obj ("Prefabs", null);
			holder.SetActive (false);
		}
		return Obj (name, holder.transform, comps);
	}

	static GameObject LetterTilePrefab ()
	{
		GameObject tile = Prefab ("LetterTile", typeof (SpriteRenderer), typeof (BoxCollider2D), typeof (LetterTile));
		LetterTile lt = tile.GetComponent<LetterTile> ();
		// The letter is a TextMesh with a MeshRenderer, so Show lists it as quoted text.
		lt.letterText = Obj ("Letter", tile.transform, typeof (MeshRenderer), typeof (TextMesh)).GetComponent<TextMesh> ();
		lt.winParticles = Obj ("WinParticles", tile.transform, typeof (ParticleSystem)).GetComponent<ParticleSystem> ();
		Fill (tile);
		return tile;
	}

	static GameObject ScorePanel ()
	{
		GameObject panel = Prefab ("ScorePanel", typeof (Image), typeof (FBFriendPanel));
		TextObj ("NameText", panel.transform);
		TextObj ("RankText", panel.transform);
		TextObj ("ScoreText", panel.transform);
		ButtonObj ("HintButton", panel.transform);
		Obj ("ProfileImage", Obj ("ImgMask", panel.transform).transform, typeof (Image));
		return panel;
	}

	static GameObject PackButton ()
	{
		GameObject b = Prefab ("LevelPackButton", typeof (Image), typeof (Button), typeof (LevelPackButton));
		LevelPackButton pb = b.GetComponent<LevelPackButton> ();
		pb.button = b.GetComponent<Button> ();
		pb.progressMask = Obj ("progressMask", b.transform, typeof (Image));
		pb.progressBar = Obj ("progressBar", pb.progressMask.transform, typeof (Image), typeof (ProgressBar));
		// LockAnim is a prefab of its own rather than a child of the button, so it needs its own
		// Fill.
		pb.lockAnim = Prefab ("LockAnim", typeof (UnlockTextRef));
		Fill (pb.lockAnim);
		Fill (b);
		return b;
	}

	static GameObject LevelButtonPrefab ()
	{
		GameObject b = Prefab ("LevelButton", typeof (Image), typeof (Button), typeof (LevelButton));
		LevelButton lb = b.GetComponent<LevelButton> ();
		lb.button = b.GetComponent<Button> ();
		Fill (b);
		return b;
	}

	static GameObject MatchButton ()
	{
		GameObject b = Prefab ("MatchButton", typeof (Image), typeof (Button), typeof (MultiplayerButton));
		Fill (b);
		return b;
	}

	static GameObject FriendButtonPrefab ()
	{
		GameObject b = Prefab ("FriendButton", typeof (Image), typeof (Button), typeof (FriendButton));
		Fill (b);
		return b;
	}

	// Building blocks.

	public static GameObject Obj (string name, Transform parent, params Type[] comps)
	{
		// Every object gets a RectTransform at creation, which Fill's RectTransform branch and the
		// menu content lookups rely on; SetParent with false keeps the local identity, so a child
		// of SetupGame ends up at world scale 0.01.
		GameObject o = new GameObject (name, typeof (RectTransform));
		if (parent != null)
		{
			o.transform.SetParent (parent, false);
		}
		foreach (Type t in comps)
		{
			o.AddComponent (t);
		}
		return o;
	}

	static Text TextObj (string name, Transform parent)
	{
		return Obj (name, parent, typeof (Text)).GetComponent<Text> ();
	}

	static Button ButtonObj (string name, Transform parent)
	{
		Button b = Obj (name, parent, typeof (Image), typeof (Button)).GetComponent<Button> ();
		// The button's target graphic is wired to its own Image, and a Text child named Text is
		// added.
		b.image = b.GetComponent<Image> ();
		TextObj ("Text", b.transform);
		return b;
	}

	/// <summary>
	/// Gives every unset public field of an engine type, on each component under root, a blank
	/// placeholder named after the field: a child with that component (a plain object is a Text
	/// where its name says so, else an Image), or a blank sprite. Fields of the game's own types are left to the hand wiring above.
	/// </summary>
	static void Fill (GameObject root)
	{
		// The true argument includes inactive objects, so prefabs under the inactive holder and
		// hidden end-round objects are filled too.
		foreach (MonoBehaviour c in root.GetComponentsInChildren<MonoBehaviour> (true))
		{
			// Components whose type shares GameObject's assembly are skipped, so only the game's
			// own scripts get their fields filled.
			if (c.GetType ().Assembly == typeof (GameObject).Assembly)
			{
				continue;
			}
			foreach (FieldInfo f in c.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance))
			{
				// A field that is already set is kept, and fields whose type comes from another
				// assembly, such as strings, numbers and the game's classes, are left alone.
				if (f.GetValue (c) as UnityEngine.Object != null || f.FieldType.Assembly != typeof (GameObject).Assembly)
				{
					continue;
				}
				if (f.FieldType == typeof (GameObject))
				{
					// A plain object gets a Text when the field name contains "Text",
					// case-sensitively: winText gets a Text, while textObj and p1s1Winbox get an
					// Image.
					f.SetValue (c, Obj (f.Name, c.transform, f.Name.Contains ("Text") ? typeof (Text) : typeof (Image)));
				}
				else if (f.FieldType == typeof (Sprite))
				{
					f.SetValue (c, Blank (f.Name));
				}
				else if (f.FieldType == typeof (Button))
				{
					f.SetValue (c, ButtonObj (f.Name, c.transform));
				}
				else if (f.FieldType == typeof (Transform) || f.FieldType == typeof (RectTransform))
				{
					// GetComponent with typeof(Transform) returns the object's RectTransform,
					// which fits either field type.
					f.SetValue (c, Obj (f.Name, c.transform).GetComponent (f.FieldType));
				}
				else if (f.FieldType == typeof (Image))
				{
					Image image = Obj (f.Name, c.transform, typeof (Image)).GetComponent<Image> ();
					// The blank sprite is named after the field, so Show prints image followed by
					// the field name.
					image.sprite = Blank (f.Name);
					f.SetValue (c, image);
				}
				else if (typeof (Component).IsAssignableFrom (f.FieldType))
				{
					// This is checked after Image and the other specific types, so those keep
					// their extra setup; engine types that are not components stay null.
					f.SetValue (c, Obj (f.Name, c.transform, f.FieldType).GetComponent (f.FieldType));
				}
			}
		}
	}

	static Sprite Blank (string name)
	{
		// Each call makes a fresh 128 by 128 texture, used whole with its pivot at the bottom-left
		// corner, so no two fields share a sprite.
		Sprite s = Sprite.Create (new Texture2D (128, 128), new Rect (0, 0, 128, 128), Vector2.zero);
		s.name = name;
		return s;
	}
}
