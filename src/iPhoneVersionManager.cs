/*
 * Holds a reference to an iosHaptic object; its methods are empty.
 */
using UnityEngine;

public class iPhoneVersionManager : MonoBehaviour {
    public GameObject iosHaptic;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
