using UnityEngine;
using System;
using UnityEngine.SceneManagement;
#if UNITY_EDITOR || UNITY_IOS
using GoogleMobileAds.Api;
#endif
using System.Collections.Generic;
using UnityEngine.UI;
#if UNITY_EDITOR || UNITY_IOS
using UnityEngine.Analytics;
#endif
using VoxelBusters.NativePlugins;

public class UIController : MonoBehaviour
{
    public CanvasGroup stageCompleteGroup;
    public CanvasGroup dailyCompleteGroup;
    public Text timerText, name, gemText, progressText;

    public GameManager gm;
    public StoreController sc;
    public HintStoreController hintStore;
    public Image fadeImg;
    public Text dailyWinText;
    float fadeTimer = 0.5f;

    public TransitionManager transition;

    public Tutorial tut;
    public GameObject hintFinger;
    public Button hintButton;
    public Text hintTimeText, wordsSolvedText;
    private float lastHintTime;

    public ParticleSystem timeLowParticles;
    public AudioSource timeCountdownSound;
    public GameObject multiplayerRibbon;

    public Text levelText;
    public GameObject backButton;
    public Button muteButton;
    public Sprite soundOnSprite, soundOffSprite;

    bool fadingOut;
    bool fadingIn;

    #if UNITY_EDITOR || UNITY_IOS
    static InterstitialAd admobInterstitial = null;
    static DateTime lastAdTime;
    public static int gamesSinceAd = 0;
    #endif

    float nameV = 0;
    float timerV = 0;
    float lastTime = 0;

    public int score;
    int maxScore = 0;
    int previousTime;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        wordsSolvedText.text = string.Empty;

        if (!GameManager.fromPlayScene)
        {
            FadeIn();
        }
        else
        {
            nameV = 20;
        }

        if (AudioListener.volume > 0)
        {
            muteButton.image.sprite = soundOnSprite;
        }
        else
        {
            muteButton.image.sprite = soundOffSprite;
        }

        lastHintTime = Time.time;

        if(!GameManager.isMultiplayer)
        {
            multiplayerRibbon.SetActive(false);//no multiplayer means remove banner
            hintTimeText.text = string.Empty;
            levelText.text = "Level: " + LevelController.GetCurrLevel().overallNum;
        }
        else
        {
            backButton.SetActive(false);
            levelText.gameObject.SetActive(false);
            multiplayerRibbon.SetActive(true);
        }

        bool hasPurchased = false;
        if(PlayerPrefs.HasKey("HasPurchased"))
        {//no ads for you!
            hasPurchased = true;
        }

        #if UNITY_EDITOR || UNITY_IOS
        if(admobInterstitial == null || !admobInterstitial.IsLoaded())
        {
            RequestGoogleInterstitial();
        }

        if(!GameManager.isMultiplayer)
        {
            if(gamesSinceAd >= 3)
            {//only show after at least 3 games have been played
                if((DateTime.Now-lastAdTime).TotalMinutes >= 3 && LevelController.GetCurrLevel() != null && LevelController.GetCurrLevel().overallNum > 25 && !hasPurchased)
                {
                    lastAdTime = DateTime.Now;
                    gamesSinceAd = 0;
                    ShowGoogleAd();
                }
            }
        }
        gamesSinceAd++;
        #endif

        stageCompleteGroup.alpha = 0f;
        stageCompleteGroup.interactable = false;
        stageCompleteGroup.blocksRaycasts = false;
        stageCompleteGroup.gameObject.SetActive(false);

        dailyCompleteGroup.alpha = 0f;
        dailyCompleteGroup.interactable = false;
        dailyCompleteGroup.blocksRaycasts = false;
        dailyCompleteGroup.gameObject.SetActive(false);

        Level currLevel = null;
        if(GameManager.isMultiplayer)
        {
            currLevel = MultiplayerController.GetInstance().GetCurrLevel();
        }
        else
        {
            currLevel = LevelController.GetCurrLevel();
        }

        if (currLevel != null)
        {
            name.text = currLevel.theme;
            progressText.text = string.Empty; 
        }
    }

    #if UNITY_EDITOR || UNITY_IOS
    void RequestGoogleInterstitial()
    {
        string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

        if (admobInterstitial != null)
            admobInterstitial.Destroy();
        admobInterstitial = new InterstitialAd(adUnitId);
        admobInterstitial.OnAdClosed += HandleOnAdClose;
        AdRequest request = new AdRequest.Builder().Build();
        admobInterstitial.LoadAd(request);
    }

    public void HandleOnAdClose(object sender, EventArgs args)
    {
        MonoBehaviour.print("OnAdClose event received.");
        print("time before = " + FormatTime(gm.GetTime()));
        GameManager.ResetTime();
        print("time after = " + FormatTime(gm.GetTime()));
    }

    void ShowGoogleAd()
    {
        if (admobInterstitial.IsLoaded())
        {
            admobInterstitial.Show();
        }
    }
    #endif

    public void ToggleMute()
    {
        UISoundManager.GetInstance().playClick();

        if(AudioListener.volume > 0)
        {
            muteButton.image.sprite = soundOffSprite;
            PlayerPrefs.SetInt("isMuted", 1);
            AudioListener.volume = 0;
        }
        else
        {
            muteButton.image.sprite = soundOnSprite;
            PlayerPrefs.SetInt("isMuted", 0);
            AudioListener.volume = 1;
        }
    }

    public void FBShare()
    {
        UISoundManager.GetInstance().playClick();
        Uri link = new Uri("http://games.example/minicrosswordgenius.html");
        Uri picture = new Uri("http://games.example/fbimages/pack_completed.png");
        Facebook.Unity.FB.FeedShare(string.Empty, link, "Get Mini Crossword Genius", string.Empty, "I just completed a level pack in Mini CrossWord Genius.", picture, "", null);
    }

    public void AskFriend()
    {
        if(!gm.hasStarted || gm.won || tut.inTutorial)
            return;

        UISoundManager.GetInstance().playClick();

        ShareSheet _shareSheet    = new ShareSheet();	 
		_shareSheet.Text   = "Can you help me solve this puzzle?";
		_shareSheet.AttachScreenShot();

        // Set popover position in case of iPad
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();

         // Show view
        NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
    }

    private void FinishedSharing(eShareResult _result)
	{
		Debug.Log("Finished sharing");
		Debug.Log("Share Result = " + _result);

        #if UNITY_EDITOR || UNITY_IOS
        Analytics.CustomEvent("AskFriend",
            new Dictionary<string, object>{
            {"result", _result.ToString()}
        });
        #endif
	}

    void Update()
    {
        if(!gm.won)
        {
            if(GameManager.isMultiplayer)
            {
                if(120 - gm.GetTime() < 10 && (120-gm.GetTime()) < previousTime)
                {
                    timeCountdownSound.Play();
                    timeLowParticles.Emit(20);
                }
                previousTime = (int)(120 - gm.GetTime());

                timerText.text = FormatTime(120 - gm.GetTime());
            }
            else
            {
                timerText.text = FormatTime(gm.GetTime());
            }

            
        }

        if(GameManager.isMultiplayer)
        {
            wordsSolvedText.text = MultiplayerController.GetInstance().wordSolvedCount.ToString();
        }

        if(GameManager.isMultiplayer && (Time.time-lastHintTime) < 5f)
        {
            hintTimeText.text = (5-(int)(Time.time-lastHintTime)).ToString();
            hintButton.interactable = false;
        }
        else if(GameManager.isMultiplayer)
        {
            hintTimeText.text = string.Empty;

            hintButton.interactable = true;
        }

        

        if(gm.GetTime() - lastTime > 10)
        {
            timerV = 10;
            lastTime = gm.GetTime();
        }

        gemText.text = Gems.GetInstance().GetGemAmount().ToString();

        nameV = DoRegSpringScale(name.gameObject, 1, 0.1F, 24, nameV);
        timerV = DoRegSpringScale(timerText.gameObject, 1, 0.1F, 24, timerV);

        if(fadingOut)
        {
            fadeImg.color = new Color(fadeImg.color.r, fadeImg.color.g, fadeImg.color.b, fadeImg.color.a + 2*Time.deltaTime);
            if(fadeTimer <= 0)
            {
                fadingOut = false;
                gm.enabled = false;

                if(GameManager.isMultiplayer)
                {
                    MenuController.currMenu = 0;
                    SceneManager.LoadScene("MultiplayerMenu");
                    gm.loonyCam.ShrinkAndDelete();
                }
                else
                {
                    MenuController.currMenu = 2;
                    SceneManager.LoadScene("MenuScene");
                    gm.loonyCam.ShrinkAndDelete();
                }
            }
            fadeTimer -= Time.deltaTime;
        }

        if(fadingIn)
        {
            fadeImg.color = new Color(fadeImg.color.r, fadeImg.color.g, fadeImg.color.b, fadeImg.color.a - 2*Time.deltaTime);

            if(fadeImg.color.a <= 0)
            {
                fadingIn = false;
                fadeImg.gameObject.SetActive(false);
            }
        }
    }

    public void SetMaxScore(int m)
    {
        score = m;
        maxScore = m;
    }

    public void DecScore()
    {
        score--;
        if (score < 0)
        {
            score = 0;
        }
    }

    void Cleanup()
    {
        gm.loonyCam.WaitAndDelete();
    }

    public void GiveHint()
    {
        if(GameManager.isMultiplayer && (Time.time - lastHintTime) < 5f)
        {//prevent hint spam
            return;
        }

        Level currLevel = GameManager.isMultiplayer ? MultiplayerController.GetInstance().GetCurrLevel() : LevelController.GetCurrLevel();

        if(!gm.hasStarted || gm.won || GameManager.letterTiles.Count <= 1)
        {//if there are no words on the board, just don't do anything
            return;
        }

        UISoundManager.GetInstance().playClick();

        tut.preventEmptyHints = false;
        if(Gems.GetInstance().UseGems(10))
        {//player has enough, do the hint
            if(currLevel != null)
            {
                #if UNITY_EDITOR || UNITY_IOS
                Analytics.CustomEvent("GiveHint",
                    new Dictionary<string, object>{
                    {"gems", Gems.GetInstance().GetGemAmount()},
                    {"theme", currLevel.theme},
                    {"puzzleNum", currLevel.overallNum}
                });
                #endif
            }

            lastHintTime = Time.time;

            gm.GiveHint();
            SessionManager.GetInstance().UseHint();
        }
        else
        {
            if(currLevel != null)
            {
                #if UNITY_EDITOR || UNITY_IOS
                Analytics.CustomEvent("GiveHintNotEnough",
                    new Dictionary<string, object>{
                    {"gems", Gems.GetInstance().GetGemAmount()},
                    {"theme", currLevel.theme},
                    {"puzzleNum", currLevel.overallNum}
                });
                #endif
            }

            sc.Show();
        }

        gemText.text = Gems.GetInstance().GetGemAmount().ToString();
    }

    public void ShowStageComplete()
    {
        Debug.Log(LevelController.GetCurrLevel().overallNum);
        if (LevelController.GetCurrLevel().overallNum == 6 && !PlayerPrefs.HasKey("TutComplete"))
        {
            tut.Next();
            return;
        }

        Destroy(hintFinger);
        stageCompleteGroup.gameObject.SetActive(true);
        stageCompleteGroup.alpha = 1f;
        stageCompleteGroup.interactable = true;
        stageCompleteGroup.blocksRaycasts = true;

        gemText.text = Gems.GetInstance().GetGemAmount().ToString();
    }

    public void Show()
    {
        gemText.text = Gems.GetInstance().GetGemAmount().ToString();
        NewPuzzle();
    }

    public void EndLevelMultiplayer()
    {
        MultiplayerController.GetInstance().CompleteLevel();

        if(GameManager.outOfTime)
        {
            gm.loonyCam.DelayedShrinkAndDelete(1.8f);
            Invoke("InvokedBetweenRoundLoad", 1.8f);
            gm.multiplayerDisableRoundNumberAnim();
        }
        else
        {
            GameManager.fromPlayScene = true;
            Invoke("DelayedSceneLoad", 0.8f);
        }
    }

    void InvokedBetweenRoundLoad()
    {
        SceneManager.LoadScene("BetweenRoundScene");
    }

    public void DelayedSceneLoad()
    {
        SceneManager.LoadScene("PlayScene");
    }

    public void ShowDailyPuzzleWin()
    {
        dailyCompleteGroup.gameObject.SetActive(true);
        dailyCompleteGroup.alpha = 1f;
        dailyCompleteGroup.interactable = true;
        dailyCompleteGroup.blocksRaycasts = true;

        dailyWinText.text = "Solved in " + FormatTime(gm.solveTime);
    }

    string FormatTime(float t)
    {
        int mins = (int)(t / 60);
        int seconds = (int)(t-(mins*60));
        string secondsStr = (seconds).ToString();
        if(seconds < 10)
        {
            secondsStr = "0" + seconds.ToString();
        }

        return mins.ToString() + ":" + secondsStr;
    }

    public void NewPuzzle()
    {
        GameManager.fromPlayScene = true;
        SceneManager.LoadScene("PlayScene");
    }

    public void MenuButton()
    {
        if(GameManager.disableUIForWin)
            return;

        UISoundManager.GetInstance().playClick();

        FadeOut();
    }

    public void CompleteStageButton()
    {
        UISoundManager.GetInstance().playClick();

        MenuController.currMenu = 1;
        SceneManager.LoadScene("MenuScene");
        gm.loonyCam.ShrinkAndDelete();
    }

    void FadeOut()
    {
        fadeImg.gameObject.SetActive(true);
        fadingOut = true;
    }

    void FadeIn()
    {
        fadeImg.gameObject.SetActive(true);
        fadingIn = true;
        fadeImg.color = new Color(fadeImg.color.r, fadeImg.color.g, fadeImg.color.b, 1);
    }

    float DoRegSpringScale(GameObject obj, float xt, float zeta, float omega, float v)
    {
        float a = obj.transform.localScale.x;
        float dt = Time.deltaTime;

        float c = 1 + 2*dt*zeta*omega;
        float d = omega*omega;
        float h2 = dt*d;
        float h3 = dt*h2;
        float inv_denom = 1f/(c+h3);
        float x = (c*a + dt*v + h3*xt) * inv_denom;
        float vp = (v+h2*(xt-a)) * inv_denom;

        obj.transform.localScale = new Vector3(x, x, x); // set the position
        v = vp;
        return v;
    }
}
