/*
 * Marks a leaderboard row with the Facebook id of the friend it shows.
 */
using UnityEngine;

public class FBFriendPanel : MonoBehaviour {
	public string FBID;
}
