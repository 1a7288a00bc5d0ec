using System;
using UnityEngine;

namespace Core.Audio
{
    /// <summary>
    /// A clip in AudioManager's list, with the name it is played by.
    /// </summary>
    [Serializable]
    public class AudioClipReference
    {
        public string name;

        public AudioClip clip;
    }
}
