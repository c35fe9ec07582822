/*
 * Checks that UpdateResources compares the local version.txt with the server's, downloads new or
 * changed entries into StreamingAssets/AssetBundles and rewrites version.txt. It also checks that
 * duplicate CGameManager and CHttpManager objects are destroyed, that the time stamp helpers agree
 * within a second and that GameStartWidget opens the download window.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>UpdateResources, singletons, time stamps and the start widget.</summary>
public class UpdateTests : SceneTest
{
    [Fact]
    public void UpdateResourcesDownloadsTheChangedFilesAndRewritesTheVersionFile()
    {
        using (var server = new TestServer())
        {
            // Each line is a file name and a version, separated by a comma.
            Write(Streaming, "version.txt", "a.txt,1\nb.txt,1\n");
            Write(Streaming, "AssetBundles/a.txt", "old a");
            server.Serve("version.txt", "a.txt,1\nb.txt,2\nc.txt,1\n");
            server.Serve("b.txt", "new b");
            server.Serve("c.txt", "new c");
            var update = Add<UpdateResources>();
            update.SERVER_RES_URL = server.Url;
            // The asserts below expect the downloads to be finished once version.txt holds the
            // server's list.
            Until(() => File.ReadAllText(Path.Combine(Streaming, "version.txt")).Contains("c.txt"));
            Assert.Equal("a.txt,1\nb.txt,2\nc.txt,1\n", File.ReadAllText(Path.Combine(Streaming, "version.txt")));
            Assert.Equal("new b", File.ReadAllText(Path.Combine(Streaming, "AssetBundles/b.txt")));
            Assert.Equal("new c", File.ReadAllText(Path.Combine(Streaming, "AssetBundles/c.txt")));
            Assert.Equal("old a", File.ReadAllText(Path.Combine(Streaming, "AssetBundles/a.txt")));
            // a.txt keeps version 1, so it is not requested. Only b.txt, with a changed version,
            // and the new c.txt are fetched after the list.
            Assert.Equal(new[] { "version.txt", "b.txt", "c.txt" }, server.Asked("GET"));
        }
    }

    [Fact]
    public void SingletonsKeepTheFirstAndTheStartWidgetOpensTheDownloadWindow()
    {
        Write(Persistent, "AssetBundles/downloadwidget.unity3d", "<AssetBundle><GameObject name=\"downloadwidget\" /></AssetBundle>");
        MainScene.Build("http://127.0.0.1:9/");
        var first = new GameObject("first", typeof(CGameManager), typeof(CHttpManager));
        var second = new GameObject("second", typeof(CGameManager), typeof(CHttpManager));
        Frames(1);
        Assert.Equal("GameManager", CGameManager.instance.name);
        Assert.Same(CGameManager.instance.GetComponent<CHttpManager>(), CHttpManager.instance);
        // After one frame both added objects are destroyed, and the scene's GameManager stays the
        // instance.
        Assert.True(first == null && second == null);

        long seconds = CTimeTools.GetTimeStamp(), millis = CTimeTools.GetTimeStamp(false);
        // Milliseconds divided by 1000 must be within one second of the seconds value.
        Assert.InRange(millis / 1000 - seconds, -1, 1);
        Assert.InRange(CABManager.GetTimeStamp() - seconds, 0, 1);
        Assert.InRange(BuffManager.GetTimeStamp() - seconds, 0, 1);

        // SendMessage calls OpenDownLoadWidget by name.
        Add<GameStartWidget>("start").SendMessage("OpenDownLoadWidget");
        Until(() => CUIManager.instance.m_BottomWindow.transform.Find("downloadwidget") != null);
    }
}
