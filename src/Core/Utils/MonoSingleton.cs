using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// One instance of T, found in the scene or created on its own object that survives screen and
    /// scene changes: a copy of the prefab Prefabs/Singletons/(type name) in Resources when there is
    /// one (so it carries inspector data), else a new object. The first instance to wake up wins;
    /// later ones remove themselves.
    /// </summary>
    public class MonoSingleton<T> : BaseBehaviour where T : MonoSingleton<T>
    {
        private const string PREFAB_FOLDER = "Prefabs/Singletons/";

        private static T s_instance;

        public static T Instance
        {
            get { return GetTypedInstance<T>(); }
        }

        /// <summary>
        /// Like Instance, but creates a U when there is no instance yet, so a game subclass can
        /// take the place of the framework type.
        /// </summary>
        public static U GetTypedInstance<U>() where U : T
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<U>();
                if (s_instance == null)
                {
                    GameObject prefab = Resources.Load<GameObject>(PREFAB_FOLDER + typeof(U).Name);
                    U created = prefab != null ? Instantiate(prefab).GetComponent<U>() : new GameObject(typeof(U).Name).AddComponent<U>();
                    if (s_instance == null)
                    {
                        s_instance = created;
                    }
                }
            }
            return s_instance as U;
        }

        /// <summary>
        /// Reading Instance to call this creates the singleton; the call itself has nothing left to do.
        /// </summary>
        public void Touch()
        {
        }

        protected override void Awake()
        {
            base.Awake();

            if (s_instance != null && s_instance != this)
            {
                Destroy(this);
                return;
            }

            s_instance = (T)this;
            if (transform.parent == null)
            {
                DontDestroyOnLoad(gameObject);
            }
            Init();
        }

        /// <summary>
        /// Called once, when this becomes the instance.
        /// </summary>
        protected virtual void Init()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (s_instance == this)
            {
                s_instance = null;
            }
        }
    }
}
