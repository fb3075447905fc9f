/*
 * Boolean preference. It loads lazily from SecurePlayerPrefs and writes either at once or on the
 * next Save when deferred. During merges it accepts a server bool or a long number and combines it
 * with the local value according to its MergeType. It then marks itself dirty whenever the two
 * still differ, so the local value gets uploaded.
 */
using UnityEngine;
using System.Collections.Generic;

using SecPlayerPrefs ;

public class PrefBool : Pref {
	bool m_content ;
	public bool defaultContent;

	/// <summary>
	/// With _preload true the getter runs once, which loads both the value and the dirty flag
	/// immediately instead of on first use.
	/// </summary>
	public PrefBool(string _key, MergeType _merge, bool _default, bool _preload = false) {
        key = _key ;
        checkedKey = false ;
        loaded = false ;
        this.defaultContent = _default ;
        merge = _merge ;
        if (_preload) { bool v = content ;}
	}

	  
	public bool content {
        get {
            if (!loaded) {
                m_content = SecurePlayerPrefs.GetBool(prefix + key, defaultContent); ;
                loaded = true;
                GetDirty();
            }

            return m_content;
        }
    }

	/// <summary>
	/// Writes only when a deferred SetValue or Erase is pending, and persists the dirty flag along
	/// with the value.
	/// </summary>
	public override void Save() {
		if (deferred) {
			deferred = false ;
			SecurePlayerPrefs.SetBool(prefix + key, m_content) ;
            SaveDirty();
        }
	}

    public override void UploadReq(Dictionary<string, object> _updater, string _path, bool _force = false) {
        if (GetDirty() || _force) {
			// For BoatLower, a true value that differs from the default is uploaded as the number
			// 1 instead of a bool; the key is appended to _path with no separator in between.
			if (merge == MergeType.BoatLower && content && defaultContent != content) {
				_updater[_path + key] = 1 ;
			} else {
	            _updater[_path + key] = content;
			}
        }
    }

	/// <summary>
	/// Forces a load first so the comparison uses the stored value; an unchanged value writes
	/// nothing and leaves the dirty flag alone.
	/// </summary>
	public void SetValue(bool _value, bool _deferred = false) {
        if (!loaded) { bool v = content ;}
		if (_value != m_content) {
            hasKey = true ;
            checkedKey = true ;
			m_content = _value ;
            deferred = _deferred ;
            if (!_deferred) SecurePlayerPrefs.SetBool(prefix + key, m_content) ;
            SetDirty(true, _deferred) ;
        } 
	}

    public override string ToSaveString() {
        return key + "\n" + content.ToString() + "\n" ;
    }

    public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _firstmerge, bool _override = false) {
        bool aux ;

        // Server numbers arrive as long, where any non-zero value counts as true; any other type
        // is logged and the pref is marked dirty, so the local value is uploaded over it.
        if (_value is bool) {
            aux = (bool)_value ;
        } else if(_value is long) {
            long l = (long)_value ;
            aux = l == 0L ? false : true ;
        } else {
            Debug.LogError("PARSE ERROR (bool) " + key) ;
            SetDirty(true, false) ;
            return 2 ;
        }

        if (!loaded) { bool v = content ;}

        // Greater only lets false become true and Lower only lets true become false; Local takes
        // the server value only if no local key exists; UploadChanges and UploadChangesFirst take
        // it only when no local change is pending, the latter only on the first merge.
        if (_override || merge == MergeType.Server) {
            SetValue(aux, true) ;
        } else if (merge == MergeType.Greater) {
            if (content == false && aux == true) {
                SetValue(true, true) ;
            } 
        } else if (merge == MergeType.Lower) {
            if (content == true && aux == false) {
                SetValue(false, true) ;
            } 
        } else if (merge == MergeType.Local && !HasKey()) {
            SetValue(aux, true) ;
        } else if (merge == MergeType.UploadChanges) {
            if (!GetDirty()) SetValue(aux, true) ;
        } else if (merge == MergeType.UploadChangesFirst && !GetDirty() && _firstmerge) {
            SetValue(aux, true) ;
        }
        // Dirty means the local value still differs from the server's; for example, with Greater,
        // local true against server false keeps true and marks it dirty.
        SetDirty(aux == content ? false : true, false) ;
        return 2 ;
    }
    /// <summary>
    /// Resetting only the in-memory value is enough, because base.Erase sets deferred and the next
    /// Save persists the default.
    /// </summary>
    public override void Erase() {
        m_content = defaultContent ;
        base.Erase() ;
    }
}
