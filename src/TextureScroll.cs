/*
 * Scrolls the renderer's main texture by adding the scroll step to an accumulated offset every
 * Update.
 */
using UnityEngine;

public class TextureScroll : MonoBehaviour {

    public MeshRenderer mr;
    public Vector2 scroll;
    Vector2 curScroll;

    // Use this for initialization
    void Start () {
        mr = GetComponent<MeshRenderer>();
        curScroll = new Vector2(0, 0);
        
	}
	
	// Update is called once per frame
	void Update () {
        curScroll += scroll;
        // mr.material gives this renderer its own material copy, so objects sharing the material
        // do not scroll along.
        mr.material.SetTextureOffset("_MainTex", curScroll);
	}
}
