/*
 * Keeps a static handle to the tile pop sound so any tile can play it at its own pitch; calls made
 * before Start runs do nothing.
 */
using UnityEngine;

public class PopSoundManager : MonoBehaviour {

	public static PopSoundManager instance = null;

	public AudioSource popSound;

	public static void PlaySound(float pitch)
	{
		if (instance != null) {
			instance.popSound.pitch = pitch;
			instance.popSound.Play();
		}
	}

	void Start () {
		instance = this;
	}
}
