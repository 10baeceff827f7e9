/*
 * Relays StartShrink to the linked camera's ShrinkAndDelete method.
 */
using UnityEngine;

public class StartGameManageShrinkEvent : MonoBehaviour {

    public LoonyTunesPlayCam cam;

    public void StartShrink()
    {
        cam.ShrinkAndDelete();
    }
}
