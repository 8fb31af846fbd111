/*
 * Removes the Script_PulseScale effect and deactivates the object TimeBeforeDeactivate seconds
 * after CallAutodeactivate.
 */
using UnityEngine;

public class Script_Autodeactivate : MonoBehaviour
{
	public float TimeBeforeDeactivate = 2f;

	public void CallAutodeactivate()
	{
		// Invoke finds the method by its name string, so Autodeactivate must keep that name.
		Invoke("Autodeactivate", TimeBeforeDeactivate);
	}

	private void Autodeactivate()
	{
		Destroy(gameObject.GetComponent<Script_PulseScale>());
		gameObject.SetActive(false);
	}
}
