/*
 * Checks three layers of persistence. The first is ResourcesManager player data that must survive
 * StandIn.Reset and a scene rebuild. The second is the CXMLInfoManager helpers for files under the
 * persistent path, including encryption. The third is XmlManager typed save files, both plain and
 * keyed.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>Player save data, the XML helpers and the typed save file.</summary>
public class SaveTests : SceneTest
{
    [Fact]
    public void PlayerDataIsSavedReloadedAndQueried()
    {
        MainScene.Build("http://127.0.0.1:9/");
        Frames(1);
        // After one frame, building the scene is expected to have created the XML file for "u1".
        Assert.True(CXMLInfoManager.instance.IsCreatXml("u1"));
        var rm = ResourcesManager.instance;
        rm.SetTerritoryLevel("u1", "2", 5);
        rm.SetHeroLevel("u1", "h1", 3);
        rm.SetTerritoryLock("u1", "4");
        rm.SetPlayerMoney("u1", "gold", "100");
        // The second call replaces the first, so 120 is read back later.
        rm.SetPlayerMoney("u1", "gold", "120");

        // Reset drops the in-memory state, but the saved files stay; after the rebuild, level "2"
        // reads 0 until it is loaded.
        StandIn.Reset();
        MainScene.Build("http://127.0.0.1:9/");
        Frames(1);
        rm = ResourcesManager.instance;
        Assert.Equal(0, rm.GetTerritoryLevel("2"));
        rm.LoadTerritoryInfo("u1");
        rm.LoadHeroInfo("u1");
        rm.LoadTerritoryLockInfo("u1");
        rm.LoadUserMoneyInfo("u1");
        // The loads finish asynchronously, so the test waits for money and hero values before
        // asserting.
        Until(() => rm.GetUserMoney("gold") != "0" && rm.GetHeroLevel("h1") != 0);
        Assert.Equal(5, rm.GetTerritoryLevel("2"));
        // Territory "1" was never set, yet it reads level 1 and a time between 0 and 60.
        Assert.Equal(1, rm.GetTerritoryLevel("1"));
        Assert.InRange(rm.GetTerritoryTime("1"), 0, 60);
        Assert.Equal(3, rm.GetHeroLevel("h1"));
        Assert.True(rm.GetTerritoryLock("4"));
        Assert.False(rm.GetTerritoryLock("1"));
        Assert.Equal("120", rm.GetUserMoney("gold"));
    }

    [Fact]
    public void TheXmlHelpersCreateUpdateLoadAndEncrypt()
    {
        var xml = Add<CXMLInfoManager>("GameManager");
        Directory.CreateDirectory(Path.Combine(Persistent, "data"));
        Action<XmlDocument> build = doc => doc.AppendChild(doc.CreateElement("XmlInfo")).AppendChild(doc.CreateElement("item")).Attributes.Append(doc.CreateAttribute("v")).Value = "1";
        xml.CreateXML("data", "a", build);
        // A second create with the same folder and name logs "Create Failed!" instead of replacing
        // the file.
        xml.CreateXML("data", "a", build);
        Assert.True(Logged("Create Failed!"));
        // This overload takes a file name at the persistent root; the file is addressed afterwards
        // as "b", without the extension.
        xml.CreateXML("b.xml", build);
        xml.UpdateXML("b", (XmlNodeList nodes) => ((XmlElement)nodes[0]).SetAttribute("v", "2"));
        xml.UpdateXML("data/a", (XmlDocument doc) => doc.DocumentElement.AppendChild(doc.CreateElement("more")));

        string text = null, fromList = null, fromDoc = null, fromCallback = null;
        xml.LoadXML("b", (string s) => text = s);
        xml.LoadXML("b", (XmlNodeList nodes) => fromList = ((XmlElement)nodes[0]).GetAttribute("v"));
        xml.LoadXML("data/a", (XmlDocument doc) => fromDoc = doc.DocumentElement.LastChild.Name);
        // The node callback gets a done action that runs the second callback, so the result
        // becomes "1 done".
        xml.LoadXML("b", (nodes, done) => { fromCallback = nodes.Count.ToString(); done(); }, () => fromCallback += " done");
        Until(() => text != null && fromList != null && fromDoc != null && fromCallback != null);
        Assert.Contains("<item v=\"2\" />", text);
        Assert.Equal("2", fromList);
        Assert.Equal("more", fromDoc);
        Assert.Equal("1 done", fromCallback);

        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // de-DE uses a comma as the decimal mark, yet "2.5" must still parse as 2.5.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try { Assert.Equal(new Vector3(1, 2.5f, -3), xml.StringToVector3("1,2.5,-3")); }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        // A string with only two parts yields Vector3.zero.
        Assert.Equal(Vector3.zero, xml.StringToVector3("1,2"));

        string path = Path.Combine(Persistent, "b.xml");
        bool saved = false;
        // The callback has run by the time the call returns, so saved is already true on the next
        // line.
        XMLInfoManager.EncrtyptSaveXML(path, () => saved = true);
        Assert.True(saved);
        Assert.DoesNotContain("item", File.ReadAllText(path));
        // Decrypting returns the text loaded earlier, and a missing file returns null.
        Assert.Equal(text, XMLInfoManager.DecrtyptLoadXML(path));
        Assert.Null(XMLInfoManager.DecrtyptLoadXML(path + ".none"));

        Write(Persistent, "ABXml.xml", "<XmlInfo />");
        xml.UpdateABXMLInfo(new CResInfo { m_ResName = "ui", m_ResURL = "u1" });
        // A second entry with the same m_ResName updates the existing element, leaving one child
        // with url "u2".
        xml.UpdateABXMLInfo(new CResInfo { m_ResName = "ui", m_ResURL = "u2" });
        var abXml = new XmlDocument();
        abXml.Load(Path.Combine(Persistent, "ABXml.xml"));
        Assert.Equal(1, abXml.DocumentElement.ChildNodes.Count);
        Assert.Equal("u2", ((XmlElement)abXml.DocumentElement.FirstChild).GetAttribute("url"));

        int loaded = 0;
        xml.CallBack_Event += () => loaded++;
        // HandleSendMovieInit raises CallBack_Event exactly once.
        xml.HandleSendMovieInit();
        Assert.Equal(1, loaded);
    }

    [Fact]
    public void TheTypedSaveFileKeepsValuesWithAndWithoutAKey()
    {
        var save = new XmlManager("save/player");
        // IsCreate is true when no save file exists yet, and false once one has been saved.
        Assert.True(save.IsCreate);
        save.SetInt("coins", 12);
        save.SetFloat("speed", 1.5f);
        save.SetBool("music", true);
        save.SetInt("coins", 15);
        save.Sava();
        Assert.True(File.Exists(Path.Combine(Persistent, "save/player.xml")));
        var again = new XmlManager("save/player");
        Assert.False(again.IsCreate);
        Assert.Equal(15, again.GetInt("coins"));
        Assert.Equal(1.5f, again.GetFloat("speed"));
        Assert.True(again.GetBool("music"));
        // A value stored with SetInt reads 0 through GetFloat, so the getters are typed.
        Assert.Equal(0, again.GetFloat("coins"));
        Assert.False(again.Exists("lives"));
        // Delate removes the file from disk.
        again.Delate();
        Assert.False(File.Exists(Path.Combine(Persistent, "save/player.xml")));

        var secret = new XmlManager("save/secret", "key");
        secret.SetInt("gems", 7);
        secret.Sava();
        // With a key the file is encrypted, so the key name "gems" doesn't appear in it. Loading
        // with a different key throws.
        Assert.DoesNotContain("gems", File.ReadAllText(Path.Combine(Persistent, "save/secret.xml")));
        Assert.Equal(7, new XmlManager("save/secret", "key").GetInt("gems"));
        Assert.ThrowsAny<Exception>(() => new XmlManager("save/secret", "other key"));
        // A non-ASCII key must round-trip too.
        var chinese = new XmlManager("save/cn", "存档密钥");
        chinese.SetInt("gems", 8);
        chinese.Sava();
        Assert.Equal(8, new XmlManager("save/cn", "存档密钥").GetInt("gems"));
    }
}
