/*
 * Tests CHttpManager's requests against a local TestServer. Each test first registers canned
 * answers by path. It then fires requests whose callbacks record what they get, and waits with
 * Until until every callback has run. Finally it checks both the callback values and the requests
 * the server recorded. The constructor builds the main scene so that CHttpManager.instance exists,
 * and Dispose stops the server before the base teardown.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>HTTP through DownLoadManager, as CHttpManager in the scene.</summary>
public class HttpTests : SceneTest
{
    readonly TestServer m_Server = new TestServer();
    readonly CHttpManager m_Http;

    public HttpTests()
    {
        // The scene's base URL points at port 9, but every request here passes m_Server.Url
        // explicitly.
        MainScene.Build("http://127.0.0.1:9/");
        m_Http = CHttpManager.instance;
    }

    public override void Dispose() { m_Server.Dispose(); base.Dispose(); }

    [Fact]
    public void PostsAndGetsReachTheServerAndAnswerTheCallbacks()
    {
        // The HTTP manager is expected to be the same object as the DownLoadManager singleton.
        Assert.Same(m_Http, DownLoadManager.Instance);
        m_Server.Serve("form", "{\"code\":0,\"name\":\"form\"}");
        // This answer has no "code" field, yet its callback still receives the data and adds "no
        // code".
        m_Server.Serve("form2", "{\"name\":\"no code\"}");
        m_Server.Serve("json", "plain answer");
        m_Server.Serve("file", "{\"code\":1,\"name\":\"file\"}");
        m_Server.Serve("get", "{\"code\":2,\"name\":\"get\"}");
        var got = new List<string>();
        int begun = 0, ended = 0;
        m_Http.OnBeginDownload += () => begun++;
        m_Http.OnDownLoaded += () => ended++;
        // The space in "a b" is expected to reach the server percent-encoded as "a%20b". The empty
        // token gives the request key "POST form " with a trailing space.
        m_Http.HttpPost(m_Server.Url + "form", new Dictionary<string, string> { { "user", "a b" }, { "pass", "1" } }, "", (JsonData d) => got.Add((string)d["name"]));
        m_Http.HttpPost(m_Server.Url + "form2", new Dictionary<string, string> { { "user", "b" } }, "tk", (JsonData d) => got.Add((string)d["name"]));
        m_Http.HttpPost(m_Server.Url + "json", "{\"x\":1}", "tk", (string s) => got.Add(s));
        m_Http.HttpPost(m_Server.Url + "file", "avatar", new byte[] { 1, 2, 3 }, "tk", d => got.Add((string)d["name"]));
        m_Http.HttpGet(m_Server.Url + "get", "tk", d => got.Add((string)d["name"]));
        m_Http.LuaHttpGet(m_Server.Url + "json", "", s => got.Add("lua " + s));
        // Callbacks arrive asynchronously and in no fixed order, so the results are sorted before
        // they are compared.
        Until(() => got.Count == 6);
        Assert.Equal(new[] { "file", "form", "get", "lua plain answer", "no code", "plain answer" }, got.OrderBy(s => s));
        // The test expects three of the six calls to raise OnBeginDownload and OnDownLoaded, not
        // all six.
        Assert.Equal(3, begun);
        Assert.Equal(3, ended);

        // Keys join method, path and token with spaces, so a request sent with an empty token ends
        // in a space.
        var requests = m_Server.Requests.ToDictionary(r => r.method + " " + r.path + " " + r.token);
        Assert.Equal("user=a%20b&pass=1", requests["POST form "].body);
        Assert.Equal("application/x-www-form-urlencoded", requests["POST form "].contentType);
        Assert.Equal("application/x-www-form-urlencoded", requests["POST form2 tk"].contentType);
        Assert.Equal("{\"x\":1}", requests["POST json tk"].body);
        Assert.Equal("application/json;charset=utf-8", requests["POST json tk"].contentType);
        Assert.StartsWith("multipart/form-data", requests["POST file tk"].contentType);
        Assert.Contains("name=\"avatar\"", requests["POST file tk"].body);
        Assert.True(requests.ContainsKey("GET get tk"));
    }

    [Fact]
    public void AnErrorStatusTakesTheErrorBranch()
    {
        // A 500 status is expected to send every loader down its error branch, with null passed to
        // each callback.
        m_Server.Serve("fail", "{\"code\":9}", 500);
        bool called = false, clip = false, bundle = false;
        // called becomes true only when the callback receives null, and the same holds for clip
        // and bundle.
        m_Http.HttpPost(m_Server.Url + "fail", new Dictionary<string, string>(), "", d => called = d == null);
        m_Http.LoadAudioClip(m_Server.Url + "fail", c => clip = c == null);
        m_Http.LoadAssetBuddlle(m_Server.Url + "fail", b => bundle = b == null);
        Until(() => called && clip && bundle);
        Assert.True(Logged("Error: HTTP/1.1 500"));
    }

    [Fact]
    public void ImagesClipsAndBundlesLoadFromTheServer()
    {
        // A 33-byte buffer whose tail stays zero after the header bytes are copied in.
        byte[] png = new byte[33];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 64, 0, 0, 0, 32 }.CopyTo(png, 0);
        m_Server.Serve("logo.png", png);
        m_Server.Serve("sound/click.ogg", new byte[] { 1, 2 });
        // The bundle is served as XML text, and LoadAsset("t") is expected to return a TextAsset
        // carrying "bundled".
        m_Server.Serve("ui.unity3d", "<AssetBundle><TextAsset name=\"t\">bundled</TextAsset></AssetBundle>");
        Sprite sprite = null;
        AudioClip clip = null;
        AssetBundle bundle = null;
        m_Http.LoadImage(m_Server.Url + "logo.png", s => sprite = s);
        m_Http.LoadAudioClip(m_Server.Url + "sound/click.ogg", c => clip = c);
        m_Http.LoadAssetBuddlle(m_Server.Url + "ui.unity3d", b => bundle = b);
        Until(() => sprite != null && clip != null && bundle != null);
        Assert.Equal(new Rect(0, 0, 64, 32), sprite.rect);
        // The loaded texture is also expected on the manager's own Renderer material.
        Assert.Same(sprite.texture, m_Http.GetComponent<Renderer>().material.mainTexture);
        Assert.Equal("click", clip.name);
        Assert.Equal("bundled", ((TextAsset)bundle.LoadAsset("t")).text);
    }
}
