/*
 * Pulses uniform scale between 1 and 1 + ScaleDelta; each leg takes ScaleDelta × Duration seconds,
 * which is 0.75 s with the defaults.
 */
using UnityEngine;

public class Script_PulseScale : MonoBehaviour
{
	public float Duration = 3f;
	public float ScaleDelta = .25f;

	void Update()
	{
		float NewSize = 1f + Mathf.PingPong(Time.time / Duration, ScaleDelta);

		transform.localScale = new Vector3(NewSize, NewSize, NewSize);
	}
}
