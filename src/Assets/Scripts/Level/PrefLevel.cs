/*
 * Persists a player's level and XP as two child integer prefs stored under prefix plus key. It
 * saves, uploads and tracks dirtiness for both together. When merging, it compares remote and
 * local values as an ordered (level, XP) pair, so the side with more progress wins.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[System.Serializable]
public class PrefLevel : Pref
{

    public PrefInt currentLevel;
    public PrefInt currentXP;

    public PrefLevel(string _key, bool _preload = false, string _prefix = ""){
        
        key = _key;
        prefix = _prefix;
        // Both children use MergeType.Greater with default 0 and are scoped under prefix + key.
        currentLevel = new PrefInt("currentLevel", MergeType.Greater, 0, _preload, prefix + key);
        currentXP = new PrefInt("currentXP", MergeType.Greater, 0, _preload, prefix + key);
    }

    public override void Save(){

        currentLevel.Save();
        currentXP.Save();
    }

    public override void UploadReq(Dictionary<string, object> _updater, string _path, bool _force = false){

        bool passFlag = _force;
        // Both children get the same flag. If _force is set or either child is lightly dirty, both
        // are uploaded under _path + key + "/".
        passFlag = passFlag? true : currentLevel.GetDirtyLight();
        passFlag = passFlag? true : currentXP.GetDirtyLight();
        currentLevel.UploadReq(_updater, _path + key + "/", passFlag);
        currentXP.UploadReq(_updater, _path + key + "/", passFlag);
    }

    public override string ToSaveString(){

        // Only the key is returned; the values themselves are saved through the children.
        string _save = key;
        return _save;
    }

    public override bool GetDirty(){

        bool dirty = false;
        // The ternary short-circuits: once a child reports dirty, GetDirty is not called on the
        // remaining child.
        dirty = dirty? true : currentLevel.GetDirty();
        dirty = dirty? true : currentXP.GetDirty();
        return dirty;
    }

    public override void SetDirty(bool _value, bool _deferred){

        currentLevel.SetDirty(_value, _deferred);
        currentXP.SetDirty(_value, _deferred);
    }

    public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _firstmerge, bool _override = false){

        Dictionary<string, object> valueDict = null;

        if (_value is Dictionary<string, object>) {
            valueDict = (Dictionary<string, object>)_value;

        } else {
            // Non-dictionary input is treated as empty. Both keys are then missing, so both remote
            // values become 0.
            valueDict = new Dictionary<string, object>(0);
            Debug.LogError("PARSE ERROR (dictionnary4) " + key);
        }

        // Starts at 2 and adds 2 per key found, so the result is 2, 4 or 6.
        int mergeBytes = 2;
        int ress_currentLevel = 0;
        int ress_currentXP = 0;        
        if (valueDict.ContainsKey(currentLevel.key)){
            object parsed = valueDict[currentLevel.key];
            // Deserialized numbers may arrive as long; any type other than long or int makes the
            // cast throw.
            ress_currentLevel = parsed is long? (int)((long)parsed) : (int)parsed;
            mergeBytes += 2;
        } else {
            currentLevel.SetDirty(true, false);
        }
        if (valueDict.ContainsKey(currentXP.key)){
            object parsed = valueDict[currentXP.key];
            ress_currentXP = parsed is long? (int)((long)parsed) : (int)parsed;
            mergeBytes += 2;
        } else {
            currentXP.SetDirty(true, false);
        }

        bool restoreDirtyLight = false;
        // Local is ahead, e.g. local 5/10 against remote 5/3. The local values are kept and left
        // dirty so they are uploaded again.
        if (!_override && (ress_currentLevel < currentLevel.content || (ress_currentLevel == currentLevel.content && ress_currentXP < currentXP.content)))
            restoreDirtyLight = true;

        // Level is compared first, so remote 6/0 replaces local 5/90 and XP may drop. Both values
        // are always written together.
        if (_override || ress_currentLevel > currentLevel.content || (ress_currentLevel == currentLevel.content && ress_currentXP > currentXP.content)){

            currentLevel.SetValue(ress_currentLevel, false);
            currentXP.SetValue(ress_currentXP, false);
        }
        // Replaces the per-child dirty marks set above: children are cleared unless local was
        // ahead.
        SetDirty(restoreDirtyLight, false);

        return mergeBytes;
    }

    public override void Erase(){

        currentLevel.Erase();
        currentXP.Erase();
    }
}
