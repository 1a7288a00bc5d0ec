// Stand-in for the Unity engine (UnityEngine): assets (TextAsset, Sprite, Texture2D, AudioClip, Font),
// AudioSource, WWW and the Android Java bridge. Nothing is drawn, played or fetched.
using System;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; } = 2;
        public int height { get; protected set; } = 2;
    }

    public enum TextureFormat
    {
        RGB24 = 3
    }

    /// <summary>A texture of the given size; no pixels are kept.</summary>
    public class Texture2D : Texture
    {
        public Texture2D() : this(2, 2)
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite();
        }
    }

    public class Font : Object
    {
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Plays nothing.</summary>
    public class AudioSource : Behaviour
    {
        public bool mute { get; set; }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }

    /// <summary>No network here: a download is done at once and gives a blank texture.</summary>
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url)
        {
        }

        public Texture2D texture { get { return new Texture2D(2, 2); } }

        public string error { get { return null; } }

        public override bool keepWaiting
        {
            get { return false; }
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }
    }

    /// <summary>The Java bridge of an Android build: calls are logged and return the type's default.</summary>
    public class AndroidJavaObject
    {
        private readonly string m_className;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_className = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject " + m_className + "." + methodName);
            return default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            object value = typeof(T) == typeof(AndroidJavaObject) ? new AndroidJavaObject(m_className + "." + fieldName) : null;
            return value == null ? default(T) : (T)value;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
