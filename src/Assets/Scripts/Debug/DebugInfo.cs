/*
 * Shows on screen where the first two touches began: Update stores each new touch's x and y as
 * text, and OnGUI draws those four strings down the right edge of the screen on every GUI pass.
 */
using UnityEngine;

public class DebugInfo : MonoBehaviour
{
	/// <summary>
	/// Slots 0 and 1 hold touch 0's x and y, and slots 2 and 3 hold touch 1's; each keeps its last
	/// value until that touch begins again.
	/// </summary>
	private string[] touchCoords = new string[4];

	void Start ()
	{

	}

	void Update ()
	{
		if (Input.touchCount > 0 && Input.GetTouch (0).phase == TouchPhase.Began) {
			touchCoords [0] = string.Empty + Input.GetTouch (0).position.x;
			touchCoords [1] = string.Empty + Input.GetTouch (0).position.y;
		}
		if (Input.touchCount > 1 && Input.GetTouch (1).phase == TouchPhase.Began) {
			touchCoords [2] = string.Empty + Input.GetTouch (1).position.x;
			touchCoords [3] = string.Empty + Input.GetTouch (1).position.y;
		}
	}

	void OnGUI ()
	{
		GUI.Label (new Rect (Screen.width - 200, 10, 200, 20), touchCoords [0]);
		GUI.Label (new Rect (Screen.width - 200, 30, 200, 20), touchCoords [1]);
		GUI.Label (new Rect (Screen.width - 200, 50, 200, 20), touchCoords [2]);
		GUI.Label (new Rect (Screen.width - 200, 70, 200, 20), touchCoords [3]);
	}
}
