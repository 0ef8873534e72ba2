// Stand-in for Unity's engine (UnityEngine): the bridge to the Android device's Java objects. Unity and the
// device are not on these machines; the host describes the device through the same calls (Set<T> on a
// field), and the scripts read it as on the phone. An object or method result is made on first use.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		readonly Dictionary<string, object> members = new Dictionary<string, object>();
		public T Get<T>(string fieldName)
		{
			object v;
			if (!members.TryGetValue(fieldName, out v) && typeof(T) == typeof(AndroidJavaObject)) members[fieldName] = v = new AndroidJavaObject();
			return v == null ? default(T) : (T)v;
		}
		public void Set<T>(string fieldName, T value) { members[fieldName] = value; }
		public T Call<T>(string methodName, params object[] args) { return Get<T>(methodName + "()"); }
		public T GetStatic<T>(string fieldName) { return Get<T>(fieldName); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		static readonly Dictionary<string, AndroidJavaObject> classes = new Dictionary<string, AndroidJavaObject>();
		readonly AndroidJavaObject statics;
		public AndroidJavaClass(string className)
		{
			if (!classes.TryGetValue(className, out statics)) classes[className] = statics = new AndroidJavaObject();
		}
		public new T GetStatic<T>(string fieldName) { return statics.Get<T>(fieldName); }
	}
}
