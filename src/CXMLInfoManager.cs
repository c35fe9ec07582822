/*
 * Keeps per-player and asset-bundle XML files under Application.persistentDataPath up to date,
 * building on the load, create and update helpers it inherits. Awake keeps one live instance in
 * the static field. The public update methods hand UpdateXML a lambda that edits the loaded
 * XmlDocument under its XmlInfo root, and UpdateXML saves the document after the lambda returns.
 * The per-player methods first check that uid.xml exists, and every exception from an update is
 * caught and logged. The find-or-append helpers look for a child with a matching key attribute and
 * set a value on it, or else append a new element, so repeated calls with one key update a single
 * element.
 */
using System;
using UnityEngine;
using System.Xml;
using System.IO;

public class CXMLInfoManager : XMLInfoManager
{
    /// <summary>
    /// Set by the first Awake to run. Later copies destroy their own GameObject, so other code can
    /// reach the manager through this field.
    /// </summary>
    public static CXMLInfoManager instance;

    private Action m_Callback;
    
    void Awake()
    {
        if (null != instance)
        {
            GameObject.Destroy(this.gameObject);
            return;
        }
        instance = this;    
    }
    /// <summary>
    /// 拷贝文件到data_persistent 文件夹
    /// </summary>
    /// <param name="name">文件名</param>
    /// <param name="callback">callback</param>
    public void SetVersionFileToPersistent(string name, Action callback = null)
    {
        // The name is used both as the file name under persistentDataPath and as the Resources
        // path of a TextAsset. An existing copy is never overwritten, and the callback runs only
        // when a copy was written just now, so a caller waiting on it gets no call on later
        // launches.
        FileInfo file = new FileInfo(Application.persistentDataPath+"/"+ name);
        if (!file.Exists)//如果版本文件的副本不存在，则需要从Resources中复制一份
        {
            string strData = (Resources.Load(name) as TextAsset).text;
            StreamWriter writer = file.CreateText();
            writer.Write(strData);
            writer.Close();
            writer.Dispose();
            if(callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>
    /// Writes info into the token attribute of each child of XmlInfo that already carries one.
    /// Children without a token are left as they are and nothing is appended.
    /// </summary>
    void UpdateXMLInfo(string info, XmlDocument xmlDoc)
    {
        foreach (XmlElement infoEle in (xmlDoc.SelectSingleNode("XmlInfo")).ChildNodes)
        {
            if (infoEle.HasAttribute("token"))
            {
                infoEle.SetAttribute("token", info);
            }
        }
    }

    public void UpdateABXMLInfo(CResInfo info)
    {
        try
        {
            // The lambda's explicit XmlDocument parameter selects the UpdateXML overload that
            // passes the whole document rather than its node list. UpdateXML reads
            // persistentDataPath/ABXml.xml, runs the lambda and saves. If the file is missing it
            // only logs. An exception thrown while loading or editing is logged here and leaves
            // the file as it was.
            UpdateXML("ABXml", (XmlDocument doc) => { UpdateABXMLInfo(info, doc); });
        }
        catch (Exception err)
        {
            CDebug.LogError(err.Message);
        }
    }
    /// <summary>
    /// On a match only url is refreshed, and md5 and path keep their earlier values. Without a
    /// match a new abinfo element carrying all four values is appended.
    /// </summary>
    void UpdateABXMLInfo(CResInfo info, XmlDocument xmlDoc)
    {
        XmlElement infoEle;
        foreach (XmlElement value in (xmlDoc.SelectSingleNode("XmlInfo")).ChildNodes)
        {
            // GetAttribute returns an empty string, not null, for a missing attribute, so an
            // element without a name matches only an empty m_ResName.
            if (value.GetAttribute("name") != null && info.m_ResName.CompareTo(value.GetAttribute("name"))==0)
            {
                //find it
                value.SetAttribute("url", info.m_ResURL);
                return;
            }
        }

        //not find, create
        XmlNode root = xmlDoc.SelectSingleNode("XmlInfo");
        infoEle = xmlDoc.CreateElement("abinfo");

        infoEle.SetAttribute("name", info.m_ResName);
        infoEle.SetAttribute("url", info.m_ResURL);
        infoEle.SetAttribute("md5", info.m_ResMD5);
        infoEle.SetAttribute("path", info.m_ResPath);
        root.AppendChild(infoEle);
    }


    /// <summary>
    /// 创建玩家Xml 包含 领地信息.....
    /// </summary>
    /// <returns></returns>
    public bool IsCreatXml(string uid)
    {
        // Returns true whether the file was already there or was written just now. A new file
        // holds the XmlInfo root with one info child (id 1, level 1, time from CTools). Existing
        // files are not touched, so this can be called before any of the per-player updates.
        string path = Application.persistentDataPath+ "/" + uid + ".xml";

        if (!File.Exists(path))
        {
            //创建XML
            XmlDocument doc = new XmlDocument();
            
            doc.CreateXmlDeclaration("1.0", "UTF-8", "");


            XmlElement root = doc.CreateElement("XmlInfo");
            XmlElement elmNew = doc.CreateElement("info");
            elmNew.SetAttribute("id", "1");
            elmNew.SetAttribute("level", "1");
            elmNew.SetAttribute("time", CTools.ConvertDateTimeToUtc(System.DateTime.Now).ToString());
            root.AppendChild(elmNew);
            doc.AppendChild(root);
            doc.Save(path);

            Debug.Log("创建XML成功！");
        }

        return File.Exists(path);
    }

    /// <summary>
    /// 更新货币信息
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="moneytpye"></param>
    /// <param name="value"></param>
    public void UpdateMoneyInfo(string uid, string moneytpye,string value)
    {
        // Example: uid "1001", moneytpye "gold" and value "500" edit persistentDataPath/1001.xml
        // so it holds <money type="gold" gold="500"/>. When the file is missing nothing happens,
        // and unlike UpdateXML's own check nothing is logged.
        if (File.Exists(Application.persistentDataPath + "/" + uid + ".xml"))
        {
            try
            {
                UpdateXML(uid, (XmlDocument doc) => { UpdateTerritoryGoldInfo(moneytpye, value, doc); });
            }
            catch (Exception err)
            {
                CDebug.LogError(err.Message);
            }
        }        
    }

    public void UpdateTerritoryLock(string uid, string id)
    {
        if (File.Exists(Application.persistentDataPath + "/" + uid + ".xml"))
        {
            try
            {
                UpdateXML(uid, (XmlDocument doc) => { UpdateTerritoryLockInfo(id, doc); });
            }
            catch (Exception err)
            {
                CDebug.LogError(err.Message);
            }
        }
    }

    public void UpdateTerritoryInfoTime(string uid, string id)
    {
        if (File.Exists(Application.persistentDataPath + "/" + uid + ".xml"))
        {
            // The timestamp is taken once here as the text CTools produces. It is then written
            // into the time attribute of the info element with this id.
            string timeString = CTools.ConvertDateTimeToUtc(DateTime.Now).ToString();
            TerritoryTime(uid, id, timeString);
        }
    }

    public void UpdateTerritoryInfoLevel(string uid, string id, int level)
    {
       if (File.Exists(Application.persistentDataPath + "/" + uid + ".xml"))
       {
            TerritoryLevel(uid, id, level);
        }
    }

    public void UpdateHeroLevel(string uid, string id, int level)
    {
        if (File.Exists(Application.persistentDataPath + "/" + uid + ".xml"))
        {
            TerritoryHeroLevel(uid, id, level);
        }
    }

    /// <summary>
    /// The level is stored as its decimal text, e.g. 3 becomes level="3".
    /// </summary>
    void TerritoryLevel(string uid, string id, int level)
    {
        try
        {
            UpdateXML(uid, (XmlDocument doc) => { UpdateTerritoryInfo(id, "level", level.ToString(), doc); });
        }
        catch (Exception err)
        {
            CDebug.LogError(err.Message);
        }
    }

    void TerritoryHeroLevel(string uid, string id, int level)
    {
        try
        {
            UpdateXML(uid, (XmlDocument doc) => { UpdateTerritoryHeroInfo(id, level.ToString(), doc); });
        }
        catch (Exception err)
        {
            CDebug.LogError(err.Message);
        }
    }

    void TerritoryTime(string uid, string id, string time)
    {
        try
        {
            UpdateXML(uid, (XmlDocument doc) => { UpdateTerritoryInfo(id, "time", time, doc); });
        }
        catch (Exception err)
        {
            CDebug.LogError(err.Message);
        }
    }


    /// <summary>
    /// Shared by the level and time updates, with key naming the attribute to write. Example: id
    /// "4", key "level" and value "2" on a fresh file find no id 4 and append &lt;info id="4"
    /// level="2"/&gt;. A territory first seen through a time update therefore has no level
    /// attribute.
    /// </summary>
    void UpdateTerritoryInfo(string id, string key,string value, XmlDocument xmlDoc)
    {
        XmlElement infoEle;
        foreach (XmlElement v in (xmlDoc.SelectSingleNode("XmlInfo")).ChildNodes)
        {
            // Money, hero and territory elements have no id attribute, so GetAttribute yields an
            // empty string and they never match a non-empty id.
            if (v.GetAttribute("id") != null && id.CompareTo(v.GetAttribute("id")) == 0)
            {
                //找到id
                v.SetAttribute(key, value);
                return;
            }
        }

        //找不到该节点
        XmlNode root = xmlDoc.SelectSingleNode("XmlInfo");
        infoEle = xmlDoc.CreateElement("info");
        infoEle.SetAttribute("id", id.ToString());
        infoEle.SetAttribute(key, value);
        root.AppendChild(infoEle);
    }

    /// <summary>
    /// The money type is both the value of the type attribute and the name of the attribute holding
    /// the amount. It must therefore be a valid XML attribute name, or SetAttribute throws.
    /// </summary>
    void UpdateTerritoryGoldInfo(string key, string value, XmlDocument xmlDoc)
    {
        XmlElement infoEle;
        foreach (XmlElement v in (xmlDoc.SelectSingleNode("XmlInfo")).ChildNodes)
        {
            if (v.GetAttribute("type") != null && key.CompareTo(v.GetAttribute("type")) == 0)
            {
                //找到type
                v.SetAttribute(key, value);
                return;
            }
        }

        //找不到该节点
        XmlNode root = xmlDoc.SelectSingleNode("XmlInfo");
        infoEle = xmlDoc.CreateElement("money");
        infoEle.SetAttribute("type", key);
        infoEle.SetAttribute(key, value.ToString());
        root.AppendChild(infoEle);
    }

    void UpdateTerritoryHeroInfo(string id, string level, XmlDocument xmlDoc)
    {
        XmlElement infoEle;
        foreach (XmlElement v in (xmlDoc.SelectSingleNode("XmlInfo")).ChildNodes)
        {
            if (v.GetAttribute("hid") != null && id.CompareTo(v.GetAttribute("hid")) == 0)
            {
                //找到id
                v.SetAttribute("herolevel", level);
                return;
            }
        }

        //找不到该节点
        XmlNode root = xmlDoc.SelectSingleNode("XmlInfo");
        infoEle = xmlDoc.CreateElement("hero");
        infoEle.SetAttribute("hid", id);
        infoEle.SetAttribute("herolevel", level.ToString());
        root.AppendChild(infoEle);
    }

    /// <summary>
    /// A matching tid is written back with the same value and nothing is added. Otherwise one
    /// territory element is appended, so this method lists each tid at most once.
    /// </summary>
    void UpdateTerritoryLockInfo(string id, XmlDocument xmlDoc)
    {
        XmlElement infoEle;
        foreach (XmlElement v in (xmlDoc.SelectSingleNode("XmlInfo")).ChildNodes)
        {
            if (v.GetAttribute("tid") != null && id.CompareTo(v.GetAttribute("tid")) == 0)
            {
                //找到id
                v.SetAttribute("tid", id);
                return;
            }
        }

        //找不到该节点
        XmlNode root = xmlDoc.SelectSingleNode("XmlInfo");
        infoEle = xmlDoc.CreateElement("territory");
        infoEle.SetAttribute("tid", id);
        root.AppendChild(infoEle);
    }

}
