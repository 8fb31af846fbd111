/*
 * Fades the mesh material's alpha back and forth between 0.05 and FinalAlpha + 0.05 while keeping
 * its starting color; each leg lasts one second whatever FinalAlpha is.
 */
using UnityEngine;

public class Script_PulseAlpha : MonoBehaviour
{
	private Color InitialColor;
	public float FinalAlpha = .1f;

	void Start()
	{
		InitialColor = GetComponent<MeshRenderer>().material.color;
	}

	void Update()
	{
		GetComponent<MeshRenderer>().material.color = new Vector4(InitialColor.r, InitialColor.g, InitialColor.b, Mathf.PingPong(Time.time * FinalAlpha, FinalAlpha) + .05f);
	}
}
