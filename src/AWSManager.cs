/*
 * Connects the game to its AWS back end: one Cognito identity, shared by lazily created Lambda,
 * SNS, DynamoDB and sync clients, authenticates every Lambda and SNS call, and most game actions
 * are Lambda functions invoked with a small JSON payload built by a JsonWriter. Most request
 * methods send that payload asynchronously and report through a callback whose error is the
 * transport exception message, the function error, or null with the decoded payload. Start-up runs
 * through Awake, which registers the singleton, and then AddFacebookTokenToCognito, which links
 * the Facebook token, caches the identity id, registers the device for push, fetches matches and
 * triggers a settings download. Results other screens need, such as friends and matches, are
 * written into MultiplayerController before the caller is notified, and the Do wrappers add a
 * retry prompt when the network is lost.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.MobileAnalytics;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using Amazon.CognitoSync.SyncManager;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Amazon.SimpleNotificationService;
using Amazon.SimpleNotificationService.Model;

using ThirdParty.Json.LitJson;

using Facebook.Unity;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
using Stores;

/// <summary>
/// Kept as a single persistent scene object that other code reaches through the static Instance
/// property.
/// </summary>
public class AWSManager : MonoBehaviour
{
    // CognitoAWSCredentials - Enter your pool id here. You can get this from the Cognito Console
    //   https://console.aws.amazon.com/cognito/home
    private const string CognitoIdentityPoolId = "YOUR_COGNITO_IDENTITY_POOL_ID";

    // MobileAnalytics - Enter your appId here. Can be found on the AWS cloud formation template
    private const string MobileAnaylticsAppId = "YOUR_MOBILE_ANALYTICS_APP_ID";

    // SNS - In order to enable GCM, enter your Android Platform Application ARN below.
    // Created From:
    //   http://docs.aws.amazon.com/sns/latest/dg/mobile-push-send-register.html
    private const string AndroidPlatformApplicationArn = "YOUR_ANDROID_PLATFORM_APPLICATION_ARN";
    // Also needed if using GCM - Enter your Google Console Project Number below.
    // This is the multicast GCM Code, can be found on top of the Firebase Console
    //   https://console.firebase.google.com/project/<project_name>/settings/cloudmessaging
    private const string GoogleConsoleProjectId = "YOUR_GOOGLE_CONSOLE_PROJECT_ID";

    // SNS - In order to enable APNS, enter your iOS Platform Application ARN below.
    // Created From:
    //   http://docs.aws.amazon.com/sns/latest/dg/mobile-push-send-register.html
    private const string IOSPlatformApplicationArn = "YOUR_IOS_PLATFORM_APPLICATION_ARN";

    // Account Linking - Set Lambda function names for saving and loading
    private const string NewMatchLambdaFunctionName = "minicrosswordgenius-createNewMatch-mobilehub-421083283";
    /// <summary>
    /// Function names are passed as-is to each InvokeRequest; these two are used by NewMatchAsync
    /// and GetMatchesAsync, while the other calls give their function names inline.
    /// </summary>
    private const string GetMatchesLambdaFunctionName = "minicrosswordgenius-getMatches-mobilehub-421083283";

    private const string PlayersDatasetName = "KnownPlayers";
    private const string MatchesDatasetName = "Matches";

    // Datasets
    private const string FriendIdPropertyName = "friendId";
    /// <summary>
    /// JSON property names for the requester and opponent ids in the new-match payload.
    /// </summary>
    private const string RequesterIdPropertyName = "player1Id";
    private const string OpponentIdPropertyName = "player2Id";

    // Cognito and service clients
    private CognitoAWSCredentials _credentials;
    /// <summary>
    /// Filled on first access to AnalyticsManager, which Awake forces so a session exists from
    /// start-up.
    /// </summary>
    private MobileAnalyticsManager _analyticsManager;
    private CognitoSyncManager _cognitoSyncManager;

    // DynamoDB
    private IAmazonDynamoDB _ddbClient;
    private DynamoDBContext _ddbContext;

    // Lambda
    private IAmazonLambda _lambdaClient;

    // Push notifications
    private IAmazonSimpleNotificationService _snsClient;
    private string deviceToken;
    private int count;
    /// <summary>
    /// Holds the SNS endpoint ARN once RegisterDeviceAsync succeeds; until then it is empty, and
    /// AddIdAsync sends whatever it currently holds.
    /// </summary>
    private String SNSEndpointARN = string.Empty;

    // Error
    public delegate void IdentityRegisterCallback(string error);
    /// <summary>
    /// Static flag set to true only after an SNS endpoint has been created; nothing in this class
    /// sets it back to false.
    /// </summary>
    public static bool arnIsReady = false;

    // Region
    private static readonly RegionEndpoint _cognitoRegion = RegionEndpoint.USEast1;

    private static readonly RegionEndpoint _mobileAnalyticsRegion = RegionEndpoint.USEast1;
    private static readonly RegionEndpoint _dynamoDBRegion = RegionEndpoint.USEast1;
    private static readonly RegionEndpoint _lambdaRegion = RegionEndpoint.USEast1;

    private static readonly RegionEndpoint _snsRegion = RegionEndpoint.USEast1;

    /// <summary>
    /// Each region field is fixed to USEast1, so these properties fall back to
    /// AWSConfigs.RegionEndpoint only if a field were null.
    /// </summary>
    private RegionEndpoint CognitoRegion
    {
        get { return _cognitoRegion ?? AWSConfigs.RegionEndpoint; }
    }

    private RegionEndpoint MobileAnalyticsRegion
    {
        get { return _mobileAnalyticsRegion ?? AWSConfigs.RegionEndpoint; }
    }
    private RegionEndpoint DynamoDBRegion
    {
        get { return _dynamoDBRegion ?? AWSConfigs.RegionEndpoint; }
    }
    private RegionEndpoint LambdaRegion
    {
        get { return _lambdaRegion ?? AWSConfigs.RegionEndpoint; }
    }
    private RegionEndpoint SNSRegion
    {
        get { return _snsRegion ?? AWSConfigs.RegionEndpoint; }
    }

    /// <summary>
    /// Created once and shared: every client below is built from this object, so the Facebook login
    /// added and the identity id cached in AddFacebookTokenToCognito apply to all of them.
    /// </summary>
    private CognitoAWSCredentials Credentials
    {
        get
        {
            if (_credentials == null)
            {
                _credentials = new CognitoAWSCredentials(CognitoIdentityPoolId, CognitoRegion);
            }

            return _credentials;
        }
    }
    /// <summary>
    /// Unlike the other clients, this uses its own credentials with a separate pool id and a fixed
    /// USEast1 region, not Credentials or MobileAnalyticsRegion.
    /// </summary>
    public MobileAnalyticsManager AnalyticsManager
    {
        get
        {
            if(_analyticsManager == null)
            {
                print("create analytics session");
                _analyticsManager = MobileAnalyticsManager.GetOrCreateInstance(
                                                            MobileAnaylticsAppId,
                                                            new CognitoAWSCredentials("YOUR_ANALYTICS_COGNITO_IDENTITY_POOL_ID", RegionEndpoint.USEast1),
                                                            RegionEndpoint.USEast1);
            }
            return _analyticsManager;
        }
    }
    /// <summary>
    /// The sync, DynamoDB, Lambda and SNS clients follow one pattern: built on first access from
    /// the shared Credentials and the service's region, then reused for the life of this object.
    /// </summary>
    private CognitoSyncManager CognitoSyncManager
    {
        get
        {
            if (_cognitoSyncManager == null)
            {
                _cognitoSyncManager = new CognitoSyncManager(Credentials, new Amazon.CognitoSync.AmazonCognitoSyncConfig { RegionEndpoint = CognitoRegion });
            }

            return _cognitoSyncManager;
        }
    }

    private IAmazonDynamoDB DynamoDBClient
    {
        get
        {
            if (_ddbClient == null)
            {
                _ddbClient = new AmazonDynamoDBClient(Credentials, DynamoDBRegion);
            }

            return _ddbClient;
        }
    }

    private DynamoDBContext DynamoDBContext
    {
        get
        {
            if (_ddbContext == null)
            {
                _ddbContext = new DynamoDBContext(DynamoDBClient);
            }

            return _ddbContext;
        }
    }

    /// <summary>
    /// Every Lambda invocation in this class goes through this single client.
    /// </summary>
    private IAmazonLambda LambdaClient
    {
        get
        {
            if (_lambdaClient == null)
            {
                _lambdaClient = new AmazonLambdaClient(Credentials, LambdaRegion);
            }

            return _lambdaClient;
        }
    }

    /// <summary>
    /// Used only by RegisterDeviceAsync to create the device's platform endpoint.
    /// </summary>
    private IAmazonSimpleNotificationService SNSClient
    {
        get
        {
            if (_snsClient == null)
            {
                _snsClient = new AmazonSimpleNotificationServiceClient(Credentials, SNSRegion);
            }

            return _snsClient;
        }
    }

    /// <summary>
    /// Assigned in Awake; the retry closures and the round-advance payloads read through it, so it
    /// must be set before they run, and a second AWSManager waking would replace it.
    /// </summary>
    public static AWSManager Instance
    {
        get; private set;
    }
    
    /// <summary>
    /// Runs before any request method can be used: registers the singleton, keeps this object
    /// across scene loads, attaches the SDK's Unity support and creates the analytics session
    /// eagerly.
    /// </summary>
    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
        // Must run before any client call; it attaches to the same object that DontDestroyOnLoad
        // keeps alive across scenes.
        UnityInitializer.AttachToGameObject(this.gameObject);

        // Reading the property is what creates the session; the getter has already stored it, so
        // the assignment changes nothing.
        _analyticsManager = AnalyticsManager;
    }

    /// <summary>
    /// Builds the retry action given to NetworkController: the closure captures the same match and
    /// callback and replays DoNewMatch through Instance, so the replay gets the same network check
    /// again.
    /// </summary>
    private Action CreateNewMatchAction(MultiplayerMatch match, NewMatchResponseCallback callback)
    {
        return () => { AWSManager.Instance.DoNewMatch (match, callback); };
    }
    private Action CreateGetMatchesAction(GetMatchesResponseCallback callback)
    {
        return () => { AWSManager.Instance.DoGetMatches (callback); };
    }

    /// <summary>
    /// The three round-advance retry builders differ only in which DoAdvanceRounds method they
    /// replay.
    /// </summary>
    private Action CreateAdvanceRounds1Action(MultiplayerMatch match, AdvanceRoundsCallback callback)
    {
        return () => { AWSManager.Instance.DoAdvanceRounds1(match, callback); };
    }

    private Action CreateAdvanceRounds2Action(MultiplayerMatch match, AdvanceRoundsCallback callback)
    {
        return () => { AWSManager.Instance.DoAdvanceRounds2(match, callback); };
    }

    private Action CreateAdvanceRounds3Action(MultiplayerMatch match, AdvanceRoundsCallback callback)
    {
        return () => { AWSManager.Instance.DoAdvanceRounds3(match, callback); };
    }

    /// <summary>
    /// Wraps NewMatchAsync: only the exact error text "Network Unavailable" puts a replay of this
    /// call on the network prompt, and the callback is still invoked with that error right away, so
    /// if the replay runs the same callback is invoked again for that request.
    /// </summary>
    public void DoNewMatch(MultiplayerMatch match, NewMatchResponseCallback callback)
    {
        NewMatchAsync(match, (string error, string matchId) => {
            if(error != null && error == "Network Unavailable")
            {
                NetworkController.Instance.Show(CreateNewMatchAction(match, callback));
            }
            callback(error, matchId);
        });
    }

    /// <summary>
    /// Same wrapper for GetMatchesAsync; any other error, or success, goes straight to the
    /// callback.
    /// </summary>
    public void DoGetMatches(GetMatchesResponseCallback callback)
    {
        GetMatchesAsync((string error, List<MultiplayerMatch> matches) => {
            if(error != null && error == "Network Unavailable")
            {
                NetworkController.Instance.Show(CreateGetMatchesAction(callback));
            }
            callback(error, matches);
        });
    }

    /// <summary>
    /// The round wrappers share the pattern: on "Network Unavailable" a replay of the same round
    /// call is put on the prompt, then the error is reported to the callback.
    /// </summary>
    public void DoAdvanceRounds1(MultiplayerMatch match, AdvanceRoundsCallback callback)
    {
        AdvanceRounds1Async(match, (string error) => {
            if(error != null && error == "Network Unavailable")
            {
                NetworkController.Instance.Show(CreateAdvanceRounds1Action(match, callback));
            }
            callback(error);
        });

    }

    public void DoAdvanceRounds2(MultiplayerMatch match, AdvanceRoundsCallback callback)
    {
        AdvanceRounds2Async(match, (string error) => {
            if(error != null && error == "Network Unavailable")
            {
                NetworkController.Instance.Show(CreateAdvanceRounds2Action(match, callback));
            }  
            callback(error);
        });
    }

    public void DoAdvanceRounds3(MultiplayerMatch match, AdvanceRoundsCallback callback)
    {
        AdvanceRounds3Async(match, (string error) => {
            if(error != null && error == "Network Unavailable")
            {
                NetworkController.Instance.Show(CreateAdvanceRounds3Action(match, callback));
            }  
            callback(error);
        });
    }

    // Lambda commands
    //

    public delegate void NewMatchResponseCallback(string error, string matchId);

    /// <summary>
    /// Builds the new-match request and invokes the function with RequestResponse, so the reply
    /// carries the function's return value, the new match id; the requester id is the cached
    /// Cognito identity, while the two names are looked up by the match's player1Id and player2Id,
    /// and the score sent is player1Score1.
    /// </summary>
    public void NewMatchAsync(MultiplayerMatch match, NewMatchResponseCallback callback)
    {   
        print("words for match: " + match.puzzleWords);
        StringBuilder sb = new StringBuilder();
        JsonWriter jw = new JsonWriter(sb);
        jw.WriteObjectStart();
        jw.WritePropertyName (RequesterIdPropertyName);
        // Read from the cache, so an identity must have been cached first, as
        // AddFacebookTokenToCognito does; whatever is cached is sent as is.
        jw.Write (Credentials.GetCachedIdentityId ());
        jw.WritePropertyName (OpponentIdPropertyName);
        jw.Write (match.player2Id);
        jw.WritePropertyName ("words");
        jw.Write (match.puzzleWords);
        jw.WritePropertyName ("score");
        jw.Write (match.player1Score1);
        jw.WritePropertyName ("player1Name");
        jw.Write (MultiplayerController.GetInstance().GetPlayer(match.player1Id).Name);
        jw.WritePropertyName ("player2Name");
        jw.Write (MultiplayerController.GetInstance().GetPlayer(match.player2Id).Name);
        jw.WritePropertyName ("multiplayerDifficulty");
        // The difficulty values come from ServerSettings, so they reflect whatever settings it
        // last loaded.
        jw.Write (ServerSettings.GetInstance().MultiplayerDifficulty);
        jw.WritePropertyName ("multiplayerDifficultyTiers");
        jw.Write (ServerSettings.GetInstance().MultiplayerDifficultyTiers);
        jw.WritePropertyName ("rubberBandStartHints");
        jw.Write (ServerSettings.GetInstance().RubberBandStartHints);
        jw.WriteObjectEnd ();
        print("out payload: " + sb.ToString());

        // The response lambda maps the outcome to the callback as (exception message, null),
        // (function error, null) or (null, match id).
        LambdaClient.InvokeAsync(new InvokeRequest()
            {
                FunctionName = NewMatchLambdaFunctionName,
                Payload = sb.ToString(),
                InvocationType = InvocationType.RequestResponse
            },
            (responseObject) =>
            {
                // An exception means the call itself failed; its message is the error text the Do
                // wrappers compare with "Network Unavailable".
                if (responseObject.Exception != null)
                {
                    print(responseObject.Exception.Message);
                    callback (responseObject.Exception.Message, null);
                }
                else if(!String.IsNullOrEmpty(responseObject.Response.FunctionError))
                {
                    // A non-empty FunctionError means the function ran but failed, and that string
                    // becomes the error.
                    print(responseObject.Response.FunctionError);
                    callback (responseObject.Response.FunctionError, null);
                }
                else
                {
                    // The function returns a JSON string, so the surrounding quotes are trimmed: a
                    // body of "abc123" in quotes becomes abc123. Trim removes quote characters
                    // only at the two ends.
                    print(Encoding.UTF8.GetString(responseObject.Response.Payload.ToArray()).Trim(new char[] { '"' }));
                    callback (null, Encoding.UTF8.GetString(responseObject.Response.Payload.ToArray()).Trim(new char[] { '"' }));
                }
            },
            null);
    }

    /// <summary>
    /// Sends the Facebook user id and the SNS endpoint ARN together in one payload; the result is
    /// only logged and there is no callback, so failures are not reported to callers.
    /// RegisterDeviceAsync calls it once the endpoint exists and Facebook is logged in.
    /// </summary>
    public void AddIdAsync()
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter jw = new JsonWriter(sb);
        jw.WriteObjectStart();
        jw.WritePropertyName ("fbId");
        // Requires a current Facebook access token; RegisterDeviceAsync checks FB.IsLoggedIn
        // before calling.
        jw.Write (Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
        jw.WritePropertyName ("arn");
        jw.Write (SNSEndpointARN);
        jw.WriteObjectEnd ();

        print("arn: " + SNSEndpointARN);
        print("invoke adID");
        LambdaClient.InvokeAsync(new InvokeRequest()
            {
                FunctionName = "minicrosswordgenius-addId-mobilehub-421083283",
                Payload = sb.ToString(),
                InvocationType = InvocationType.RequestResponse
            },
            (responseObject) =>
            {
                if (responseObject.Exception != null)
                {
                    print("exception message" + responseObject.Exception.Message);
                }
                else if(!String.IsNullOrEmpty(responseObject.Response.FunctionError))
                {
                    print("function error" + responseObject.Response.FunctionError);
                }
                else
                {
                    string payloadString = Encoding.UTF8.GetString(responseObject.Response.Payload.ToArray()).Trim(new char[] { '"' });
                    print("add fb id payloadString: " + payloadString);
                }
            },
            null);
    }

    public delegate void GetFriendsCognitoIdsCallback(string error, List<Player> players);
    
    /// <summary>
    /// Asks the get-id function to match each Facebook friend id in FBHelper.nameDict to a Cognito
    /// id and trophy count, stores the resulting players in MultiplayerController.friends and then
    /// hands the same list to the callback.
    /// </summary>
    public void GetFriendsCognitoIdsAsync(GetFriendsCognitoIdsCallback callback)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter jw = new JsonWriter(sb);
        jw.WriteObjectStart ();
        // Each key gets an indexed property: friends a, b and c produce
        // {"FbId0":"a","FbId1":"b","FbId2":"c"}, and an empty dictionary produces {}.
        List<string> keys = new List<string>(FBHelper.nameDict.Keys);
        int friendIndex = 0;
        foreach (string key in keys) {
            jw.WritePropertyName ("FbId" + friendIndex);
            jw.Write (key);
            friendIndex++;
        }
        jw.WriteObjectEnd ();

        LambdaClient.InvokeAsync(new InvokeRequest()
            {
                FunctionName = "minicrosswordgenius-getCogId-mobilehub-421083283",
                Payload = sb.ToString(),
                InvocationType = InvocationType.RequestResponse
            },
            (responseObject) =>
            {
                if (responseObject.Exception != null)
                {
                    callback (responseObject.Exception.Message, null);
                }
                else if(!String.IsNullOrEmpty(responseObject.Response.FunctionError))
                {
                    callback (responseObject.Response.FunctionError, null);
                }
                else
                {
                    // Parsing is wrapped so a malformed payload becomes the GetFriendsError error
                    // instead of an exception inside the SDK callback.
                    List<Player> players = new List<Player> ();
                    try{
                        string payloadString = Encoding.UTF8.GetString(responseObject.Response.Payload.ToArray()).Trim(new char[] { '"' });
                        print("payloadString: " + payloadString);
                        JSONNode rootNode = JSON.Parse (payloadString);
                        for (int i = 0; i < rootNode ["data"].Count; i++) {
                            string cid = rootNode ["data"] [i] ["cogId"].Value;
                            string fid = rootNode ["data"] [i] ["fbId"].Value;
                            int trophies = rootNode ["data"] [i] ["trophies"].AsInt;
                            print ("cogid,fbid: " + cid + " " + fid + " " + trophies);
                            Player player = new Player ();
                            player.CogId = cid;
                            player.FbId = fid;
                            player.Trophies = trophies;
                            // The display name comes from the local Facebook dictionary; if the
                            // returned fbId is not a key there, Name keeps Player's default.
                            if (FBHelper.nameDict.ContainsKey (fid)) {
                                player.Name = FBHelper.nameDict [fid];
                            }
                            players.Add (player);
                        }
                        print("num friends " + players.Count);
                        // Stored before the callback so code reacting to it can already read the
                        // controller's friends list.
                        MultiplayerController.GetInstance().friends = players;
                    }catch{
                        String eventName = "Error";
                        var dictionary = new Dictionary<string, System.Object>();
                        dictionary.Add("Message", "GetFriendsError");
                        Analytics.CustomEvent(eventName, dictionary);
                        callback("GetFriendsError", null);
                        return;
                    }
                    callback(null, players);
                }
            },
            null);
    }

    public delegate void GetMatchesResponseCallback(string error, List<MultiplayerMatch> matches);

    /// <summary>
    /// Fetches the matches for the cached identity, stores them in MultiplayerController.Matches
    /// and returns them; the callback may be null, as when AddFacebookTokenToCognito fetches only
    /// to fill the controller, so every call to it is guarded.
    /// </summary>
    public void GetMatchesAsync(GetMatchesResponseCallback callback)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter jw = new JsonWriter(sb);
        jw.WriteObjectStart();
        jw.WritePropertyName ("playerId");
        // Uses the cached id; AddFacebookTokenToCognito calls this only after CacheIdentityId has
        // run.
        jw.Write (Credentials.GetCachedIdentityId ());
        jw.WriteObjectEnd ();

        LambdaClient.InvokeAsync(new InvokeRequest()
            {
                FunctionName = GetMatchesLambdaFunctionName,
                Payload = sb.ToString(),
                InvocationType = InvocationType.RequestResponse
            },
            (responseObject) =>
            {
                if (responseObject.Exception != null)
                {
                    if (callback != null)
                        callback (responseObject.Exception.Message, null);
                }
                else if(!String.IsNullOrEmpty(responseObject.Response.FunctionError))
                {
                    if (callback != null)
                        callback (responseObject.Response.FunctionError, null);
                }
                else
                {
                    // The trimmed payload is logged and passed whole to CreateMatches.
                    string payloadString = Encoding.UTF8.GetString(responseObject.Response.Payload.ToArray()).Trim(new char[] { '"' });
                    print("payloadString: " + payloadString);
                    List<MultiplayerMatch> matches = new List<MultiplayerMatch> ();
                    try{
                        // If CreateMatches throws, a GetMatchesError event is logged, the callback
                        // gets that text and Matches keeps its previous value.
                        matches = MultiplayerMatch.CreateMatches(payloadString);
                    }catch{
                        String eventName = "Error";
                        var dictionary = new Dictionary<string, System.Object>();
                        dictionary.Add("Message", "GetMatchesError");
                        Analytics.CustomEvent(eventName, dictionary);
                        if (callback != null)
                            callback("GetMatchesError", null);
                        return;
                    }
                    print("num matches: " + matches.Count);
                    // Matches is replaced only after a successful parse and before the callback
                    // runs.
                    MultiplayerController.GetInstance().Matches = matches;
                    if (callback != null)
                        callback(null, matches);
                }
            },
            null);
    }

    public delegate void AdvanceRoundsCallback(string error);

    /// <summary>
    /// Submits this player's round-one score for the match and reports only success or an error;
    /// the reply payload is logged, not parsed.
    /// </summary>
    public void AdvanceRounds1Async(MultiplayerMatch match, AdvanceRoundsCallback callback)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter jw = new JsonWriter(sb);
        jw.WriteObjectStart();
        jw.WritePropertyName ("matchId");
        jw.Write (match.matchID);
        jw.WritePropertyName ("playerId");
        // UserID returns the cached id as it is now; when that is empty it starts a fetch, but
        // this payload still carries the empty value.
        jw.Write (AWSManager.Instance.UserID);
        jw.WritePropertyName ("score");
        jw.Write (match.GetMyScoreRound1());
        jw.WriteObjectEnd ();

        LambdaClient.InvokeAsync(new InvokeRequest()
            {
                FunctionName = "minicrosswordgenius-advanceRound1to2-mobilehub-421083283",
                Payload = sb.ToString(),
                InvocationType = InvocationType.RequestResponse
            },
            (responseObject) =>
            {
                if (responseObject.Exception != null)
                {
                    callback (responseObject.Exception.Message);
                }
                else if(!String.IsNullOrEmpty(responseObject.Response.FunctionError))
                {
                    callback (responseObject.Response.FunctionError);
                }
                else
                {
                    string payloadString = Encoding.UTF8.GetString(responseObject.Response.Payload.ToArray()).Trim(new char[] { '"' });
                    print("payloadString: " + payloadString);
                    callback (null);
                }
            },
            null);
    }

    /// <summary>
    /// Same request shape as AdvanceRounds1Async, carrying the round-two score from
    /// GetMyScoreRound2.
    /// </summary>
    public void AdvanceRounds2Async(MultiplayerMatch match, AdvanceRoundsCallback callback)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter jw = new JsonWriter(sb);
        jw.WriteObjectStart();
        jw.WritePropertyName ("matchId");
        jw.Write (match.matchID);
        jw.WritePropertyName ("playerId");
        jw.Write (AWSManager.Instance.UserID);
        jw.WritePropertyName ("score");
        jw.Write (match.GetMyScoreRound2());
        jw.WriteObjectEnd ();

        LambdaClient.InvokeAsync(new InvokeRequest()
            {
                FunctionName = "minicrosswordgenius-advanceRound1to2-mobilehub-421083283",
                Payload = sb.ToString(),
                InvocationType = InvocationType.RequestResponse
            },
            (responseObject) =>
            {
                if (responseObject.Exception != null)
                {
                    callback (responseObject.Exception.Message);
                }
                else if(!String.IsNullOrEmpty(responseObject.Response.FunctionError))
                {
                    callback (responseObject.Response.FunctionError);
                }
                else
                {
                    string payloadString = Encoding.UTF8.GetString(responseObject.Response.Payload.ToArray()).Trim(new char[] { '"' });
                    print("payloadString: " + payloadString);
                    callback (null);
                }
            },
            null);
    }

    /// <summary>
    /// Same shape again, carrying the round-three score from GetMyScoreRound3.
    /// </summary>
    public void AdvanceRounds3Async(MultiplayerMatch match, AdvanceRoundsCallback callback)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter jw = new JsonWriter(sb);
        jw.WriteObjectStart();
        jw.WritePropertyName ("matchId");
        jw.Write (match.matchID);
        jw.WritePropertyName ("playerId");
        jw.Write (AWSManager.Instance.UserID);
        jw.WritePropertyName ("score");
        jw.Write (match.GetMyScoreRound3());
        jw.WriteObjectEnd ();

        LambdaClient.InvokeAsync(new InvokeRequest()
            {
                FunctionName = "minicrosswordgenius-advanceRound3to4-mobilehub-421083283",
                Payload = sb.ToString(),
                InvocationType = InvocationType.RequestResponse
            },
            (responseObject) =>
            {
                if (responseObject.Exception != null)
                {
                    callback (responseObject.Exception.Message);
                }
                else if(!String.IsNullOrEmpty(responseObject.Response.FunctionError))
                {
                    callback (responseObject.Response.FunctionError);
                }
                else
                {
                    string payloadString = Encoding.UTF8.GetString(responseObject.Response.Payload.ToArray()).Trim(new char[] { '"' });
                    print("payloadString: " + payloadString);
                    callback (null);
                }
            },
            null);
    }

    /// <summary>
    /// The argument order is payload first, error second, the reverse of the other callbacks here:
    /// on failure payload is null, on success error is null.
    /// </summary>
    public delegate void SettingsCallback(string payload, string error);

    /// <summary>
    /// Requests the settings group named by ServerSettings.NextGroup and returns the raw,
    /// quote-trimmed payload for the caller to parse.
    /// </summary>
    public void GetSettings(SettingsCallback callback)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter jw = new JsonWriter(sb);
        jw.WriteObjectStart();
        jw.WritePropertyName ("settingsGroup");
        jw.Write (ServerSettings.GetInstance().NextGroup);
        jw.WriteObjectEnd ();

        LambdaClient.InvokeAsync(new InvokeRequest()
            {
                FunctionName = "minicrosswordgenius-getSettings-mobilehub-421083283",
                Payload = sb.ToString(),
                InvocationType = InvocationType.RequestResponse
            },
            (responseObject) =>
            {
                if (responseObject.Exception != null)
                {
                    callback (null, responseObject.Exception.Message);
                }
                else if(!String.IsNullOrEmpty(responseObject.Response.FunctionError))
                {
                    callback (null, responseObject.Response.FunctionError);
                }
                else
                {
                    string payloadString = Encoding.UTF8.GetString(responseObject.Response.Payload.ToArray()).Trim(new char[] { '"' });
                    print("settings payloadString: " + payloadString);
                    callback (payloadString, null);
                }
            },
            null);
    }

    //SNS commands
    //

    private void RegisterDeviceAsync()
    {
        
        // Registration needs both the Android application ARN and the GCM sender id; if either is
        // empty, only a warning is logged and no endpoint is created.
        if (string.IsNullOrEmpty(AndroidPlatformApplicationArn) || string.IsNullOrEmpty(GoogleConsoleProjectId))
        {
            Debug.LogWarning("Will not regester with SNS. Both Android Platforn Application ARN and Google Console Project must be provided.");
        }
        else
        {
            if (string.IsNullOrEmpty(GoogleConsoleProjectId))
            {
                Debug.Log("sender id is null");
                return;
            }
            // GCM.Register takes the sender id as its second argument and calls back with a
            // registration id; an empty id ends the chain with nothing stored.
            GCM.Register((regId) =>
                {
                    if (string.IsNullOrEmpty(regId))
                    {
                        return;
                    }

                    // Creates an SNS platform endpoint for this device's registration id under the
                    // Android application ARN; the returned ARN is what AddIdAsync later sends.
                    SNSClient.CreatePlatformEndpointAsync(new CreatePlatformEndpointRequest()
                        {
                            Token = regId,
                            PlatformApplicationArn = AndroidPlatformApplicationArn,
                        },
                        (resultObject) =>
                        {
                            // Only success is handled; on failure SNSEndpointARN stays empty and
                            // arnIsReady keeps its value.
                            if (resultObject.Exception == null)
                            {
                                CreatePlatformEndpointResponse result = resultObject.Response;
                                SNSEndpointARN = result.EndpointArn;
                                arnIsReady = true;
                                // The Facebook id is paired with the ARN only when logged in;
                                // otherwise the ARN stays stored until AddIdAsync is called again.
                                if(FB.IsLoggedIn)
                                    AddIdAsync();
                            }
                        },
                        null);
                },
                    GoogleConsoleProjectId);
        }
    }

    private void CheckForDeviceToken()
    {
    }
    /// <summary>
    /// Call after Facebook login: adds the token to the shared Cognito credentials, resolves and
    /// caches the identity id, then starts device registration, a match fetch and a settings
    /// download. If resolving the identity fails, it returns silently and none of those steps run.
    /// </summary>
    public void AddFacebookTokenToCognito()
    {
        print("token received");
        // graph.facebook.com is the provider key Cognito uses for Facebook logins; the token is
        // the current Facebook session's.
        Credentials.AddLogin("graph.facebook.com", AccessToken.CurrentAccessToken.TokenString);
        Credentials.GetIdentityIdAsync(result => 
            {
                if(result.Exception != null)
                {
                    return;
                }
                String identityId = result.Response;
                print("identity id: " + identityId);
                // Caching must happen before GetMatchesAsync, which reads the cached id for its
                // playerId.
                Credentials.CacheIdentityId(identityId);
                
                //add all our device registration in here
                RegisterDeviceAsync();
                // The null callback means this fetch only fills MultiplayerController.Matches.
                Instance.GetMatchesAsync(null);
                ServerSettings.GetInstance().DownloadSettings();
            });
    }

    /// <summary>
    /// Returns the cached identity id at once; when it is empty, a fetch is started that caches the
    /// id for later reads, but this call still returns the empty value.
    /// </summary>
    public string UserID
    {
        get
        {
            string id = Credentials.GetCachedIdentityId();
            if(id == String.Empty)
            {
                print ("id is null");
                Credentials.GetIdentityIdAsync(result => 
                    {
                        if(result.Exception != null)
                        {
                            return;
                        }
                        String identityId = result.Response;
                        print("identity id: " + identityId);
                        Credentials.CacheIdentityId(identityId);
                    });
            }

            return id;
        }
    }

    // Clears the tokens/identity Id stored in the client and thus removes you from the "login" state
    public void ClearCredentialsCache()
    {
        // Affects every client here, since they all share this credentials object.
        Credentials.Clear();
    }

    void Start ()
    {
    }

    void Update () {
    }
    
    public delegate void SyncTrophiesCallback(string error);
    /// <summary>
    /// Pushes the player's trophy count, the only field in the payload, and saves it to PlayerPrefs
    /// under trophies; the save runs right after the invoke is started, so the local copy is
    /// updated whatever the push's outcome.
    /// </summary>
    public void SyncTrophies(Player player, SyncTrophiesCallback callback)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter jw = new JsonWriter(sb);
        jw.WriteObjectStart();
        jw.WritePropertyName ("trophies");
        jw.Write (player.Trophies);
        jw.WriteObjectEnd ();

        LambdaClient.InvokeAsync(new InvokeRequest()
            {
                FunctionName = "minicrosswordgenius-pushTrophies-mobilehub-421083283",
                Payload = sb.ToString(),
                InvocationType = InvocationType.RequestResponse
            },
            (responseObject) =>
            {
            if (responseObject.Exception != null)
            {
                    callback (responseObject.Exception.Message);
            }
            else if(!String.IsNullOrEmpty(responseObject.Response.FunctionError))
            {
                    callback (responseObject.Response.FunctionError);
                }
                else
                {
                    string payloadString = Encoding.UTF8.GetString(responseObject.Response.Payload.ToArray()).Trim(new char[] { '"' });
                    print("payloadString: " + payloadString);
                    callback (null);
                }
            },
            null);
        // PullTrophies later takes the larger of the server count and this saved value.
        PlayerPrefs.SetInt("trophies", player.Trophies);
    }
    
    /// <summary>
    /// Looks up this player's own record through the get-id function, keyed by Me.FbId under me,
    /// and sets Me.Trophies to the larger of the server count and the locally saved count; the
    /// callback carries an error only for exception or function failures, never player data.
    /// </summary>
    public void PullTrophies(Player player, GetFriendsCognitoIdsCallback callback)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter jw = new JsonWriter(sb);
        jw.WriteObjectStart ();
        jw.WritePropertyName("me");
        jw.Write(MultiplayerController.GetInstance().Me.FbId);
        jw.WriteObjectEnd ();

        LambdaClient.InvokeAsync(new InvokeRequest()
            {
                FunctionName = "minicrosswordgenius-getCogId-mobilehub-421083283",
                Payload = sb.ToString(),
                InvocationType = InvocationType.RequestResponse
            },
            (responseObject) =>
            {
            if (responseObject.Exception != null)
            {
                    callback (responseObject.Exception.Message, null);
            }
            else if(!String.IsNullOrEmpty(responseObject.Response.FunctionError))
            {
                    callback (responseObject.Response.FunctionError, null);
                }
                else
                {
                    try{
                        string payloadString = Encoding.UTF8.GetString(responseObject.Response.Payload.ToArray()).Trim(new char[] { '"' });
                        print("payloadString: " + payloadString);
                        JSONNode rootNode = JSON.Parse (payloadString);

                        // With no record returned Me.Trophies is left alone; otherwise, if the
                        // server has 12 and PlayerPrefs has 15, Mathf.Max keeps 15, so a higher
                        // saved count wins.
                        if(0 < rootNode["data"].Count)
                        {
                            MultiplayerController.GetInstance().Me.Trophies = Mathf.Max(rootNode["data"][0]["trophies"].AsInt, PlayerPrefs.GetInt("trophies", 0));
                            callback(null, null);
                        }else{
                            callback(null, null);
                        }
                    }catch{
                        // Parse exceptions are swallowed and reported as success with null
                        // players.
                        callback(null, null);
                    }
                }
                
            },
            null);
    }

    public delegate void ResignMatchCallback(string error);

    /// <summary>
    /// Resigns the match identified by matchID, the only field sent; exception and function errors
    /// are logged and passed to the callback, and null means success.
    /// </summary>
    public void ResignMatch(MultiplayerMatch match, ResignMatchCallback callback)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter jw = new JsonWriter(sb);
        jw.WriteObjectStart();
        jw.WritePropertyName ("matchId");
        jw.Write (match.matchID);
        jw.WriteObjectEnd ();

        LambdaClient.InvokeAsync(new InvokeRequest()
            {
                FunctionName = "minicrosswordgenius-resignMatch-mobilehub-421083283",
                Payload = sb.ToString(),
                InvocationType = InvocationType.RequestResponse
            },
            (responseObject) =>
            {
            if (responseObject.Exception != null)
            {
                    print("resign exception: " + responseObject.Exception.Message);
                    callback (responseObject.Exception.Message);
            }
            else if(!String.IsNullOrEmpty(responseObject.Response.FunctionError))
            {
                    print("resign func error: " + responseObject.Response.FunctionError);
                    callback (responseObject.Response.FunctionError);
                }
                else
                {
                    string payloadString = Encoding.UTF8.GetString(responseObject.Response.Payload.ToArray()).Trim(new char[] { '"' });
                    print("resign payloadString: " + payloadString);
                    callback (null);
                }
            },
            null);
    }


    public delegate void DeclineMatchCallback(string error);
    
    /// <summary>
    /// Declines a match by its id with the same request and response handling as ResignMatch,
    /// without logging the errors.
    /// </summary>
    public void DeclineMatch(MultiplayerMatch match, DeclineMatchCallback callback)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter jw = new JsonWriter(sb);
        jw.WriteObjectStart();
        jw.WritePropertyName ("matchId");
        jw.Write (match.matchID);
        jw.WriteObjectEnd ();

        LambdaClient.InvokeAsync(new InvokeRequest()
            {
                FunctionName = "minicrosswordgenius-declineMatch-mobilehub-421083283",
                Payload = sb.ToString(),
                InvocationType = InvocationType.RequestResponse
            },
            (responseObject) =>
            {
                if (responseObject.Exception != null)
                {
                    callback (responseObject.Exception.Message);
                }
                else if(!String.IsNullOrEmpty(responseObject.Response.FunctionError))
                {
                    callback (responseObject.Response.FunctionError);
                }
                else
                {
                    string payloadString = Encoding.UTF8.GetString(responseObject.Response.Payload.ToArray()).Trim(new char[] { '"' });
                    print("payloadString: " + payloadString);
                    callback (null);
                }
            },
            null);
    }

    public delegate void FlagMatchAsViewedCallback(string error);
    
    /// <summary>
    /// Marks a match as viewed on the server by its id; the callback receives the error text, or
    /// null on success.
    /// </summary>
    public void FlagMatchAsViewed(MultiplayerMatch match, FlagMatchAsViewedCallback callback)
    {
        StringBuilder sb = new StringBuilder();
        JsonWriter jw = new JsonWriter(sb);
        jw.WriteObjectStart();
        jw.WritePropertyName ("matchId");
        jw.Write (match.matchID);
        jw.WriteObjectEnd ();

        LambdaClient.InvokeAsync(new InvokeRequest()
            {
                FunctionName = "minicrosswordgenius-flagMatchAsViewed-mobilehub-421083283",
                Payload = sb.ToString(),
                InvocationType = InvocationType.RequestResponse
            },
            (responseObject) =>
            {
                if (responseObject.Exception != null)
                {
                    callback (responseObject.Exception.Message);
                }
                else if(!String.IsNullOrEmpty(responseObject.Response.FunctionError))
                {
                    callback (responseObject.Response.FunctionError);
                }
                else
                {
                    string payloadString = Encoding.UTF8.GetString(responseObject.Response.Payload.ToArray()).Trim(new char[] { '"' });
                    print("payloadString: " + payloadString);
                    callback (null);
                }
            },
            null);
    }
}
