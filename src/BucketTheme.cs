/*
 * Registers which save keys belong to the theme bucket so the save system can route each key here.
 * It covers both the older skin keys and the newer selected-theme key, and folds every per-skin
 * unlock entry into one registered key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Core;
using Core.Utils;
using Evrario.Market;
using Evrario;
using Core.Localisation;
using EvrarioObjects;
using System.Security.Cryptography;

public class BucketTheme : BucketBase
{
    /// <summary>
    /// Identifier returned by GetBucketKey for this bucket.
    /// </summary>
    private const string BUCKET_KEY = "BUCKET_THEME";

    // OLD DATA
    public const string           SELECTED_SKIN_ID_KEY                    =   "selected_skin_id";             // value - string. keep it standardized, can be pool key or enum tostring.
    public const string           SELECTED_SKIN_KEY                       =   "selected_skin";                // value - int.

    /// <summary>
    /// Stored as one entry per skin under keys that extend this prefix; CutLegacyKey maps all of
    /// them back to this single registered key.
    /// </summary>
    public const string           UNLOCKED_SKIN_KEY                       =   "unlocked_skin";                // value - bool. array of bool for each skin.

    // NEW DATA
    public const string           SELECTED_THEME_KEY                      =   "selected_theme";               // value - string.

    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);

        // Dictionary.Add throws on a duplicate key, so each key here must not be claimed by any
        // other bucket or by the base AddKeys.
        keyBucketDict.Add(SELECTED_SKIN_ID_KEY, this);
        keyBucketDict.Add(SELECTED_SKIN_KEY, this);

        keyBucketDict.Add(UNLOCKED_SKIN_KEY, this);

        keyBucketDict.Add(SELECTED_THEME_KEY, this);
    }

    /// <summary>
    /// Any key that starts with UNLOCKED_SKIN_KEY, including a longer per-skin key, becomes the
    /// bare prefix so it matches the registered entry; every other key uses the base rule.
    /// </summary>
    public override string CutLegacyKey( string fullKey )
    {
        //special cases for item arrays
        if ( fullKey.StartsWith( UNLOCKED_SKIN_KEY ) )
        {
            return UNLOCKED_SKIN_KEY;
        }
        return base.CutLegacyKey( fullKey );
    }

}
