// Stand-in for the Unity engine (UnityEngine): the player loop that tests and the Player drive, the
// scene's object list, the messages found by name and the Awake/OnEnable/OnDisable/OnDestroy cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Stand-in only: runs frames the way the engine's player loop does.</summary>
    public static class EngineLoop
    {
        /// <summary>
        /// Runs frames for the engine in order. EngineLoop steps through Start, Update, coroutines,
        /// animators, LateUpdate, layout, OnGUI and end-of-frame coroutines, then performs the
        /// Destroys that are due. SceneObjects keeps every GameObject in creation order. Lifecycle
        /// sends Awake, OnEnable and OnDisable when objects are activated or deactivated. Messages
        /// finds script methods by name, calls them and runs an IEnumerator result as a coroutine.
        /// </summary>
        private static readonly List<KeyValuePair<Object, float>> s_pendingDestroys = new List<KeyValuePair<Object, float>>();

        /// <summary>Set when a shown text changes (a count that eases in Update), cleared by each frame.</summary>
        internal static bool s_textChanged;

        /// <summary>Quits the running game as the engine would (OnApplicationQuit, PlayerPrefs saved, every
        /// object destroyed), then starts empty: Time reset, persistentDataPath = dataPath, PlayerPrefs
        /// loaded from there, resource caches cleared.</summary>
        public static void Reset(string dataPath)
        {
            Quit();
            Time.Reset();
            Application.persistentDataPath = dataPath;
            // The network always counts as reachable over a local network and the screen is always
            // 1080 by 1920 here, whereas Unity reports the device's actual connection and screen
            // size.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Screen.width = 1080;
            Screen.height = 1920;
            Resources.ClearCaches();
            PlayerPrefs.Load();
        }

        /// <summary>Sends OnApplicationQuit, saves PlayerPrefs and destroys every object.</summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
            // Objects created while others are destroyed (a singleton asked for again) go as well.
            for (int pass = 0; pass < 5 && SceneObjects.AllObjects().Length > 0; pass++)
            {
                foreach (GameObject go in SceneObjects.AllObjects())
                {
                    if (Object.IsAlive(go) && go.transform.parent == null)
                    {
                        SceneObjects.DestroyNow(go);
                    }
                }
            }
            SceneObjects.Clear();
            s_pendingDestroys.Clear();
            Coroutines.s_all.Clear();
        }

        /// <summary>Sends OnApplicationPause(paused) to every active MonoBehaviour.</summary>
        public static void Pause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        /// <summary>One frame: Start for new components, Update, coroutines, animators, LateUpdate,
        /// layout, OnGUI, end-of-frame coroutines, then the Destroys that are due.</summary>
        public static void Frame()
        {
            s_textChanged = false;
            Time.Advance();
            RunStarts();
            // Only Update is sent in this step: this loop never sends FixedUpdate, which Unity
            // calls on its fixed timestep, so scripts' FixedUpdate methods are never called here.
            ForEachBehaviour(b => b.m_started, "Update");
            Coroutines.RunPhase(false);
            foreach (Animator a in Object.FindObjectsOfType<Animator>())
            {
                a.Advance();
            }
            ForEachBehaviour(b => b.m_started, "LateUpdate");
            UpdateCanvases();
            // OnGUI is sent once per frame here, while Unity calls it once for each GUI event,
            // which can be several times in one frame.
            ForEachBehaviour(b => b.m_started, "OnGUI");
            Coroutines.RunPhase(true);
            Input.EndFrame();
            // Due Destroys are carried out after OnGUI and the end-of-frame coroutines here,
            // whereas Unity completes a Destroy after the current Update loop and before
            // rendering.
            RunDestroys();
        }

        /// <summary>Sizes root canvases to the screen and runs the layout groups, as the engine does
        /// before drawing.</summary>
        public static void UpdateCanvases()
        {
            foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>())
            {
                canvas.Drive();
            }
            foreach (UI.LayoutGroup group in Object.FindObjectsOfType<UI.LayoutGroup>())
            {
                if (group.isActiveAndEnabled)
                {
                    group.Layout();
                }
            }
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until no coroutine runs, no animation plays and no text changed in the
        /// last frame (at most maxFrames);
        /// returns the number of frames run.</summary>
        public static int RunUntilIdle(int maxFrames)
        {
            int n = 0;
            while (n < maxFrames && !IsIdle())
            {
                Frame();
                n++;
            }
            return n;
        }

        public static bool IsIdle()
        {
            if (s_textChanged || Coroutines.s_all.Count > 0 || s_pendingDestroys.Count > 0)
            {
                return false;
            }
            foreach (Animator a in Object.FindObjectsOfType<Animator>())
            {
                if (a.IsPlaying)
                {
                    return false;
                }
            }
            return !SceneObjects.HasPendingStart();
        }

        internal static void QueueDestroy(Object obj, float when)
        {
            s_pendingDestroys.Add(new KeyValuePair<Object, float>(obj, when));
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 10 && SceneObjects.HasPendingStart(); pass++)
            {
                foreach (MonoBehaviour b in SceneObjects.Behaviours())
                {
                    if (!b.m_started && b.m_awoken && b.isActiveAndEnabled && Object.IsAlive(b))
                    {
                        b.m_started = true;
                        Messages.Send(b, "Start", null);
                    }
                }
            }
        }

        private static void ForEachBehaviour(Func<MonoBehaviour, bool> filter, string message)
        {
            foreach (MonoBehaviour b in SceneObjects.Behaviours())
            {
                if (Object.IsAlive(b) && filter(b) && b.isActiveAndEnabled)
                {
                    Messages.Send(b, message, null);
                }
            }
        }

        private static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour b in SceneObjects.Behaviours())
            {
                if (Object.IsAlive(b) && b.isActiveAndEnabled)
                {
                    Messages.Send(b, message, arg);
                }
            }
        }

        private static void RunDestroys()
        {
            List<KeyValuePair<Object, float>> due = s_pendingDestroys.FindAll(p => p.Value <= Time.time);
            s_pendingDestroys.RemoveAll(p => p.Value <= Time.time);
            foreach (KeyValuePair<Object, float> p in due)
            {
                if (Object.IsAlive(p.Key))
                {
                    SceneObjects.DestroyNow(p.Key);
                }
            }
        }
    }

    /// <summary>The loaded scene: every GameObject in creation order.</summary>
    internal static class SceneObjects
    {
        private static readonly List<GameObject> s_objects = new List<GameObject>();

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static GameObject[] AllObjects()
        {
            return s_objects.ToArray();
        }

        internal static void Clear()
        {
            s_objects.Clear();
        }

        internal static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.m_components)
                    {
                        if (c is MonoBehaviour b)
                        {
                            list.Add(b);
                        }
                    }
                }
            }
            return list;
        }

        internal static bool HasPendingStart()
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.m_started && b.m_awoken && b.isActiveAndEnabled)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Destroys now: OnDisable and OnDestroy as the engine sends them, then fake null.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    Lifecycle.Deactivate(go);
                }
                DestroyHierarchy(go);
                if (go.transform.parent != null)
                {
                    go.transform.parent.m_children.Remove(go.transform);
                    go.transform.m_parent = null;
                }
            }
            else if (obj is Transform t)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.m_enabledSent)
                {
                    Lifecycle.SendDisable(b);
                }
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
                if (c.m_awoken)
                {
                    Messages.Send(c, "OnDestroy", null);
                }
                c.m_gameObject.m_components.Remove(c);
                c.m_destroyed = true;
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        private static void DestroyHierarchy(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
                if (c.m_awoken && !c.m_destroyed)
                {
                    Messages.Send(c, "OnDestroy", null);
                }
                c.m_destroyed = true;
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                DestroyHierarchy(child.gameObject);
            }
            go.m_destroyed = true;
            s_objects.Remove(go);
        }
    }

    /// <summary>Awake, OnEnable and OnDisable as the engine sends them on activation changes.</summary>
    internal static class Lifecycle
    {
        internal static void Awaken(Component c)
        {
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                Messages.Send(c, "Awake", null);
            }
            if (c is Behaviour b && b.m_Enabled && !b.m_enabledSent && Object.IsAlive(b) && b.gameObject.activeInHierarchy)
            {
                SendEnable(b);
            }
        }

        internal static void SendEnable(Behaviour b)
        {
            b.m_enabledSent = true;
            Messages.Send(b, "OnEnable", null);
        }

        internal static void SendDisable(Behaviour b)
        {
            b.m_enabledSent = false;
            Messages.Send(b, "OnDisable", null);
        }

        /// <summary>The object became active in the hierarchy: Awake/OnEnable for it and its active children.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (Object.IsAlive(c) && go.activeInHierarchy)
                {
                    Awaken(c);
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        /// <summary>The object became inactive: OnDisable for it and its children; their coroutines stop.</summary>
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb);
                }
                if (c is Behaviour b && b.m_enabledSent)
                {
                    SendDisable(b);
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }
    }

    /// <summary>Script methods found by name, private ones and those of base classes included.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> s_cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

        private static MethodInfo Find(Type type, string name, bool withArgument)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            if (!s_cache.TryGetValue(key, out MethodInfo[] found))
            {
                found = new MethodInfo[2];
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.IsGenericMethod)
                        {
                            continue;
                        }
                        int n = m.GetParameters().Length;
                        if (n == 0 && found[0] == null)
                        {
                            found[0] = m;
                        }
                        else if (n == 1 && found[1] == null)
                        {
                            found[1] = m;
                        }
                    }
                    if (found[0] != null || found[1] != null)
                    {
                        break;
                    }
                }
                s_cache[key] = found;
            }
            return withArgument && found[1] != null ? found[1] : found[0] ?? found[1];
        }

        /// <summary>Calls the named method if the object has one; exceptions are logged as the engine does.
        /// A method returning IEnumerator on a MonoBehaviour runs as a coroutine.</summary>
        internal static bool Send(object target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name, arg != null);
            if (m == null)
            {
                return false;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new object[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }
    }
}
