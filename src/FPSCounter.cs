/*
 * Shows a smoothed frame time and frames per second in the top-left corner using IMGUI.
 */
using UnityEngine;

    public class FPSCounter : MonoBehaviour
    {

        float deltaTime = 0.0f;
        
        void Update()
        {
            // Moves the average a tenth of the way toward each new frame time. For example, 0.016
            // followed by a 0.026 frame becomes 0.017.
            deltaTime += (UnityEngine.Time.deltaTime - deltaTime) * 0.1f;
        }

        void OnGUI()
        {
            int w = Screen.width, h = Screen.height;
            GUIStyle style = new GUIStyle();
            
            Rect rect = new Rect(0, 0, w, h * 2 / 100);
            style.alignment = TextAnchor.UpperLeft;
            style.fontSize = h * 2 / 100;
            style.normal.textColor = new Color (0.0f, 0.0f, 0.5f, 1.0f);
            float ms = deltaTime * 1000.0f;
            float fps = 1.0f / deltaTime;
            string text = string.Format("{0:0.0} ms ({1:0.} fps)", ms, fps);
            GUI.Label(rect, text, style); 
        }
    }
