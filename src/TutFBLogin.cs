/*
 * Sends the player from the tutorial to the menu scene to sign in, first setting menu index 0 and
 * the tutorial-origin flag.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutFBLogin : MonoBehaviour {

    public UIController uicont;
    public Button continueButton;

    // Use this for initialization
    void Start () {
        continueButton.gameObject.SetActive(false);
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void FBLogin()
    {
        MenuController.currMenu = 0;
        LoginController.fromTutorial = true;
        SceneManager.LoadScene("MenuScene");
    }
}
