/*
 * Tests CAudioManager on a GameObject that also carries EventManager and CABManager, with the
 * shipped audio bundle copied into each test's fresh persistent folder. Each test advances
 * simulated frames and reads the manager's private music source and sound list through reflection
 * to see what is playing. One test covers the playlist, pausing and the music switch event; the
 * other covers the growing sound pool, sound volume, sounds that pause the music, and the sound
 * switch event.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Music and sounds through CAudioManager, with the shipped audio bundle.</summary>
public class AudioTests : SceneTest
{
    readonly CAudioManager m_Audio;

    public AudioTests()
    {
        // A fresh start has no cached clips.
        ((System.Collections.IDictionary)typeof(CAudioManager).GetField("mAudioCache", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
        // The bundle is copied into the persistent folder, where CABManager looks for saved
        // bundles.
        Write(Persistent, "AssetBundles/audio.unity3d", File.ReadAllText(Repo("StreamingAssets/AssetBundles/audio.unity3d")));
        var go = new GameObject("GameManager");
        go.AddComponent<EventManager>();
        go.AddComponent<CABManager>();
        m_Audio = go.AddComponent<CAudioManager>();
        // One frame runs before any test calls into the new components.
        Frames(1);
    }

    /// <summary>
    /// The music source always comes first, so index 0 is music and any later index is a pooled
    /// sound source.
    /// </summary>
    AudioSource[] Sources => new[] { Field<AudioSource>(m_Audio, "BGM") }.Concat(Field<System.Collections.Generic.List<AudioSource>>(m_Audio, "sounds")).ToArray();

    [Fact]
    public void ThePlaylistAdvancesWhenATrackEndsAndTheSwitchesFollowTheEvents()
    {
        // Renaming the file makes the same shipped bundle load under the name "music" that Init
        // asks for.
        File.Move(Path.Combine(Persistent, "AssetBundles/audio.unity3d"), Path.Combine(Persistent, "AssetBundles/music.unity3d"));
        m_Audio.Init("music");
        // Init loads asynchronously, so the test polls the log before reading the clip.
        Until(() => Logged("3成功"));
        AudioSource bgm = Sources[0];
        Assert.Equal("bgm1", bgm.clip.name);
        m_Audio.PlayBGM(false);
        // 100 frames of 0.02 s is 2 s, and bgm1 is still playing; 60 more frames brings the total
        // to 3.2 s, by which time the first track has ended and the playlist has moved to bgm2.
        Frames(100, 0.02f);
        Assert.Equal("bgm1", bgm.clip.name);
        Frames(60, 0.02f);
        Assert.Equal("bgm2", bgm.clip.name);
        Assert.True(bgm.isPlaying);

        m_Audio.Pause();
        Assert.False(bgm.isPlaying);
        m_Audio.UnPause();
        Assert.True(bgm.isPlaying);

        // With music switched off through the event, even a newly requested track stays silent
        // until the switch is turned back on.
        EventManager.instance.getSyncListenEventManager.NotifyListenerHasChange(ListenConstCode.CHANGE_GAME_MUSIC, false);
        Assert.False(bgm.isPlaying);
        m_Audio.PlayBGM("bgm3");
        Assert.False(bgm.isPlaying);
        EventManager.instance.getSyncListenEventManager.NotifyListenerHasChange(ListenConstCode.CHANGE_GAME_MUSIC, true);
        Assert.True(bgm.isPlaying);
        m_Audio.BGMVolume = 0.25f;
        Assert.Equal(0.25f, bgm.volume);
        m_Audio.StopBGM();
        Assert.False(bgm.isPlaying);
    }

    [Fact]
    public void SoundsUseIdleSourcesGrowThePoolAndPauseTheMusicWhenAsked()
    {
        m_Audio.Init("music", "audio");
        m_Audio.PlayBGM("bgm1", true, "audio");
        Until(() => Sources[0].isPlaying);
        m_Audio.SoundVolume = 0.5f;
        // Sound volume is set before the sounds start, so the check below shows that each source
        // picks it up.
        for (int i = 0; i < 4; i++) m_Audio.PlaySound("button");
        Until(() => Sources.Count(s => s.isPlaying && s.clip.name == "button") == 4);
        // Four overlapping sounds need four sources, so the array holds the music source plus
        // four.
        Assert.Equal(5, Sources.Length);
        Assert.All(Sources.Skip(1), s => Assert.Equal(0.5f, s.volume));
        m_Audio.StopAllSounds();
        Assert.Equal(1, Sources.Count(s => s.isPlaying));

        // The music pauses while the sound plays; 20 frames of 0.02 s, or 0.4 s, is enough for it
        // to resume.
        m_Audio.PlaySoundWithoutBGM("button");
        Assert.False(Sources[0].isPlaying);
        Frames(20, 0.02f);
        Assert.True(Sources[0].isPlaying);
        // A bad path logs an error and leaves the music playing rather than pausing it.
        m_Audio.PlaySoundWithoutBGM("missing", "nosuch");
        Until(() => Logged("Path 路径错误:nosuch"));
        Assert.True(Sources[0].isPlaying);

        EventManager.instance.getSyncListenEventManager.NotifyListenerHasChange(ListenConstCode.CHANGE_GAME_SOUND, false);
        m_Audio.PlaySound("button");
        Assert.Equal(0, Sources.Skip(1).Count(s => s.isPlaying));

        // A track started by name ends with no playlist to go on to.
        m_Audio.PlayBGM("bgm1", false, "audio");
        Frames(200, 0.02f);
        Assert.False(Sources[0].isPlaying);
        // Entries of any type other than Log carry their type as a prefix, so this rules out
        // logged exceptions.
        Assert.DoesNotContain(Log, l => l.StartsWith("Exception"));
    }
}
