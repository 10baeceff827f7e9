/*
 * Runs a scene-transition effect from a camera and a cylinder that both survive scene loads.
 * Expand enables the camera and grows the cylinder; ShrinkAndDelete shrinks it and destroys the
 * object after 2 s. The delayed variants count multiplayerDelay down in Update before shrinking.
 * The effect destroys itself as soon as the menu or level pack selector scene is active.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoonyTunesPlayCam : MonoBehaviour {

    public GameObject cylinder;
    public bool isExpanding;
    public bool isShrinking;
    public bool isDelaying;

    //wait this long before shrinking
    public float multiplayerDelay = 1.5f;

    public bool isPlayScene = true;

    private Camera cam;

    // Init
    void Start () {
        cam = GetComponent<Camera>();
        cam.enabled = false;
        if(isPlayScene)
        {
            // In play scenes the multiplayer wait is cut from 1.5 s to 0.75 s.
            multiplayerDelay = 0.75f;
        }

        cylinder.SetActive(false);
        isExpanding = false;
        isShrinking = false;

        DontDestroyOnLoad(gameObject);
        DontDestroyOnLoad(cylinder);
    }
	
	// Update is called once per frame
	void Update () {

        if(SceneManager.GetActiveScene().name == "MenuScene" || SceneManager.GetActiveScene().name == "LevelPackSelectorScene")
        {
            Destroy(gameObject);
        }

        if(isExpanding)
        {
            // X and Z grow by 40 units per second up to 30, so a cylinder starting near zero fills
            // in about 0.75 s.
            if(cylinder.transform.localScale.x < 30)
            {
                cylinder.transform.localScale += new Vector3(40 * Time.deltaTime, 0, 40 * Time.deltaTime);
            }else if(isExpanding)
            {
                isExpanding = false;
            }
        }

        if(isShrinking)
        {
            // Shrinks at the same rate until X drops to 0.03 or below, then the cylinder is
            // hidden.
            if (cylinder.transform.localScale.x > .03)
            {
                cylinder.transform.localScale -= new Vector3(40 * Time.deltaTime, 0, 40 * Time.deltaTime);
            }else if(isShrinking)
            {
                isShrinking = false;
                cylinder.SetActive(false);
            }
        }

        if(isDelaying)
        {
            // When the countdown reaches zero, ShrinkAndDelete starts the shrink and schedules
            // destruction.
            multiplayerDelay -= Time.deltaTime;
            if (multiplayerDelay <= 0)
            {
                ShrinkAndDelete();
            }
        }
	}

    public void WaitAndDelete()
    {
        Destroy(gameObject, 1);
    }

    public void ShrinkAndDelete()
    {
        isShrinking = true;
        isExpanding = false;
        Destroy(gameObject, 2);
    }

    /// <summary>
    /// Uses whatever delay is set now: 1.5 s by default, or 0.75 s after Start in a play scene.
    /// </summary>
    public void MultiplayerDelayedShrinkAndDelete()
    {
        isDelaying = true;
    }

    public void DelayedShrinkAndDelete(float delay)
    {
        // A countdown already running is not restarted or changed.
        if(isDelaying)
        {
            return;
        };
        multiplayerDelay = delay;
        isDelaying = true;
    }


    public void Expand()
    {
        isExpanding = true;
        cylinder.SetActive(true);
        cam.enabled = true;
    }


}
