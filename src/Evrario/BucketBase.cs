using System;
using System.Collections;
using System.Collections.Generic;
using Evrario;

/// <summary>
/// A named group of save keys (GetBucketKey), saved and merged with the server's copy as one
/// table. Values are kept under their full keys (key + sub-key); a bucket claims its keys in
/// AddKeys and folds sub-keyed ones back to their registered prefix in CutLegacyKey.
/// </summary>
public abstract class BucketBase
{
    protected Hashtable m_data = new Hashtable();
    /// <summary>
    /// Keys that a server load must not bring back.
    /// </summary>
    protected List<string> m_keysToIgnoreOnServerLoad = new List<string>();

    private EvrarioSaveDataManager m_owner;

    public abstract string GetBucketKey();

    /// <summary>
    /// Subclasses call the base, then add each of their keys, mapped to themselves.
    /// </summary>
    public virtual void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
    }

    /// <summary>
    /// The registered key that a full key falls under; the base registers full keys only.
    /// </summary>
    public virtual string CutLegacyKey(string fullKey)
    {
        return fullKey;
    }

    /// <summary>
    /// Merges the flat table of every key that older clients kept on the server: keys of this
    /// bucket that are missing here are taken.
    /// </summary>
    public virtual void HandleLegacyServerData(Hashtable data)
    {
        foreach (DictionaryEntry entry in data)
        {
            string key = (string)entry.Key;
            if (m_owner.GetBucketForKey(key) == this)
            {
                TakeIfMissing(key, entry.Value);
            }
        }
    }

    /// <summary>
    /// Merges this bucket's table from the server: keys missing here are taken; the values
    /// held here win otherwise.
    /// </summary>
    public virtual void HandleBucketServerData(Hashtable data)
    {
        foreach (DictionaryEntry entry in data)
        {
            TakeIfMissing((string)entry.Key, entry.Value);
        }
    }

    /// <summary>
    /// Takes the server's value of param + append when it is greater than the one here, or when
    /// this bucket has none.
    /// </summary>
    protected virtual void CompareKeysGreater(Hashtable serverData, string param, string append = "")
    {
        string key = param + append;
        if (serverData.ContainsKey(key) && (!m_data.ContainsKey(key) || Convert.ToDouble(serverData[key]) > Convert.ToDouble(m_data[key])))
        {
            SetValue(key, serverData[key]);
        }
    }

    /// <summary>
    /// Removes keys that an older version used and this one no longer reads; runs after each
    /// load from disk. The base bucket knows of none.
    /// </summary>
    public virtual void RemoveAnyOldKeys()
    {
    }

    /// <summary>
    /// Runs after the bucket's table is read from disk, so a bucket can drop or reset values that
    /// must not outlive a session; the base bucket keeps every value.
    /// </summary>
    protected virtual void ProcessDataFromDisk()
    {
    }

    public object GetValue(string key)
    {
        return m_data[key];
    }

    public void SetValue(string key, object value)
    {
        m_data[key] = value;
        m_owner.SetDirty();
    }

    public void DeleteKey(string key)
    {
        if (m_data.ContainsKey(key))
        {
            m_data.Remove(key);
            m_owner.SetDirty();
        }
    }

    internal void Attach(EvrarioSaveDataManager owner)
    {
        m_owner = owner;
    }

    internal Hashtable GetData()
    {
        return m_data;
    }

    internal void LoadFromDisk(Hashtable data)
    {
        m_data = data ?? new Hashtable();
        ProcessDataFromDisk();
        RemoveAnyOldKeys();
    }

    private void TakeIfMissing(string key, object value)
    {
        if (!m_data.ContainsKey(key) && !m_keysToIgnoreOnServerLoad.Contains(key))
        {
            SetValue(key, value);
        }
    }
}

/// <summary>
/// Holds every key that no other bucket claims.
/// </summary>
public class BucketDefault : BucketBase
{
    public override string GetBucketKey()
    {
        return "BUCKET_DEFAULT";
    }
}
