/*
 * Acts as a singleton that survives scene loads and plays named sounds. Awake creates one
 * AudioSource per Sound from that entry's clip, volume and loop settings. Sounds marked exclusive
 * make later requests wait until they finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public Sound[] sounds;
    public static AudioManager instance;

    private void Awake()
    {
        // A second instance destroys its own GameObject and returns before adding sources, so only
        // the first instance plays anything.
        if(instance == null)
            instance = this;
        else
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        foreach (Sound s in sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.loop = s.loop;
        }

        
    }
    void Start()
    {
    }

    public void PlaySound(string name)
    {
        Debug.Log("Playing " + name);
        Sound s = Array.Find(sounds, sound => sound.name == name);
        if(s == null)
        {
            Debug.Log("Sound " + name + " cant play!");
            return;
        }
        // If any exclusive sound is playing, including the requested one, playback waits until
        // that sound stops; only the first match found is awaited.
        Sound blockingSoundIfExists = Array.Find(sounds, sound => sound.source.isPlaying && sound.exclusive);
        if(blockingSoundIfExists != null) StartCoroutine(WaitToPlaySound(blockingSoundIfExists, s));
        else s.source.Play();
    }

    private IEnumerator WaitToPlaySound(Sound blockingSound, Sound soundToPlay)
    {
        yield return new WaitWhile(() => blockingSound.source.isPlaying);
        soundToPlay.source.Play();
    }
}
