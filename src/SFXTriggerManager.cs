using System;
using System.Collections.Generic;
using UnityEngine;

public class SFXTriggerManager : MonoBehaviour
{
    public List<string> 		_overrides;
    public List<Trigger> 		_triggers;

    private bool _sfxEnabled = true;
    private static SFXTriggerManager _instance = null;
    private string _currentOverride = DEFAULT_OVERRIDE;
    public const string DEFAULT_OVERRIDE = "default";

    public string _editorOverride = string.Empty;
    public bool _editorShowOverrides = true;
    public bool _editorShowTriggers = true;

    public bool _pSFXEnabled
    {
        get
        {
            return _sfxEnabled;
        }

        set
        {
            _sfxEnabled = value;

            AudioListener.volume = _sfxEnabled ? 1f : 0f;
        }
    }

    public string _pCurrentOverride
    {
        get
        {
            return _currentOverride;
        }

        set
        {
            _currentOverride = value;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    public static SFXTriggerManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public AudioSource Fire(string name, GameObject objectRef = null)
    {
        Trigger trigger = GetTrigger(name);

        if (trigger == null)
            return null;

        TriggerSettings settings = trigger.GetSettings(_currentOverride);

        if (settings == null)
            settings = trigger._default;

        AudioClip clip;

        switch (settings._clipType)
        {
            default:
            case ClipType.Clip:
                clip = SoundManager.Load(settings._clipName);
                break;
            case ClipType.Group:
                clip = SoundManager.LoadFromGroup(settings._groupName);
                break;
        }

        AudioSource source;

        if (objectRef == null)
        {
            source = SoundManager.PlaySFX
            (
                clip,
                settings._looping,
                settings._delay,
                settings._volume,
                settings._pitch,
                new Vector3()
            );
        }
        else
        {
            source = SoundManager.PlaySFX
            (
                objectRef,
                clip,
                settings._looping,
                settings._delay,
                settings._volume,
                settings._pitch
            );
        }

        source.mute = settings._mute;
        source.priority = settings._priority;
        source.bypassEffects = settings._bypassEffects;
        source.dopplerLevel = settings._dopplerLevel;
        source.rolloffMode = settings._rolloffMode;
        source.minDistance = settings._minDistance;
        source.maxDistance = settings._maxDistance;
        source.panLevel = settings._panLevel;
        source.spread = settings._spread;
        source.pan = settings._pan;
        source.ignoreListenerVolume = false;

        return source;
    }

    public Trigger GetTrigger(string name)
    {
        return _triggers.Find(delegate(Trigger trigger)
        {
            return trigger._name == name;
        });
    }

    public Trigger AddTrigger()
    {
        Trigger trigger = new Trigger();
        trigger._default = new TriggerSettings();

        _triggers.Add(trigger);

        return trigger;
    }

    public void AddOverride(string name)
    {
        _overrides.Add(name);

#if UNITY_EDITOR
        Debug.Log("Added override \"" + name + "\"");
#endif
    }

    public enum ClipType
    {
        Clip,
        Group
    }

    [Serializable]
    public class Trigger
    {
        public string 					_name;
        public bool                     _showing;
        public TriggerSettings          _default;
        public List<TriggerSettings>    _overrides;

        public Trigger()
        {
            _showing = true;
        }

        public TriggerSettings GetSettings(string overrideName)
        {
            if (overrideName == DEFAULT_OVERRIDE)
                return _default;

            if (_overrides == null)
            {
                _overrides = new List<TriggerSettings>();
                return null;
            }

            return _overrides.Find(delegate(TriggerSettings settings)
            {
                return settings._name == overrideName;
            });
        }

        public TriggerSettings CloneSetting(TriggerSettings from, string name)
        {
            TriggerSettings existingSetting = GetSettings(name);

            if (existingSetting != null)
                return existingSetting;

            existingSetting = new TriggerSettings();
            existingSetting.Copy(from);
            existingSetting._name = name;

            _overrides.Add(existingSetting);

            return existingSetting;
        }
    }

    [Serializable]
    public class TriggerSettings
    {
        public string 			_name = DEFAULT_OVERRIDE;
        public string           _clipName;
        public string           _groupName;
        public ClipType         _clipType;
        public float            _volume = 1f;
        public bool             _looping;
        public float            _delay;
        public float            _pitch = 1f;
        public bool             _mute;
        public int              _priority = 128;
        public bool             _bypassEffects;
        public float            _dopplerLevel = 1f;
        public AudioRolloffMode _rolloffMode;
        public float            _minDistance = 1f;
        public float            _maxDistance = 500;
        public float            _panLevel = 1f;
        public float            _spread;
        public float            _pan;

        public bool     _editorShow3D;
        public bool     _editorShow2D;

        public void Copy(TriggerSettings from)
        {
            _name = from._name;
            _clipName = from._clipName;
            _groupName = from._groupName;
            _clipType = from._clipType;
            _volume = from._volume;
            _looping = from._looping;
            _delay = from._delay;
            _pitch = from._pitch;
            _mute = from._mute;
            _priority = from._priority;
            _bypassEffects = from._bypassEffects;
            _dopplerLevel = from._dopplerLevel;
            _rolloffMode = from._rolloffMode;
            _minDistance = from._minDistance;
            _maxDistance = from._maxDistance;
            _panLevel = from._panLevel;
            _spread = from._spread;
            _pan = from._pan;
        }
    }
}
