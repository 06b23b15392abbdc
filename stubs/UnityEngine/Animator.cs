// Stands in for UnityEngine.Animator (Mecanim, layer 0 only): it holds its parameters and plays the
// placeholder clips its prefab gives it, calling their animation events. Nothing is drawn.
//
// Clip API, for the prefabs built in code:
//   Animator.Clip AddClip(string stateName, string boolParameter, float length, bool loop, string nextState)
//     stateName      the state's name, as Play and AnimatorStateInfo.IsName use it.
//     boolParameter  the bool parameter that runs the clip, or null for a clip reached only by Play,
//                    by another clip's nextState or as the default state.
//     length         seconds at speed 1 (normalizedTime is the time in the state over this length).
//     loop           a looping clip starts over at its end, calling its events again each pass.
//     nextState      where the clip goes when it ends: a clip with a bool ends when the bool turns
//                    false (null: back to the default state); a clip without a bool ends at its
//                    length unless it loops (null: it holds its last frame).
//   Animator.Clip Clip.AddEvent(float time, string methodName)
//     At `time` seconds into each pass, calls the parameterless method `methodName` (public or not)
//     on every MonoBehaviour of the Animator's own GameObject that has one, as Unity's animation
//     events do. Returns the clip, so calls chain.
//   The first clip added is the default state, where the animator starts.
// Each frame (scaled deltaTime times speed) the first clip, in the order added, whose bool is true
// runs; with none true the state set by Play (or reached by nextState) runs. Play of the state that is
// already running does not restart it, as in Unity.
//
//   Animator animator = unit.AddComponent<Animator>();
//   animator.AddClip("Idle", null, 2f, true, null);
//   animator.AddClip("Melee", "IsMelee", 1f, true, null).AddEvent(0.2f, "AnimEventBeginMelee").AddEvent(0.5f, "AnimEventSwordImpact");
//   animator.AddClip("Fire", null, 1f, false, "Stop");
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private string _name;
		private float _normalizedTime;

		internal AnimatorStateInfo(string name, float normalizedTime)
		{
			_name = name;
			_normalizedTime = normalizedTime;
		}

		// The time in the state over the clip's length: its whole part counts the passes of a loop.
		public float normalizedTime
		{
			get { return _normalizedTime; }
		}

		public bool IsName(string name)
		{
			return _name == name;
		}
	}

	public class Animator : Behaviour
	{
		public class Clip
		{
			internal string _stateName;
			internal string _boolParameter;
			internal float _length;
			internal bool _loop;
			internal string _nextState;
			internal List<float> _eventTimes = new List<float>();
			internal List<string> _eventMethods = new List<string>();

			public Clip AddEvent(float time, string methodName)
			{
				_eventTimes.Add(time);
				_eventMethods.Add(methodName);
				return this;
			}
		}

		// Event receivers found per type and method name (null when the type has none).
		private static Dictionary<Type, Dictionary<string, MethodInfo>> _receivers = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		public float speed = 1f;

		private List<Clip> _clips = new List<Clip>();
		private Dictionary<string, bool> _bools = new Dictionary<string, bool>();
		private Dictionary<string, float> _floats = new Dictionary<string, float>();
		private Clip _current;
		private float _time;

		public Clip AddClip(string stateName, string boolParameter, float length, bool loop, string nextState)
		{
			Clip clip = new Clip();
			clip._stateName = stateName;
			clip._boolParameter = boolParameter;
			clip._length = length;
			clip._loop = loop;
			clip._nextState = nextState;
			_clips.Add(clip);
			if (_current == null)
			{
				Enter(clip);
			}
			return clip;
		}

		public void SetBool(string name, bool value)
		{
			_bools[name] = value;
		}

		public void SetFloat(string name, float value)
		{
			_floats[name] = value;
		}

		public void Play(string stateName)
		{
			Clip clip = FindClip(stateName);
			if (clip == null)
			{
				Debug.LogWarning("Animator.GotoState: State could not be found");
				return;
			}
			if (clip != _current)
			{
				Enter(clip);
			}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (_current == null)
			{
				return new AnimatorStateInfo(null, 0f);
			}
			return new AnimatorStateInfo(_current._stateName, _time / _current._length);
		}

		internal override void EngineStep()
		{
			Clip wanted = null;
			for (int i = 0; i < _clips.Count && wanted == null; i++)
			{
				bool value;
				if (_clips[i]._boolParameter != null && _bools.TryGetValue(_clips[i]._boolParameter, out value) && value)
				{
					wanted = _clips[i];
				}
			}
			if (wanted != null && wanted != _current)
			{
				Enter(wanted);
			}
			else if (wanted == null && _current != null && _current._boolParameter != null)
			{
				Enter(_current._nextState != null ? FindClip(_current._nextState) : _clips[0]);
			}
			if (_current != null)
			{
				Advance(Time.deltaTime * speed);
			}
		}

		// As in Unity, an animator switched off starts over: parameters cleared, back in its default state.
		private void OnDisable()
		{
			_bools.Clear();
			_floats.Clear();
			if (_clips.Count > 0)
			{
				Enter(_clips[0]);
			}
		}

		private void Enter(Clip clip)
		{
			_current = clip;
			_time = 0f;
		}

		private Clip FindClip(string stateName)
		{
			for (int i = 0; i < _clips.Count; i++)
			{
				if (_clips[i]._stateName == stateName)
				{
					return _clips[i];
				}
			}
			return null;
		}

		// Moves the current clip on, calling the events it passes; at its end it loops, goes on to its
		// next state or holds.
		private void Advance(float deltaTime)
		{
			Clip clip = _current;
			float passStart = _time % clip._length;
			if (!clip._loop && _time >= clip._length)
			{
				_time += deltaTime;
				return;
			}
			_time += deltaTime;
			float passEnd = passStart + deltaTime;
			while (passEnd >= clip._length && clip._loop)
			{
				FireEvents(clip, passStart, clip._length, false);
				passStart = 0f;
				passEnd -= clip._length;
			}
			if (passEnd < clip._length)
			{
				FireEvents(clip, passStart, passEnd, false);
				return;
			}
			FireEvents(clip, passStart, clip._length, true);
			if (_current == clip && clip._boolParameter == null && clip._nextState != null)
			{
				Enter(FindClip(clip._nextState));
			}
		}

		// Calls the events at from <= time < to (<= to when the clip ends there).
		private void FireEvents(Clip clip, float from, float to, bool includeEnd)
		{
			for (int i = 0; i < clip._eventTimes.Count; i++)
			{
				float time = clip._eventTimes[i];
				if (time >= from && (time < to || (includeEnd && time <= to)))
				{
					SendEvent(clip._eventMethods[i]);
				}
			}
		}

		private void SendEvent(string methodName)
		{
			List<Component> components = gameObject._components;
			bool received = false;
			for (int i = 0; i < components.Count; i++)
			{
				MethodInfo method = components[i] is MonoBehaviour && !components[i]._destroyed ? FindReceiver(components[i].GetType(), methodName) : null;
				if (method != null)
				{
					received = true;
					((Action)Delegate.CreateDelegate(typeof(Action), components[i], method))();
				}
			}
			if (!received)
			{
				Debug.LogError("'" + gameObject.name + "' AnimationEvent '" + methodName + "' has no receiver!");
			}
		}

		private static MethodInfo FindReceiver(Type type, string methodName)
		{
			Dictionary<string, MethodInfo> methods;
			if (!_receivers.TryGetValue(type, out methods))
			{
				methods = new Dictionary<string, MethodInfo>();
				_receivers[type] = methods;
			}
			MethodInfo method;
			if (!methods.TryGetValue(methodName, out method))
			{
				for (Type declaring = type; declaring != null && method == null; declaring = declaring.BaseType)
				{
					method = declaring.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				methods[methodName] = method;
			}
			return method;
		}
	}
}
