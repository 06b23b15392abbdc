// Stands in for UnityEngine.AndroidJavaClass / AndroidJavaObject: the Java objects of an Android
// device on which no other app is installed (the package list is empty).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		// Fields and parameterless getters by name; for a java.util.List, its items.
		internal Dictionary<string, object> _members = new Dictionary<string, object>();
		internal List<AndroidJavaObject> _items;

		public T Call<T>(string methodName, params object[] args)
		{
			if (methodName == "size")
			{
				return (T)(object)_items.Count;
			}
			if (methodName == "get")
			{
				return (T)(object)_items[(int)args[0]];
			}
			return Get<T>(methodName);
		}

		public T Get<T>(string fieldName)
		{
			return (T)_members[fieldName];
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		// com.unity3d.player.UnityPlayer.currentActivity, whose package manager lists no packages.
		public AndroidJavaClass(string className)
		{
			if (className == "com.unity3d.player.UnityPlayer")
			{
				AndroidJavaObject installedPackages = new AndroidJavaObject();
				installedPackages._items = new List<AndroidJavaObject>();
				AndroidJavaObject packageManager = new AndroidJavaObject();
				packageManager._members["getInstalledPackages"] = installedPackages;
				AndroidJavaObject activity = new AndroidJavaObject();
				activity._members["getPackageManager"] = packageManager;
				_members["currentActivity"] = activity;
			}
		}

		public T GetStatic<T>(string fieldName)
		{
			return Get<T>(fieldName);
		}
	}
}
