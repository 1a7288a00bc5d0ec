using System;
using UnityEngine;

namespace UI
{
    public static class SnapShot
    {
        /// <summary>
        /// Copies the screen area under target into a new texture. Call it at the end of a frame,
        /// once the canvas is drawn.
        /// </summary>
        public static void TakeCanvasSnapshot(RectTransform target, Action<Texture2D> onTaken)
        {
            Vector3[] corners = new Vector3[4];
            target.GetWorldCorners(corners);
            Rect area = new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);

            Texture2D texture = new Texture2D((int)area.width, (int)area.height, TextureFormat.RGB24, false);
            texture.ReadPixels(area, 0, 0);
            texture.Apply();
            onTaken(texture);
        }
    }
}
