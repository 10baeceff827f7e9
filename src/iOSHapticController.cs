/*
 * Lives for the whole app and gives the device's taptic feedback through a static instance; here
 * each feedback is written to the log.
 */
using UnityEngine;

public class iOSHapticController : MonoBehaviour {

	public static iOSHapticController instance = null;

	void Awake () {
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void TriggerNotificationSuccess () {
		Debug.Log("haptic: notification success");
	}

	public void TriggerNotificationError () {
		Debug.Log("haptic: notification error");
	}

	public void TriggerImpactLight () {
		Debug.Log("haptic: impact light");
	}
}
