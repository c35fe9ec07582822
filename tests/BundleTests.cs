/*
 * Tests CABManager's bundle loading against text files that stand in for bundles. The first test
 * covers the resource list, the preference for saved bundles over shipped ones, shared loads for
 * callers that ask for the same bundle, unloading, and a retry after a missing bundle. The second
 * uses a local HTTP server to check that downloads are saved under the persistent AssetBundles
 * folder, that byte counts are kept, that an existing file is reused, that failures are not saved,
 * and that responses without a length still arrive whole.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>Asset bundles through CABManager.</summary>
public class BundleTests : SceneTest
{
    /// <summary>
    /// Each fake bundle holds a text asset named "text" and a GameObject named after the content,
    /// so a test can tell which file was loaded.
    /// </summary>
    static string Bundle(string text) => "<AssetBundle><TextAsset name=\"text\">" + text + "</TextAsset><GameObject name=\"" + text + "\" /></AssetBundle>";

    [Fact]
    public void BundlesLoadFromTheListThePersistentFolderOrStreamingAssetsAndQueuedCallersShareTheLoad()
    {
        var ab = Add<CABManager>();
        Write(Persistent, "Res/listed.unity3d", Bundle("listed"));
        Write(Persistent, "AssetBundles/saved.unity3d", Bundle("saved"));
        // The stale streaming copy must lose to the persistent copy of the same name.
        Write(Streaming, "AssetBundles/saved.unity3d", Bundle("stale"));
        Write(Streaming, "AssetBundles/shipped.unity3d", Bundle("shipped"));
        var doc = new XmlDocument();
        doc.LoadXml("<Info><res name='listed' path='Res/listed.unity3d' url='u' md5='m' version='1' /><res name='main' path='Lua/Main.lua' url='u' md5='m' version='1' /></Info>");
        ab.ResloveResInfo(doc);
        // Only the .unity3d entry is mapped; the Lua entry is left out.
        Assert.Equal(new[] { "listed" }, ab.m_ABMaps.Keys);

        var got = new List<string>();
        foreach (string name in new[] { "listed", "listed", "saved", "shipped", "saved" })
            ab.GetAssetBundle(name, b => got.Add(name + ":" + ((TextAsset)b.LoadAsset("text")).text));
        Until(() => got.Count == 5);
        // Completion order is not fixed, so the results are sorted; "saved:saved" shows that the
        // persistent folder wins over the streaming copy.
        Assert.Equal(new[] { "listed:listed", "listed:listed", "saved:saved", "saved:saved", "shipped:shipped" }, got.OrderBy(s => s));

        GameObject obj = null;
        ab.GetAssetBundleObj("saved", o => obj = o);
        // The bundle is already loaded, so the callback has run before this line.
        Assert.Equal("saved", obj.name);
        ab.UnLoadAB("saved");
        Assert.Null(ab.GetAssetBundle("saved"));

        ab.GetAssetBundleObj("nosuch", o => obj = o);
        // The failure log names the missing file, and writing the file afterwards lets the next
        // request succeed, so a failure is not kept.
        Until(() => Logged("nosuch.unity3d"));
        Write(Persistent, "AssetBundles/nosuch.unity3d", Bundle("nosuch"));
        ab.GetAssetBundleObj("nosuch", o => obj = o);
        Until(() => obj?.name == "nosuch");
        // A null entry added to the map must not stop the full unload that follows.
        ab.AddBundlesMap("failed", null);
        ab.UnLoadAB();
        Assert.Null(ab.GetAssetBundle("listed"));
    }

    [Fact]
    public void LoadABDownloadsIntoThePersistentFolderAndCountsTheDownloads()
    {
        using (var server = new TestServer())
        {
            var ab = Add<CABManager>();
            // The persistent AssetBundles folder is created before any download is saved into it.
            Directory.CreateDirectory(Path.Combine(Persistent, "AssetBundles"));
            server.Serve("bundles/extra", Bundle("extra"));
            string path = null;
            ab.LoadAB(server.Url + "bundles/extra", p => path = p);
            // The download runs asynchronously, so nothing has finished right after the call.
            Assert.Equal(0, ab.m_nDownLoadOverCount);
            Until(() => path != null);
            // The saved file is named after the last URL segment with .unity3d added.
            Assert.Equal(Path.Combine(Persistent, "AssetBundles/extra.unity3d"), Path.GetFullPath(path));
            Assert.Equal(Bundle("extra"), File.ReadAllText(path));
            Assert.True(ab.IsLoadOver());
            Assert.Equal(1, ab.m_nDownLoadCount);
            var info = ab.m_DownLoadABInfo[server.Url + "bundles/extra"];
            Assert.Equal(info.m_CountByte, info.m_CurrDownLoadByte);
            Assert.True(info.m_CountByte > 0);

            // A bundle already saved is handed over; a failed download is not saved.
            string again = null, failed = "";
            bool loaded = false;
            ab.LoadAB(server.Url + "bundles/extra", p => again = p);
            ab.LoadAB(server.Url + "bundles/gone", p => failed = p);
            // The 404 from the server reaches both callbacks as null.
            ab.LoadAssetBundle(server.Url + "bundles/gone", b => loaded = b == null);
            Until(() => again == path && failed == null && loaded);
            Assert.False(File.Exists(Path.Combine(Persistent, "AssetBundles/gone.unity3d")));

            // A server that sends no Content-Length.
            server.Chunked = true;
            // With Chunked set, the server sends no Content-Length, yet the saved file must still
            // match the whole body.
            server.Serve("bundles/more", Bundle("more"));
            ab.LoadAB(server.Url + "bundles/more", p => path = p);
            Until(() => path.EndsWith("more.unity3d"));
            Assert.Equal(Bundle("more"), File.ReadAllText(path));
        }
    }
}
