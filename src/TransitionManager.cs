/*
 * Coordinates sliding transitions between scenes, using page objects kept alive across scene
 * loads. The leaving page records itself in static oldPage and sets static back or popIn before
 * loading the next scene. When DoSlideTransition runs on the arriving page, that page becomes
 * newPage and starts both pages sliding from the side chosen by back. Update moves each
 * moveElement with a quadratic ease-out over 0.75 s. It destroys an outgoing page once it has left
 * the screen and destroys oldPage when the incoming one reaches x = 0. InTransition reports
 * whether either tracked page is still sliding.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TransitionManager : MonoBehaviour {

    /// <summary>
    /// Static so the references survive scene loads.
    /// </summary>
    private static TransitionManager newPage = null;
    private static TransitionManager oldPage;

    private bool isSlidingOut;
    private bool isSlidingIn;

    private static bool back;

    public GameObject moveElement;

    public string sceneName;

    public static bool popIn;

    private bool shouldGrabScreen;

    private float startX;
    private float startSlideTime;
	
	void Awake () {
        // Keeps this object alive through LoadScene so the old page can animate over the new
        // scene.
        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Skips animation: both tracked pages are destroyed before the scene loads.
    /// </summary>
    public void ChangeSceneDestroy(string toScene)
    {
        if (oldPage != null)
        {
            oldPage.Destroy();
        }
        if(newPage != null)
        {
            newPage.Destroy();
        }
        SceneManager.LoadScene(toScene);
    }

    public void PopInScene(string toScene)
    {
        // Makes DoSlideTransition destroy the old page at once instead of sliding it.
        popIn = true;
        oldPage = this;

        SceneManager.LoadScene(toScene);
    }

    public void GoForwardSlide(string toScene)
    {
        // Forward slides enter from the right and exit to the left; back slides do the reverse.
        back = false;
        oldPage = this;
        
        SceneManager.LoadScene(toScene);
    }

    public void GoBackSlide(string toScene)
    {
        oldPage = this;

        back = true;
        SceneManager.LoadScene(toScene);
    }

    public bool DoSlideTransition()
    {
        // For popping
        if (popIn)
        {
            // Relies on oldPage having been set by PopInScene.
            oldPage.Destroy();
            popIn = false;
            return false;
        }
        newPage = this;
        // With no earlier page, such as in the first scene, nothing animates and the method
        // returns false.
        if(oldPage == null)
        {
            return false;
        }
        // Both slides start in the same frame; only the call order differs.
        if (back)
        {
            oldPage.SlideOut();
            newPage.SlideIn();
        }
        else
        {
            newPage.SlideIn();
            oldPage.SlideOut();
        }
        return true;
    }

    public static void Clear(TransitionManager page)
    {
        page.Destroy();
    }

    public void SlideIn()
    {
        startSlideTime = Time.time;
        if (back)
        {
            // Starts one full screen width off to the left for back or the right for forward,
            // keeping the local y.
            startX = -Screen.width;
            moveElement.transform.position = new Vector2(startX, moveElement.transform.localPosition.y);
        }
        else
        {
            startX = Screen.width;
            moveElement.transform.position = new Vector2(startX, moveElement.transform.localPosition.y);
        }
        isSlidingIn = true;
    }

    public void SlideOut()
    {
        // The outgoing page starts from x 0, its resting position.
        startX = 0;
        isSlidingOut = true;
        startSlideTime = Time.time;
    }

    public void Destroy()
    {
        Destroy(moveElement);
        Destroy(gameObject);
    }

    public static bool InTransition()
    {
        return (newPage != null && (newPage.isSlidingIn || newPage.isSlidingOut)) || (oldPage != null && (oldPage.isSlidingIn || oldPage.isSlidingOut));
    }

    private float Ease(float startTime, float duration)
    {
        float time = (Time.time - startTime) / duration;
        time = Mathf.Clamp(time, 0, 1);
        // Quadratic ease-out 1 - (t - 1)^2 with t clamped to 0..1. At half the duration it gives
        // 0.75.
        return -1 * (Mathf.Pow((time - 1), 2)) + 1;
    }

    public void DisableAll()
    {
        // Turns off every script under moveElement.
        MonoBehaviour[] scripts = moveElement.GetComponentsInChildren<MonoBehaviour>();
        foreach(MonoBehaviour m in scripts)
        {
            m.enabled = false;
        }
    }

    void Update () {
        if (isSlidingOut)
        {
            float percent = Ease(startSlideTime, .75f);
            if (back)
            {
                // Moves from startX toward Screen.width and forces y to 0.
                moveElement.transform.position = new Vector2(startX + (percent * (Screen.width - startX)), 0);
                if(moveElement.transform.position.x > Screen.width)
                {
                    Destroy(moveElement);
                    Destroy(gameObject);
                }
            }
            else
            {
                // Forward exit: moves from startX toward -Screen.width.
                moveElement.transform.position = new Vector2(startX + percent * (-Screen.width - startX), 0);
                if (moveElement.transform.position.x < -Screen.width)
                {
                    Destroy(moveElement);
                    Destroy(gameObject);
                }
            }
        }
        if (isSlidingIn)
        {
            float percent = Ease(startSlideTime, .75f);
            if (back)
            {
                moveElement.transform.position = new Vector2(startX + (percent * (0 - startX)), 0);
                // On arrival the page is snapped to x 0 and the old page is destroyed, which ends
                // InTransition.
                if (moveElement.transform.position.x >= 0)
                {
                    moveElement.transform.position = new Vector2(0, moveElement.transform.position.y);
                    isSlidingIn = false;
                    if(oldPage != null)
                    {
                        oldPage.Destroy();
                    }
                }
            }
            else
            {
                moveElement.transform.position = new Vector2(startX + (percent * (0 - startX)), 0);
                if (moveElement.transform.position.x <= 0)
                {
                    moveElement.transform.position = new Vector2(0, moveElement.transform.position.y);
                    isSlidingIn = false;
                    if (oldPage != null)
                    {
                        oldPage.Destroy();
                    }
                }
            }
        }
    }
}
