/*
 * A level-select button that styles itself from a Level's unlocked and completed flags and shows
 * up to two profile pictures of players who have reached that level. It registers with FBHelper
 * while alive and unregisters on destroy. UpdateSubscriber does nothing, so the pictures are set
 * only when SetLevel runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelButton : MonoBehaviour, Subscriber
{
    public GameObject icon;
    public GameObject nameText;
    public GameObject circle;
    
    public Text numText;
    public Sprite checkImg;
    public Button button;
    public GameObject bkground;

    public GameObject profilePicMask1;
    public GameObject profilePicMask2;

    public Image profilePic;
    public Image profilePic2;


    Level level;

    public void UpdateSubscriber()
    {

    }

    void Start()
    {
        FBHelper.Attach(this);
    }

    void OnDestroy()
    {
        FBHelper.Detach(this);
    }


    public void SetName(string s)
    {
        nameText.GetComponent<Text>().text = s;
    }

    public void SetLevel(Level l)
    {
        level = l;
        nameText.transform.localScale = new Vector2(1, 1);

        // There are three looks: unlocked and completed shows the check icon, unlocked but not
        // completed gets a tinted background, and locked is faded, hides the icon and shows the
        // overall level number instead.
        if(level.unlocked)
        {
            numText.text = string.Empty;
            if(level.IsCompleted())
            {
                icon.GetComponent<Image>().sprite = checkImg;
            } else
            {
                Color color = new Color(.75f, .88f, .82f);
                bkground.GetComponent<Image>().color = color;
            }
        } else
        {
            Color color = new Color(1, 1, 1, .4f);
            bkground.GetComponent<Image>().color = color;
            icon.GetComponent<Image>().enabled = false;
            icon.SetActive(false);
            numText.text = level.overallNum.ToString();
            nameText.GetComponent<Text>().color = new Color(0, 0, 0, .3f);
        }

        UpdateProfilPic();
    }

    void UpdateProfilPic()
    {
        // The IDs at this level, minus the player's own, which is removed once if present.
        List<string> ids = FBHelper.GetIDsForScore(level.overallNum);
        string playerID = string.Empty;
        foreach(string id in ids)
        {
            if(id == FBHelper.id)
            {
                playerID = id;
                break;
            }
        }

        if(playerID != string.Empty)
        {
            ids.Remove(playerID);
        }

        Texture2D profilePicTex = null;
        Texture2D profilePicTex2 = null;

        // On the player's highest level, the first slot shows the player, using the Facebook
        // picture or else the sprite already on the image. Otherwise it takes the first friend and
        // drops them from the list. So with friends A and B here on the player's level, the slots
        // show the player and A.
        if(LevelController.highestLevel == level.overallNum)
        {
            if(FBHelper.profilePic != null)
            {
                profilePicTex = FBHelper.profilePic;
            } else
            {
                profilePicTex = profilePic.sprite.texture;
            }
            
        } else if(ids.Count > 0)
        {
            profilePicTex = FBHelper.GetProfilePic(ids[0]);
            ids.RemoveAt(0);
        }

        if(ids.Count > 0)
        {
            profilePicTex2 = FBHelper.GetProfilePic(ids[0]);
        }

        if(profilePicTex != null)
        {
            // Cuts a 128×128 area from the texture's lower-left corner with a bottom-left pivot;
            // an empty slot hides both its image and its mask.
            profilePic.sprite = Sprite.Create(profilePicTex, new Rect(0, 0, 128, 128), new Vector2(0, 0));
            profilePic.enabled = true;
        } else
        {
            profilePic.enabled = false;
            profilePicMask1.gameObject.SetActive(false);
        }

        if(profilePicTex2 != null)
        {
            profilePic2.sprite = Sprite.Create(profilePicTex2, new Rect(0, 0, 128, 128), new Vector2(0, 0));
            profilePic2.enabled = true;
        } else
        {
            profilePic2.enabled = false;
            profilePicMask2.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update ()
    {
	
	}
}
