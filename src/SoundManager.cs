/*
 * Keeps one persistent audio player per Sound entry and plays or stops the entries by name. Awake
 * gives each Sound its own AudioSource with the configured clip, volume, pitch and loop, and Start
 * plays the entry named BGM.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class SoundManager : MonoBehaviour {   
    [FormerlySerializedAs("sounds_IXBEDOR")]
    public Sound[] sounds;

    public static SoundManager _soundManager;
     
    void Awake(){
        if(_soundManager== null){
            _soundManager= this;
        }else{
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);

        foreach(Sound s in sounds){
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            s.source.loop = s.loop;
        } 
    }

    void Start(){
        play("BGM");
    }

    public void play(string name){
        Debug.Log("11111111play" + name);     
        // Array.Find returns null when no entry has this name, so the next line then throws
        // NullReferenceException; stop behaves the same way.
        Sound s = Array.Find(sounds, (delegate (Sound sound)
        {return sound.name == name;}));
        s.source.Play();
    }

    public void stop(string name){
        Sound s = Array.Find(sounds, (delegate (Sound sound)
        {return sound.name == name;}));
        s.source.Stop();
    }

    //按键发声
    public static void PlayBtn(){

    }
}
