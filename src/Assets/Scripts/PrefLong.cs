/*
 * Long preference, used for values such as the save counters. It loads lazily, writes at once or
 * on the next Save when deferred, and for Incremental keeps a local delta on top of a base stored
 * under "base_"+key. Merge accepts only long server values, applies its MergeType rule, and marks
 * the pref dirty when the local result still differs from the server value.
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

using Firebase.Database;

using SecPlayerPrefs ;


	public class PrefLong : Pref {
		long m_content ;
		long m_base ;
		public long defaultContent;

		/// <summary>
		/// There is no prefix parameter, so the prefix stays at its default value from Pref.
		/// </summary>
		public PrefLong(string _key, MergeType _merge, long _default, bool _preload = false) {
            key = _key ;
            checkedKey = false ;
			loaded = false ;
			defaultContent = _default ;
			merge = _merge ;
			if (_preload) { long v = content; }
		}

	   

        public long content {
            get {
                if (!loaded) {                    
                    m_content = SecurePlayerPrefs.GetLong(prefix + key, defaultContent) ;
                    if (merge == MergeType.Incremental) {
                        m_base = SecurePlayerPrefs.GetLong(prefix + "base_" + key, 0) ;   
                    }
                    loaded = true ;
                    GetDirty() ;
                }


                // Unlike PrefInt, a negative Incremental base is not clamped when the value is
                // read.
                return merge == MergeType.Incremental ? (m_content + m_base) : m_content  ; 
            }
        }

		public override void Save () {
			if (deferred) {
				deferred = false ;
				SecurePlayerPrefs.SetLong(prefix + key, m_content) ;
				SaveDirty() ;
            }
		}

		/// <summary>
		/// Folds the delta into the base after an upload, clamping a negative base to 0; for
		/// example, base 5 and delta 2 become base 7 and delta 0.
		/// </summary>
		public override void Uploaded() {
            if (merge == MergeType.Incremental) {
                if (!loaded) { long a = content ; }
                m_base = m_base + m_content ;
                m_content = 0L ;
                if (m_base < 0L) m_base = 0 ; // Por si crece de manera incongruente (no debería).
                SecurePlayerPrefs.SetLong(prefix + "base_" + key, m_base) ;
                SecurePlayerPrefs.SetLong(prefix + key, m_content) ;
            }
		}

		public override void UploadReq(Dictionary<string, object> _updater, string _path, bool _force = false) {
            if (GetDirty() || _force) {
                _updater[_path + key] = content;
            }
        }

		/// <summary>
		/// For Incremental the stored delta is the target minus the base, so base 7 with target 10
		/// stores 3.
		/// </summary>
		public void SetValue(long _value, bool _deferred = false) {
            if (!loaded) { long a = content ; }
            if (_value != (merge == MergeType.Incremental ? (m_content + m_base) : m_content)) {
                hasKey = true ;
                checkedKey = true ;
                m_content = merge == MergeType.Incremental ? _value - m_base : _value ;
                deferred = _deferred ;
            if (!_deferred) SecurePlayerPrefs.SetLong(prefix + key, m_content) ;
            SetDirty(true, _deferred) ;
            } 
		}

		public override string ToSaveString() {
			return key + "\n" + content.ToString() + "\n" ;
		}

		public override int Merge(object _value, SaveCentral.SyncState _syncState, bool _firstmerge, bool _override = false) {
            long aux = 0 ;

            // Only long is accepted; any other type is logged and the pref is marked dirty, so the
            // local value is uploaded.
            if (_value is long) {
                aux = (long)_value ;
            } else {
                Debug.LogError("PARSE ERROR (long) " + key) ;
                SetDirty(true, false) ;
                return 2 ;
            }

            if (!loaded) { long a = content ; }
           

            if (_override || merge == MergeType.Server) {
                if (merge == MergeType.Incremental) {
                    m_base = aux ;
                    m_content = 0 ;
                    SecurePlayerPrefs.SetLong(prefix + "base_" + key, m_base) ;
                    SecurePlayerPrefs.SetLong(prefix + key, m_content) ;
                } else {
                    SetValue(aux, true) ;
                }
            } else if (merge == MergeType.Greater) {
                // Greater keeps the larger of the two values and Lower keeps the smaller, both
                // deferred until Save.
                long s = content < aux ? aux : content ;

                SetValue(s, true) ;
            } else if (merge == MergeType.Lower) {
                long s = content > aux ? aux : content ;

                SetValue(s, true) ;
            }else if (merge == MergeType.BoatLower) {
                if (content >= 0 && aux < 0) {
                    SetValue(content, false) ;
                } else if (content < 0 && aux >= 0) {
                    SetValue(aux, false) ;
                } else {
                    SetValue(content < 0 ? content : aux, true) ;
                }
            } else if (merge == MergeType.Incremental) {
                if (!loaded) { long a = content ; }

                // Compares the stored counters as they are when this runs; SaveCentral.Merge
                // raises saveCount only after the whole merge loop.
                if (SaveCentral.saveCount.content > SaveCentral.saveCountServer.content) {
                } else if (SaveCentral.saveCount.content <= SaveCentral.saveCountServer.content) { // Coger lo del server si este estaba más evolucionado
                    m_base = aux ;
                }

                SecurePlayerPrefs.SetLong(prefix + "base_" + key, m_base) ;
            } else if (merge == MergeType.Local && !HasKey()) {
                SetValue(aux, true) ;
            } else if (merge == MergeType.UploadChanges && !GetDirty()) {
                SetValue(aux, true) ;
            }

            // Dirty when the server value differs from the local result, for example after Greater
            // kept a larger local value.
            SetDirty(aux == (merge == MergeType.Incremental ? (m_content + m_base) : m_content) ? false : true ,false) ;
            return 2 ;
        }

		public override void Erase () {
            if (merge == MergeType.Incremental) m_base = 0 ;
            m_content = defaultContent ;
            base.Erase() ;
        }
	}
