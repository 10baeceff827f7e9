/*
 * Drives the tutorial overlay as a state machine keyed by tutNum and state. tutNum is the current
 * level's overall number, or 1000 in multiplayer, and state is the step within it. StartTut opens
 * the overlay and sets up the first step for levels 1 and 3, and hides it for any other level.
 * Next advances state and rearranges cutouts, backgrounds and prompts, including the level 5 end
 * screens; UsedHint, PressedPlus and BoughtHint advance only at their matching step. Other code
 * reads ShouldPauseGame, inTutorial and the prevent flags, and Hide resets every panel and flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour {

    public CanvasGroup tutGroup;
    public Button nextButton;
    public Text tutText;

    //each of these are a step in the tutorial 
    //they will animate and then go min size in their place
    //the cutout background will also hold
    //only certain steps lock the user from continuing to the next step
    public GameObject dragTilesObj;
    public GameObject themeObj;
    public GameObject useHintObj;
    public GameObject showHintObj;
    public GameObject hintBarObj;
    public GameObject addHintObj;
    public GameObject buyHintObj;
    public GameObject showGemsObj;

    //always show on top
    public GameObject cutoutBkground;

    //elements for the bottom cutout boxes
    public GameObject cutoutBkgroundLong;

    //holds the larger background that is for the text to be guided
    public GameObject fullBkground;

    //holds the background for the buy hint background box
    public GameObject buyBkground;

    //end of tutorial
    public Text gemText;
    public GameObject endTutText1;
    public GameObject endTutText2;

    public GameObject dragAnimObj;

    public Vector3 hintPos;

    /// <summary>
    /// Update watches this during level 1's drag step and advances the tutorial once it is true.
    /// </summary>
    public bool hasPlacedATile = false;
    /// <summary>
    /// preventEmptyHints is set when the level 3 step starts, and preventFullHints is cleared when
    /// the level 3 or 5 steps end; neither is read in this class.
    /// </summary>
    public bool preventFullHints = false;
    public bool preventEmptyHints = false;

    public bool inTutorial = false;

    int tutNum;
    bool shouldPause = false;
    int state = 0; //which step of that command it is


	// Use this for initialization
	void Awake () {
        // Hiding in Awake means the overlay starts closed before any Start method can call
        // StartTut.
        hasPlacedATile = false;
        Hide();
	}

    void Start()
    {
    }
	
    public void Next()
    {
        // State is incremented first, so the opening text is state 0. For level 1 that gives: text
        // at 0, theme cutout at 1, drag demo at 2, and any further call hides.
        state++;
        if (tutNum == 1)
        {
            if (state == 1)
            {
                tutText.text = "";

                cutoutBkground.SetActive(true);
                fullBkground.SetActive(false);
                cutoutBkground.GetComponent<RectTransform>().localPosition = new Vector2(0.0f, 200.0f);

                themeObj.SetActive(true);

                dragTilesObj.SetActive(false);
            }
            else if (state == 2)
            {
                fullBkground.SetActive(false);
                themeObj.SetActive(false);
                dragAnimObj.SetActive(true);


                cutoutBkground.SetActive(true);                
                nextButton.gameObject.SetActive(false);
                cutoutBkground.GetComponent<RectTransform>().localPosition = new Vector2(-86.0f, -131.0f);
                // Turning off raycast blocking lets touches reach the board underneath so the
                // player can drag a tile; Update finishes this step.
                tutGroup.blocksRaycasts = false;
                tutGroup.interactable = false;

                shouldPause = false;
                inTutorial = false;
            }
            else
            {
                Hide();
            }
        }
        else if (tutNum == 3)
        {
            if (state == 1)
            {
                // Puts the cutout over the hint position in screen space, and the next line sets
                // the prompt 0.75 world units higher.
                cutoutBkground.GetComponent<RectTransform>().position = Camera.main.WorldToScreenPoint(hintPos);
                useHintObj.SetActive(false);
                
                showHintObj.SetActive(true);
                nextButton.gameObject.SetActive(true);
                showHintObj.transform.position = Camera.main.WorldToScreenPoint(new Vector3(hintPos.x, hintPos.y + 0.75f, hintPos.z));
                tutGroup.blocksRaycasts = true;
            }
            else
            {
                preventFullHints = false;
                Hide();
            }
        }
        else if (tutNum == 5)
        {
            if (state == 1)
            {
                tutGroup.gameObject.SetActive(true);
                tutGroup.alpha = 1.0f;
                tutGroup.blocksRaycasts = true;
                tutGroup.interactable = true;

                nextButton.gameObject.SetActive(false);
                tutText.text = "";
                // The gift is guarded by whether the key exists, not by its value, so the 70 gems
                // are added once at most; the key is written on every pass.
                if (!PlayerPrefs.HasKey("TutCompleteGift"))
                {
                    Gems.GetInstance().AddGems(70);
                }
                PlayerPrefs.SetInt("TutCompleteGift", 1);
                fullBkground.SetActive(true);
                endTutText1.SetActive(true);
            }
            else if (state == 2)
            {
                endTutText2.SetActive(true);
                nextButton.gameObject.SetActive(false);
                tutText.text = "";
                endTutText1.SetActive(false);
                fullBkground.SetActive(true);
                // TutComplete is recorded only when the second end screen appears.
                PlayerPrefs.SetInt("TutComplete", 1);
            }
            else
            {
                preventFullHints = false;
                Hide();
            }
        }
        else
        {
            inTutorial = false;
        }
    }

    public void UsedHint()
    {
        // Each hook advances only at one exact step, so early or repeated calls are ignored; for
        // example, a hint used on level 3 moves state from 0 to 1.
        if (tutNum == 3 && state == 0)
        {
            Next();
        }
    }

    public void PressedPlus ()
    {
        if (tutNum == 3 && state == 3)
        {
            Next();
        }
    }

    public void BoughtHint ()
    {
        if (tutNum == 3 && state == 5)
        {
            Next();
        }
    }

    public bool ShouldPauseGame ()
    {
        return shouldPause;
    }

    public void StartTut ()
    {
        gemText.color = Color.white;
        if (GameManager.isMultiplayer)
        {
            // 1000 matches no step branch, so multiplayer falls through to the else and hides the
            // overlay.
            tutNum = 1000;
        }
        else
        {
            Level level = LevelController.GetCurrLevel();
            tutNum = level.overallNum;
        }
        print("start tut. tut num= " + tutNum);

        inTutorial = true;
        tutGroup.gameObject.SetActive(true);
        tutGroup.alpha = 1.0f;
        tutGroup.blocksRaycasts = true;
        tutGroup.interactable = true;
        
        if (tutNum == 1) //new pack tut
        {    
            print ("tut num 1");
            shouldPause = true;
            fullBkground.SetActive(true);
            nextButton.gameObject.SetActive(true);
            tutText.text = "Hey there genius!\n Solve the word puzzles as fast as you can to show your smarts.";
        }
        else if (tutNum == 3) //when they complete the 3rd chapter
        {
            
            tutText.text = "";
            // Set here and left for gameplay code to read.
            preventEmptyHints = true;           //have to use a hint here
            cutoutBkground.SetActive(true);
            cutoutBkground.GetComponent<RectTransform>().localPosition = new Vector2(60.0f, -203.0f);
            useHintObj.SetActive(true);
            nextButton.gameObject.SetActive(false);
            tutGroup.blocksRaycasts = false;
            shouldPause = true;

            // A player with 10 gems or fewer gets 10 more unless the gift key already exists; for
            // example, 4 gems become 14, while 11 gems get nothing.
            if (Gems.GetInstance().GetGemAmount() <= 10 && !PlayerPrefs.HasKey("TutCompleteGift"))
            {
                Gems.GetInstance().AddGems(10);
            }
        }
        else
        {
            Hide();
        }
    }

    public void RefilledHints ()
    {
    }

    /// <summary>
    /// Resets every tutorial panel and flag, and turns the gem counter back from the white that
    /// StartTut set to black.
    /// </summary>
    public void Hide ()
    {
        print ("hide tut");
        cutoutBkground.SetActive(false);
        cutoutBkgroundLong.SetActive(false);
        fullBkground.SetActive(false);
        buyBkground.SetActive(false);
        dragTilesObj.SetActive(false);
        themeObj.SetActive(false);
        useHintObj.SetActive(false);
        hintBarObj.SetActive(false);
        addHintObj.SetActive(false);
        buyHintObj.SetActive(false);
        showHintObj.SetActive(false);
        showGemsObj.SetActive(false);
        endTutText1.SetActive(false);
        endTutText2.SetActive(false);
        dragAnimObj.SetActive(false);

        nextButton.gameObject.SetActive(false);
        tutGroup.alpha = 0.0f;
        tutGroup.blocksRaycasts = false;
        tutGroup.interactable = false;
        tutGroup.gameObject.SetActive(false);
        shouldPause = false;
        inTutorial = false;
        gemText.color = Color.black;
    }
	
	// Update is called once per frame
	void Update () {
        // During level 1's drag step, a placed tile ends the step. While the pointer is held down,
        // the cutout and pause are lifted; releasing brings the cutout back.
        if (tutNum == 1)
        {
            if (state == 2)
            {
                if (hasPlacedATile)
                {
                    Next();
                }
                // Input.GetMouseButton(0) also reports the first touch on mobile while Unity's
                // mouse simulation is on.
                if (Input.GetMouseButton(0))
                {
                    cutoutBkground.SetActive(false);
                  
                    nextButton.gameObject.SetActive(false);
                    shouldPause = false;
                    inTutorial = false;
                }
                else
                {
                    cutoutBkground.SetActive(true);
                    nextButton.gameObject.SetActive(false);
                }
            }
        }
	}
}
