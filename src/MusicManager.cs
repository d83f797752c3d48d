/*
 * Plays sound effects and background music through two AudioSources. Each clip is cached by its
 * resource path, so ResourceManager loads a path only once while the cache holds it. Start
 * publishes the component as instObj and keeps its object across scene loads, so no caller may use
 * instObj before Start has run. The last requested background name is remembered, so switching
 * music back on replays it. Setting either switch also writes it to SqliteManager.
 */
using System.Collections;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    //单例类型的AudioSource，所有非背景音乐都从那边播放
    public static MusicManager instObj;
    public AudioSource _EffectMusic;//定义音效变量
    public AudioSource _BackgroundMusic;//定义背景音乐变量
    private string backMusic;

    /// <summary>
    /// Path-to-AudioClip cache. The Hashtable indexer yields null for a missing key, and both Get
    /// and Add rely on that.
    /// </summary>
    private Hashtable sounds = new Hashtable();
    private bool openSound = true;
    private bool openMusic = true;

    void Start()
    {
        //instObj作为静态变量，声明为MusicManager时，任意位置调用MusicManager类时都可以方便的调用到指定的游戏对象
        instObj = this;
        DontDestroyOnLoad(this.gameObject);
    }

    void OnDestroy()
    {
    }

    void Add(string key, AudioClip value)
    {
        // Skips a key that is already cached, which would make Hashtable.Add throw. Also skips a
        // null clip, so a failed load is not stored and is retried on the next request.
        if (sounds[key] != null || value == null) return;
        sounds.Add(key, value);
    }

    AudioClip Get(string key)
    {
        if (sounds[key] == null) return null;
        return sounds[key] as AudioClip;
    }

    public AudioClip LoadAudioClip(string path)
    {
        AudioClip clip = Get(path);
        if (clip == null)
        {
            clip = ResourceManager.inst.LoadSound(path);
            Add(path, clip);
        }
        return clip;
    }

    public bool CanPlayBackSound()
    {
        string BackSound = Const.AppPrefix + "BackSound";

        // An unset key reads as 1, so the flag defaults to on.
        int BackSoundFlag = PlayerPrefs.GetInt(BackSound, 1);

        return BackSoundFlag == 1;
    }

    public bool isOpenSound
    {
        get
        {
            return openSound;
        }
        set
        {
            openSound = value;
            SqliteManager.Instance.UpdateUserSound(value);
        }
    }
    public void PlaySound(string name, bool canPlay = true)
    {
        if (openSound)
        {
            _EffectMusic.PlayOneShot(LoadAudioClip(name));
        }
    }

    public bool isOpenMusic
    {
        get
        {
            return openMusic;
        }
        set
        {
            openMusic = value;
            // Re-applies the remembered track. Turning music off only stops it; turning it on
            // restarts the track from its beginning.
            PlayBackground(backMusic);
            SqliteManager.Instance.UpdateUserMusic(value);
        }
    }
    public void PlayBackground(string name)
    {
        // A null name leaves the remembered track unchanged, as when isOpenMusic is set before any
        // track was requested.
        if (name == null) return;
        //默认播放背景音乐
        backMusic = name;
        // Stopping first means a call made while music is off still silences the old track and
        // records the new name.
        _BackgroundMusic.Stop();
        if (openMusic)
        {
            _BackgroundMusic.clip = LoadAudioClip(name);
            _BackgroundMusic.Play();
        }
    }

    public void StopBackground()
    {
        _BackgroundMusic.Stop();
    }

    public bool CanPlaySoundEffect()
    {
        //音效
        string SoundEffect = Const.AppPrefix + "SoundEffect";

        int SoundEffectFlag = PlayerPrefs.GetInt(SoundEffect, 1);

        return SoundEffectFlag == 1;
    }
}
