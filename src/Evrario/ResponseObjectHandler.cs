/*
 * Wraps one parsed answer table so that callers get typed objects by id, by position or by helper
 * key. The constructor copies the hits and helpers out of the raw table. Build then caches each
 * object by the raw table it came from, so later lookups of the same hit or helper return the same
 * instance.
 */
using System.Collections;
using System.Collections.Generic;

namespace Evrario
{
    /// <summary>
    /// Reads one server answer: "hits" is the ordered list of requested objects, "helpers" holds
    /// related objects by key. Objects are built once, on first use, through ServerObjectFactory.
    /// </summary>
    public class ResponseObjectHandler
    {
        private readonly List<Hashtable> m_hits = new List<Hashtable>();
        private readonly Dictionary<string, Hashtable> m_helpers = new Dictionary<string, Hashtable>();
        private readonly List<string> m_helperOrder = new List<string>();
        /// <summary>
        /// Hashtable does not override Equals, so this cache is keyed by reference; changes made to
        /// a built object are seen by every later lookup of that hit.
        /// </summary>
        private readonly Dictionary<Hashtable, ServerObjectBase> m_built = new Dictionary<Hashtable, ServerObjectBase>();

        public ResponseObjectHandler(Hashtable response)
        {
            // A missing or non-list "hits" leaves the list empty; an element that is not a
            // Hashtable makes the cast throw.
            ArrayList hits = response["hits"] as ArrayList;
            if (hits != null)
            {
                foreach (object hit in hits)
                {
                    m_hits.Add((Hashtable)hit);
                }
            }

            Hashtable helpers = response["helpers"] as Hashtable;
            if (helpers != null)
            {
                foreach (DictionaryEntry entry in helpers)
                {
                    m_helperOrder.Add((string)entry.Key);
                    m_helpers[(string)entry.Key] = (Hashtable)entry.Value;
                }
                // Hashtable order is unspecified; sorting keys ordinally, e.g. "a1" before "b",
                // makes the typed GetHelperObject pick the same helper each time.
                m_helperOrder.Sort(System.StringComparer.Ordinal);
            }
        }

        /// <summary>
        /// The ids of the hits, in the server's order.
        /// </summary>
        public string[] GetOrder()
        {
            string[] order = new string[m_hits.Count];
            for (int i = 0; i < order.Length; i++)
            {
                // A hit without a string "id" leaves null in its slot.
                order[i] = m_hits[i]["id"] as string;
            }
            return order;
        }

        /// <summary>
        /// The raw data of a hit, or null when the index is out of range.
        /// </summary>
        public Hashtable GetHitData(int index)
        {
            return index >= 0 && index < m_hits.Count ? m_hits[index] : null;
        }

        public T GetHitFromIndex<T>(int index) where T : ServerObjectBase
        {
            // Null when the index is out of range, or when the built object is not a T.
            return Build(GetHitData(index)) as T;
        }

        public T GetHit<T>(string id) where T : ServerObjectBase
        {
            foreach (Hashtable hit in m_hits)
            {
                // The first hit with this id wins; later duplicates are never returned.
                if ((hit["id"] as string) == id)
                {
                    return Build(hit) as T;
                }
            }
            return null;
        }

        /// <summary>
        /// The first helper object of type T.
        /// </summary>
        public T GetHelperObject<T>() where T : ServerObjectBase
        {
            foreach (string key in m_helperOrder)
            {
                // Unregistered helper types are skipped; a subtype of T also matches.
                System.Type type = ServerObjectFactory.GetRegisteredType(m_helpers[key]["object_type"] as string);
                if (type != null && typeof(T).IsAssignableFrom(type))
                {
                    return Build(m_helpers[key]) as T;
                }
            }
            return null;
        }

        public T GetHelperObject<T>(string key) where T : ServerObjectBase
        {
            Hashtable data;
            return m_helpers.TryGetValue(key, out data) ? Build(data) as T : null;
        }

        private ServerObjectBase Build(Hashtable data)
        {
            if (data == null)
            {
                return null;
            }

            ServerObjectBase obj;
            if (!m_built.TryGetValue(data, out obj))
            {
                // Even a null result is stored, so the factory is not asked again for this table.
                obj = ServerObjectFactory.Create(data);
                m_built[data] = obj;
            }
            return obj;
        }
    }
}
