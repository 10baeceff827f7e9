/*
 * Springs its object's scale: Spring kicks the spring's velocity, and every frame a damped spring
 * pulls the uniform scale back to 1, so the object overshoots and settles.
 */
using UnityEngine;

public class Bouncer : MonoBehaviour {

	float v;

	public void Spring(float velocity)
	{
		v = velocity;
	}

	void Update ()
	{
		v = DoRegSpringScale(gameObject, 1, 0.1f, 24, v);
	}

	float DoRegSpringScale(GameObject obj, float xt, float zeta, float omega, float v)
	{
		float x = obj.transform.localScale.x;
		float h = Time.deltaTime;
		float f = 1.0f + 2.0f * h * zeta * omega;
		float oo = omega * omega;
		float hoo = h * oo;
		float hhoo = h * hoo;
		float detInv = 1.0f / (f + hhoo);
		float detX = f * x + h * v + hhoo * xt;
		float detV = v + hoo * (xt - x);
		obj.transform.localScale = new Vector3(detX * detInv, detX * detInv, detX * detInv);
		return detV * detInv;
	}
}
