/*
 * Runs the main scene's startup against a TestServer that serves version.txt. Start writes a
 * shipped TokenXml with version 1.0.0, its file list, the download widget bundle and an old Lua
 * main into StreamingAssets. It then builds the scene, hooks START_LOAD_MAINLUA to m_Hall and
 * waits for the download widget. Each test compares the buttons the widget shows, the files
 * written and the requests made, for a server version that is equal, newer in minor or newer in
 * major.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The startup version check, the first-run copy and the resource download, in the main scene.</summary>
public class StartupTests : SceneTest
{
    readonly TestServer m_Server = new TestServer();
    /// <summary>
    /// Set by the START_LOAD_MAINLUA listener, it shows whether the Lua main was started.
    /// </summary>
    bool m_Hall;

    public override void Dispose() { m_Server.Dispose(); base.Dispose(); }

    void Start(string serverVersion)
    {
        Write(Streaming, "TokenXml.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><XmlInfo><info version=\"1.0.0\" /></XmlInfo>");
        Write(Streaming, "1.0.0.xml", "<Info><res name=\"downloadwidget\" path=\"AssetBundles/downloadwidget.unity3d\" url=\"u\" md5=\"a1\" version=\"1.0.0\" />" +
            "<res name=\"main\" path=\"Lua/Main.lua\" url=\"u\" md5=\"b1\" version=\"1.0.0\" /></Info>");
        // The bundle is copied from the repository so the widget has its real buttons and labels.
        Write(Streaming, "AssetBundles/downloadwidget.unity3d", File.ReadAllText(Repo("StreamingAssets/AssetBundles/downloadwidget.unity3d")));
        Write(Streaming, "Lua/Main.lua", "function awake() print('old main') end");
        m_Server.Serve("version.txt", serverVersion + "\n");
        MainScene.Build(m_Server.Url);
        // The listener is added right after Build, before any frame runs.
        EventManager.instance.getSyncListenEventManager.AddListener(ListenConstCode.START_LOAD_MAINLUA, new UserInfoChangeDelegate(() => m_Hall = true));
        Until(() => Window != null);
        Frames(2);
    }

    /// <summary>
    /// Window is null until the bundle has loaded. Shown and Click throw if the child is missing.
    /// </summary>
    Transform Window => CUIManager.instance.m_BottomWindow.transform.Find("downloadwidget");
    bool Shown(string name) => Window.Find(name).gameObject.activeSelf;
    void Click(string name) => Window.Find(name).GetComponent<Button>().onClick.Invoke();

    [Fact]
    public void FirstRunCopiesTheShippedFilesAndTheSameVersionGoesToTheHall()
    {
        Start("1.0.0");
        // On first run the shipped files are expected to be copied into the persistent path.
        Assert.Contains("version=\"1.0.0\"", File.ReadAllText(Path.Combine(Persistent, "TokenXml.xml")));
        Assert.Equal("function awake() print('old main') end", File.ReadAllText(Path.Combine(Persistent, "Lua/Main.lua")));
        Assert.True(File.Exists(Path.Combine(Persistent, "AssetBundles/downloadwidget.unity3d")));
        Assert.True(CABManager.instance.m_ABMaps.ContainsKey("downloadwidget"));
        Assert.True(Shown("btnGoHall"));
        Assert.False(Shown("btnDownLoad"));
        // With the same version the Lua main starts without a click, within 30 tries.
        Until(() => m_Hall, 30);
        Assert.True(Logged("old main"));
    }

    [Fact]
    public void ANewerMinorVersionOffersTheDownload()
    {
        // 1.1.0 differs from 1.0.0 only in minor, so a download is offered and the hall is not
        // started.
        Start("1.1.0");
        Assert.True(Shown("btnDownLoad"));
        Assert.False(Shown("btnGoHall"));
        Assert.False(Shown("TipsWidget"));
        Assert.Equal("ResVersions:1.0.0 ServerVersions:1.1.0", Window.Find("lbVersion").GetComponent<Text>().text);
        Frames(30);
        Assert.False(m_Hall);
    }

    [Fact]
    public void ANewerMajorVersionOnlyLinksToTheApp()
    {
        // A different major version shows only the tips, whose link is built as the server URL
        // plus "Android/2.0.0.apk".
        Start("2.0.0");
        Assert.True(Shown("TipsWidget"));
        Assert.False(Shown("btnDownLoad"));
        Assert.False(Shown("btnGoHall"));
        Click("TipsWidget/btnUrl");
        Assert.True(Logged("OpenURL: " + m_Server.Url + "Android/2.0.0.apk"));
    }

    [Fact]
    public void TheDownloadFetchesOnlyChangedFilesAndUpdatesTheVersion()
    {
        Start("1.1.0");
        // In this list downloadwidget keeps md5 a1, main changes to b2 and hall is new, so only
        // Main.lua and Hall.lua are fetched.
        m_Server.Serve("Android/1.1.0.txt", "<Info><res name=\"downloadwidget\" path=\"AssetBundles/downloadwidget.unity3d\" url=\"u\" md5=\"a1\" version=\"1.1.0\" />" +
            "<res name=\"main\" path=\"Lua/Main.lua\" url=\"u\" md5=\"b2\" version=\"1.1.0\" /><res name=\"hall\" path=\"Lua/Hall.lua\" url=\"u\" md5=\"c2\" version=\"1.1.0\" /></Info>");
        m_Server.Serve("Android/Lua/Main.lua", "function awake() print('new main') end");
        m_Server.Serve("Android/Lua/Hall.lua", "return {}");
        m_Server.Chunked = true;
        Click("btnDownLoad");
        // The test waits for the version flag and a full slider.
        Until(() => ResourcesManager.instance.m_isVesion && Window.Find("Slider").GetComponent<Slider>().value == 1);
        Assert.Equal(new[] { "Android/1.1.0.txt", "Android/Lua/Hall.lua", "Android/Lua/Main.lua", "version.txt" }, m_Server.Asked("GET").OrderBy(p => p));
        Assert.Equal("function awake() print('new main') end", File.ReadAllText(Path.Combine(Persistent, "Lua/Main.lua")));
        Assert.Contains("version=\"1.1.0\"", File.ReadAllText(Path.Combine(Persistent, "TokenXml.xml")));
        Until(() => Shown("btnGoHall"));
        Click("btnGoHall");
        // The click raises the notification synchronously.
        Assert.True(m_Hall);
    }

    [Fact]
    public void AListAlreadySavedWithNothingToFetchStillUpdatesTheVersion()
    {
        Start("1.1.0");
        // With a 1.1.0 list already saved, the list is not fetched. The hall entry has an empty
        // url, so only version.txt is requested.
        Write(Persistent, "1.1.0.xml", "<Info><res name=\"downloadwidget\" path=\"AssetBundles/downloadwidget.unity3d\" url=\"u\" md5=\"a1\" version=\"1.1.0\" />" +
            "<res name=\"hall\" path=\"Lua/Hall.lua\" url=\"\" md5=\"c2\" version=\"1.1.0\" /></Info>");
        Click("btnDownLoad");
        Until(() => Shown("btnGoHall"));
        Assert.Contains("version=\"1.1.0\"", File.ReadAllText(Path.Combine(Persistent, "TokenXml.xml")));
        Assert.Equal(new[] { "version.txt" }, m_Server.Asked("GET"));
    }

    [Fact]
    public void AFailedDownloadIsNeitherSavedNorCounted()
    {
        Start("1.1.0");
        // Main.lua is listed but never served, so its request fails.
        m_Server.Serve("Android/1.1.0.txt", "<Info><res name=\"main\" path=\"Lua/Main.lua\" url=\"u\" md5=\"b2\" version=\"1.1.0\" /></Info>");
        Click("btnDownLoad");
        Until(() => m_Server.Asked("GET").Contains("Android/Lua/Main.lua"));
        Frames(30);
        // The failed file is not written, m_isVesion stays false and the version stays 1.0.0.
        Assert.False(File.Exists(Path.Combine(Persistent, "Lua/Main.lua")));
        Assert.False(ResourcesManager.instance.m_isVesion);
        Assert.Contains("version=\"1.0.0\"", File.ReadAllText(Path.Combine(Persistent, "TokenXml.xml")));
    }
}
