/*
 * Reads the device's Android secure-settings ID through JNI on every access. It takes Unity's
 * current activity, gets its content resolver, and queries Settings.Secure for the "android_id"
 * key, returning that string.
 */
using UnityEngine;

public static class Identifier
{
    public static string unique
    {
        get
        {
            AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
            string android_id = secure.CallStatic<string>("getString", contentResolver, "android_id");
            return android_id;
        }
    }
}
