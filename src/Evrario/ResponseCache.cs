/*
 * Caches GET answers in memory under a key built from the method, path and serialized arguments.
 * Each entry carries its arrival time and a flag saying whether it belongs in the disk file.
 * m_order keeps keys oldest-first by last store. SaveToDisk writes the flagged entries in that
 * order, and LoadFromDisk rebuilds both collections from the file. RemovePath drops a path's
 * entries after a write to it, and Search builds an answer from objects held in the flagged
 * entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Save;
using Core.Utils;
using Evrario.CustomObjectSerializer;

namespace Evrario
{
    /// <summary>
    /// Earlier GET answers by request key, with the time they arrived. Answers of requests marked
    /// cacheToDisk are also written to a file and read back on the next run.
    /// </summary>
    internal class ResponseCache
    {
        private const string CACHE_FILE = "evrario_response_cache.json";

        private class Entry
        {
            public long time;
            public bool onDisk;
            public Hashtable response;
        }

        private readonly Dictionary<string, Entry> m_entries = new Dictionary<string, Entry>();
        /// <summary>
        /// A re-stored key moves to the end, so the list never holds a key twice and always has the
        /// same keys as m_entries.
        /// </summary>
        private readonly List<string> m_order = new List<string>();

        public static string GetKey(Request request)
        {
            // Example: a GET of "/scores" with args {"limit":10} gives the key GET /scores
            // {"limit":10}. The space after the path is what RemovePath matches on.
            return request.method + " " + request.GetPath() + " " + HashtableJson.ToJson(request.requestData.args);
        }

        public void LoadFromDisk()
        {
            m_entries.Clear();
            m_order.Clear();
            Hashtable stored = HashtableJson.ParseObject(DataFile.Read(CACHE_FILE));
            ArrayList entries = stored != null ? stored["entries"] as ArrayList : null;
            if (entries == null)
            {
                return;
            }
            // Entries keep their saved time, so ages keep counting across runs. They are flagged
            // for disk, so the next save keeps them.
            foreach (Hashtable entry in entries)
            {
                Store((string)entry["key"], (Hashtable)entry["response"], Convert.ToInt64(entry["time"]), true);
            }
        }

        /// <summary>
        /// The cached answer, or null; age is how many milliseconds ago it arrived.
        /// </summary>
        public Hashtable Get(string key, out long age)
        {
            Entry entry;
            if (m_entries.TryGetValue(key, out entry))
            {
                age = Date.GetEpochTimeMills() - entry.time;
                return entry.response;
            }
            // A miss reports an age of long.MaxValue, so any maximum-age test treats it as too
            // old.
            age = long.MaxValue;
            return null;
        }

        public void Put(string key, Hashtable response, bool toDisk)
        {
            Store(key, response, Date.GetEpochTimeMills(), toDisk);
            if (toDisk)
            {
                // The whole file is rewritten on every disk-bound Put; a memory-only Put leaves
                // the file alone.
                SaveToDisk();
            }
        }

        /// <summary>
        /// Drops the cached GETs of a path and of the paths below it, after a write to it.
        /// </summary>
        public void RemovePath(string path)
        {
            bool diskChanged = false;
            // ToArray copies the keys so the list can be changed inside the loop.
            foreach (string key in m_order.ToArray())
            {
                // Example: for path "/a", the keys for "/a" and "/a/b" are dropped, but the key
                // for "/ab" stays, because the match needs a space or a slash right after the
                // path. Keys of other methods are never dropped.
                if (key.StartsWith("GET " + path + " ") || key.StartsWith("GET " + path + "/"))
                {
                    // The file is rewritten only if a dropped entry was stored on it.
                    diskChanged |= m_entries[key].onDisk;
                    m_entries.Remove(key);
                    m_order.Remove(key);
                }
            }
            if (diskChanged)
            {
                SaveToDisk();
            }
        }

        /// <summary>
        /// An answer made of every object (hit or helper) kept on disk that the criteria select, one
        /// per id, in the order they were cached; null when there are none.
        /// </summary>
        public Hashtable Search(CacheSearchCriteria criteria)
        {
            List<string> ids = new List<string>();
            Dictionary<string, object> found = new Dictionary<string, object>();
            foreach (string key in m_order)
            {
                if (!m_entries[key].onDisk)
                {
                    continue;
                }
                Hashtable response = m_entries[key].response;
                List<object> objects = new List<object>();
                if (response["hits"] is ArrayList)
                {
                    objects.AddRange(((ArrayList)response["hits"]).ToArray());
                }
                if (response["helpers"] is Hashtable)
                {
                    objects.AddRange(new ArrayList(((Hashtable)response["helpers"]).Values).ToArray());
                }
                // Every hit and helper value is cast to Hashtable. An object with an id already
                // found replaces the earlier one but keeps the earlier one's position in ids.
                foreach (Hashtable obj in objects)
                {
                    string id = obj["id"] as string;
                    if (id != null && criteria.Matches(obj))
                    {
                        if (!found.ContainsKey(id))
                        {
                            ids.Add(id);
                        }
                        found[id] = obj;
                    }
                }
            }
            if (ids.Count == 0)
            {
                return null;
            }

            ArrayList hits = new ArrayList();
            foreach (string id in ids)
            {
                hits.Add(found[id]);
            }
            Hashtable answer = new Hashtable();
            answer["hits"] = hits;
            return answer;
        }

        private void Store(string key, Hashtable response, long time, bool onDisk)
        {
            // Remove followed by Add moves a re-stored key to the end of the order.
            m_order.Remove(key);
            m_order.Add(key);
            m_entries[key] = new Entry { time = time, onDisk = onDisk, response = response };
        }

        private void SaveToDisk()
        {
            ArrayList entries = new ArrayList();
            foreach (string key in m_order)
            {
                Entry entry = m_entries[key];
                if (entry.onDisk)
                {
                    Hashtable stored = new Hashtable();
                    stored["key"] = key;
                    stored["time"] = entry.time;
                    stored["response"] = entry.response;
                    entries.Add(stored);
                }
            }
            Hashtable file = new Hashtable();
            file["entries"] = entries;
            DataFile.Write(CACHE_FILE, HashtableJson.ToJson(file));
        }
    }
}
