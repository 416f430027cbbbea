/*
 * Reads the app's version name. On builds linked with the internal native library, two imported
 * functions return the full and short version strings, and the public getters pass them straight
 * through. On Android, the code walks from Unity's current activity to this package's PackageInfo
 * and reads its versionName field.
 */
using System.Runtime.InteropServices;

using UnityEngine;

public class AppVersionGetter
{
    /// <summary>
    /// Resolved from the "__Internal" library, meaning code statically linked into the app binary
    /// rather than a separately loaded library.
    /// </summary>
    [DllImport("__Internal")]
    private static extern string GetVersionName_();

    [DllImport("__Internal")]
    private static extern string GetShortVersionName_();

    public static string GetAppVersionName()
    {
        string varsionname = GetVersionName_();
        return varsionname;
    }

    public static string GetAppShortVersionName()
    {
        string varsionname = GetShortVersionName_();
        return varsionname;
    }

    public static string AndroidAppVersionGetter()
    {
        AndroidJavaObject packageInfo = GetPackageInfo();
        string varsionname = packageInfo.Get<string>("versionName");
        return varsionname;
    }

    /// <summary>
    /// Chains Java calls in order: the UnityPlayer current activity, its application context, the
    /// package manager, then getPackageInfo for this app's own package name with flags 0.
    /// </summary>
    private static AndroidJavaObject GetPackageInfo()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject context =
                jo.Call<AndroidJavaObject>("getApplicationContext");
        AndroidJavaObject packageManager =
                context.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject packageInfo =
                packageManager.Call<AndroidJavaObject>(
                    "getPackageInfo",
                    context.Call<string>("getPackageName"),
                    0);

        return packageInfo;
    }
}
