/*
 * Spins the object about the world Y axis each frame by speed times the curve's value at the time
 * elapsed, keeping only yaw.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
	public AnimationCurve curve;
	public float speed;

	float time = 0;

	void Update()
	{
		time += Time.deltaTime;
		var rate = curve.Evaluate(time);
		transform.rotation = Quaternion.Euler(new Vector3(0, transform.rotation.eulerAngles.y + rate * speed, 0));
	}
}
