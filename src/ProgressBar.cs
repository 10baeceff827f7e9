/*
 * A level pack's progress bar: SetPercent stretches the bar along x to the completed fraction,
 * 0 to 1.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour {

	public void SetPercent(float p)
	{
		transform.localScale = new Vector3(p, transform.localScale.y, transform.localScale.z);
	}
}
