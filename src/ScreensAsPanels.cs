using UnityEngine;

public class ScreensAsPanels : MonoBehaviour {

	[SerializeField] private Camera[] cameras;

	void Start () {
		int pCameraCount = cameras.Length;
		// Integer division: at width 1080 with 4 cameras each panel is 270 pixels wide, and any
		// remainder is left uncovered on the right.
		for(int i = 0; i < pCameraCount; i++) {
			cameras[i].pixelRect = new Rect(Screen.width / pCameraCount * i, 0, Screen.width / pCameraCount, Screen.height);
		}
	}
}
