/*
 * Keeps a list of named sounds and plays one at a time. Awake keeps the first instance as the
 * static one across scene loads and gives each Sound its own AudioSource built from its fields.
 */
using System;
using UnityEngine;

// every sound 
[System.Serializable]
public class Sound
{
    public string name;

    public AudioClip clip;

    public bool isLoop;

    [Range(-3f, 3f)]
    public float pitch;

    [Range(0f, 100f)]
    public float volume;

    [HideInInspector]
    public AudioSource source;
}

public class audioManager : MonoBehaviour
{
    public Sound[] Sounds;

    public static audioManager instance;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Any later copy destroys its own GameObject, so the first one stays as instance.
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

        foreach (Sound s in Sounds)
        {
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.pitch = s.pitch;
            s.source.volume = s.volume;
            s.source.loop = s.isLoop;
        }
    }

    public void Play(string name)
    {
        // Array.Find returns the first Sound with a matching name, or null.
        Sound s = Array.Find(Sounds, sound => sound.name == name);

        if (s == null)
        {
            Debug.LogWarning("Sound: " + name + " not found!");
            return;
        }

        // Every source is stopped first, so starting one sound silences all others, looping ones
        // included.
        foreach (Sound item in Sounds)
            item.source.Stop();

        s.source.Play();
    }
    
    void Update() { }
}
