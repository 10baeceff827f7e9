/*
 * Prepares a head-to-head match. Start shows the player's own name, trophies and picture, parks
 * the friend picker offscreen at y -650, and builds one button per friend from
 * MultiplayerController's list, each wired to select that friend. Choosing a friend, or a pending
 * static rematchPlayer, hides the picker, stores the opponent in selectedPlayer and shows their
 * details. StartNewGame builds a MultiplayerMatch from the current user and that opponent, hands
 * it to MultiplayerController, sets multiplayer mode and loads the play scene after 2.5 seconds;
 * with no opponent chosen it opens the picker instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class SetupGameController : MonoBehaviour {

    public GameObject selectFriendObj;
    public GameObject friendButtonObj; //prefab
    public RectTransform friendScrollContent;

    public Text meText;
    public Image meImage;

    public GameObject themObj;
    public Text themText;
    public Image themImage;

    public GameObject addFriendButtonObj;

    public Text meTrophiesText;
    public Text player2TrophiesText;

    public GameObject helpText;

    public LoonyTunesPlayCam loonyCam;

    Player selectedPlayer;
    /// <summary>
    /// Set before this scene loads to preselect an opponent. Start consumes it and resets it to
    /// null, so it applies only once.
    /// </summary>
    public static Player rematchPlayer = null;

	// Use this for initialization
	void Start () {
        meText.text = FBHelper.name;
        meTrophiesText.text = MultiplayerController.GetInstance().Me.Trophies.ToString();

        if (FBHelper.profilePic != null)
        {
            // Cuts a 128 by 128 region from the bottom-left of the profile texture, with the
            // sprite pivot at 0,0.
            meImage.sprite = Sprite.Create(FBHelper.profilePic, new Rect(0, 0, 128, 128), new Vector2(0, 0));
        }

        // -650 is the hidden resting place; HideSelectFriends slides the picker back to this same
        // spot.
        selectFriendObj.GetComponent<RectTransform>().localPosition = new Vector3(0.0f, -650.0f, 0.0f);

        print("setup game num friends " + MultiplayerController.GetInstance().friends.Count);
        foreach (Player f in MultiplayerController.GetInstance().friends)
        {
            print("player name " + f.Name + " | player id" + f.FbId);
            GameObject newFriend = Instantiate(friendButtonObj);
            newFriend.transform.SetParent(friendScrollContent);
            // SetParent keeps the world scale by default, which can alter the local scale, so it
            // is reset to 1 here.
            newFriend.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            newFriend.GetComponent<FriendButton>().SetPlayer(f);
            AddListener(newFriend.GetComponent<Button>(), f);
        }

        if (rematchPlayer != null)
        {
            _friendButtonHelper(rematchPlayer);
            rematchPlayer = null;
        }
    }
    private void AddListener (Button b, Player p)
    {
        // The listener closes over the player passed in, so clicking this button selects that
        // friend.
        b.onClick.AddListener(() => FriendButtonClick(p));
    }

    /// <summary>
    /// Shared by button clicks and the rematch path; only the click path plays a sound.
    /// </summary>
    private void _friendButtonHelper(Player player)
    {
        HideSelectFriends();
        selectedPlayer = player;
        addFriendButtonObj.SetActive(false);
        themObj.SetActive(true);
        themText.text = player.Name;
        player2TrophiesText.text = player.Trophies.ToString();
        if (player.ProfilePicture != null)
        {
            themImage.sprite = player.ProfilePicture;
        }
    }

    private void FriendButtonClick(Player player)
    {
        UISoundManager.GetInstance().playClick();
        _friendButtonHelper(player);
    }

    public void ShowSelectFriends()
    {
        UISoundManager.GetInstance().playClick();
        // Stopping running coroutines first keeps a show slide and a hide slide from fighting over
        // the same position.
        StopAllCoroutines();
        StartCoroutine(MoveTo(selectFriendObj, new Vector3(0.0f, 0.0f, 0.0f)));
    }

    public void Invite()
    {
        UISoundManager.GetInstance().playClick();
        FBHelper.FBAppInvite();
    }

    public void HideSelectFriends()
    {
        StopAllCoroutines();
        StartCoroutine(MoveTo(selectFriendObj, new Vector3(0.0f, -650.0f, 0.0f)));
    }

    /// <summary>
    /// Each frame it closes a fraction of the remaining gap, scaled by frame time. Once within
    /// 0.015 units it snaps exactly onto pos, so the loop always ends on the target.
    /// </summary>
    IEnumerator MoveTo (GameObject obj, Vector3 pos)
    {
        while ((obj.GetComponent<RectTransform>().localPosition - pos).magnitude > 0.015)
        {
            Debug.Log("pos:");
            Debug.Log(pos);
            Debug.Log("local:");
            Debug.Log(obj.GetComponent<RectTransform>().localPosition);
            obj.GetComponent<RectTransform>().Translate((obj.GetComponent<RectTransform>().localPosition - pos) * -0.1f * Time.deltaTime);
            
            yield return null;
        }
        obj.GetComponent<RectTransform>().localPosition = pos;
    }

    /// <summary>
    /// Requires selectedPlayer to be set. Rounds are built from one word string supplied by Words,
    /// and play starts at round 0.
    /// </summary>
    MultiplayerMatch CreateNewMatch()
    {
        MultiplayerMatch m = new MultiplayerMatch();
        m.player1Id = AWSManager.Instance.UserID;
        m.player2Id = selectedPlayer.CogId;
        string words = Words.GetMultiplayerWords();
        m.AddRounds(words);
        m.roundNum = 0;

        return m;
    }

    public void StartNewGame()
    {
        UISoundManager.GetInstance().playClick();
        if (selectedPlayer != null)
        {
            MultiplayerMatch m = CreateNewMatch();
            MultiplayerController.GetInstance().SetMatch(m);
            GameManager.isMultiplayer = true;

            // Help text and the camera expansion play during the 2.5 second wait before the scene
            // switch.
            helpText.SetActive(true);
            loonyCam.Expand();

            // Invoke looks the method up by its name string, so renaming DelayedLoadPlay would
            // stop the scene from loading with no compile error.
            Invoke("DelayedLoadPlay", 2.5f);
        }
        else
        {
            ShowSelectFriends();
        }
    }
    
    public void DelayedLoadPlay()
    {
        SceneManager.LoadScene("PlayScene");
    }

	public void Back() {
        UISoundManager.GetInstance().playClick();
        SceneManager.LoadScene("MultiplayerMenu");
	}

	// Update is called once per frame
	void Update () {
		
	}
}
