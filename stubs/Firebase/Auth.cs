// Stand-in for Firebase Authentication: anonymous sign-in as a local user whose id is kept in <Engine.dataPath>/auth_user.txt.
using System;
using System.IO;
using UnityEngine;

namespace Firebase.Auth
{
	public class FirebaseUser
	{
		public string UserId { get; }
		internal FirebaseUser(string _id) { UserId = _id; }
	}

	public class FirebaseAuth
	{
		public static FirebaseAuth DefaultInstance { get; } = new FirebaseAuth();

		public FirebaseTask<FirebaseUser> SignInAnonymouslyAsync()
		{
			// Nothing is sent to a server: the user id is a random 28-character string, made once
			// and then reread from the file.
			return new FirebaseTask<FirebaseUser>(() => {
				string file = Path.Combine(Engine.dataPath, "auth_user.txt");
				if (!File.Exists(file)) {
					Directory.CreateDirectory(Engine.dataPath);
					File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 28));
				}
				FirebaseUser user = new FirebaseUser(File.ReadAllText(file).Trim());
				Debug.Log("Firebase Auth: signed in anonymously as " + user.UserId);
				return user;
			});
		}
	}
}
