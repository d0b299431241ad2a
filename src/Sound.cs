/*
 * One named clip with its playback settings; source is created at runtime by AudioManager.
 */
using UnityEngine;

[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;
    [Range(0f, 1f)]
    public float volume;
    public bool loop;
    public bool exclusive;
    [HideInInspector]
    public AudioSource source;
}
