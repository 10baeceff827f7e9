/*
 * Runs the settings panel. On start it hides the panel, then reads the saved sound and music mute
 * choices from PlayerPrefs. It applies them to the global AudioListener volume and the shared
 * background-music source, and relabels both toggles to match. Every button handler first plays
 * the shared click sound, then does one job: show or hide the panel through its CanvasGroup,
 * switch Facebook sign-in, flip and save a mute setting, or open an external page. Sound muting
 * lives in AudioListener.volume and the "isMuted" key, and music muting in UISoundManager's music
 * source and the "isMusicMuted" key, so each toggle writes both stores together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class SettingsController : MonoBehaviour {

    public CanvasGroup settingsGroup;
    public Text fbButtonText;
    public Image blurImg;

	public Text muteText;
    public Text musicMuteText;

    // Use this for initialization
    void Start () {
        _hide();
        // A missing key reads as 0, so a first launch starts with sound and music on.
        int muted = PlayerPrefs.GetInt("isMuted");
        int isMusicMuted = PlayerPrefs.GetInt("isMusicMuted", 0);

        if (isMusicMuted == 0)
        {
            // Relies on UISoundManager.GetInstance() already returning the sound object, whose
            // instance is only set in that object's own Start.
            UISoundManager.GetInstance().backgroundMusic.mute = false;
            musicMuteText.text = "Music On";
        }
        else
        {
            UISoundManager.GetInstance().backgroundMusic.mute = true;
            musicMuteText.text = "Music Off";
        }
        
        if (muted == 0)
        {
            AudioListener.volume = 1.0f;
        }
        else {
            AudioListener.volume = 0.0f;
        }


        // The label follows the volume just set rather than the saved flag; a flag of 0 gives
        // volume 1.0 and "Sound On", and any other value gives 0.0 and "Sound Off".
        if (AudioListener.volume > 0.0f)
        {
            muteText.text = "Sound On";
        }
        else
        {
            muteText.text = "Sound Off";
        }
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Shows the panel at once at full alpha. The Facebook label changes here only when signed in,
    /// so otherwise it keeps whatever text it already has.
    /// </summary>
    public void ShowSettings()
    {
        UISoundManager.GetInstance().playClick();
        settingsGroup.gameObject.SetActive(true);
        settingsGroup.alpha = 1.0f;
        settingsGroup.interactable = true;
        settingsGroup.blocksRaycasts = true;
        if (FB.IsLoggedIn)
        {
            fbButtonText.text = " Facebook Log Out";
        }
    }

    IEnumerator FadeIn()
    {
        settingsGroup.alpha = 0.0f;
        while (settingsGroup.alpha < 1.0f)
        {
            settingsGroup.alpha += .1f;
            yield return null;
        }
    }

    IEnumerator FadeOut()
    {
        while (settingsGroup.alpha > 0.0f)
        {
            settingsGroup.alpha -= .1f;
            yield return null;
        }
        settingsGroup.alpha = 0.0f;
        settingsGroup.interactable = false;
        settingsGroup.blocksRaycasts = false;

        settingsGroup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Makes the panel transparent, unclickable and no longer a raycast target, then deactivates
    /// it; Start and HideSettings both use this.
    /// </summary>
    private void _hide()
    {
        settingsGroup.alpha = 0.0f;
        settingsGroup.interactable = false;
        settingsGroup.blocksRaycasts = false;

        settingsGroup.gameObject.SetActive(false);
    }

    public void HideSettings()
    {
        UISoundManager.GetInstance().playClick();
        _hide();
    }

    /// <summary>
    /// When logged in it logs out and relabels immediately. Otherwise it only starts a
    /// read-permission login and leaves the label for ShowSettings to update the next time the
    /// panel opens.
    /// </summary>
    public void FBLogin()
    {
        UISoundManager.GetInstance().playClick();
        if (FB.IsLoggedIn)
        {
            FBHelper.LogOut();
            fbButtonText.text = " Facebook Log In";
        }
        else {
            FBHelper.LogInRead();
        }
    }
    
    
	public void MuteButton() {
        UISoundManager.GetInstance().playClick();
        // Any volume above zero counts as on, and each branch sets exactly 0 or 1, so repeated
        // presses alternate cleanly.
        if (AudioListener.volume > 0.0f)
        {
            //Sound is on -> so Mute
            muteText.text = "Sound Off";
            PlayerPrefs.SetInt("isMuted", 1);
            AudioListener.volume = 0.0f;
        }
        else {
            //Mute is on  -> so unMute
            muteText.text = "Sound On";
            PlayerPrefs.SetInt("isMuted", 0);
            AudioListener.volume = 1.0f;
        }
	}

    public void MuteMusicButton()
    {
        UISoundManager.GetInstance().playClick();
        // toggleMute returns the new mute state, true meaning the music is now silent; the label
        // and the saved flag follow that result.
        if (UISoundManager.toggleMute())
        {
            //music is now muted
            musicMuteText.text = "Music Off";
            PlayerPrefs.SetInt("isMusicMuted", 1);
        }
        else {
            //music(bg) is now unmuted
            musicMuteText.text = "Music On";
            PlayerPrefs.SetInt("isMusicMuted", 0);
        }
    }

    /// <summary>
    /// This and the two link buttons below only play the click and pass an address to
    /// Application.OpenURL, which opens it outside the game.
    /// </summary>
    public void PrivacyLink()
    {
        UISoundManager.GetInstance().playClick();
        Application.OpenURL("https://www.iubenda.com/privacy-policy/7951344");
    }

    public void SupportButton()
    {
        UISoundManager.GetInstance().playClick();
        Application.OpenURL("http://www.studio.example");
    }
    public void LikeButton()
    {
        UISoundManager.GetInstance().playClick();
        Application.OpenURL("https://www.facebook.com/examplestudio/");
    }
}
