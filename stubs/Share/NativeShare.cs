// Stand-in for the native share sheet plugin (NativeShare): logs what would be shared.
using UnityEngine;

public static class NativeShare
{
    public static void PostImage(string url, Texture2D image)
    {
        Debug.Log("NativeShare: " + (image != null ? "image" : "no image") + " shared with link " + url);
    }
}
