// Stand-in for Firebase App and Firebase.Unity.Editor: the app's dependencies are available; the editor's database URL is kept on the app.
namespace Firebase
{
	public enum DependencyStatus { Available }

	public class FirebaseApp
	{
		public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
		public string databaseUrl;

		/// <summary>
		/// Fixed at Available in this stub; Firebase checks the device and can report missing or
		/// outdated Google Play services.
		/// </summary>
		public static DependencyStatus CheckDependencies() { return DependencyStatus.Available; }
	}
}

namespace Firebase.Unity.Editor
{
	public static class FirebaseEditorExtensions
	{
		public static void SetEditorDatabaseUrl(FirebaseApp _app, string _url) { _app.databaseUrl = _url; }
	}
}
