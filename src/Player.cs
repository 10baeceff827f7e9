/*
 * A multiplayer participant: the signed-in player or a friend, known by Facebook id and Cognito
 * id. The picture is the Facebook picture FBHelper has loaded for that id, or null until it has.
 */
using UnityEngine;

public class Player {
	public string Name;
	public string FbId;
	public string CogId;
	public int Trophies;

	public Sprite ProfilePicture {
		get {
			Texture2D tex = FbId == null ? null : FBHelper.GetProfilePic (FbId);
			if (tex == null)
				return null;
			return Sprite.Create (tex, new Rect (0, 0, 128, 128), new Vector2 (0, 0));
		}
	}
}
