using System;
using System.Collections;
using System.Collections.Generic;
using Core.Save;
using Core.Utils;
using Evrario.CustomObjectSerializer;
using EvrarioObjects;
using UnityEngine;

namespace Evrario
{
    /// <summary>
    /// The save data behind Core.Utils.SaveDataManager: values in buckets, each key in the bucket
    /// that registered it (unknown keys in the default bucket). Changes are written to disk at the
    /// end of the frame; Save(true) and pausing the app also send the buckets to the server, and
    /// LoadFromServer merges the server's copy through each bucket's merge rules.
    /// </summary>
    public class EvrarioSaveDataManager : MonoSingleton<EvrarioSaveDataManager>
    {
        private const string SAVE_FILE = "evrario_save_data.json";

        private readonly List<BucketBase> m_buckets = new List<BucketBase>();
        private readonly Dictionary<string, BucketBase> m_keyBucketDict = new Dictionary<string, BucketBase>();
        private readonly Dictionary<string, BucketBase> m_fullKeyBuckets = new Dictionary<string, BucketBase>();
        private BucketBase m_defaultBucket;
        private bool m_dirty;

        protected override void Init()
        {
            base.Init();
            CreateBuckets();
            LoadFromDisk();
        }

        /// <summary>
        /// Adds the SDK's default bucket; games add theirs after calling this.
        /// </summary>
        protected virtual void CreateBuckets()
        {
            m_defaultBucket = new BucketDefault();
            AddBucket(m_defaultBucket);
        }

        protected void AddBucket(BucketBase bucket)
        {
            bucket.Attach(this);
            m_buckets.Add(bucket);
            bucket.AddKeys(m_keyBucketDict);
            m_fullKeyBuckets.Clear();
        }

        /// <summary>
        /// The bucket that registered the key, or the prefix its bucket cuts it to; else the
        /// default bucket.
        /// </summary>
        public BucketBase GetBucketForKey(string fullKey)
        {
            BucketBase bucket;
            if (m_fullKeyBuckets.TryGetValue(fullKey, out bucket))
            {
                return bucket;
            }

            if (!m_keyBucketDict.TryGetValue(fullKey, out bucket))
            {
                bucket = m_defaultBucket;
                foreach (BucketBase candidate in m_buckets)
                {
                    BucketBase owner;
                    string cut = candidate.CutLegacyKey(fullKey);
                    if (cut != fullKey && m_keyBucketDict.TryGetValue(cut, out owner) && owner == candidate)
                    {
                        bucket = candidate;
                        break;
                    }
                }
            }
            m_fullKeyBuckets[fullKey] = bucket;
            return bucket;
        }

        /// <summary>
        /// Moves data kept outside the market into it; the SDK keeps no such data itself.
        /// </summary>
        public virtual void ProcessMigrationDataToMarket()
        {
        }

        /// <summary>
        /// Writes the buckets to disk, and with sendToServer also to the player's copy on the
        /// server.
        /// </summary>
        public void Save(bool sendToServer = false)
        {
            SaveToDisk();
            if (sendToServer)
            {
                Request request = new Request()
                {
                    method = "PUT",
                    endpoint = "save-data"
                };
                // A copy: the server gets the values as they are now, not when the request is sent.
                request.requestData.args["buckets"] = HashtableJson.Parse(HashtableJson.ToJson(GetBucketTables()));
                MonoSingleton<Server>.Instance.QueueRequest(request, null, SaveFailed, null, null, 0, null);
            }
        }

        /// <summary>
        /// Fetches the player's buckets from the server and merges them: a bucket table through
        /// HandleBucketServerData, the flat table of older clients through HandleLegacyServerData.
        /// The callback runs when done, after a failure too.
        /// </summary>
        public void LoadFromServer(Action onComplete)
        {
            Request request = new Request()
            {
                method = "GET",
                endpoint = "save-data"
            };
            MonoSingleton<Server>.Instance.QueueRequest(request, null, (Hashtable error) =>
            {
                Debug.LogWarning("EvrarioSaveDataManager: server data not loaded (code " + error["code"] + ")");
                if (onComplete != null)
                {
                    onComplete();
                }
            }, (ResponseObjectHandler handler) =>
            {
                MergeServerData(handler.GetHitFromIndex<PlayerSaveData>(0));
                if (onComplete != null)
                {
                    onComplete();
                }
            }, null, 0, null);
        }

        internal void SetDirty()
        {
            m_dirty = true;
        }

        private void MergeServerData(PlayerSaveData serverData)
        {
            if (serverData == null)
            {
                return;
            }

            foreach (BucketBase bucket in m_buckets)
            {
                if (serverData.legacy != null)
                {
                    bucket.HandleLegacyServerData(serverData.legacy);
                }
                Hashtable table = serverData.buckets != null ? serverData.buckets[bucket.GetBucketKey()] as Hashtable : null;
                if (table != null)
                {
                    bucket.HandleBucketServerData(table);
                }
            }
            SaveToDisk();
        }

        private Hashtable GetBucketTables()
        {
            Hashtable tables = new Hashtable();
            foreach (BucketBase bucket in m_buckets)
            {
                tables[bucket.GetBucketKey()] = bucket.GetData();
            }
            return tables;
        }

        private void LoadFromDisk()
        {
            Hashtable stored = HashtableJson.ParseObject(DataFile.Read(SAVE_FILE)) ?? new Hashtable();
            foreach (BucketBase bucket in m_buckets)
            {
                bucket.LoadFromDisk(stored[bucket.GetBucketKey()] as Hashtable);
            }
        }

        private void SaveToDisk()
        {
            DataFile.Write(SAVE_FILE, HashtableJson.ToJson(GetBucketTables()));
            m_dirty = false;
        }

        private void SaveFailed(Hashtable error)
        {
            Debug.LogWarning("EvrarioSaveDataManager: buckets not sent (code " + error["code"] + ")");
        }

        private void LateUpdate()
        {
            if (m_dirty)
            {
                SaveToDisk();
            }
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                Save(true);
            }
        }

        protected override void OnDestroy()
        {
            if (m_dirty)
            {
                SaveToDisk();
            }
            base.OnDestroy();
        }
    }
}
