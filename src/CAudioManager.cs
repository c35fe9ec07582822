/*
 * Plays background music and short sound effects through AudioSource components added to its own
 * GameObject, loading clips by name from asset bundles and caching them in a static dictionary.
 * Awake publishes the static instance, and Start creates the music source, three effect sources
 * and the listeners for the music and sound on/off events, so any playback call needs Start to
 * have run first. Init loads bgm1, bgm2 and bgm3 in turn into a playlist. Each Update compares the
 * music source's playing state with the previous frame, and when playback has just ended it moves
 * on to the next playlist clip. Effect calls reuse the first idle source, or add a new one when
 * every source is busy, so the pool only grows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using XLua;

[LuaCallCSharp(XLua.GenFlag.No)]
public class CAudioManager : MonoBehaviour
{
    public string bgmABName = "audio";
    public string soundsABName = "audio";
    [Range(0, 1)]
    [SerializeField]
    private float _bgmVolume = 1;
    /// <summary>
    /// Not serialized. The SoundVolume setter copies it to every pooled source, and the
    /// string-based effect calls apply it to the source they pick.
    /// </summary>
    private float _soundVolume = 1;
    /// <summary>
    /// Position in clips of the playlist track now playing. It starts at 0, which is bgm1, the clip
    /// Init assigns.
    /// </summary>
    private int _index = 0;
    /// <summary>
    /// Whether music was playing during the previous Update. Pause and StopBGM clear it so the next
    /// Update does not read a deliberate stop as the end of a track and skip to the next clip.
    /// </summary>
    public bool _lastPlayStatus=false;
    //播放列表
    List<AudioClip> clips = new List<AudioClip>();
    public static CAudioManager instance;

    // BGM播放器
    private AudioSource BGM;
    private List<AudioSource> sounds = new List<AudioSource>();
    private bool _bgSwitch = true;
    private bool _soundSwitch = true;
    #region 属性
    /// <summary>
    /// The setter writes straight to BGM, which only exists once Start has run.
    /// </summary>
    public float BGMVolume {
        get { return _bgmVolume; }
        set {
            _bgmVolume = value;
            BGM.volume = value;
        }
    }
    public float SoundVolume
    {
        get { return _soundVolume; }
        set
        {
            _soundVolume = value;
            // Covers every source in the pool, including sources added later by the effect calls.
            for (int i = 0; i < sounds.Count; i++)
            {
                sounds[i].volume = _soundVolume;
            }

        }
    }
    public bool bgmSwitch
    {
        get { return _bgSwitch; }
        set
        {
            // The flag is stored before PlayBGM runs so that PlayBGM's own switch check sees the
            // new value when music is turned back on.
            _bgSwitch = value;
            if (value)
            {
                // Replays the current clip from its start with looping on, or loads bgm1 if no
                // clip is set yet.
                PlayBGM(true);
            }
            else
            {
                StopBGM();
            }
        }
    }
    public bool soundSwitch
    {
        get
        {
            return _soundSwitch;
        }

        set
        {
            // Only gates later effect calls. Effects that are already playing keep playing when it
            // turns off.
            _soundSwitch = value;
        }
    }
    #endregion
    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        BGM = this.gameObject.AddComponent<AudioSource>();
        // Init switches looping off again once bgm1 is loaded, so that playlist advance can work.
        BGM.loop = true;
        // Three effect sources are created up front. Further ones are only added when all are
        // busy.
        for (int i = 0; i < 3; i++)
        {
            sounds.Add(this.gameObject.AddComponent<AudioSource>());
        }
        EventManager.instance.getSyncListenEventManager.AddListener(ListenConstCode.CHANGE_GAME_MUSIC, new UserInfoChangeDelegateBool((bool b) =>
        {
            bgmSwitch = b;
        }));
        EventManager.instance.getSyncListenEventManager.AddListener(ListenConstCode.CHANGE_GAME_SOUND, new UserInfoChangeDelegateBool((bool b) =>
        {
            soundSwitch = b;
        }));
    }

    /// <summary>
    /// An empty music bundle name keeps the default, but the sound bundle name is replaced by any
    /// non-null value, including an empty one. Each load is requested only after the previous one
    /// returns, so clips holds bgm1, bgm2 and bgm3 in that order. A failed load ends the chain.
    /// Init assigns the clip but does not start playback.
    /// </summary>
    public void Init(string _bgmABName = null, string _soundsABName = null)  
    {
        if (!string.IsNullOrEmpty(_bgmABName))
        {
            bgmABName = _bgmABName;
        }
        if (_soundsABName != null)
        {
            soundsABName = _soundsABName;
        }
        //播放BGM
        LoadAudioClip("bgm1", (obj) =>
        {
            if (obj != null)
            {
                BGM.Stop();
                BGM.clip = obj;
                BGM.spatialBlend = 0;
                // Looping is off so the clip can end, letting UpdatePlayStatus advance the
                // playlist. A looping source never stops playing.
                BGM.loop = false;
                BGM.volume = BGMVolume;
                clips.Add(obj);
                print("1成功");
                LoadAudioClip("bgm2", (obj2) =>
                {
                    if (obj2 != null)
                    {
                        clips.Add(obj2);
                        print("2成功");
                        LoadAudioClip("bgm3", (obj3) =>
                        {
                            if (obj3 != null)
                            {
                                clips.Add(obj3);
                                print("3成功");
                            }
                        }, bgmABName);
                    }
                }, bgmABName);
            }
            else
            {
                print("1失败");
            }
        }, bgmABName);

    }

    /// <summary>
    /// 播放BGM
    /// </summary>
    /// <param name="IsLoop"></param>
    public void PlayBGM(bool IsLoop = true)
    {
        if (bgmSwitch == false)
        {
            return;
        }
        // If a clip is already assigned it restarts from the beginning with the requested loop
        // setting. No bundle is loaded in that case.
        if (BGM.clip != null)
        {
            BGM.Stop();
            BGM.spatialBlend = 0;
            BGM.loop = IsLoop;
            BGM.volume = BGMVolume;
            BGM.Play();
        }
        else
        {
            //播放BGM
            LoadAudioClip("bgm1", (obj) =>
            {
                if (obj != null)
                {
                    BGM.Stop();
                    BGM.clip = obj;
                    BGM.spatialBlend = 0;
                    BGM.loop = IsLoop;
                    BGM.volume = BGMVolume;
                    BGM.Play();
                }
            }, bgmABName);
        }

    }

    /// <summary>
    /// 播放BGM
    /// </summary>
    /// <param name="name"></param>
    /// <param name="IsLoop"></param>
    public void PlayBGM(string name, bool IsLoop = true, string abName = null)
    {
        if (bgmSwitch == false)
        {
            return;
        }
        // Only null falls back to the default bundle name. An empty string is passed on as given.
        string abname = abName == null ? bgmABName : abName;
        LoadAudioClip(name, (obj) =>
        {

            // The loaded clip replaces whatever is playing, even mid-track.
            BGM.Stop();
            BGM.clip = obj;
            BGM.spatialBlend = 0;
            BGM.loop = IsLoop;
            BGM.volume = BGMVolume;
            BGM.Play();
        }, abname);

    }

    /// <summary>
    /// 播放BGM
    /// </summary>
    /// <param name="s"></param>
    /// <param name="IsLoop"></param>
    public void PlayBGM(AudioClip s, bool IsLoop = true)
    {
        if (bgmSwitch == false)
        {
            return;
        }
        // Plays the given clip directly. It is neither cached nor added to the playlist.
        BGM.Stop();
        BGM.clip = s;
        BGM.spatialBlend = 0;
        BGM.loop = IsLoop;
        BGM.volume = BGMVolume;
        BGM.Play();
    }

    /// <summary>
    /// 暂停BGM
    /// </summary>
    public void Pause()
    {
        // Clearing the flag keeps the next Update from treating the pause as the end of a track.
        // UnPause leaves the flag alone, and the next Update sets it again from isPlaying.
        _lastPlayStatus = false;
        BGM.Pause();
        
        
    }

    /// <summary>
    /// 继续播放BGM
    /// </summary>
    public void UnPause()
    {
        BGM.UnPause();
    }

    /// <summary>
    /// 停止播放BGM
    /// </summary>
    public void StopBGM()
    {
        _lastPlayStatus = false;
        BGM.Stop();
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    public void PlaySound(AudioClip s)
    {
        if (soundSwitch == false)
        {
            return;
        }
        for (int i = 0; i < sounds.Count; i++)
        {
            // An idle source keeps whatever volume, loop and spatial settings it had from its last
            // use.
            if (!sounds[i].isPlaying)
            {
                sounds[i].clip = s;
                sounds[i].Play();
                return;
            }
        }
        // All sources are busy, so a new one is added and kept for reuse.
        AudioSource source = this.gameObject.AddComponent<AudioSource>();
        source.clip = s;
        source.Play();
        sounds.Add(source);
    }

    public void PlaySound(string name, string abName = null)
    {
        if (soundSwitch == false)
        {
            return;
        }
        string abname = abName == null ? soundsABName : abName;
        LoadAudioClip(name, (obj) =>
        {
            for (int i = 0; i < sounds.Count; i++)
            {
                // Skips sources that have been destroyed.
                if (sounds[i] != null && !sounds[i].isPlaying)
                {
                    sounds[i].Stop();
                    sounds[i].clip = obj;
                    sounds[i].spatialBlend = 0;
                    sounds[i].loop = false;
                    sounds[i].volume = this.SoundVolume;
                    sounds[i].Play();
                    return;
                }
            }
            AudioSource source = this.gameObject.AddComponent<AudioSource>();
            source.clip = obj;
            source.volume = this.SoundVolume;
            source.Play();
            sounds.Add(source);
        }, abname);
    }

    /// <summary>
    /// Waits the given number of seconds (WaitForSeconds uses scaled time) and then runs the
    /// callback.
    /// </summary>
    IEnumerator AudioPlayFinished(float time, UnityAction callback)
    {
        yield return new WaitForSeconds(time);
        callback();
    }

    /// <summary>
    /// 不被BGM打断播放音效
    /// </summary>
    /// <param name="s"></param>
    public void PlaySoundWithoutBGM(AudioClip s)
    {
        if (soundSwitch == false)
        {
            return;
        }
        for (int i = 0; i < sounds.Count; i++)
        {
            if (!sounds[i].isPlaying)
            {
                sounds[i].clip = s;
                sounds[i].Play();
                // Music is paused for the length of the effect and then resumed. For example, a
                // 2.5 s clip resumes the music about 2.5 s later. Each call schedules its own
                // resume, so when effects overlap, the first one to finish resumes the music.
                Pause();
                StartCoroutine(AudioPlayFinished(sounds[i].clip.length, UnPause));
                return;
            }
        }
        AudioSource source = this.gameObject.AddComponent<AudioSource>();
        source.clip = s;
        source.Play();
        sounds.Add(source);
        Pause();
        StartCoroutine(AudioPlayFinished(source.clip.length, UnPause));
    }

    /// <summary>
    /// 不被BGM打断播放音效
    /// </summary>
    /// <param name="name"></param>
    /// <param name="abName"></param>
    public void PlaySoundWithoutBGM(string name, string abName = null)
    {
        if (soundSwitch == false)
        {
            return;
        }
        string abname = abName == null ? soundsABName : abName;
        LoadAudioClip(name, (obj) =>
        {
            // A failed load returns before the music is paused.
            if (obj == null)
            {
                return;
            }
            for (int i = 0; i < sounds.Count; i++)
            {
                if (sounds[i] != null && !sounds[i].isPlaying)
                {
                    sounds[i].Stop();
                    sounds[i].clip = obj;
                    sounds[i].spatialBlend = 0;
                    sounds[i].loop = false;
                    sounds[i].volume = this.SoundVolume;
                    sounds[i].Play();
                    Pause();
                    StartCoroutine(AudioPlayFinished(sounds[i].clip.length, UnPause));
                    return;
                }
            }
            AudioSource source = this.gameObject.AddComponent<AudioSource>();
            source.clip = obj;
            source.volume = this.SoundVolume;
            source.Play();
            sounds.Add(source);
            Pause();
            StartCoroutine(AudioPlayFinished(source.clip.length, UnPause));
        }, abname);
    }

    /// <summary>
    /// 停止所有的正在播放的音效
    /// </summary>
    public void StopAllSounds()
    {
        Debug.Log("StopAllSounds");
        for (int i = 0; i < sounds.Count; i++)
        {
            sounds[i].Stop();
        }
    }
    #region AudioResourceLoad
    /// <summary>
    /// 加载AudioClip缓存池
    /// </summary>
    private static Dictionary<string, AudioClip> mAudioCache = new Dictionary<string, AudioClip>();
    /// <summary>
    /// On a cache hit the callback runs at once. On a miss it runs once CABManager delivers the
    /// bundle: with null if there is no bundle, and not at all if the bundle has no clip of that
    /// name.
    /// </summary>
    public static void LoadAudioClip(string name, Action<AudioClip> act, string abName)
    {
        AudioClip clip;

        if (!mAudioCache.TryGetValue(name, out clip))
        {
            CABManager.instance.GetAssetBundle(abName, (a) =>
            {
                if (a == null)
                {
                    Debug.LogError(name + "获取不到。");
                    Debug.LogError("Path 路径错误:" + abName);
                    if (act != null)
                        act(null);

                }
                else
                {
                    clip = a.LoadAsset(name) as AudioClip;
                    if (clip != null)
                    {
                        mAudioCache[name] = clip;
                        if (act != null)
                            act(clip);
                    }
                }



            });

        }
        else
        {
            if (act != null)
                act(clip);
        }


    }
    #endregion
    public void Update()
    {
        UpdatePlayStatus();
    }
    /// <summary>
    /// Detects the falling edge of BGM.isPlaying. When the previous frame was playing and this
    /// frame is not, the track has ended. The stored state is then refreshed for the next frame.
    /// </summary>
    void UpdatePlayStatus()
    {
        if (_lastPlayStatus == true)
        {
            if (BGM.isPlaying == false)
            {
                OnEventPlayEnd();
            }
        }
        _lastPlayStatus = BGM.isPlaying;
    }
    void OnEventPlayEnd()
    {
        // The playlist wraps around: with 3 clips the index goes 0, 1, 2, 0. An empty playlist
        // leaves the track stopped.
        if (clips.Count == 0)
        {
            return;
        }
        _index = (_index < clips.Count - 1) ? (_index + 1) : 0;
        print(_index);
        // Starting from index 0, the first natural end of bgm1 plays bgm2. If only bgm1 loaded,
        // the index stays at 0 and bgm1 plays again.
        BGM.clip = clips[_index];
        print(BGM.clip.name);
        BGM.Play();

    }
}
