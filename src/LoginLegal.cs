/*
 * Shows the legal consent dialog. Start hides it, and LoginController calls Show after the
 * tutorial or before a Facebook login. The two link buttons open the privacy policy and terms
 * pages in the browser. Accept and Cancel both hide the dialog and clear
 * LoginController.fromTutorial, so the next menu Start does not show it again on its own.
 */
using UnityEngine;

public class LoginLegal : MonoBehaviour {

    public GameObject legalGroup;

	// Use this for initialization
	void Start ()
    {
        legalGroup.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
    {
	  
	}

    public void Show()
    {
        legalGroup.SetActive(true);
    }

    public void PrivacyPolicyLink()
    {
        UISoundManager.GetInstance().playClick();
        Application.OpenURL("https://www.iubenda.com/privacy-policy/PRIVACY_POLICY_ID");
    }

    public void TermsOfUseLink()
    {
        UISoundManager.GetInstance().playClick();
        Application.OpenURL("http://www.studio.example/minicrosswordgenius/termsofuse");
    }

    public void Accept()
    {
        UISoundManager.GetInstance().playClick();
        legalGroup.SetActive(false);
        LoginController.fromTutorial = false;
    }

    public void Cancel()
    {
        UISoundManager.GetInstance().playClick();
        legalGroup.SetActive(false);
        LoginController.fromTutorial = false;
    }
}
