/*
 * One entry of the friend picker: SetPlayer shows the friend's name and, once loaded, picture.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendButton : MonoBehaviour {

	public Text nameText;
	public Image profileImg;

	public void SetPlayer(Player p)
	{
		nameText.text = p.Name;
		Sprite pic = p.ProfilePicture;
		if (pic != null) {
			profileImg.sprite = pic;
		}
	}
}
