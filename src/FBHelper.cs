/*
 * Holds the signed-in player's profile, friends' names, pictures and the app's score list in
 * static fields, filled by asynchronous Graph API callbacks. A read-permission login reaches
 * LoginCallback, which requests the name, scores and friends, posts the local highest level and
 * passes the token to AWSManager. HandleName then loads the player's picture and registers the id.
 * Score and picture callbacks refill scoreList and picDict and call Notify so every attached
 * Subscriber can redraw. LogOut clears the cached lists and the credentials cache and also
 * notifies, so subscribers must cope with empty data.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

public class FBHelper {
    public static Texture2D profilePic;
	public static string name;
	public static string id;
	public static string score;
	/// <summary>
	/// One entry per scored user from ScoresCallback, each with the string keys "name", "id" and
	/// "score"; the whole list is rebuilt on each scores response.
	/// </summary>
	public static List<Dictionary<string,string>> scoreList = new List<Dictionary<string,string>>();
	/// <summary>
	/// Pictures keyed by user id; loading a picture again replaces the entry rather than adding a
	/// second one.
	/// </summary>
	public static Dictionary<string,Texture2D> picDict = new Dictionary<string, Texture2D>();
	public static List<Dictionary<string, string>> requestList = new List<Dictionary<string, string>>();
	public static Dictionary<string,System.DateTime> hintTimeDict = new Dictionary<string, System.DateTime>();

	/// <summary>
	/// Friend names keyed by id from GetFriends; the first name stored for an id is kept on later
	/// loads.
	/// </summary>
	public static Dictionary<string,string> nameDict = new Dictionary<string, string>();

	/// <summary>
	/// Becomes true when a friends response contains a data list, even an empty one.
	/// </summary>
	public static bool hasLoadedFriends = false;

	/// <summary>
	/// Receivers of Notify; Attach does not check for duplicates, so a subscriber attached twice is
	/// updated twice.
	/// </summary>
	private static List<Subscriber> subscribers = new List<Subscriber>();

	public static void Attach(Subscriber sub){
		subscribers.Add(sub);
	}

	public static void Detach(Subscriber sub){
		subscribers.Remove(sub);
	}


	/// <summary>
	/// Finds the player's entry in scoreList, caches its text in score, and raises the local
	/// highest level if the posted value is higher; e.g. a posted "12" with local level 9 sets
	/// level 12 and returns 12. Returns -1 when scores are not loaded, id is unset or the player
	/// has no entry; an unparsable score gives 0.
	/// </summary>
	public static int GetUserScore(){
		if (scoreList.Count>0 && id!=null) {
			foreach(Dictionary<string,string> s in scoreList){
				if(s["id"]==id){
					score = s["score"];
					int score_int;
					int.TryParse(score, out score_int);
					if(score_int> LevelController.GetHighesetLevel())
						LevelController.SetHighestLevel(score_int);
					return score_int;
				}
			}	
		}
		return -1 ;
	}

	private static void Notify(){
		foreach(Subscriber s in subscribers){
			s.UpdateSubscriber();
		}
	}

  
    public static void LogInRead()
    {
		// The friends permission is what lets GetFriends read the me/friends edge.
		List<string> perms = new List<string> { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, LoginCallback);
    }


	public static void LogInPublish(){
		Debug.Log ("Login Publish");
		// Requested in a separate call from the read permissions; its callback only records an
		// analytics event and reloads nothing.
		List<string> perms = new List<string>(){"publish_actions"};
		FB.LogInWithPublishPermissions(perms, LoginCallbackPub);
	}

    /// <summary>
    /// Clears cached profile data before the SDK logout, then clears the AWS credentials cache and
    /// notifies subscribers so views can reset.
    /// </summary>
    public static void LogOut()
    {
        name = string.Empty;
        profilePic = null;
        scoreList.Clear();
        picDict.Clear();
        nameDict.Clear();
        FB.LogOut();
        AWSManager.Instance.ClearCredentialsCache();
		Notify();
	}

    public static void GetName()
    {
		// Only id and first name are requested; HandleName stores them and continues the login
		// chain.
		FB.API("/me?fields=id,first_name", HttpMethod.GET, HandleName);
	}
	


	/// <summary>
	/// Returns null until a LoadProfilePic call for that id has stored a texture.
	/// </summary>
	public static Texture2D GetProfilePic(string id){
		if (picDict.ContainsKey (id)) {
			return picDict[id];
		}else{
			return null;
		}
	}

	public delegate void GetFriendsCallback();

	/// <summary>
	/// Inclusive on both ends: with scores 3, 5 and 8, the range 3..5 returns the first two ids. If
	/// a score fails to parse, the loop stops and only ids found before it are returned.
	/// </summary>
	public static List<string> GetIDsForScoreRange(int start,int end){
		List<string> result = new List<string> ();
		try{
			foreach(Dictionary<string,string> d in scoreList){
				int score = int.Parse(d["score"]);
				if(score>=start && score<=end)
					result.Add(d["id"]);
			}
		}catch{}
		
		return result;
	}

	/// <summary>
	/// Exact-match form of GetIDsForScoreRange, with the same early stop on an unparsable score.
	/// </summary>
	public static List<string> GetIDsForScore(int score){
		List<string> result = new List<string> ();
		
		try{
			foreach(Dictionary<string,string> d in scoreList){
				if(int.Parse(d["score"])==score)
					result.Add(d["id"]);
			}
		}catch{}

		return result;
	}

    public static void LoadScores()
    {
		if (FB.IsLoggedIn) {
			// Requests the app's scores with each user's data; ScoresCallback handles the reply
			// and replaces scoreList.
			FB.API("/YOUR_APP_ID/scores?fields=score,user.limit(30)", HttpMethod.GET, ScoresCallback);
		}
    }

    public static void SetScore(int newScore)
    {
		if (FB.IsLoggedIn) {
			int userScore = GetUserScore();
			// Posts only when newScore beats the player's known score, or when there is no loaded entry (-1).
			if(newScore<= userScore)
				return;
			Dictionary<string, string> formData = new Dictionary<string, string>();
			formData ["score"] = newScore.ToString ();
			FB.API ("/me/scores", HttpMethod.POST, (IGraphResult result) => {
				Debug.Log (result.RawResult);
			},
			formData);
		}
	
    }

    public static void GetFriends(GetFriendsCallback callback = null)
    {
        FB.API("me/friends/", HttpMethod.GET, (IGraphResult result) => {
            try
            {
                if (result.ResultDictionary.ContainsKey("data"))
                {
                    hasLoadedFriends = true;
                    List<object> datasets = (List<object>)result.ResultDictionary["data"];
                    foreach (object obj in datasets)
                    {
                        Dictionary<string, object> user = (Dictionary<string, object>)obj;
                        // This local name hides the static name field, so the player's own name is
                        // not overwritten here.
                        string name = (string)user["name"];
                        string id = (string)user["id"];
                        if (!nameDict.ContainsKey(id))
                            nameDict.Add(id, name);
                    }
                }
                // The callback runs after the names are stored, or when the response has no data;
                // a parsing exception skips it.
                if (callback!=null)
                    callback();
            }
            catch { }
        });
    }

    public static void FBAppInvite()
    {
        FB.Mobile.AppInvite(new System.Uri("https://fb.me/YOUR_APP_LINK_ID"),
                            new System.Uri("http://images.example/fbimages/facebook_invite.png"),
            (IAppInviteResult result) =>
            {
                Debug.Log(result.RawResult);
                // Counted in Unity Analytics only when the invite dialog was neither cancelled nor
                // failed.
                if (!result.Cancelled && result.Error == null)
                {
                    UnityEngine.Analytics.Analytics.CustomEvent("AppInvite");
                }
            });
    }

    public static void LoadProfilePic()
    {
		// Stores the texture under the access token's user id rather than the id field, so it is
		// available even before HandleName sets id.
		FB.API("/me/picture?type=square&height=128&width=128", HttpMethod.GET,
		    (IGraphResult result) =>
        {
            try
            {
				if(result.Texture!=null){
					Debug.Log ("!! -- my profile pic. userID = "+AccessToken.CurrentAccessToken.UserId+" id= "+id);
					profilePic = result.Texture;
					if(!picDict.ContainsKey(AccessToken.CurrentAccessToken.UserId))
						picDict.Add(AccessToken.CurrentAccessToken.UserId,result.Texture);
					else
						picDict[AccessToken.CurrentAccessToken.UserId] = result.Texture;

					Notify();
				}

            }
            catch
            {
                
            }
        });
    }

	public static void LoadProfilePic(string id){
		
		FB.API("/" + id+ "/picture?type=square&height=128&width=128", HttpMethod.GET,
		       (IGraphResult result) =>
		       {
			try
			{
				// Stores whatever texture comes back when no error is reported, overwriting an
				// older picture for the same id; each stored picture triggers Notify.
				if(result.Error==null){
					if(!picDict.ContainsKey(id))
						picDict.Add(id,result.Texture);
					else
						picDict[id] = result.Texture;

					Notify();
				}
				
			}
			catch
			{
				
			}
		});
	}

    private static void HandleProfilePic(IGraphResult result)
    {
        if (result.Error == null)
        {
            Debug.Log(result.RawResult);
        }
    }

    private static void HandleName(IGraphResult result)
    {
        // Both keys must be present before anything is stored; the player's picture is loaded
        // only after id has been assigned.
        if (result.ResultDictionary.ContainsKey("first_name")
            && result.ResultDictionary.ContainsKey("id"))
        {
			try{
            FBHelper.name = result.ResultDictionary["first_name"].ToString();
            FBHelper.id = result.ResultDictionary["id"].ToString();
				FBHelper.LoadProfilePic();

				AWSManager.Instance.AddIdAsync();
				Notify();
			}catch{
				Debug.Log("fail handle name");
			}
			
        }
    }

    private static void ScoresCallback(IGraphResult result)
    {
		// Cleared before parsing, so a failed response leaves the list empty.
		scoreList.Clear();
		Debug.Log (result.RawResult);
		try
		{
			if (result.ResultDictionary.ContainsKey("data"))
			{
				
				List<object> datasets = (List<object>)result.ResultDictionary["data"];
				foreach (object obj in datasets)
				{
					Dictionary<string, object> dataset = (Dictionary<string, object>)obj;
					Dictionary<string, object> user = (Dictionary<string, object>)dataset["user"];
					
					Dictionary<string,string> scoreEntry = new Dictionary<string, string>();
					Debug.Log(user["name"]+": "+dataset["score"]);
					scoreEntry.Add("name",user["name"].ToString());
					scoreEntry.Add("id",user["id"].ToString());
					scoreEntry.Add("score",dataset["score"].ToString());

					scoreList.Add(scoreEntry);
					

					// Each entry starts its own picture request, so Notify fires once below and
					// again as each picture arrives.
					LoadProfilePic(user["id"].ToString());
					
					

				}

				Notify();

				// Must run first because it assigns the score field that is parsed on the next
				// line.
				GetUserScore();
				LevelController.SetHighestLevel(int.Parse(score));
			}
		}
		catch
		{
		}

    }

	 static void LoginCallbackPub(ILoginResult result)
    {
	
		UnityEngine.Analytics.Analytics.CustomEvent("FBLoginPub");

    }

	 static void LoginCallback(ILoginResult result)
    {

        // The follow-up requests run only when the login succeeded; the saved flag records that
        // the player had signed in.
        if (FB.IsLoggedIn)
        {
			PlayerPrefs.SetInt("wasFBLoggedIn",1);

            FBHelper.GetName();
			FBHelper.LoadScores();
			// The requests above are asynchronous, so SetScore compares against scoreList as it
			// was before LoadScores answers.
			SetScore(LevelController.GetHighesetLevel());
            AccessToken token = AccessToken.CurrentAccessToken;
            Debug.Log(token.UserId);
            FBHelper.GetFriends();

			LoginController.justLoggedIn = true;

	
			AWSManager.Instance.AddFacebookTokenToCognito();
            // Print current access token's permissions
            foreach (string perm in token.Permissions)
            {
                Debug.Log(perm);
            }

            UnityEngine.Analytics.Analytics.CustomEvent("FBLogin");
		
        }
        else
        {
            Debug.Log("User cancelled login");
        }
    }
}
