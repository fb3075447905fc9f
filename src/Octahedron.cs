/*
 * Keeps the player's save data in step with a Firebase Realtime Database under an anonymous
 * sign-in, at most once per interTime seconds unless forced. Check is the main entry: it signs in
 * if needed, then CheckIDs settles which cloud user key to use. It does this by reading or writing
 * the "references" and "references_devices" maps, or by creating a user through MakeID and
 * Register. Synchronize then compares server and local save counters and either merges the server
 * tree into SaveCentral or uploads local prefs. The processing flag and lastTime are shared by all
 * these async callbacks, and a DeadTrigger coroutine ends a run as failed after timeOut seconds.
 */
using UnityEngine;
using Firebase;
using Firebase.Database;
using Firebase.Unity.Editor;
using Firebase.Auth;
using System;
using System.IO;

using Random = UnityEngine.Random;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
/// <summary>
/// Only hosts the DeadTrigger coroutine; Create builds a fresh object that survives scene loads,
/// and DeadTrigger destroys it, so each started sync makes one that lives about timeOut seconds.
/// </summary>
public class CoroutineCaller : MonoBehaviour
{
	public static CoroutineCaller Create() {
		var gameObject = new GameObject("AS_CoroutineCaller");
		DontDestroyOnLoad( gameObject );
		return gameObject.AddComponent<CoroutineCaller>();
	}
}

public static class Octahedron{

	/// <summary>
	/// Node name under each user that holds the save; Synchronize and Erase read it, while Upload
	/// spells the same name literally, so the two must stay equal.
	/// </summary>
	public const string game = "sailorcats";
	/// <summary>
	/// Cloud user key under /users; gc_id and rd_id record which GCenter.id and Identifier.unique
	/// that key was last linked with.
	/// </summary>
	public static PrefString id;
	public static PrefString gc_id;
	public static PrefString rd_id;
	/// <summary>
	/// True once this device's key is listed under users/&lt;id&gt;/devices, after which
	/// CheckDevice skips its lookup.
	/// </summary>
	public static PrefBool registeredDevice;
	/// <summary>
	/// Set when id is stored under references/&lt;GCenter.id&gt;; hasCloudID_device is the same for
	/// references_devices/&lt;Identifier.unique&gt;.
	/// </summary>
	public static PrefBool hasCloudID;
	public static PrefBool hasCloudID_device;

	private static bool initialized = false;

	private static DateTime startTime;
	/// <summary>
	/// Time of the last finished sync on the realtimeSinceStartup clock; FinishLogin sets -900 so a
	/// first Check at time 0 passes the gate, since 0 - (-900) = 900 &gt;= interTime.
	/// </summary>
	public static float lastTime = -1f;
	/// <summary>
	/// Seconds between automatic syncs, 900 being 15 minutes; a failed sync waits half of it.
	/// </summary>
	public const float interTime = 900f;
	/// <summary>
	/// Starts true so the first Login reloads the database and auth handles; only a successful
	/// counter read in Synchronize clears it.
	/// </summary>
	public static bool isOnError = true;
	public static bool newGame = true;
	/// <summary>
	/// actionEnd stays subscribed and fires at every processing end; actionEndTemp gathers one-shot
	/// callbacks handed to Check.
	/// </summary>
	public static Action<bool> actionEnd;
	private static Action<bool> actionEndTemp;

	/// <summary>
	/// While false, a downloaded server tree is parked in delayedResult instead of merged, and
	/// CheckDelayed applies it on the next Check once this is true again.
	/// </summary>
	public static bool allowed = true;
	/// <summary>
	/// True while a sync is in flight; Check refuses to start another until SetProcessing(false,
	/// ...) clears it.
	/// </summary>
	public static bool processing = false;

	public static Firebase.Database.DatabaseReference reference;
	private static Firebase.Auth.FirebaseAuth auth;
	private static Firebase.Auth.FirebaseUser user;
	private static bool logged = false;
	private static bool logging = false;

	public static DataSnapshot delayedResult;
	private static int delayedResultServerCount;

	#region FIREBASE
	private static Firebase.DependencyStatus m_firebaseDeps;
	private static bool checkedDependencies = false;
	/// <summary>
	/// CheckDependencies runs only once and the result is cached; every public entry that touches
	/// the database is gated on this.
	/// </summary>
	public static bool firebaseDeps{
		get{
			if(!checkedDependencies) {
				m_firebaseDeps = FirebaseApp.CheckDependencies();
				checkedDependencies = true;
			}
			return m_firebaseDeps == Firebase.DependencyStatus.Available;
		}
	}
	#endregion

	#region SWITCH GAME COMPATIBILITY
	public static bool hasHop = false;
	public static bool hasKawaii = false;
	public static bool hasSymmetry = false;
	/// <summary>
	/// Templates whose {0} is replaced by gc_id in the first pair and by rd_id in the second pair.
	/// </summary>
	public const string hopCheck = "https://hop-check.example/gethop?id={0}";
	public const string kawaiiCheck = "https://kitchen-check.example/getkitchen?id={0}";
	public const string hopCheck2 = "https://hop-check.example/gethop2?id={0}";
	public const string kawaiiCheck2 = "https://kitchen-check.example/getkitchen2?id={0}";
	
	/// <summary>
	/// Limit in seconds used by DeadTrigger and by each web check's polling loop.
	/// </summary>
	private const float timeOut = 10f;
	public static bool SS_allsins;
	public static bool hasMochi;
	public static bool[] SS_sins;
	#endregion

	/// <summary>
	/// Creates the persisted pref wrappers and zeroes the realtimeSinceStartup clock; the rest of
	/// setup happens only when dependencies are available.
	/// </summary>
	public static void Initialize(){

		id = new PrefString("octahedron_firebase_id", Pref.MergeType.Local, null, true, string.Empty);
		gc_id = new PrefString("octahedron_last_gc_id", Pref.MergeType.Local, null, true, string.Empty);
		rd_id = new PrefString("octahedron_reference_device_id", Pref.MergeType.Local, null, true, string.Empty);
		registeredDevice = new PrefBool("octahedron_registeredDevice", Pref.MergeType.Local, false, true);
		hasCloudID = new PrefBool("octahedron_hasCloudID_gcc", Pref.MergeType.Local, false, true);
		hasCloudID_device = new PrefBool("octahedron_hasCloudID_device", Pref.MergeType.Local, false, true);
		startTime = DateTime.Now;

		if(firebaseDeps) FinishLogin();
	}

	/// <summary>
	/// Points the editor at the database, takes the handles, marks setup done and makes the next
	/// sync due at once, then starts sign-in.
	/// </summary>
	private static void FinishLogin(){
		FirebaseEditorExtensions.SetEditorDatabaseUrl( FirebaseApp.DefaultInstance, "https://game-database.example/" );
		ChargeFirebase();

		initialized = true;
		lastTime = -900f;
		if(!logged && !logging) Login();
	}

	private static void ChargeFirebase(){
		reference = Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference;
		auth = Firebase.Auth.FirebaseAuth.DefaultInstance;
	}

	#region USER MANAGEMENT
	/// <summary>
	/// The logging flag keeps sign-ins from overlapping. On success it calls Check itself, so the
	/// first sync starts without any caller. On failure only isOnError is set, and since logged
	/// stays false the next Check retries.
	/// </summary>
	private static void Login(){
		if(isOnError) ChargeFirebase();
		if(!logged && !logging){
			logging = true;
			// A continuation given to ContinueWith without a scheduler may run off Unity's main
			// thread, and this holds for every database callback below.
			auth.SignInAnonymouslyAsync().ContinueWith( delegate(Task<FirebaseUser> task){
				logging = false;
				if (task.IsFaulted) {
					isOnError = true;
				    return;
				}
				if (task.IsCanceled) {
					isOnError = true;
					return;
				}
			
				user = task.Result;
				logged = true;
				Check();
			});
		}
	}
	#endregion

	#region TIMING
	/// <summary>
	/// A true to false change fires ProcessEnd. Every false call also moves lastTime: success sets
	/// it to now, failure to now minus 450. For example, a failure at 1000 gives 550, so a Check at
	/// 1450 sees 900 and is due.
	/// </summary>
	public static void SetProcessing(bool _mode, bool _success){
		if(_mode != processing && !_mode) ProcessEnd(_success);
		if(!_mode) lastTime = _success ? realtimeSinceStartup : realtimeSinceStartup - (interTime / 2f);
		processing = _mode;
	}

	/// <summary>
	/// Flips the flag only, with no callbacks and no change to timing.
	/// </summary>
	public static void SetProcessingLight(bool _mode){
		processing = _mode;
	}

	/// <summary>
	/// Temporary callbacks are dropped after one call, so each callback passed to Check fires once.
	/// </summary>
	private static void ProcessEnd(bool _success){
		if(actionEnd != null) actionEnd(_success);
		if(actionEndTemp != null) {
			actionEndTemp(_success);
			actionEndTemp = null;
		}
	}

	/// <summary>
	/// Swallows every exception. While no GCenter.id is linked yet it forces a Check, or, when
	/// syncing is not allowed, makes the next Check due at once.
	/// </summary>
	public static void Connected(){
		try{
			if(!initialized) Initialize();
			if(!ValidID(gc_id.content)){
				if(allowed) Check(true);
				else lastTime = -900f;
			}
		}catch(Exception){

		}
	}

	/// <summary>
	/// Waits timeOut seconds of scaled time. If the run is still processing, it ends it as a
	/// failure, so a retry follows after 450 seconds, then destroys the host object.
	/// </summary>
	public static IEnumerator DeadTrigger(CoroutineCaller _caller){
		yield return new WaitForSeconds(timeOut);
		if(processing) SetProcessing(false, false);
		GameObject.Destroy(_caller.gameObject);
	}
	#endregion

	#region CHECKS
	private static void CheckDelayed(){
		if(allowed && delayedResult != null){
			SaveCentral.Merge(delayedResult, delayedResultServerCount);
			delayedResult = null;
		}
	}

	/// <summary>
	/// Wall-clock seconds since Initialize taken from DateTime.Now, so changes to the system clock
	/// move it too.
	/// </summary>
	public static float realtimeSinceStartup{
		get{
			TimeSpan difference = DateTime.Now.Subtract(startTime);
			return (float)difference.TotalSeconds;
		}
	}

	/// <summary>
	/// Queues _action before any gate is tested, so it fires at the next processing end even when
	/// this call starts nothing.
	/// </summary>
	public static bool Check(bool force = false, Action<bool> _action = null){
		if(firebaseDeps){
			if(!initialized) Initialize();
			CheckDelayed();
			actionEndTemp += _action;
			bool doForced = false;

			// When a valid GCenter.id shows up and is not linked yet, this makes the sync due
			// within 10 seconds: at now 100, lastTime becomes -790, and at 110 the gap reaches
			// 900.
			if(GCenter.id != gc_id.content && ValidID(GCenter.id) && !ValidID(gc_id.content) && realtimeSinceStartup - lastTime < (interTime - 10f)){
				lastTime = realtimeSinceStartup - (interTime - 10f);
			}

			// A sync starts only once signed in, with no sign-in pending and nothing processing;
			// if not signed in it calls Login, which does nothing while one is pending.
			if(!logging && logged && !processing){
				if(force || realtimeSinceStartup - lastTime >= interTime){
					if(Application.internetReachability != NetworkReachability.NotReachable){
						// Marking processing first makes overlapping Checks back off. CheckIDs
						// returns true only when a valid id already exists; otherwise MakeID's
						// async path calls Synchronize itself.
						SetProcessing(true, false);
						CoroutineCaller caller = CoroutineCaller.Create();
						caller.StartCoroutine(DeadTrigger(caller));
						if(CheckIDs()) Synchronize();
					}
				}
			}else if(!logged){
				Login();
			}
			return doForced;
		}
		return false;
	}

	/// <summary>
	/// Needs more than four characters: "abcd" fails, "abcde" passes.
	/// </summary>
	public static bool ValidID(string _key){
		return !string.IsNullOrEmpty(_key) && _key.Length > 4;
	}

	/// <summary>
	/// Puts lastTime exactly interTime back, so the next Check is due at once.
	/// </summary>
	public static void ResetTiming(){
		lastTime = realtimeSinceStartup - interTime;
	}
	#endregion

	#region REFERENCING
	/// <summary>
	/// First clears every link when GCenter.id has changed to another valid ID, or when an id
	/// exists with neither link flag. This forces a fresh lookup below.
	/// </summary>
	public static bool CheckIDs(){
		Debug.Log(gc_id.content);
		Debug.Log(id.content);
		Debug.Log(rd_id.content);

		if(GCenter.id != gc_id.content && ValidID(GCenter.id) && ValidID(gc_id.content)){
			gc_id.SetValue( null, false );
            id.SetValue( null, false );
			rd_id.SetValue( null, false );
			hasCloudID.SetValue( false, false );
			hasCloudID_device.SetValue( false, false );
		}

		if(ValidID(id.content) && !hasCloudID.content && !hasCloudID_device.content) {
			gc_id.SetValue( null, false );
            id.SetValue( null, false );
			rd_id.SetValue( null, false );
			hasCloudID.SetValue( false, false );
			hasCloudID_device.SetValue( false, false );
		}

		if(firebaseDeps){
			if(ValidID(id.content) && !ValidID(gc_id.content) && ValidID( Identifier.unique)) {
				hasCloudID_device.SetValue( true, false );
			}

			// Looks up references/<GCenter.id>. If found, that key replaces id, dropping the
			// device link if the key differs, and the device mapping is rewritten. If not found,
			// the current id is published under that reference.
			if(GCenter.id != gc_id.content && ValidID(GCenter.id) && !ValidID(gc_id.content)){
				Firebase.Database.FirebaseDatabase.DefaultInstance.GetReference("references").Child(GCenter.id).GetValueAsync().ContinueWith
				(delegate(Task<DataSnapshot> task) {
	            	if (task.IsCompleted) {
						bool success = false;
						DataSnapshot snapshot = task.Result;

						if(snapshot!= null && snapshot.Value != null && !string.IsNullOrEmpty(snapshot.Value.ToString())){
							string valueString = snapshot.Value.ToString();
							if(valueString != id.content) hasCloudID_device.SetValue( false, false );
							id.SetValue( valueString, false );
							gc_id.SetValue( GCenter.id, false );
							hasCloudID.SetValue( true, false );
							success = true;
						}

						if(success == false){ 
							UpdateGooglePlayReference();
						}else{
							UpdateDeviceReference();
						}
	            	}
	            	return;
	        	});

			}else if(!hasCloudID_device.content && hasCloudID.content){
				UpdateDeviceReference();
			}
			if(ValidID(id.content)){
				return true;
			}else{
				MakeID();
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// Lists the device keys under the user. If this device's key is absent, it writes the current
	/// UTC time there, and registeredDevice is set only when that write did not fault.
	/// </summary>
	private static void CheckDevice(){
		if(ValidID(id.content) && !registeredDevice.content){
			Firebase.Database.FirebaseDatabase.DefaultInstance.GetReference("users").Child(id.content).Child("devices").GetValueAsync().ContinueWith(
			delegate(Task<DataSnapshot> task) {
	            if (task.IsCompleted) {
					bool success = false;
					DataSnapshot snapshot = task.Result;
					
					foreach (DataSnapshot childSnapshot in snapshot.Children) {
						if(childSnapshot.Key == Identifier.unique) success = true;
					}

					if(!success){
						Dictionary<string, object> childUpdates = new Dictionary<string, object>();
						childUpdates["/users/"+id.content+"/devices/"+Identifier.unique] = DateTime.UtcNow.ToString();
						
						reference.UpdateChildrenAsync(childUpdates).ContinueWith(
						delegate(Task task2) {
								if(!task2.IsFaulted) registeredDevice.SetValue( true, false );
								return;
							}
						);
					}
	            }
	            return;
	        });
		}
	}

	/// <summary>
	/// Prefers the GCenter.id mapping, then the device mapping. A found key is adopted and synced,
	/// and a miss creates a new user. With neither ID valid nothing runs, and DeadTrigger ends
	/// processing as failed.
	/// </summary>
	private static void MakeID(){
		if(firebaseDeps){
			if(ValidID(GCenter.id)){
				Firebase.Database.FirebaseDatabase.DefaultInstance.GetReference("references").Child(GCenter.id).GetValueAsync().ContinueWith(
				delegate(Task<DataSnapshot> task) {
	            	if (task.IsFaulted || task.IsCanceled) {
						SetProcessing(false, false);
						isOnError = true;
	            	}else if (task.IsCompleted) {
						DataSnapshot snapshot = task.Result;
						if(snapshot != null && task.Result.Value != null){
							// The cast needs the stored reference value to be a string.
							id.SetValue( (string)task.Result.Value , false);
							gc_id.SetValue( GCenter.id , false);
							hasCloudID.SetValue (true, false);
							Synchronize();
						}else{
							Register();
						}
	            	}
	            	return;
	        	});
			}else if(ValidID(Identifier.unique )){
				Firebase.Database.FirebaseDatabase.DefaultInstance.GetReference("references_devices").Child(Identifier.unique).GetValueAsync().ContinueWith(
				delegate(Task<DataSnapshot> task) {
	            	if (task.IsFaulted || task.IsCanceled) {
						SetProcessing(false, false);
						isOnError = true;
	            	}else if (task.IsCompleted) {
						DataSnapshot snapshot = task.Result;
						if(snapshot != null && task.Result.Value != null){
							id.SetValue( (string)task.Result.Value, false );
							rd_id.SetValue( Identifier.unique , false);
							hasCloudID_device.SetValue( true, false );
							Synchronize();
						}else{ 
							Register();
						}
	            	}
	            	return;
	        	});
			}
		}
	}

	/// <summary>
	/// Runs only with a valid id that is already linked to this device. On success it records the
	/// link, then calls Synchronize and CheckDevice.
	/// </summary>
	private static void UpdateGooglePlayReference(){
		if(ValidID(id.content) && hasCloudID_device.content){
			Dictionary<string, object> childUpdates = new Dictionary<string, object>();
			childUpdates["/references/"+GCenter.id] = id.content;
			reference.UpdateChildrenAsync( childUpdates ).ContinueWith
			(task => {
			    if (task.IsCompleted) {
					if (task.IsFaulted || task.IsCanceled) {
						SetProcessing(false, false);
						isOnError = true;
					}else {
                        gc_id.SetValue( GCenter.id, false );
                        hasCloudID.SetValue( true, false );
						Synchronize();
						CheckDevice();
					}
                }else {
					SetProcessing(false, false);
					isOnError = true;
                }
				return;
			});
		}
	}

	/// <summary>
	/// Mirror of UpdateGooglePlayReference for the device map; it requires the GCenter.id link to
	/// exist first.
	/// </summary>
	private static void UpdateDeviceReference(){
		if(ValidID(id.content) && hasCloudID.content){
			Dictionary<string, object> childUpdates = new Dictionary<string, object>();
			childUpdates["/references_devices/"+Identifier.unique] = id.content;
			reference.UpdateChildrenAsync( childUpdates ).ContinueWith
			(task => {
			    if (task.IsCompleted) {
					if (task.IsFaulted || task.IsCanceled) {
						SetProcessing(false, false);
						isOnError = true;
					}else {
						rd_id.SetValue(Identifier.unique , false);
						hasCloudID_device.SetValue(true , false);
						Synchronize();
						CheckDevice();
                    }
                }else {
					SetProcessing(false, false);
					isOnError = true;
                }
				return;
			});
		}
	}

	/// <summary>
	/// Push generates a new key locally without a server round trip. Both mappings go in one update
	/// call, and local prefs change only after it succeeds. A fresh user has no server counter, so
	/// Synchronize reads it as -1.
	/// </summary>
	private static void Register(){
		if(firebaseDeps){
			String key = reference.Child("users").Push().Key;
			if(!string.IsNullOrEmpty(key)){
				Dictionary<string, object> childUpdates = new Dictionary<string, object>();
				if(ValidID(Identifier.unique )) childUpdates["/references_devices/"+Identifier.unique] = key;
				if(ValidID(GCenter.id)) childUpdates["/references/"+GCenter.id] = key;
				reference.UpdateChildrenAsync( childUpdates ).ContinueWith
				(task => {
				    if (task.IsCompleted) {
						if (task.IsFaulted || task.IsCanceled) {
							SetProcessing(false, false);
							isOnError = true;
						}else {
							if(ValidID(Identifier.unique)) {
								rd_id.SetValue(Identifier.unique , false);
								hasCloudID_device.SetValue(true , false);
							}
							if(ValidID(GCenter.id)) {
								gc_id.SetValue(GCenter.id , false);
								hasCloudID.SetValue(true , false);
							}
							id.SetValue( key , false);
							Synchronize();
							CheckDevice();
						}
	                }else {
						SetProcessing(false, false);
						isOnError = true;
	                }
					return;
				});
			}else{
				SetProcessing(false, false);
				isOnError = true;
			}
		}
	}

	/// <summary>
	/// Marker children "?", "!" and "@" found in the server snapshot are deleted, since a null
	/// value in an update removes the node. Each pref then adds its own paths.
	/// </summary>
	public static void Upload(DataSnapshot _data = null){
		if(firebaseDeps){
			bool isFinalUpload = false;
			Debug.Log("OCTAHEDRON UPLOAD");
			Dictionary<string, object> childUpdates = new Dictionary<string, object>();

			if(_data != null){
				if(_data.HasChild("?")) childUpdates["/users/"+id.content+"/sailorcats/?"] = null;
				if(_data.HasChild("!")) childUpdates["/users/"+id.content+"/sailorcats/!"] = null;
				// "@" also makes this a final upload that drops the local identity afterwards.
				if(_data.HasChild("@")){
					childUpdates["/users/"+id.content+"/sailorcats/@"] = null;
					isFinalUpload = true;
				}
			}
			
			foreach(Pref pref in SaveCentral.prefs.Values){
				pref.UploadReq(childUpdates, "/users/"+id.content+"/sailorcats/", false);
			}
			
			// Failure ends processing as failed; success ends it as succeeded and then tells
			// SaveCentral.
			reference.UpdateChildrenAsync(childUpdates).ContinueWith(delegate(Task task){
				if (task.IsFaulted || task.IsCanceled) {
					SetProcessing(false, false);
				}else{
					Debug.Log("OCTAHEDRON UPLOADED");
					SetProcessing(false, true);
					SaveCentral.EndedUpload(task.IsCompleted);
				}
				return;
			});

			// Runs right away without waiting for the write. The paths were already built with the
			// old id, so clearing it here does not redirect the upload; CheckIDs then resolves a
			// new identity.
			if(isFinalUpload){
				id.SetValue( string.Empty , false);
				hasCloudID.SetValue( false , false);
				hasCloudID_device.SetValue( false , false);
				gc_id.SetValue( string.Empty , false);
				rd_id.SetValue( string.Empty , false);
				lastTime = -900f;
				CheckIDs();
			}
		}
	}
	#endregion

	#region  SERVER SYNCRONIZATION
	/// <summary>
	/// Reads only saveCountServer first, so the full save tree is fetched only when counters
	/// differ; a missing value becomes -1.
	/// </summary>
	private static void Synchronize(){
		if(firebaseDeps){ 
			Firebase.Database.FirebaseDatabase.DefaultInstance.GetReference("users").Child(id.content).Child(game).Child("saveCountServer").GetValueAsync().ContinueWith
			(delegate(Task<DataSnapshot> task) {
			    if (task.IsCompleted) {
					int vers = -1;
					if(task.Result != null && task.Result.Value != null) vers = task.Result.Value is long ? (int)(long)task.Result.Value : (int)task.Result.Value;
					// Example: local 5, server 7 loads the whole game node and merges it with 7,
					// or parks it if not allowed.
					if(SaveCentral.saveCount.content != vers){
						Firebase.Database.FirebaseDatabase.DefaultInstance.GetReference("users").Child(id.content).Child(game).GetValueAsync().ContinueWith
						(delegate(Task<DataSnapshot> task2) {
						    if (task2.IsCompleted) {
								if(allowed){
									SaveCentral.Merge(task2.Result, vers);
								}else{
									delayedResult = task2.Result;
									delayedResultServerCount = vers;
									SetProcessing(false, true);
								}
						    }else{
								SetProcessing(false, false);
						    }
						    return;
						});
					}else{
						// When counters match and local data changed, both counters become max+1,
						// so 7 and 7 give 8, before Upload sends the prefs.
						if(SaveCentral.NeedsUpdate()){
							SaveCentral.saveCount.SetValue( Math.Max(SaveCentral.saveCountServer.content, SaveCentral.saveCount.content) + 1L, false);
							SaveCentral.saveCountServer.SetValue( SaveCentral.saveCount.content, false);
							Upload();
						}else SetProcessing(false, true);
					}
					// Starts the unlock checks without waiting for the download or upload above.
					CheckUnlocks();
					isOnError = false;
                }else {
					SetProcessing(false, false);
					isOnError = true;
                }
				return;
			});
		}
	}
	#endregion

	/// <summary>
	/// Deletes this user's game node and clears id only on success. _onEnded runs after any result
	/// but never runs when dependencies or id are missing.
	/// </summary>
	public static void Erase(Action _onEnded){
		if(firebaseDeps && ValidID(id.content)){
			Dictionary<string, object> childUpdates = new Dictionary<string, object>();
			childUpdates["/users/"+id.content+"/"+game] = null;
			reference.UpdateChildrenAsync(childUpdates).ContinueWith(delegate(Task task){
				if (!task.IsFaulted && !task.IsCanceled) {
					id.SetValue( string.Empty , false);
				}
				if(_onEnded != null) _onEnded();
				return;
			});
		}
	}

	#region SWITCH UNLOCK CHECKS
	/// <summary>
	/// Runs four web checks as chained coroutines in the order Hop, Hop2, Kawaii, Kawaii2, and the
	/// last step calls _endAction; without an id or network, _endAction runs at once.
	/// </summary>
	public static void CheckUnlocks(Action _endAction = null){
		if(firebaseDeps){
			if(ValidID(id.content) && Application.internetReachability != NetworkReachability.NotReachable){
				Coroutiner.Instance.StartCoroutine(CheckHappyHop(_endAction));
			}else if(_endAction != null) _endAction();
		}else if(_endAction != null) _endAction();
	}

	/// <summary>
	/// Skipped once found or remembered in GeneralStats. It polls each frame, summing
	/// Time.deltaTime until timeOut. Any error-free, non-empty reply counts as found and is stored
	/// persistently.
	/// </summary>
	private static IEnumerator CheckHappyHop(Action _endAction){
		if(!hasHop && !GeneralStats.wasHopInstalled.content) {
			string url = hopCheck;
			url = url.Replace("{0}", gc_id.content);
			url = url.Replace("{1}", id.content);
			WWW www = new WWW(url);
			float timer = 0;
			bool failed = false;
			while(!www.isDone){
				if(timer > timeOut){ 
					failed = true;
					break;
				}
				timer += Time.deltaTime;
				yield return null;
			}

			if(failed){ 
				www.Dispose();
			}else{
				if (www.error == null && !string.IsNullOrEmpty(www.text)){
					hasHop = true;
					GeneralStats.wasHopInstalled.SetValue( true, false );
				}
			}
			Coroutiner.Instance.StartCoroutine(CheckHappyHop2(_endAction));
		}else Coroutiner.Instance.StartCoroutine(CheckHappyHop2(_endAction));
	}

	/// <summary>
	/// Same check using the device-linked ID, reached only when the first one did not find it.
	/// </summary>
	private static IEnumerator CheckHappyHop2(Action _endAction){
		if(!hasHop && !GeneralStats.wasHopInstalled.content) {
			string url = hopCheck2;
			url = url.Replace("{0}", rd_id.content);
			url = url.Replace("{1}", id.content);
			WWW www = new WWW(url);
			float timer = 0;
			bool failed = false;
			while(!www.isDone){
				if(timer > timeOut){ 
					failed = true;
					break;
				}
				timer += Time.deltaTime;
				yield return null;
			}

			if(failed){ 
				www.Dispose();
			}else{
				if (www.error == null && !string.IsNullOrEmpty(www.text)){
					hasHop = true;
					GeneralStats.wasHopInstalled.SetValue( true, false );
				}
			}
			Coroutiner.Instance.StartCoroutine(CheckKawaii(_endAction));
		}else Coroutiner.Instance.StartCoroutine(CheckKawaii(_endAction));
	}

	/// <summary>
	/// Same pattern for the Kawaii flag, keyed by gc_id.
	/// </summary>
	private static IEnumerator CheckKawaii(Action _endAction){
		if(!hasKawaii && !GeneralStats.wasKawaiiInstalled.content) {
			string url = kawaiiCheck;
			url = url.Replace("{0}", gc_id.content);
			url = url.Replace("{1}", id.content);
			WWW www = new WWW(url);
			float timer = 0;
			bool failed = false;
			while(!www.isDone){
				if(timer > timeOut){ 
					failed = true;
					break;
				}
				timer += Time.deltaTime;
				yield return null;
			}

			if(failed){ 
				www.Dispose();
			}else{
				if (www.error == null && !string.IsNullOrEmpty(www.text)){
					hasKawaii = true;
					GeneralStats.wasKawaiiInstalled.SetValue( true, false );
				}
			}
			Coroutiner.Instance.StartCoroutine(CheckKawaii2(_endAction));
		}else Coroutiner.Instance.StartCoroutine(CheckKawaii2(_endAction));
	}

	/// <summary>
	/// Last link of the chain, keyed by rd_id.
	/// </summary>
	private static IEnumerator CheckKawaii2(Action _endAction){
		if(!hasKawaii && !GeneralStats.wasKawaiiInstalled.content) {
			string url = kawaiiCheck2;
			url = url.Replace("{0}", rd_id.content);
			url = url.Replace("{1}", id.content);
			WWW www = new WWW(url);
			float timer = 0;
			bool failed = false;
			while(!www.isDone){
				if(timer > timeOut){ 
					failed = true;
					break;
				}
				timer += Time.deltaTime;
				yield return null;
			}

			if(failed){ 
				www.Dispose();
			}else{
				if (www.error == null && !string.IsNullOrEmpty(www.text)){
					hasKawaii = true;
					GeneralStats.wasKawaiiInstalled.SetValue( true, false );
				}
			}
			// _endAction fires whether the check found something, failed or timed out.
			if(_endAction != null) _endAction();
		}else if(_endAction != null) _endAction();
	}
	#endregion
}
