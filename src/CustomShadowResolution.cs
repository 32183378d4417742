/*
 * Sets the attached Light's custom shadow resolution to twice the inspector Value, in edit mode as
 * well as at runtime, with a reset flag and a floor of zero.
 */
using UnityEngine;

[ExecuteInEditMode] 
[RequireComponent(typeof(Light))]
[AddComponentMenu("RealToon/Tools/Custom Shadow Resolution")]
public class CustomShadowResolution : MonoBehaviour {


	[Header("Custom Shadow Resolution V1.0.0")]
	[Header("Note: Higher Shadow Resolution = More GPU RAM Usage.")]
	[Header("For RealToon Built-In RP Only")]
	[Space(10)]
	[Tooltip ("Input value")]
	public int Value = 2048;
	[Tooltip ("Final Resolution (Value * 2)")]
	public int FinalResolution = 4096;

	[Space(10)]
	[Tooltip ("Reset to default value")]
	public bool Reset;

	void Update()
	{
		//Get Light Component
		GetComponent<Light> ().shadowCustomResolution = FinalResolution;
		FinalResolution = Value*2;

		if (Reset) {
			Value = 2048;
			FinalResolution = 4096;
			Reset = false;
		}

		// Negative input is clamped to zero. For example, Value -5 gives FinalResolution 0.
		if (Value < 0) {
			Value = 0;
			FinalResolution = 0;
		}
		
	}


}
