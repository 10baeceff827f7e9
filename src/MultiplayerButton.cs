/*
 * Fills a match-list button from a MultiplayerMatch. It shows the opponent's name, a status
 * subtitle when the match is this player's turn or is history, and the opponent's profile picture
 * when MultiplayerController has one.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerButton : MonoBehaviour
{

	public Image profileImg;
	public Text playersText;
	public MultiplayerMatch match;
	public Text subtitleText;

	// Use this for initialization
	void Start ()
	{
	
	}

	public void SetupButton (MultiplayerMatch match)
	{
		this.match = match;
		if (subtitleText != null) {
			subtitleText.text = string.Empty;
		}

		Player otherPlayer = MultiplayerController.GetInstance ().GetPlayer (match.GetOtherID ());

		if (match.IsPlayer1 ()) {
			playersText.text = "vs " + match.player2Name;

		} else {
			playersText.text = "vs " + match.player1Name;
			
		}

		if (match.IsMyTurn () && subtitleText != null && !match.isHistory) {
			
			// Round 1 offers the invite; rounds 2 and 3 both read "Play Round 2", and any later
			// round reads "Play Round 3".
			if (match.roundNum == 1) {
				subtitleText.text = "View Game Invite";
			}
			else if (match.roundNum == 2 || match.roundNum == 3) {
				subtitleText.text = "Play Round 2";
			}
			else {
				subtitleText.text = "Play Round 3";
			}

			

		} else if (subtitleText != null && match.isHistory)
		{
			subtitleText.text = "View Match Details";
		}
			
		

		// Without a loaded picture the image keeps the sprite it already has.
		if (otherPlayer != null && otherPlayer.ProfilePicture != null) {
			profileImg.sprite = otherPlayer.ProfilePicture;
		}
	}

	// Update is called once per frame
	void Update ()
	{
	
	}
}
