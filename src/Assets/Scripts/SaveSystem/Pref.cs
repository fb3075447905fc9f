/*
 * Typed preference values stored in SecurePlayerPrefs and reconciled with a server copy. Each leaf
 * type (PrefFloat, PrefBool, PrefString) loads from storage the first time content is read.
 * SetValue writes either at once or later through Save, and the pref is flagged dirty while it
 * differs from the server. Merge takes a parsed server value and picks the winner by MergeType;
 * UploadReq then puts dirty values into an update dictionary under a slash-separated path.
 * PrefBoolArray, PrefIntArray and PrefParent pass each call on to their children, so a whole tree
 * can be merged, uploaded, saved or erased from its root.
 */
using System.Collections.Generic;
using UnityEngine;
using SecPlayerPrefs;

public class PrefFloat : Pref
{
	/// <summary>
	/// Returned by content when nothing is stored under prefix + key yet; Erase also resets the
	/// value to it.
	/// </summary>
	public float defaultContent = 0f;
	/// <summary>
	/// For Incremental prefs this holds only the local change since the last upload; for other
	/// merge types it is the whole value.
	/// </summary>
	private float m_content = 0f;
	/// <summary>
	/// Server-confirmed total for Incremental prefs, stored under "base_" + key; the other merge
	/// types do not use it.
	/// </summary>
	private float m_base = 0f;

	public PrefFloat(string _key, Pref.MergeType _merge, float _default, bool _preload = false)
	{
		key = _key;
		checkedKey = false;
		loaded = false;

		defaultContent = _default;
		merge = _merge;

		// Reading content loads the value from storage now instead of on first access.
		if (_preload)
		{
			float tmp = content;
		}
	}

	// Use content for normal access
	public float content
	{
		get
		{
			// Storage is read once; later reads come from memory, so values written to storage by
			// other code are not seen.
			if (!loaded)
			{
				m_content = SecPlayerPrefs.SecurePlayerPrefs.GetFloat(prefix + key, defaultContent);
				if (merge == Pref.MergeType.Incremental) m_base = SecPlayerPrefs.SecurePlayerPrefs.GetFloat(prefix + "base_" + key, 0.0f);
				loaded = true;
			}

			// An Incremental value is base plus local change, e.g. base 10 and local 5 give 15.
			return merge == Pref.MergeType.Incremental ? m_content + m_base : m_content;
		}
    }

	// Save the value in PlayerPrefs
	// Deferred Save
	public override void Save()
	{
		// Only a value set with _deferred = true is written here; an immediate SetValue has
		// already written its value, so Save does nothing for it.
		if (deferred)
		{
			deferred = false;
			SecurePlayerPrefs.SetFloat(prefix + key, m_content);
			SaveDirty();
		}
	}

	/// <summary>
	/// After an upload, folds the local change of an Incremental pref into the base: base 10 and
	/// local 5 become base 15 and local 0, and both are written at once. A negative total is
	/// clamped to 0. Other merge types do nothing here.
	/// </summary>
	public override void Uploaded()
	{
		// Merge base and local if incremental
		if (merge == Pref.MergeType.Incremental)
		{
			// Loading first matters: otherwise a later read of content would load from storage and
			// overwrite the values computed here.
			if (!loaded) { float tmp = content; }

			m_base += m_content;
			m_content = 0f;

			if (m_base < 0) m_base = 0;

			SecurePlayerPrefs.SetFloat(prefix + "base_" + key, m_base);
			SecurePlayerPrefs.SetFloat(prefix + key, m_content);
		}
	}

	public override void UploadReq(Dictionary<string, object> _updater, string _path, bool _force = false)
	{
		// Sends the combined value (base plus local for Incremental) only when dirty or forced;
		// the entry key is _path + key.
		if (GetDirty() || _force)
		{
			_updater[_path + key] = content;
		}
	}

	// Change pref content
	// Deferred = true -> will be saved later with Save or won't be save at all -> used to check sync value
	public void SetValue(float _value, bool _deferred = false)
	{
		// Same reason as in Uploaded: the lazy load must happen before m_content is changed, or it
		// would overwrite the new value later.
		if (!loaded) { float tmp = content; }

		// The comparison uses the combined value, so setting the current total changes nothing,
		// neither storage nor dirty state.
		if (_value != (merge == Pref.MergeType.Incremental ? m_content + m_base : m_content))
		{
			hasKey = true;
			checkedKey = true;
			// Incremental stores the difference from the base: with base 10, _value 15 stores 5,
			// so content still returns 15.
			m_content = merge == Pref.MergeType.Incremental ? (_value - m_base) : _value;
			deferred = _deferred;
			// Without deferral the value is written to storage at once; SetDirty receives the
			// deferred flag in both cases.
			if (!_deferred) SecurePlayerPrefs.SetFloat(prefix + key, m_content);
			SetDirty(true, _deferred);
		}
	}

	public override string ToSaveString()
	{
		// Five fixed decimals, e.g. 1.5 gives "1.50000" on the line after the key.
		return key + "\n" + content.ToString("0.00000") + "\n";
	}

	public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _firstMerge, bool _override = false)
	{
		// The server value may arrive as a long, double or float; each is narrowed to float, so
		// large longs lose precision.
		float valueLong = 0f;

		if (_value is long) valueLong = (long)_value;
		else if (_value is double) valueLong = (float)(double)_value;
		else if (_value is float) valueLong = (float)_value;
		else
		{
			// An unreadable server value marks the pref dirty, so the local value is uploaded over
			// it.
			Debug.LogError("PARSE ERROR (float) " + key);
			SetDirty(true, false);

			return 2; // invalid merge
		}

		if (!loaded) { float tmp = content; } // Loading value if not yet done
		
		// With Override or Server the server wins. For Incremental the server total becomes the
		// base and the local change is dropped, with both written at once; other types take the
		// value through a deferred SetValue.
		if (_override || merge == Pref.MergeType.Server)
		{
			if (merge == Pref.MergeType.Incremental)
			{
				m_base = valueLong;
				m_content = 0;
				SecurePlayerPrefs.SetFloat(prefix + "base_" + key, m_base);
				SecurePlayerPrefs.SetFloat(prefix + key, m_content);
			}
			else SetValue(valueLong, true);
		}
		else if (merge == Pref.MergeType.Max)
		{
			// Max keeps the larger of local and server, e.g. local 3 and server 5 give 5, kept in
			// memory until Save.
			SetValue(Mathf.Max(content, valueLong), true);
		}
		else if (merge == Pref.MergeType.Incremental)
		{
			if (!loaded) { float tmp = content; } // Loading value if not yet done -> important else crash
			// When the local save count is ahead of the server's, the stored base is kept;
			// otherwise the server value replaces the base and the local change stays on top of
			// it.
			if (SaveCentral.saveCount.content > SaveCentral.saveCountServer.content)
			{
			}
			else if (SaveCentral.saveCount.content <= SaveCentral.saveCountServer.content) m_base = valueLong;

			SecurePlayerPrefs.SetFloat(prefix + "base_" + key, m_base);
		}
		else if (merge == Pref.MergeType.Local)
		{
			// Local keeps the stored value and takes the server value only when the key was never
			// stored.
			if (!HasKey()) SetValue(valueLong, true);
		}
		else if (merge == MergeType.UploadChanges)
		{
			// UploadChanges takes the server value only when there is no pending local change.
			if (!GetDirty()) SetValue(valueLong, true);
		}

		// After merging, the pref is dirty when its value still differs from the server's, so the
		// next UploadReq sends it.
		SetDirty(valueLong != (merge == Pref.MergeType.Incremental ? m_content + m_base : m_content), false);

		return 2; // Valid Merge
	}

	public override void Erase()
	{
		// Resets the in-memory value, and the base for Incremental, before calling base.Erase.
		if (merge == Pref.MergeType.Incremental) m_base = 0;
		m_content = defaultContent;
		base.Erase ();
	}
}

public class PrefBool : Pref
{
	/// <summary>
	/// Used when nothing is stored; in storage the value is the int 1 or 0.
	/// </summary>
	public bool defaultContent = false;
	bool m_content = false;
    
	public PrefBool(string _key, Pref.MergeType _merge, bool _default, bool _preload = false)
	{
		key = _key;
		checkedKey = false;
		loaded = false;

		defaultContent = _default;
		merge = _merge;

		if (_preload)
		{
			bool tmp = content;
		}
	}
	
	// Use content for normal access
	public bool content
    {
		get
		{
			if (!loaded)
			{
				// Stored as an int, where any non-zero value reads as true.
				int value = SecurePlayerPrefs.GetInt(prefix + key, defaultContent == true ? 1 : 0);

				m_content = value != 0 ? true : false;
				loaded = true;
				GetDirty ();
            }
			
			return m_content;
        }
	}

	// Save the value in PlayerPrefs
	// Deferred Save
	public override void Save()
	{
		if (deferred)
		{
			deferred = false;
			SecurePlayerPrefs.SetInt(prefix + key, m_content == true ? 1 : 0);
			SaveDirty();
		}
	}

	public override void UploadReq(Dictionary<string, object> _updater, string _path, bool _force = false)
	{
		if (GetDirty() || _force)
		{
			// BoatLower sends the int 1 instead of true when the value is true and differs from
			// the default; all other cases send the bool.
			if (merge == Pref.MergeType.BoatLower && content && defaultContent != content) _updater[_path + key] = 1;
			else _updater[_path + key] = content;
		}
	}
	
	// Change pref content
	// Deferred = true -> will be saved later with Save or won't be save at all -> used to check sync value
	public void SetValue(bool _value, bool _deferred = false)
	{
		if (!loaded) { bool tmp = content; }

		if (_value != m_content)
		{
			hasKey = true;
			checkedKey = true;
			m_content = _value;
			deferred = _deferred;
			if (!_deferred) SecurePlayerPrefs.SetInt(prefix + key, m_content == true ? 1 : 0);
			SetDirty(true, _deferred);
		}
	}

	public override string ToSaveString()
	{
		// Written as "1" or "0".
		return key + "\n" + (content ? "1" : "0") + "\n";
	}
	
	public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _firstMerge, bool _override = false)
	{
		bool valueLong = false;

		// Accepts a bool, a URL-escaped string that counts as true only when it unescapes to
		// exactly "true", or a long where non-zero is true; anything else is a parse error and
		// marks the pref dirty.
		if (_value is bool) valueLong = (bool)_value;
		else if (_value is string) valueLong = WWW.UnEscapeURL((string)_value) == "true";
		else if (_value is long) valueLong = (long)_value != 0L;
		else
		{
			Debug.LogError("PARSE ERROR (bool) " + key);
			SetDirty(true, false);

			return 2; // invalid merge
		}

		if (!loaded) { bool tmp = content; } // Loading value if not yet done

		if (_override || merge == Pref.MergeType.Server)
		{
			SetValue(valueLong, true);
		}
		else if (merge == Pref.MergeType.Max || merge == Pref.MergeType.Greater)
		{
			SetValue(content || valueLong, true);
		}
		else if (merge == Pref.MergeType.Lower)
		{
			// Lower is an AND: a false on either side wins.
			SetValue(content && valueLong, true);
		}
		else if (merge == Pref.MergeType.Local)
		{
			if(!HasKey()) SetValue(valueLong, true);
		}
		else if (merge == Pref.MergeType.UploadChanges)
		{
			if (!GetDirty()) SetValue(valueLong, true);
		}
		else if (merge == Pref.MergeType.UploadChangesFirst && !GetDirty() && _firstMerge)
		{
			SetValue(valueLong, true);
		}

		SetDirty(valueLong != m_content, false);

		return 2; // Valid Merge
	}

	public override void Erase()
	{
		m_content = defaultContent;
		base.Erase ();
	}
}

public class PrefString : Pref
{
	string defaultContent = "";
	string m_content = "";
	
	/// <summary>
	/// Unlike the other leaf types, the storage prefix can be passed in here; PrefParent.Register
	/// replaces it.
	/// </summary>
	public PrefString(string _key, Pref.MergeType _merge, string _default, bool _preload = false, string _prefix = "")
	{
		prefix = _prefix;
		key = _key;
		checkedKey = false;
		loaded = false;

		defaultContent = _default;
		merge = _merge;

		if (_preload)
		{
			string tmp = content;
		}
	}

    // Use content for normal access
    public string content
	{
		get
		{
			if (!loaded)
			{
				string value = SecurePlayerPrefs.GetString(prefix + key, defaultContent);
				
				m_content = value;
				loaded = true;
				GetDirty ();
			}
			
			return m_content;
		}
    }

	// Save the value in PlayerPrefs
	// Deferred Save
	public override void Save()
	{
		if (deferred)
		{
			deferred = false;
			SecurePlayerPrefs.SetString(prefix + key, m_content);
			SaveDirty();
		}
	}

	public override void UploadReq(Dictionary<string, object> _updater, string _path, bool _force = false)
	{
		if (GetDirty() || _force)
		{
			_updater[_path + key] = content;
		}
	}

	// Change pref content
	// Deferred = true -> will be saved later with Save or won't be save at all -> used to check sync value
	public void SetValue(string _value, bool _deferred = false)
	{
		if (!loaded) { string tmp = content; }
		
		if (_value != m_content)
		{
			hasKey = true;
			checkedKey = true;
            m_content = _value;
			deferred = _deferred;
			if (!_deferred) SecurePlayerPrefs.SetString(prefix + key, m_content);
			SetDirty(true, _deferred);
		}
	}
	
	public override string ToSaveString()
	{
		// The value is URL-escaped so a line break inside it cannot break the key/value line
		// format; Merge unescapes server strings the same way.
		return key + "\n" + WWW.EscapeURL(content) + "\n";
	}
	
	public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _firstMerge, bool _override = false)
	{
		string valueLong = null;
		
		// Only string server values are accepted; anything else marks the pref dirty so the local
		// value is uploaded.
		if (_value is string) valueLong = WWW.UnEscapeURL((string)_value);
		else
		{
			Debug.LogError("PARSE ERROR (string) " + key);
			SetDirty(true, false);
			return 2; // invalid merge
		}

		if (!loaded) { string tmp = content; } // Loading value if not yet done

		if (_override || merge == Pref.MergeType.Server)
		{
			SetValue(valueLong, true);
		}
		else if (merge == Pref.MergeType.Local)
		{
			if (!HasKey()) SetValue(valueLong, true);
		}
		else if (merge == Pref.MergeType.UploadChanges)
		{
			if (!GetDirty()) SetValue(valueLong, true);
		}
		else
		{
			// Any other merge type, Max included, takes the server string.
			SetValue(valueLong, true);
		}

		SetDirty(valueLong != m_content, false);

		return 2; // Valid Merge
	}

	public override void Erase()
	{
		m_content = defaultContent;
		base.Erase ();
	}
}

/// <summary>
/// Fixed-length list of PrefBool children with a shared merge type and default; child i has key +
/// "_" + i, e.g. "flags" with length 3 gives "flags_0" to "flags_2".
/// </summary>
public class PrefBoolArray : Pref
{
	public PrefBool[] prefs;
	
	public PrefBoolArray (string _key, Pref.MergeType _merge, bool _default, int _length, bool _preload = false)
	{
		key = _key;
		prefs = new PrefBool[_length];
		for(int p = 0; p < _length; p++) prefs[p] = new PrefBool(_key + "_" + p, _merge, _default, _preload);
	}
	
	public override void Save()
	{
		for (int i = 0; i < prefs.Length; i++) prefs[i].Save();
	}
	
	public override void UploadReq(Dictionary<string, object> _updater, string _path, bool _force = false)
	{
		// Children upload under _path + key + "/", so each entry is that path plus the child key.
		for (int i = 0; i < prefs.Length; i++) prefs[i].UploadReq(_updater, _path + key + "/", _force);
	}
	
	public override string ToSaveString()
	{
		// Writes the key, the child count, then the two lines of each child.
		string str = key + "\n" + prefs.Length + "\n";
		for (int i = 0; i < prefs.Length; i++) str += prefs[i].ToSaveString();
		
		return str;
	}

	public override bool GetDirty()
	{
		for (int i = 0; i < prefs.Length; i++) if (prefs[i].GetDirty()) return true;

		return false;
	}

	public override void SetDirty(bool _value, bool _deferred)
	{
		for (int i = 0; i < prefs.Length; i++) prefs[i].SetDirty(_value, _deferred);
	}
	
	/// <summary>
	/// The server value must be a dictionary keyed by child keys; any other value is logged and
	/// treated as empty. Children missing from it are marked dirty so they get uploaded. The result
	/// is 2 plus each merged child's result, e.g. three merged children give 8.
	/// </summary>
	public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _firstMerge, bool _override = false)
	{
		Dictionary<string, object> valueDict = null;
		if (_value is Dictionary<string, object>) valueDict = (Dictionary<string, object>)_value;
		else
		{
			valueDict = new Dictionary<string, object>();
			Debug.LogError("PARSE ERROR (dictionnary1) " + key);
		}

		int mergeValid = 2;
		for (int i = 0; i < prefs.Length; i++)
		{
			string prefKey = key + "_" + i;

			if (valueDict.ContainsKey(prefKey))
			{
				object valueDict1 = valueDict[prefKey];
				mergeValid += prefs[i].Merge(valueDict1, _syncState, _firstMerge, _override);
			}
			else prefs[i].SetDirty(true, false);
		}
		return mergeValid;
	}

	public override void Erase()
	{
		for (int i = 0; i < prefs.Length; i++) prefs[i].Erase();
	}
}

/// <summary>
/// Same layout and rules as PrefBoolArray but with PrefInt children; string.Empty is passed as the
/// children's last constructor argument.
/// </summary>
public class PrefIntArray : Pref
{
	public PrefInt[] prefs;
	
	public PrefIntArray (string _key, Pref.MergeType _merge, int _default, int _length, bool _preload = false)
	{
		key = _key;
		prefs = new PrefInt[_length];
		for (int p = 0; p < _length; p++) prefs[p] = new PrefInt(_key + "_" + p, _merge, _default, _preload, string.Empty);
	}
	
	public override void Save()
	{
		for (int i = 0; i < prefs.Length; i++) prefs[i].Save();
	}
	
	public override void UploadReq(Dictionary<string, object> _updater, string _path, bool _force = false)
	{
		for (int i = 0; i < prefs.Length; i++) prefs[i].UploadReq(_updater, _path + key + "/", _force);
	}

	public override string ToSaveString()
	{
		string str = key + "\n" + prefs.Length + "\n";
		for (int i = 0; i < prefs.Length; i++) str += prefs[i].ToSaveString();

		return str;
	}

	public override bool GetDirty()
	{		
		for (int i = 0; i < prefs.Length; i++) if (prefs[i].GetDirty()) return true;

		return false;
	}

	public override void SetDirty(bool _value, bool _deferred)
	{
		for (int i = 0; i < prefs.Length; i++) prefs[i].SetDirty(_value, _deferred);
	}
	
	public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _firstMerge, bool _override = false)
	{
		int mergeValid = 2;
		Dictionary<string, object> valueDict = null;
		if (_value is Dictionary<string, object>) valueDict = (Dictionary<string, object>)_value;
		else
		{
			valueDict = new Dictionary<string, object>();
			Debug.LogError("PARSE ERROR (dictionnary2) " + key);
		}

		for (int i = 0; i < prefs.Length; i++)
		{
			string prefKey = key + "_" + i;
			
			if (valueDict.ContainsKey(prefKey))
			{
				object valueDict1 = valueDict[prefKey];
				mergeValid += prefs[i].Merge(valueDict1, _syncState, _firstMerge, _override);
			}
			else prefs[i].SetDirty(true, false);
		}
		return mergeValid;
	}

	public override void Erase()
	{
		for (int i = 0; i < prefs.Length; i++) prefs[i].Erase();
	}
}

// Dict (string, pref*>
public class PrefParent : Pref
{
	/// <summary>
	/// Children by key; each key is also looked up in the server dictionary during Merge.
	/// </summary>
	public Dictionary <string, Pref> prefs;
    /// <summary>
    /// When set, a change in any child sends all children together in UploadReq.
    /// </summary>
    bool atomic;

	public PrefParent (string _key, bool _preload = false, string _prefix = "", bool _atomic = false)
	{
		key = _key;
		prefs = new Dictionary<string, Pref>();
		prefix = _prefix;
        atomic = _atomic;
	}
	
	/// <summary>
	/// Dictionary.Add throws on a duplicate key. The child's prefix becomes this parent's prefix +
	/// key with no separator, e.g. child "b" under parent "a" with an empty prefix is stored as
	/// "ab". Register a child before it is first read, because loading uses the prefix at that
	/// moment.
	/// </summary>
	public void Register(Pref _pref)
	{
		prefs.Add(_pref.key, _pref);
		_pref.prefix = prefix + key;
	}
	
	public override void Save()
	{
		foreach (KeyValuePair <string, Pref> pref in prefs) pref.Value.Save();
	}
	
	public override void UploadReq(Dictionary<string, object> _updater, string _path, bool _force = false)
	{
        bool forceChild = _force;
        // An atomic parent checks its children with GetDirtyLight and, once one reports true,
        // forces every child into the update; a non-atomic parent passes _force through unchanged.
        if (atomic)
        {
        foreach(KeyValuePair<string, Pref> pref in prefs){
                if(!forceChild)
                forceChild = forceChild || pref.Value.GetDirtyLight();
            }
        }

        foreach (KeyValuePair<string, Pref> pref in prefs) pref.Value.UploadReq(_updater, _path + key + "/", forceChild);
	}
	
	public override string ToSaveString()
	{
		// Only the key is written; the children are not included.
		string str = key;
		return str;
	}

	public override bool GetDirty()
	{
		foreach (KeyValuePair <string, Pref> pref in prefs) if (pref.Value.GetDirty()) return true;
		
		return false;
	}

	public override void SetDirty(bool _value, bool _deferred)
	{
		foreach (KeyValuePair <string, Pref> pref in prefs) pref.Value.SetDirty(_value, _deferred);
	}
	
	/// <summary>
	/// Same merge rules as the array types, but matched by child key instead of index.
	/// </summary>
	public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _firstMerge, bool _override = false)
	{		
		Dictionary<string, object> valueDict = null;
		if (_value is Dictionary<string, object>) valueDict = (Dictionary<string, object>)_value;
		else
		{
			valueDict = new Dictionary<string, object>();
			Debug.LogError("PARSE ERROR (dictionnary3) " + key);
		}

		int mergeValid = 2;
		foreach (KeyValuePair <string, Pref> pref in prefs)
		{
			string prefKey = pref.Key;
			
			if (valueDict.ContainsKey(prefKey))
			{
                object valueDict1 = valueDict[prefKey];

                mergeValid += prefs[prefKey].Merge(valueDict1, _syncState, _firstMerge, _override);
			}
			else prefs[prefKey].SetDirty(true, false);
		}
		return mergeValid;
	}

	public override void Erase()
	{
		foreach (KeyValuePair <string, Pref> pref in prefs) pref.Value.Erase();
	}

	public override void Uploaded()
	{
		// Calls the base class first, then each child's Uploaded.
		base.Uploaded();

		foreach (KeyValuePair <string, Pref> pref in prefs) pref.Value.Uploaded();
	}
}
