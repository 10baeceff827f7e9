/*
 * Persistent sound object holding the click, whoosh and music sources, reached through a static
 * instance set in Start and kept across scene loads; a second copy, from its scene loaded again,
 * destroys itself. On start it applies the saved "isMuted" flag to the global listener volume and
 * unmutes the music when its saved flag is 0. toggleMute flips the music mute and returns the new
 * state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UISoundManager : MonoBehaviour {

    private static UISoundManager instance;

    public AudioSource woosh;
    public AudioSource click;
    public AudioSource backgroundMusic;
    
    public static UISoundManager GetInstance()
    {
        return instance;
    }

    void Awake()
    {
    }

    // Use this for initialization
    void Start () {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        instance = this;
        int muted = PlayerPrefs.GetInt("isMuted", 0);
        if (muted == 0)
        {
            AudioListener.volume = 1f;
        }
        else
        {
            AudioListener.volume = 0.0f;
        }

        int isMusicMuted = PlayerPrefs.GetInt("isMusicMuted", 0);
        if (isMusicMuted == 0)
        {
            GetInstance().backgroundMusic.mute = false;
        }

	}
	
    public void playWoosh() {
        woosh.Play();
    }

    public void playClick() {
        click.Play();
    }
    
    /// <summary>
    /// Returns true when the music has just been muted and false when it has just been unmuted.
    /// </summary>
    public static bool toggleMute() {

        if (!instance.backgroundMusic.mute)
        {
            instance.backgroundMusic.mute = true;
            return true;
        }
        instance.backgroundMusic.mute = false;
        return false;
    }

}
