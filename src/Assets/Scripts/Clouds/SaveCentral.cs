/*
 * Registers every persisted preference in a single key-to-Pref dictionary and runs bulk operations
 * across it: saving, clearing, dirty checks, upload acknowledgement and merging with a server
 * snapshot. Initialize must run first, because it creates the dictionary before the pref owners
 * add their entries. Typed getters and setters look a pref up by key and cast it to its concrete
 * class. Merge works out which side is newer from a pair of save counters and hands each matching
 * snapshot child to that pref's own Merge. It then persists the result, raises the counters and
 * passes the snapshot on to Octahedron.Upload.
 */
using System;
using System.Collections.Generic;

using Firebase;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement ;
using UnityEngine.Events ;

using Newtonsoft.Json ;



using Firebase.Analytics;


using Firebase.Auth;

using Firebase.Database;

using SecPlayerPrefs ;

public static class SaveCentral {
    public static bool initialized = false;
    public enum SyncState { Server, Same, Local };

    /// <summary>
    /// Every bulk operation below walks this dictionary, so a pref that was never added here is
    /// never saved, cleared, merged or acknowledged through these paths.
    /// </summary>
    public static Dictionary<string, Pref> prefs = null;
    public static PrefBool syncedOnce ;

    public static PrefLong saveCount ;
    public static PrefLong saveCountServer ;

    /// <summary>
    /// The order matters: SecurePlayerPrefs is initialized before any pref reads storage, and the
    /// dictionary exists before Options and GameInitialize call AddPref; initialized is set only at
    /// the very end.
    /// </summary>
    public static void Initialize() {
        SecPlayerPrefs.SecurePlayerPrefs.Initialize();
        prefs = new Dictionary<string, Pref>();

        // syncedOnce is deliberately left out of AddPref, so bulk Save, Clear and snapshot merges
        // skip it; only the end of Merge writes it.
        syncedOnce = new PrefBool("syncedOnce", Pref.MergeType.Local, false, false) ;

        saveCount = new PrefLong("saveCount", Pref.MergeType.Local, 0, false) ;
        AddPref (saveCount) ;

        saveCountServer = new PrefLong("saveCountServer", Pref.MergeType.Server, 0, false) ;
        AddPref (saveCountServer) ;

 		
        Options.Initialize();

        GameInitialize();
                
        StaticAnalytics.InitializeVars();

        CheckValuesEnd();

        initialized = true;
        
    }
    
    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so each pref key can be registered only once;
    /// calling this before Initialize fails because prefs is still null.
    /// </summary>
    public static void AddPref(Pref _pref) {
        prefs.Add(_pref.key, _pref);
    }
    private static void GameInitialize() {


       

        GeneralStats.LoadPrefs();
    }

    public static Pref GetPref(string _key) {
        return prefs[_key];
    }

    /// <summary>
    /// A key that is missing throws KeyNotFoundException, and a pref of another class makes the
    /// as-cast yield null, so reading content throws NullReferenceException.
    /// </summary>
    public static int GetInt(string _key) {
        return (prefs[_key] as PrefInt).content;
    }

    public static int GetInt(string _key, int _index) {
        return (prefs[_key] as PrefIntArray).prefs[_index].content;
    }

    /// <summary>
    /// With _deferred true the value changes only in memory; it reaches storage on the next Save().
    /// </summary>
    public static void SetInt(string _key, int _value, bool _deferred = false) {
        (prefs[_key] as PrefInt).SetValue(_value, _deferred);
    }

    public static void SetInt(string _key, int _index, int _value, bool _deferred = false) {
        (prefs[_key] as PrefIntArray).prefs[_index].SetValue(_value, _deferred);
    }

    public static float GetFloat(string _key) {
        return (prefs[_key] as PrefFloat).content;
    }

    public static void SetFloat(string _key, float _value, bool _deferred = false) {
        (prefs[_key] as PrefFloat).SetValue(_value, _deferred);
    }

    public static bool GetBool(string _key) {
        return (prefs[_key] as PrefBool).content;
    }

    public static bool GetBool(string _key, int _index) {
        return (prefs[_key] as PrefBoolArray).prefs[_index].content;
    }

    public static void SetBool(string _key, bool _value, bool _deferred = false) {
        (prefs[_key] as PrefBool).SetValue(_value, _deferred);
    }

    public static void SetBool(string _key, int _index, bool _value, bool _deferred = false) {
        (prefs[_key] as PrefBoolArray).prefs[_index].SetValue(_value, _deferred);
    }

    public static string GetString(string _key) {
        return (prefs[_key] as PrefString).content;
    }

    public static void SetString(string _key, string _value, bool _deferred = false) {
        (prefs[_key] as PrefString).SetValue(_value, _deferred);
    }

    public static bool HasKey(string _key) {
        return prefs[_key].HasKey();
    }

    public static void Save() {
        foreach(KeyValuePair<string, Pref> keyValuePair in prefs) {
            keyValuePair.Value.Save();
        }
    }

    /// <summary>
    /// Concatenates "key\nvalue\n" for each pref; the base Pref contributes an empty string, so
    /// only subclasses that override ToSaveString appear.
    /// </summary>
    public static string GetAllString() {
        string aux = string.Empty;
        foreach(var pref in prefs.Values) {
            aux += pref.ToSaveString() ;
        }
        return aux ;
    }

    static void CheckValuesEnd() {
    }

    /// <summary>
    /// Uses GetDirtyLight, so dirty prefs with Local or Server merge types never cause an update by
    /// themselves.
    /// </summary>
    public static bool NeedsUpdate()  {
        foreach(var pref in prefs.Values) {
            if (pref.GetDirtyLight()) return true ;
        }
        return false ;
    }

    /// <summary>
    /// Erase resets each value to its default and marks it deferred, so the Save that follows
    /// writes the defaults to storage.
    /// </summary>
    static void Clear() {
        foreach(var pref in prefs.Values) {
            pref.Erase () ;
            pref.Save () ;
        }
    }

    /// <summary>
    /// Called with the chosen SyncState after merging and before Save, so a listener sees merged
    /// in-memory values that have not yet been persisted.
    /// </summary>
    public static Action<SyncState> onMerge ;

    /// <summary>
    /// On failure nothing changes, so dirty flags stay set and the same values are sent again on
    /// the next upload; on success the flags are cleared and written at once, and incremental prefs
    /// fold their local delta into the base.
    /// </summary>
    public static void EndedUpload(bool _success) {
        if (_success) {
            foreach(var pref in prefs.Values) {
                pref.SetDirty (false, false) ;
                pref.Uploaded () ;
            }
        }
    }

    /// <summary>
    /// A null snapshot skips all merging, but the save counters are still raised and Upload is
    /// still called.
    /// </summary>
    public static void Merge(DataSnapshot _data, int _saveCountServer
    ) {


        if (_data != null) {
            SyncState syncState = SyncState.Same ;

            // A snapshot with a "?" child resets every registered pref to its default instead of
            // merging, and reports Server.
            if (_data.HasChild ("?")) {
                Clear () ;
                Debug.Log ("SAVECENTRAL CLEAR") ;
                syncState = SyncState.Server ;
            } else {

                Debug.Log ("SAVECENTRAL MERGE") ;

                bool abusive = false ;
                // The "!" child is passed to each pref as its override flag, which makes the
                // snapshot value win over the local one.
                if (_data.HasChild ("!")) {
                    abusive = true ;
                }

                // Starts with every registered key; keys that the snapshot supplies are removed in
                // the loop, and whatever is left over had no server value.
                List<string> unmergedNames = new List<string> (prefs.Count + 10) ;
                foreach(string name in prefs.Keys) unmergedNames.Add(name) ;

                // Compares the server counter argument with the local one; for example, server 7
                // against local 5 gives Server, 5 gives Same, and 3 gives Local.
                syncState = _saveCountServer > saveCount.content ? SyncState.Server : SyncState.Local ;
                syncState = _saveCountServer == saveCount.content ? SyncState.Same : syncState ;
                bool firstMerge = !syncedOnce.content ;

                // Snapshot children whose key is not registered are ignored, and a duplicate child
                // key merges only once because the name has already been removed.
                foreach(var snap in _data.Children) {
                    if (unmergedNames.Contains (snap.Key)) {
                        unmergedNames.Remove (snap.Key) ;
                        prefs[snap.Key].Merge(snap.Value, syncState, firstMerge, abusive) ;
                    }
			    }
                // Prefs the server did not have are marked dirty, so the next upload sends them.
                for(int i = 0 ; i < unmergedNames.Count ; i++) {
                    prefs[unmergedNames[i]].SetDirty (true, false) ;
                }

            }

		
            onMerge?.Invoke(syncState) ;

            Save();
		
			syncedOnce.SetValue (true) ;
        }
		


		// The new local counter is one more than the larger of the two stored counters; for
		// example, 9 stored from the server and 6 local gives 10. The server copy is then set to
		// match.
		saveCount.SetValue (((saveCountServer.content > saveCount.content) ? saveCountServer.content : saveCount.content) + 1) ;
	    saveCountServer.SetValue (saveCount.content) ;

        Octahedron.Upload (_data) ;
    }
}
