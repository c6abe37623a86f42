// Stand-in for Unity's Android bridge (AndroidJavaClass / AndroidJavaObject) on a stand-in device:
// the activity's package manager answers a launch intent only for packages the host lists as installed.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>Host setting: the packages installed on the stand-in device.</summary>
        public static readonly HashSet<string> installedPackages = new HashSet<string>();
        readonly string className;

        public AndroidJavaObject(string className) { this.className = className; }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject
        {
            return fieldName == "currentActivity" ? (T)new AndroidJavaObject("android.app.Activity") : null;
        }

        public T Call<T>(string methodName, params object[] args) where T : AndroidJavaObject
        {
            if (methodName == "getPackageManager") return (T)new AndroidJavaObject("android.content.pm.PackageManager");
            if (methodName == "getLaunchIntentForPackage" && className.EndsWith("PackageManager"))
                return installedPackages.Contains((string)args[0]) ? (T)new AndroidJavaObject("android.content.Intent") : null;
            throw new System.InvalidOperationException(className + "." + methodName + " is not on the stand-in device");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
