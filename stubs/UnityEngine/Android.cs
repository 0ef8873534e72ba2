// Stand-in for Unity's engine (UnityEngine): the bridge to the Android device's Java objects. Unity and the
// device are not on these machines; the host describes the device as plain objects (fields and methods
// by name) and the scripts read them through the same calls as on the phone.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public readonly Dictionary<string, object> members = new Dictionary<string, object>();
		public AndroidJavaObject() { }
		public T Get<T>(string fieldName) { return (T)members[fieldName]; }
		public T Call<T>(string methodName, params object[] args) { return (T)members[methodName]; }
		public T GetStatic<T>(string fieldName) { return Get<T>(fieldName); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		// The device's classes by name, as the host describes them.
		public static readonly Dictionary<string, AndroidJavaObject> classes = new Dictionary<string, AndroidJavaObject>();
		readonly AndroidJavaObject type;
		public AndroidJavaClass(string className)
		{
			if (!classes.TryGetValue(className, out type)) throw new Exception("java.lang.ClassNotFoundException: " + className);
		}
		public new T GetStatic<T>(string fieldName) { return type.Get<T>(fieldName); }
	}
}
