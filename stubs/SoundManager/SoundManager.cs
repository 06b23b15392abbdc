// Stands in for the SoundManager audio asset: silent. It keeps the current music connection and the SFX
// sources it plays (blank clips named after what was asked for), so callers can poll them.
using System.Collections.Generic;
using UnityEngine;

public static class SoundManager
{
	static string _currentConnection;
	static List<AudioSource> _pooledSources = new List<AudioSource>();
	static List<AudioSource> _objectSources = new List<AudioSource>();

	// The music connection (playlist) last asked for.
	public static string _pCurrentConnection
	{
		get { return _currentConnection; }
	}

	public static void PlayConnection(string connectionName, bool flag, int index)
	{
		_currentConnection = connectionName;
	}

	public static AudioClip Load(string clipName)
	{
		return new AudioClip(clipName, 0f);
	}

	public static AudioClip LoadFromGroup(string groupName)
	{
		return new AudioClip(groupName, 0f);
	}

	// Plays on a pooled SFX object placed at the location.
	public static AudioSource PlaySFX(AudioClip clip, bool loop, float delay, float volume, float pitch, Vector3 location)
	{
		AudioSource source = FindIdle(_pooledSources, null);
		if (source == null)
		{
			GameObject sfx = new GameObject("SFX");
			Object.DontDestroyOnLoad(sfx);
			source = sfx.AddComponent<AudioSource>();
			_pooledSources.Add(source);
		}
		source.transform.position = location;
		return Play(source, clip, loop, volume, pitch);
	}

	// Plays on a source on the given object itself.
	public static AudioSource PlaySFX(GameObject target, AudioClip clip, bool loop, float delay, float volume, float pitch)
	{
		AudioSource source = FindIdle(_objectSources, target);
		if (source == null)
		{
			source = target.AddComponent<AudioSource>();
			_objectSources.Add(source);
		}
		return Play(source, clip, loop, volume, pitch);
	}

	public static void StopSFXObject(GameObject obj)
	{
		Stop(_pooledSources, obj);
		Stop(_objectSources, obj);
	}

	static AudioSource Play(AudioSource source, AudioClip clip, bool loop, float volume, float pitch)
	{
		source.clip = clip;
		source.loop = loop;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		return source;
	}

	static void Stop(List<AudioSource> sources, GameObject obj)
	{
		for (int i = 0; i < sources.Count; i++)
		{
			if (sources[i] != null && sources[i].gameObject == obj)
			{
				sources[i].Stop();
			}
		}
	}

	// A source not playing (on the target, when one is given); sources destroyed with their object are dropped.
	static AudioSource FindIdle(List<AudioSource> sources, GameObject target)
	{
		for (int i = sources.Count - 1; i >= 0; i--)
		{
			if (sources[i] == null)
			{
				sources.RemoveAt(i);
				continue;
			}
			if (!sources[i].isPlaying && (target == null || sources[i].gameObject == target))
			{
				return sources[i];
			}
		}
		return null;
	}
}
