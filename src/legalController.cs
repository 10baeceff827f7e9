/*
 * A screen controller whose only action, Back, replaces the current scene with MenuScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class legalController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void Back()
    {
        SceneManager.LoadScene("MenuScene");
    }
}
