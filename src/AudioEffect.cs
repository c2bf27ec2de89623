using System;
using UnityEngine;

/// <summary>
/// Simple audio sound clip data container
/// </summary>
[Serializable]
public class AudioEffect
{

    /// <summary>
    /// Range applies only to the inspector slider; values set from code are not clamped.
    /// </summary>
    public string name;

    [Range(0.0f, 1.0f)]
    public float volume;

    public bool loop;

    public bool playAsMusic;

    public bool loadFromResources;

    public bool loadFromStreamingAssets;

    public AudioClip clip;

    /// <summary>
    /// Not serialized, so it is null after every load until assigned at runtime.
    /// </summary>
    [NonSerialized]
    public AudioSource source;
}
