// Stands in for the SoundManager audio asset: silent. Its session object keeps the current music connection
// and the SFX sources it plays (blank clips named after what was asked for), so callers can poll them.
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	static SoundManager _instance;

	string _currentConnection;
	List<AudioSource> _pooledSources = new List<AudioSource>();
	List<AudioSource> _objectSources = new List<AudioSource>();

	// The music connection (playlist) last asked for in this session.
	public static string _pCurrentConnection
	{
		get { return _instance != null ? _instance._currentConnection : null; }
	}

	public static void PlayConnection(string connectionName, bool flag, int index)
	{
		Instance()._currentConnection = connectionName;
	}

	public static AudioClip Load(string clipName)
	{
		return new AudioClip(clipName, 0f);
	}

	public static AudioClip LoadFromGroup(string groupName)
	{
		return new AudioClip(groupName, 0f);
	}

	// Plays on a pooled SFX object, a child of the session object, placed at the location.
	public static AudioSource PlaySFX(AudioClip clip, bool loop, float delay, float volume, float pitch, Vector3 location)
	{
		List<AudioSource> sources = Instance()._pooledSources;
		AudioSource source = FindIdle(sources, null);
		if (source == null)
		{
			GameObject sfx = new GameObject("SFX");
			sfx.transform.parent = _instance.transform;
			source = sfx.AddComponent<AudioSource>();
			sources.Add(source);
		}
		source.transform.position = location;
		return Play(source, clip, loop, volume, pitch);
	}

	// Plays on a source on the given object itself.
	public static AudioSource PlaySFX(GameObject target, AudioClip clip, bool loop, float delay, float volume, float pitch)
	{
		List<AudioSource> sources = Instance()._objectSources;
		AudioSource source = FindIdle(sources, target);
		if (source == null)
		{
			source = target.AddComponent<AudioSource>();
			sources.Add(source);
		}
		return Play(source, clip, loop, volume, pitch);
	}

	public static void StopSFXObject(GameObject target)
	{
		Stop(Instance()._pooledSources, target);
		Stop(_instance._objectSources, target);
	}

	static SoundManager Instance()
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("SoundManager");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<SoundManager>();
		}
		return _instance;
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

	static void Stop(List<AudioSource> sources, GameObject target)
	{
		for (int i = 0; i < sources.Count; i++)
		{
			if (sources[i] != null && sources[i].gameObject == target)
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
