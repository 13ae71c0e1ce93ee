// Stand-in for Unity's bridge to the device's Java side (AndroidJavaObject, AndroidJavaClass). The Java side
// is not here: every call is logged (and kept in TestCalls) and returns the default of the asked type (a blank
// Java object where a Java object is asked for), and nothing calls back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public string className { get; private set; }

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		/// <summary>Every call made on the Java side, "owner.method", oldest first.</summary>
		public static readonly List<string> TestCalls = new List<string>();

		public static void TestReset()
		{
			lock (TestCalls) TestCalls.Clear();
		}

		static T Default<T>(string owner, string method)
		{
			Debug.Log("[java stand-in] " + owner + "." + method);
			lock (TestCalls) TestCalls.Add(owner + "." + method);
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject(owner + "." + method);
			}
			return default(T);
		}

		public void Call(string methodName, params object[] args) { Default<object>(className, methodName); }
		public T Call<T>(string methodName, params object[] args) { return Default<T>(className, methodName); }
		public void CallStatic(string methodName, params object[] args) { Default<object>(className, methodName); }
		public T CallStatic<T>(string methodName, params object[] args) { return Default<T>(className, methodName); }
		public T Get<T>(string fieldName) { return Default<T>(className, fieldName); }
		public void Set<T>(string fieldName, T value) { }
		public T GetStatic<T>(string fieldName) { return Default<T>(className, fieldName); }
		public void SetStatic<T>(string fieldName, T value) { }

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
