using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

namespace Core.Audio
{
    /// <summary>
    /// Plays the clips of its list on numbered channels, one AudioSource each: channel 0 is music,
    /// the others sound effects. The audio (master), music and effects switches are kept in
    /// PlayerPrefs.
    /// </summary>
    public class AudioManager : MonoSingleton<AudioManager>
    {
        private const string AUDIO_ENABLED_KEY = "audio_manager_audio_enabled";
        private const string MUSIC_ENABLED_KEY = "audio_manager_music_enabled";
        private const string SFX_ENABLED_KEY = "audio_manager_sfx_enabled";

        /// <summary>
        /// Code reads clips by their position here, so the order is fixed.
        /// </summary>
        [SerializeField]
        private AudioClipReference[] m_clips;

        private Dictionary<int, AudioSource> m_channels = new Dictionary<int, AudioSource>();

        private bool m_audioEnabled;
        private bool m_musicEnabled;
        private bool m_sfxEnabled;

        public bool SFXEnabled
        {
            get { return m_sfxEnabled; }
        }

        protected override void Init()
        {
            m_audioEnabled = PlayerPrefs.GetInt(AUDIO_ENABLED_KEY, 1) == 1;
            m_musicEnabled = PlayerPrefs.GetInt(MUSIC_ENABLED_KEY, 1) == 1;
            m_sfxEnabled = PlayerPrefs.GetInt(SFX_ENABLED_KEY, 1) == 1;
        }

        public AudioClipReference GetClipAtIndex(int index)
        {
            return m_clips[index];
        }

        /// <summary>
        /// Plays the clip once on the channel given as priority (the first effects channel by
        /// default), if that channel's sound is switched on.
        /// </summary>
        public void PlayOneShot(AudioClipReference clip, int priority = (int)AudioChannels.FirstSfx, float volume = 1f)
        {
            if (IsChannelEnabled(priority))
            {
                GetChannel(priority).PlayOneShot(clip.clip, volume);
            }
        }

        /// <summary>
        /// Plays the clip of that name; an unknown name is logged and nothing plays.
        /// </summary>
        public void PlayOneShot(string clipName, int priority = (int)AudioChannels.FirstSfx, float volume = 1f)
        {
            foreach (AudioClipReference clip in m_clips)
            {
                if (clip.name == clipName)
                {
                    PlayOneShot(clip, priority, volume);
                    return;
                }
            }
            Debug.LogWarning("AudioManager: no clip named " + clipName);
        }

        public void Stop(int channel)
        {
            GetChannel(channel).Stop();
        }

        /// <summary>
        /// The master switch. save keeps the choice for later sessions; force applies it to the
        /// channels even when it has not changed.
        /// </summary>
        public void SetAudioEnable(bool enable, bool save = false, bool force = false)
        {
            SetSwitch(ref m_audioEnabled, enable, AUDIO_ENABLED_KEY, save, force);
        }

        public void SetMusicEnable(bool enable, bool save = false, bool force = false)
        {
            SetSwitch(ref m_musicEnabled, enable, MUSIC_ENABLED_KEY, save, force);
        }

        public void SetSFXEnable(bool enable, bool save = false, bool force = false)
        {
            SetSwitch(ref m_sfxEnabled, enable, SFX_ENABLED_KEY, save, force);
        }

        private void SetSwitch(ref bool current, bool enable, string key, bool save, bool force)
        {
            bool changed = current != enable;
            current = enable;
            if (save)
            {
                PlayerPrefs.SetInt(key, enable ? 1 : 0);
            }
            if (changed || force)
            {
                foreach (KeyValuePair<int, AudioSource> channel in m_channels)
                {
                    channel.Value.mute = !IsChannelEnabled(channel.Key);
                }
            }
        }

        private bool IsChannelEnabled(int channel)
        {
            return m_audioEnabled && (channel == (int)AudioChannels.Music ? m_musicEnabled : m_sfxEnabled);
        }

        private AudioSource GetChannel(int channel)
        {
            AudioSource source;
            if (!m_channels.TryGetValue(channel, out source))
            {
                source = gameObject.AddComponent<AudioSource>();
                source.mute = !IsChannelEnabled(channel);
                m_channels[channel] = source;
            }
            return source;
        }
    }
}
