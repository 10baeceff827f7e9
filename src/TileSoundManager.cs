/*
 * Keeps a static handle to the tile sound so any code can play it; calls made before Start runs do
 * nothing.
 */
using UnityEngine;

public class TileSoundManager : MonoBehaviour {

    public static TileSoundManager instance = null;

    public AudioSource tileSound;

    public static void PlaySound()
    {
        if (instance != null) {
            instance.tileSound.Play();
        }
    }

    // Use this for initialization
    void Start () {
        instance = this;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
