// Stand-in for the Unity engine: AndroidJavaObject and AndroidJavaClass (no Java here: a call gives a blank object, the string "1.0.0" (the device's app version) or the default).
namespace UnityEngine
{
	public class AndroidJavaObject : System.IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
		}

		static T Blank<T>() { object o = typeof(T) == typeof(AndroidJavaObject) ? new AndroidJavaObject("") : typeof(T) == typeof(string) ? (object)"1.0.0" : default(T); return (T)o; }
		public T Get<T>(string fieldName) { return Blank<T>(); }
		public T GetStatic<T>(string fieldName) { return Blank<T>(); }
		public T Call<T>(string methodName, params object[] args) { return Blank<T>(); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
