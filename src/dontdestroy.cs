/*
 * Keeps the attached object alive across scene loads by marking it in Awake.
 */
using UnityEngine;

public class dontdestroy : MonoBehaviour {
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

}
