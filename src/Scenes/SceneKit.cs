using UnityEngine;
using System;
using System.Reflection;

/// <summary>
/// What the editor's inspector did for the scenes, done in code: objects, components, the bare child
/// a field only needs to exist, and buttons bound to the screen methods they call.
/// </summary>
public static class SceneKit
{
	private static MethodInfo _addComponent = typeof(GameObject).GetMethod("AddComponent");

	public static GameObject Node(string name, Transform parent)
	{
		GameObject node = new GameObject(name);
		if (parent != null)
		{
			node.transform.parent = parent;
		}
		return node;
	}

	public static T Add<T>(string name, Transform parent) where T : Component
	{
		return Wire(Node(name, parent).AddComponent<T>());
	}

	/// <summary>
	/// Gives every empty public field that holds an object, or an engine or NGUI component, a bare
	/// child named after the field. The game's own components are set by the scene itself, first.
	/// </summary>
	public static T Wire<T>(T component) where T : Component
	{
		FieldInfo[] fields = component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
		for (int i = 0; i < fields.Length; i++)
		{
			Type type = fields[i].FieldType;
			UnityEngine.Object current = fields[i].GetValue(component) as UnityEngine.Object;
			if (current != null || fields[i].IsDefined(typeof(HideInInspector), false))
			{
				continue;
			}
			if (type == typeof(GameObject))
			{
				fields[i].SetValue(component, Node(fields[i].Name, component.transform));
			}
			else if (type == typeof(Transform))
			{
				fields[i].SetValue(component, Node(fields[i].Name, component.transform).transform);
			}
			else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type.Assembly == typeof(GameObject).Assembly)
			{
				fields[i].SetValue(component, _addComponent.MakeGenericMethod(type).Invoke(Node(fields[i].Name, component.transform), null));
			}
		}
		return component;
	}

	/// <summary>
	/// An array field's elements: count children named after the field with their index.
	/// </summary>
	public static T[] Many<T>(string name, Transform parent, int count) where T : Component
	{
		T[] items = new T[count];
		for (int i = 0; i < count; i++)
		{
			items[i] = Add<T>(name + i, parent);
		}
		return items;
	}

	/// <summary>
	/// Binds a button to the method it calls on target; arg is the value a one-parameter method gets.
	/// </summary>
	public static UIButton Bind(UIButton button, MonoBehaviour target, string method, object arg)
	{
		EventDelegate call = new EventDelegate(target, method);
		if (arg != null)
		{
			call.parameters[0].value = arg;
		}
		button.onClick.Add(call);
		return button;
	}

	public static UIButton Button(Transform parent, MonoBehaviour target, string method, object arg)
	{
		return Bind(Add<UIButton>(method + (arg != null ? arg.ToString() : ""), parent), target, method, arg);
	}
}
