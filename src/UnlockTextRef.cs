/*
 * Holds a reference to one UI Text for other scripts to reach.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockTextRef : MonoBehaviour {

    public Text text;
}
