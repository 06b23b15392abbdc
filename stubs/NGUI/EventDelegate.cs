// Stands in for NGUI's EventDelegate: what a button calls when clicked, a public method of a MonoBehaviour named
// by its name, with the value set on its parameter when the method takes one.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	[Serializable]
	public class Parameter
	{
		public object value;
		public Type expectedType;
	}

	MonoBehaviour _target;
	string _methodName;
	Parameter[] _parameters;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		_target = target;
		_methodName = methodName;
	}

	public MonoBehaviour target
	{
		get { return _target; }
	}

	public string methodName
	{
		get { return _methodName; }
	}

	// One for each parameter of the method, in order; a scene sets the value that the click passes.
	public Parameter[] parameters
	{
		get
		{
			if (_parameters == null)
			{
				MethodInfo method = FindMethod();
				ParameterInfo[] infos = method != null ? method.GetParameters() : new ParameterInfo[0];
				_parameters = new Parameter[infos.Length];
				for (int i = 0; i < infos.Length; i++)
				{
					_parameters[i] = new Parameter();
					_parameters[i].expectedType = infos[i].ParameterType;
				}
			}
			return _parameters;
		}
	}

	// Calls the method with the parameters' values; false when the target is gone or has no such method.
	public bool Execute()
	{
		MethodInfo method = FindMethod();
		if (method == null)
		{
			return false;
		}
		Parameter[] parameters = this.parameters;
		object[] values = new object[parameters.Length];
		for (int i = 0; i < parameters.Length; i++)
		{
			values[i] = parameters[i].value;
		}
		method.Invoke(_target, values);
		return true;
	}

	// Runs each delegate of a list in turn, as a click runs a button's onClick.
	public static void Execute(List<EventDelegate> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			list[i].Execute();
		}
	}

	MethodInfo FindMethod()
	{
		if (_target == null)
		{
			return null;
		}
		MethodInfo[] methods = _target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public);
		for (int i = 0; i < methods.Length; i++)
		{
			if (methods[i].Name == _methodName)
			{
				return methods[i];
			}
		}
		return null;
	}
}
