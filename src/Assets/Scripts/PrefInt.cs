/*
 * Integer preference with several merge strategies. For Incremental, IncrementalBoth and
 * AbsoluteGreaterCat it keeps a local delta in m_content and a server-confirmed base in m_base,
 * stored under "base_"+key. Reading content combines the two, and SetValue stores the difference
 * from the base. Uploaded folds the delta into the base after a successful upload. Merge updates
 * the base or the value according to the MergeType and then decides whether the local result still
 * needs uploading.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

using SecPlayerPrefs ;

public class PrefInt : Pref {
	int m_content ;
	/// <summary>
	/// Used only by the incremental types; for Incremental it is clamped to zero or above whenever
	/// it is read.
	/// </summary>
	int m_base ;
	public int defaultContent;

	public PrefInt(string _key, MergeType _merge, int _default, bool _preload = false, string _prefix = "") {
		key = _key ;
        prefix = _prefix ;
        checkedKey = false ;
        loaded = false ;
        this.defaultContent = _default ;
        merge = _merge ;
        if (_preload) { int v = content ;}
	}

	/// <summary>
	/// Loads lazily from storage, and the base is read only for the merge types that use it.
	/// </summary>
	public int content {
        get {
            if (!loaded) {
                m_content = SecurePlayerPrefs.GetInt(prefix + key, defaultContent) ;
                if (merge == MergeType.Incremental || merge == MergeType.IncrementalBoth || merge == MergeType.AbsoluteGreaterCat) {
                    m_base = SecurePlayerPrefs.GetInt(prefix + "base_" + key, 0) ;   
                }
                GetDirty() ;
                loaded = true ;
            }          

            // For example, with Incremental, a base of 10 and a delta of 3 read as 13, while a
            // base of -4 counts as 0; AbsoluteGreaterCat always reads as -1, 0 or 1.
            if (merge == MergeType.IncrementalBoth) return (m_content + m_base) ;
            if (merge == MergeType.AbsoluteGreaterCat) return Mathf.Clamp(m_content + Mathf.Abs(m_base), -1, 1) ; 
            return merge == MergeType.Incremental ? (m_content + Mathf.Clamp(m_base, 0, int.MaxValue)) : m_content ; 
        }
    }


	public void Add(int _qty) {
		SetValue(content + _qty) ;
	}
	/// <summary>
	/// The result is clamped before SetValue, so it always stays within [_min, _max].
	/// </summary>
	public void Add(int _qty, int _min, int _max) {
		SetValue(Mathf.Clamp(content + _qty, _min, _max)) ;
	}

	/// <summary>
	/// After a successful upload the delta becomes part of the base; for example, a base of 10 and
	/// a delta of 3 become base 13 and delta 0, both written at once.
	/// </summary>
	public override void Uploaded() {
		if (merge == MergeType.Incremental) {
			if (!loaded) { int a = content ; }
			m_base = m_content + Mathf.Clamp(m_base, 0, int.MaxValue); // Solo aceptamos incrementales que no lo sean (o cuyo balance sea 0)
			m_content = 0 ;
			if (m_base < 0) m_base = 0 ; // Por si crece de manera incongruente (no debería).
			SecurePlayerPrefs.SetInt(prefix + "base_" + key, Mathf.Clamp(m_base, 0, int.MaxValue)) ;
			SecurePlayerPrefs.SetInt(prefix + key, m_content) ;
		}
		// IncrementalBoth folds the base without clamping, so a negative total is carried into the
		// base.
		if (merge == MergeType.IncrementalBoth) {
			if (!loaded) { int a = content ; }
			m_base = m_content + m_base ; // Parece warning pero no!
			m_content = 0 ;
			SecurePlayerPrefs.SetInt(prefix + "base_" + key, m_base) ;
			SecurePlayerPrefs.SetInt(prefix + key, m_content) ;
		}
	}

	public override void Save () {
		if (deferred) {
			deferred = false ;
			SecurePlayerPrefs.SetInt(prefix + key, m_content) ;
            SaveDirty() ;
			
        }
	}

	public override void UploadReq(Dictionary<string, object> _updater, string _path, bool _force = false) {
        if (GetDirty() || _force) {
			_updater[_path + key] = content ; 
        }
    }

	/// <summary>
	/// Forces a load first, so a value equal to the current total writes nothing and leaves the
	/// dirty flag unchanged.
	/// </summary>
	public void SetValue(int _value, bool _deferred = false) {
		if (!loaded) { int a = content ; }

		if (merge == MergeType.IncrementalBoth) {
			if (_value != (m_content + m_base)) {
				// A positive target first flips a negative base to its absolute value; for
				// example, base -4 with target 2 makes base 4 and stores a delta of -2.
				if (_value > 0) {
					m_base = Mathf.Abs(m_base) ;	
					SecurePlayerPrefs.SetInt(prefix + "base_" + key, m_base) ;	
				}
				hasKey = true ;
				checkedKey = true ;
				m_content = _value - m_base ;
			deferred = _deferred ;
			if (!_deferred) SecurePlayerPrefs.SetInt(prefix + key, m_content) ;
			SetDirty(true, _deferred) ;
			}
		} else if (_value != (merge == MergeType.Incremental ? (m_content + Mathf.Clamp(m_base, 0, int.MaxValue)) : m_content)) {
			hasKey = true ;
            checkedKey = true ;
			m_content = merge == MergeType.Incremental ? _value - Mathf.Clamp(m_base, 0, int.MaxValue) : _value ;
			deferred = _deferred ;
            if (!_deferred) SecurePlayerPrefs.SetInt(prefix + key, m_content) ;
			SetDirty(true, _deferred) ;
        } 
	}

    public override string ToSaveString() {
        return key + "\n" + content.ToString() + "\n" ;
    }

    public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _firstMerge, bool _override = false) {
        if (!loaded) { 
		int a = content ;
		}

        int aux = 0 ;

        // Server numbers usually arrive as long and are narrowed to int; any other type is logged
        // and the local value is marked dirty for upload.
        if (_value is long) {
            aux = (int)((long)_value) ;
        } else if (_value is int) {
            aux = (int)_value ;
        } else {
            Debug.LogError("PARSE ERROR (int) " + key) ;
            SetDirty(true, false) ;
            return 2 ;
        }


		bool abs = false ;

        // With override or Server, incremental types take the server value as the new base and
        // drop the local delta, writing both at once.
        if (_override || merge == MergeType.Server) {
			if (merge == MergeType.Incremental) {
				m_base = Mathf.Clamp(aux, 0, int.MaxValue) ;
				m_content = 0 ;
				SecurePlayerPrefs.SetInt(prefix + "base_" + key, Mathf.Clamp(m_base, 0, int.MaxValue)) ;
				SecurePlayerPrefs.SetInt(prefix + key, m_content) ;
			} else if (merge == MergeType.IncrementalBoth) {
				m_base = aux ;
				m_content = 0 ;
				SecurePlayerPrefs.SetInt(prefix + "base_" + key, m_base) ;
				SecurePlayerPrefs.SetInt(prefix + key, m_content) ;
			} else {
				SetValue(aux, true) ;
			}
        } else if (merge == MergeType.Tutorial) {
            // A negative value on either side wins as -1 and is written immediately; otherwise the
            // larger value wins, so local 3 against server -1 gives -1.
            if (content < 0 || aux < 0) {
                SetValue(-1) ;
            } else {
                SetValue(Mathf.Max(content, aux), true) ;
            }
        } else if (merge == MergeType.PriorityServer) {
            // PriorityServer takes the server value only when the server's save counter was ahead.
            if (_syncState == SaveCentral.SyncState.Server) {
                SetValue(aux, true) ;
            }
        } else if (merge == MergeType.Greater) {
            SetValue(Mathf.Max(content, aux), true) ;
        } else if (merge == MergeType.AbosuleGreater) {

            // The larger magnitude wins, and equal magnitudes with opposite signs give the
            // positive one; for example, 5 against -5 gives 5, and -7 against 3 gives -7.
            if (content != aux && Mathf.Abs(content) == Mathf.Abs(aux)) {
				SetValue(Mathf.Abs(content), true) ;
			} else {
				SetValue(Mathf.Abs(content) >= Mathf.Abs(aux) ? content : aux, true) ;
			} 
        } else if (merge == MergeType.AbsoluteGreaterCat) {
            // Same rule as above, clamped to -1..1, after which the base is cleared so content
            // reads the merged value alone.
            if (content != aux && Mathf.Abs(content) == Mathf.Abs(aux)) {
				SetValue(Mathf.Clamp(Mathf.Abs(content), -1, 1), true) ;
			} else {
				SetValue(Mathf.Clamp(Mathf.Abs(content) >= Mathf.Abs(aux) ? content : aux, -1, 1), true) ;
			} 
			m_base = 0 ;
			SecurePlayerPrefs.SetInt(prefix + "base_" + key, m_base) ;
        } else if (merge == MergeType.Lower) {
            SetValue(Mathf.Min(content, aux), true) ;
        } else if (merge == MergeType.BoatLower) {
            // A non-negative side beats a negative one and is written immediately; when both have
            // the same sign the lower value wins, so 4 against -2 gives 4, and 4 against 2 gives
            // 2.
            if (content >= 0 && aux < 0) {
                SetValue(content, false) ;
            } else if (content < 0 && aux >= 0) {
                SetValue(aux, false) ;
            } else {
                SetValue(Mathf.Min(content, aux), true) ;
            }
        } else if(merge == MergeType.SpecialUnlock) {
            // Both negative keeps the more negative one, both positive keeps the larger, and mixed
            // signs keep the positive one; a zero on either side matches no branch and changes
            // nothing.
            if (content < 0 && aux < 0) {
                SetValue(content < aux ? content : aux, false) ;
            } else if (content > 0 && aux > 0) {
                SetValue(content > aux ? content : aux, false) ;
            } else if (content > 0 && aux < 0) {
                SetValue(content, false) ;
            } else if (content < 0 && aux > 0) {
                SetValue(aux, false) ;
            }
        } else if (merge == MergeType.Incremental) {
            if (!loaded) { int a = content ; }


            // The local delta is kept on top of the new base; for example, base 10 plus delta 3
            // merged with server 12 in Server state gives base 12 and content 15.
            if (_syncState == SaveCentral.SyncState.Same || _syncState == SaveCentral.SyncState.Server) { // Coger lo del server si este estaba más evolucionado
                m_base = Mathf.Clamp(aux, 0, int.MaxValue) ; // Solo aceptamos incrementales que no lo sean (o cuyo balance sea 0)
            }

           

            SecurePlayerPrefs.SetInt(prefix + "base_" + key, Mathf.Clamp(m_base, 0, int.MaxValue)) ;
        } else if (merge == MergeType.IncrementalBoth) {
            if (!loaded) { int a = content ; }
            // abs records a negative server value against a positive local total, which forces the
            // dirty flag on below.
            abs = (aux < 0 && content > 0) ;

            // Once either side is positive, a negative server value is read as its absolute value,
            // and a negative local delta is flipped positive below.
            bool serverIsAlreadyUploaded = content > 0 || aux > 0 ;

            aux = serverIsAlreadyUploaded ? Mathf.Abs(aux) : aux ;

		   
            if (_syncState == SaveCentral.SyncState.Same || _syncState == SaveCentral.SyncState.Server) { // Coger lo del server si este estaba más evolucionado
                m_base = aux ;

            }
            if (m_content < 0 && serverIsAlreadyUploaded) {
                m_content = Mathf.Abs(m_content) ;
                SecurePlayerPrefs.SetInt(prefix + key, m_content) ;
            }

             
            SecurePlayerPrefs.SetInt(prefix + "base_" + key, m_base) ;
        } else if (merge == MergeType.Local && !HasKey()) {
            SetValue(aux, true) ;
        } else if (merge == MergeType.UploadChanges) {
            if (!GetDirty()) SetValue(aux, true) ;
        } else if (merge == MergeType.UploadChangesFirst && !GetDirty() && _firstMerge) { 
            SetValue(aux, true) ;
        }
        
        // Dirty when the server value differs from the local result; for AbsoluteGreaterCat and
        // the other non-incremental types this compares against the raw m_content.
        bool serverIsModified = aux != (merge == MergeType.Incremental ? (m_content + Mathf.Clamp(m_base, 0, int.MaxValue)) : m_content) ;

		if (merge == MergeType.IncrementalBoth) {
			serverIsModified = (abs || (aux != (m_content + m_base))) ;
		}

        SetDirty(serverIsModified  ,false) ;
        return 2 ;
    }

	/// <summary>
	/// The cleared base is not written here; Save writes only the main key.
	/// </summary>
	public override void Erase() {
		if (merge == MergeType.Incremental || merge == MergeType.IncrementalBoth) m_base = 0 ;
        m_content = defaultContent ;
        base.Erase() ;
    }
}
