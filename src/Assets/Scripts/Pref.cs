/*
 * Base class for one persisted value. It stores the value under prefix+key through
 * SecurePlayerPrefs and keeps a separate dirty flag under prefix+"_"+key+"_mod" in plain
 * PlayerPrefs; for example, prefix "" and key "saveCount" use "_saveCount_mod". The key-presence
 * check and the dirty flag are each read from storage lazily, once, and then cached. Subclasses
 * supply the typed value, Save, upload requests and the merge rules, while this class handles the
 * dirty-flag bookkeeping they share.
 */
using System.Collections.Generic;

using Firebase;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement ;
using UnityEngine.Events ;

using Newtonsoft.Json ;



using Firebase.Analytics;


using Firebase.Auth;

using Firebase.Database ;

using SecPlayerPrefs ;

public class Pref {
    /// <summary>
    /// Selects the rule a subclass's Merge uses to combine the server value with the local one; a
    /// type that a subclass does not handle leaves the local value as it is and only recomputes the
    /// dirty flag.
    /// </summary>
    public enum MergeType { Greater, Incremental, IncrementalBoth, Local, Lower, SpecialUnlock, Server, UploadChanges, UploadChangesFirst, BoatLower, Tutorial, PriorityServer, AbosuleGreater, AbsoluteGreaterCat, Max } ;

    public string prefix = string.Empty ;
	public string key ;
    protected bool checkedKey = false ;
    public bool hasKey = false ;
    public bool modified = false ;
    bool modifiedLoaded = false ;
    protected bool loaded = false ;
    public MergeType merge ;

    protected bool deferred = false ;

    public virtual void Save() {}

    /// <summary>
    /// Queries storage only the first time; SetValue in the subclasses and Erase update or reset
    /// the cache directly.
    /// </summary>
    public bool HasKey() {
        if (!checkedKey) {
            hasKey = SecurePlayerPrefs.HasKey(prefix + key) ;
            checkedKey = true ;
        }
        return hasKey ;
    }
    
    public virtual void Uploaded () {
        
    }

    public virtual bool GetDirty() {
        if (!modifiedLoaded) {
            modified = PlayerPrefs.GetInt(prefix + "_" + key + "_mod", 0) == 0 ? false : true ; 
            modifiedLoaded = true ;
        }
        return modified ;
    }
    /// <summary>
    /// Lets SaveCentral.NeedsUpdate ignore changes to Local and Server prefs, while GetDirty still
    /// reports them for uploads.
    /// </summary>
    public virtual bool GetDirtyLight() {
        return GetDirty() && merge != MergeType.Local && merge != MergeType.Server ;
    }

    public virtual void SaveDirty() {
        PlayerPrefs.SetInt(prefix + "_" + key + "_mod", modified ? 1 : 0) ;
    }

    public virtual void UploadReq(Dictionary<string, object> _updater, string _path, bool _force = false) {

    }
    
    /// <summary>
    /// Writes the flag only when it actually changes; a deferred change stays in memory until the
    /// subclass's Save calls SaveDirty.
    /// </summary>
    public virtual void SetDirty(bool _value, bool _deferred) {
        if (modified != _value) {
            modified = _value ;
            if (!_deferred) PlayerPrefs.SetInt(prefix + "_" + key + "_mod", _value ? 1 : 0) ;
        } 
    }
    public virtual string ToSaveString() {
        return string.Empty ;
    }
    /// <summary>
    /// Every override shown here returns 2, and SaveCentral.Merge ignores the result.
    /// </summary>
    public virtual int Merge(object _value, SaveCentral.SyncState _syncState, bool _firstMerge, bool _override = false) {
        return 2 ;
    }

    /// <summary>
    /// Clearing loaded and checkedKey makes the next read hit storage again, and setting deferred
    /// makes the next Save write the reset value.
    /// </summary>
    public virtual void Erase() {
        checkedKey = false ;
        loaded = false ;
        deferred = true ;
    }
}
