/*
 * Splits the screen width into equal integer-divided strips, giving each camera one full-height
 * viewport, left to right.
 */
using UnityEngine;

public class ScreensAsPanels : MonoBehaviour {

	[SerializeField] private Camera[] cameras;

	void Start () {
		int cameraCount = cameras.Length;
		for(int i = 0; i < cameraCount; i++) {
			cameras[i].pixelRect = new Rect(Screen.width / cameraCount * i, 0, Screen.width / cameraCount, Screen.height);
		}
	}
}
