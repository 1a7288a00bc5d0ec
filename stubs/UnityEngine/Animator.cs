// Stand-in for the Unity engine (UnityEngine): Animator. Clips are art and are not written: a played
// state ends on the next frame, calling the animation events that src/Resources/Animations.txt lists
// for it (state name, then the event methods in order).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal,
        UnscaledTime
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        internal float m_normalizedTime;

        public float normalizedTime
        {
            get { return m_normalizedTime; }
        }

        public bool IsName(string name)
        {
            return m_name != null && (name == m_name || name == "Base Layer." + m_name);
        }
    }

    public class Animator : Behaviour
    {
        private static Dictionary<string, string[]> s_events;
        private string m_state;
        private float m_normalizedTime;
        private int m_playFrame;

        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }

        /// <summary>Makes the state current from its start; it ends on the next frame.</summary>
        public void Play(string stateName)
        {
            Play(stateName, -1, 0f);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName;
            m_normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            m_playFrame = Time.frameCount;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_name = m_state, m_normalizedTime = m_normalizedTime };
        }

        /// <summary>True while a played state has not reached its end and time moves for it.</summary>
        internal bool IsPlaying
        {
            get
            {
                return m_state != null && m_normalizedTime < 1f && isActiveAndEnabled && speed != 0f
                    && (updateMode == AnimatorUpdateMode.UnscaledTime || Time.timeScale > 0f);
            }
        }

        /// <summary>The animation step of a frame: a state played on an earlier frame runs its events and ends.</summary>
        internal void Advance()
        {
            if (!IsPlaying || m_playFrame >= Time.frameCount)
            {
                return;
            }
            string state = m_state;
            m_normalizedTime = 1f;
            if (Events.TryGetValue(state, out string[] methods))
            {
                foreach (string method in methods)
                {
                    if (m_state != state || !isActiveAndEnabled)
                    {
                        break;
                    }
                    gameObject.SendMessage(method, null, SendMessageOptions.RequireReceiver);
                }
            }
        }

        private static Dictionary<string, string[]> Events
        {
            get
            {
                if (s_events == null)
                {
                    s_events = new Dictionary<string, string[]>();
                    string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Animations.txt");
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path))
                        {
                            string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                            if (parts.Length > 0 && !parts[0].StartsWith("#"))
                            {
                                s_events[parts[0]] = parts[1..];
                            }
                        }
                    }
                }
                return s_events;
            }
        }
    }
}
