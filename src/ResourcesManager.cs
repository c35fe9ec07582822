/*
 * Keeps a game's local resource files in line with a server release and holds the player's saved
 * territory, hero, unlock and money data read from XML. Start runs a fixed chain: read the local
 * version XML (copying it from streaming assets on a first install), copy and parse the matching
 * resource list, fetch the server version, then compare. Each step stores its continuation in the
 * shared m_Callback before starting work that finishes later, and the parser that step uses
 * invokes it. When versions differ, DownloadServerResFile fetches the server list, CompareResMd5
 * picks changed files and DownLoadRes downloads them, and the local version is updated once the
 * count of finished downloads is reached.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using UnityEngine;
using System.IO;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;
using XLua;
using System.Security.Cryptography;
public class RoomInfo
{
    public bool m_isLock = true;
    public int m_nUnLockGold = 0;
    public string m_strName = "";
}
public class TerritoryInfo
{
    public string id = "";
    public int level = 0;
    /// <summary>
    /// Holds the time text as stored in the player XML; GetTerritoryTime turns it into elapsed
    /// seconds, and an empty string yields 0.
    /// </summary>
    public string time = "";
}
public class HeroInfo
{
    public string id = "";
    public int herolevel = 0;
}
[LuaCallCSharp]
[Hotfix]
public class ResourcesManager : MonoBehaviour {
    /// <summary>
    /// Set by the first instance to run Awake; any later copy destroys its own GameObject, so other
    /// code reaches the manager only through this field.
    /// </summary>
    public static ResourcesManager instance;
    public string GetHttpGameVersion = "http://10.168.1.4:7536/version.txt";
    public string DownLoadServerVersionFileURL = "http://10.168.1.4:7536/Android/";
    private string LocalVersionXMLName = "TokenXml";
    public string m_Version = "0.0.0";
    public string m_ServerVersion = "";
    private Dictionary<string, AssetBundle> m_AssetBundlesMap = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Keyed by each resource's relative path, not its name; CompareResMd5 replaces this map with
    /// the server map once the differences are found.
    /// </summary>
    private Dictionary<string, CResInfo> m_LocalResInfoMaps = new Dictionary<string, CResInfo>();
    private Dictionary<string, CResInfo> m_ServerResInfoMaps = new Dictionary<string, CResInfo>();
    private CXMLInfoManager m_XMLInfoManager;
    private Dictionary<string, TerritoryInfo> m_TerritoryInfoMaps = new Dictionary<string, TerritoryInfo>();
    private Dictionary<string, HeroInfo> m_HeroInfoMaps = new Dictionary<string, HeroInfo>();
    private Dictionary<string, string> m_TerritoryUnLockMaps = new Dictionary<string, string>();
    private Dictionary<string, string> m_UserMoneyMaps = new Dictionary<string, string>();
    /// <summary>
    /// Per-path download progress in kilobytes, filled by DownloadRes each frame so other code can
    /// show how far each file has got.
    /// </summary>
    public Dictionary<string, ABCacheInfo> m_DownLoadABInfo = new Dictionary<string, ABCacheInfo>();
    /// <summary>
    /// Scratch value for the Content-Length of whichever file DownloadRes is starting; it is
    /// overwritten for every file.
    /// </summary>
    private float m_CountByte = 0;
    private float m_CurrDownLoadByte = 0;
    /// <summary>
    /// Starts as the number of files CompareResMd5 picked, and is lowered by one for each entry
    /// without a URL, so it equals the number of completion callbacks to wait for.
    /// </summary>
    private int m_DownLoadResCount = 0;
    private int m_CurrDownLoadCount = 0;
    /// <summary>
    /// True when the local version equals the server version, or after every download has finished;
    /// DownloadServerResFile does nothing while it is true.
    /// </summary>
    public bool m_isVesion = false;
    /// <summary>
    /// Set when the first dotted part of the two version strings differs, as worked through in
    /// CompareVersionInfo.
    /// </summary>
    public bool m_isNeedDownLoadBigVersion = false;
    /// <summary>
    /// Set only when the local version XML is missing, which marks a first install;
    /// ResloveLocalResInfo then copies every listed resource before continuing.
    /// </summary>
    bool m_isSaveRes = false;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            GameObject.Destroy(this.gameObject);
        }
    }
    // Use this for initialization
    void Start () {
        m_XMLInfoManager = CXMLInfoManager.instance;
        m_CurrDownLoadCount = 0;
        m_DownLoadResCount = 0;
        // The two counters are reset here because DownLoadRes compares them for equality to detect
        // that the last download has completed.
        StartCompareVersion();
    }
    //版本号访问器
    public string GameVersion
    {
        get { return m_Version; }
    }

    /// <summary>
    /// Each nested lambda runs only after the step before it has parsed its file, because every
    /// step replaces m_Callback with the next lambda before it starts.
    /// </summary>
    public void StartCompareVersion()
    {

        GetLocalVersionInfo(() => {
            SaveVersionFileToPersistent(() =>
            {
                GetServerVersion(() =>
                {
                    CompareVersionInfo();
                });
            });
        });
    }
    /// <summary>
    /// Shared continuation for whichever step is running; a step started before the previous one
    /// invokes it would overwrite it.
    /// </summary>
    public Action m_Callback = null;
    public void GetLocalVersionInfo(Action callback)
    {
        m_Callback = null;
        if (callback != null)
        {
            m_Callback = callback;
        }
        string filePath = Application.persistentDataPath + "/" + LocalVersionXMLName + ".xml";
        // A missing version XML in persistent storage is treated as a first install, so the copy
        // from streaming assets must finish before the XML can be loaded.
        if (!System.IO.File.Exists(filePath))
        {
            m_isSaveRes = true;
            CUIManager.instance.ShowDebugTips("沙盘中没有版本文件时，判断是第一次安装，需要启动转存资源" + System.IO.File.Exists(filePath).ToString());
            StartCoroutine(SaveResToPersistentDataPath(LocalVersionXMLName + ".xml", ()=> {
                CUIManager.instance.ShowDebugTips("转存资源" + System.IO.File.Exists(filePath).ToString());
                m_XMLInfoManager.LoadXML(LocalVersionXMLName, ResloveLocalVersionInfo);
            }));
        }
        else
        {
            m_XMLInfoManager.LoadXML(LocalVersionXMLName, ResloveLocalVersionInfo);
        }
    }
    private void SaveVersionFileToPersistent(Action callback)
    {
        m_Callback = null;
        if (callback != null)
        {
            m_Callback = callback;
        }
        // The resource list file is named after m_Version, so this depends on
        // ResloveLocalVersionInfo having already set m_Version; for version 1.2.0 the file is
        // 1.2.0.xml.
        string filePath = Application.persistentDataPath + "/" + m_Version + ".xml";
        if (!System.IO.File.Exists(filePath))
        {//沙盘中没有目标文件时转存res的资源
            StartCoroutine(SaveResToPersistentDataPath(m_Version + ".xml", () =>
            {

                m_XMLInfoManager.LoadXML(m_Version, ResloveLocalResInfo);//解析版本文件
            }));
        }
        else//沙盘中已经存在目录文件时，进入解析version文件
        {
            m_XMLInfoManager.LoadXML(m_Version, ResloveLocalResInfo);//解析版本文件
        }
    }
    public void GetServerVersion(Action callback)
    {
        Debug.Log("----获取服务器版本信息");
        m_Callback = null;
        if (callback != null)
        {
            m_Callback = callback;
        }
        StartCoroutine(DownloadServerVersion());
    }
    IEnumerator DownloadServerVersion()
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(GetHttpGameVersion))
        {
            yield return webRequest.SendWebRequest();
            // On a request error the coroutine ends here without invoking m_Callback, so
            // CompareVersionInfo is not reached and m_ServerVersion keeps its earlier value.
            if (webRequest.error != null)
            {
                Debug.Log("----获取服务器版本失败:" + webRequest.error);
                yield break;
            }
            // Trimmed so that a trailing newline in the server text does not make an otherwise
            // equal version compare as different.
            m_ServerVersion = webRequest.downloadHandler.text.Trim();
        }
        if(m_Callback != null)
        {
            m_Callback();
        }
    }
    public string GetResURL
    {
        get { return DownLoadServerVersionFileURL; }
    }
    private void CompareVersionInfo()
    {
        Debug.Log("----CompareVersionInfo----m_Version:" + m_Version + "m_ServerVersion:" + m_ServerVersion);
        // Only exact equality matters here; no ordering between versions is used.
        bool isCompare = m_Version.CompareTo(m_ServerVersion) == 0;
        m_isVesion = isCompare;
        Debug.Log("is the same version："+ isCompare.ToString());
        if (isCompare)//相同版本
        {
            m_XMLInfoManager.LoadXML(m_Version, CABManager.instance.ResloveLocalResInfo);//解析本地资源文件
        }
        else
        {
            // Compares only the text before the first dot, parsed as an integer: local 1.2.0
            // against server 2.0.0 gives 1 and 2, which sets the flag, while 1.2.0 against 1.3.0
            // gives 1 and 1, which does not. In both cases the download window opens.
            string strLingV = m_Version.Split(new char[] { '.' })[0];
            int nLingV = Convert.ToInt32(strLingV);
            string strServerV = m_ServerVersion.Split(new char[] { '.' })[0];
            int nSeverLingV = Convert.ToInt32(strServerV);
            if(nLingV != nSeverLingV)
            {
                m_isNeedDownLoadBigVersion = true;
            }
     
            Debug.Log("open downloadwidget window");
            CUIManager.instance.OpenBottomWindow("downloadwidget", null);
        }
    }
    //下载服务器版本文件
    public void DownloadServerResFile()
    {
        // Skipped when versions already match; otherwise the server list is saved as a .xml named
        // after the server version and parsed by ResloveNewResInfo, which leads on to
        // CompareResMd5.
        if (!m_isVesion)
        {
            //从服务器下载最新版本的res文件
            StartCoroutine(DownloadServerResFile(DownLoadServerVersionFileURL + m_ServerVersion + ".txt", () => {
                m_XMLInfoManager.LoadXML(m_ServerVersion, ResloveNewResInfo);//解析服务器版本对应的XML
            }));
        }
    }
    
    void CompareResMd5()
    {//比较server和本地每个资源的MD5值
        List<CResInfo> downloadfile = new List<CResInfo>();
        // A server entry is picked when its path is absent locally or its MD5 text differs; local
        // entries absent from the server list are ignored and never deleted.
        foreach (KeyValuePair<string, CResInfo> kv in m_ServerResInfoMaps)
        {
            string resname = kv.Key;
            CResInfo ServerCResInfo = kv.Value;
            if (m_LocalResInfoMaps.ContainsKey(resname))
            {//本地有资源，比较md5
                if (ServerCResInfo.m_ResMD5.CompareTo(m_LocalResInfoMaps[resname].m_ResMD5) != 0)
                {//md5值不同需要下载文件 将server文件的信息保存到map里面
                    downloadfile.Add(ServerCResInfo);
                }
            }
            else
            {
                downloadfile.Add(ServerCResInfo);
            }
        }
        // The local map becomes the server map before any download starts, and the server map is
        // emptied so a later parse starts from nothing.
        m_LocalResInfoMaps = m_ServerResInfoMaps;
        m_ServerResInfoMaps = new Dictionary<string, CResInfo>();
        m_DownLoadResCount = downloadfile.Count;
        m_CurrDownLoadCount = 0;
        //下载文件
        DownLoadRes(downloadfile);
    }

    void DownLoadRes(List<CResInfo> downloadfile)
    {
        int count = downloadfile.Count;
        for(int i=0;i<count;i++)
        {
            // Only entries with a URL are fetched, although DownloadRes builds the request address
            // from the base URL and the entry path, not from the URL value.
            if (downloadfile[i].m_ResURL.Length > 0) {//拼接服务器文件地址
                StartCoroutine(DownloadRes(downloadfile[i], (path) => { //下载文件并存储到对应位置
                    // Runs once per successful download; when the count reaches the expected
                    // total, the server version becomes the local one and is written back to the
                    // version XML.
                    m_CurrDownLoadCount = m_CurrDownLoadCount + 1;
                    if (m_DownLoadResCount == m_CurrDownLoadCount)
                    {
                        m_Version = m_ServerVersion;//下载完后将服务器版本记为客户端版本
                        UpdateLocalVersionInfo();
                        m_isVesion = true;
                    }
                }));
            }
            else
            {//没有地址的资源不下载，也不计数
                // Lowering the expected total keeps the equality check reachable even though this
                // entry produces no callback.
                m_DownLoadResCount--;
            }
        }
        // Covers an empty list and a list whose entries all lack URLs; in both cases no callback
        // will come, so the version is updated here. The coroutines cannot finish before this line
        // because each of them first yields on a network request.
        if (m_DownLoadResCount == 0)
        {//没有需要下载的文件
            m_Version = m_ServerVersion;
            UpdateLocalVersionInfo();
            m_isVesion = true;
        }
    }
    /// <summary>
    /// SetLocalVersionInfo is passed as the edit applied to the XML, so it writes the current
    /// m_Version into that file.
    /// </summary>
    public void UpdateLocalVersionInfo()
    {
        m_XMLInfoManager.UpdateXML(LocalVersionXMLName, SetLocalVersionInfo);
    }
    //加载游戏玩家资产信息
    public void LoadTerritoryInfo(string uid)
    {
        // Loads only when m_XMLInfoManager.IsCreatXml reports true for this uid; otherwise the map
        // stays as it was and the getters return their defaults.
        if (m_XMLInfoManager.IsCreatXml(uid))
        {
            m_XMLInfoManager.LoadXML(uid, ResloveLocalTerritoryInfo);
        }
    }
    public void LoadHeroInfo(string uid)
    {
        if (m_XMLInfoManager.IsCreatXml(uid))
        {
            m_XMLInfoManager.LoadXML(uid, ResloveLocalHeroInfo);
        }
    }
    public void LoadTerritoryLockInfo(string uid)
    {
        if (m_XMLInfoManager.IsCreatXml(uid))
        {
            m_XMLInfoManager.LoadXML(uid, ResloveTerritoryLockInfo);
        }
    }
    public void LoadUserMoneyInfo(string uid)
    {
        if (m_XMLInfoManager.IsCreatXml(uid))
        {
            m_XMLInfoManager.LoadXML(uid, ResloveUserMoneyInfo);
        }
    }
    void ResloveLocalVersionInfo(XmlDocument doc)
    {
        XmlNodeList xnl = doc.SelectSingleNode("XmlInfo").ChildNodes;
        foreach (XmlElement xe in xnl)
        {
            string strV = "";
            if ((xe.GetAttribute("version")) != null)
            {
                strV = xe.GetAttribute("version");
                if(strV.Length > 0)
                {
                    // m_Callback is invoked for each child element whose version attribute is
                    // non-empty, so the version file is expected to hold one such element.
                    m_Version = strV;
                    if(m_Callback != null)
                    {
                        m_Callback();
                    }
                }
            }
        }
    }
    void ResloveLocalTerritoryInfo(XmlDocument doc)
    {
        XmlNodeList xnl = doc.SelectSingleNode("XmlInfo").ChildNodes;
        foreach (XmlElement xe in xnl)
        {
            TerritoryInfo resinfo = new TerritoryInfo();
            // Entries without an id are skipped, and a repeated id keeps its first entry;
            // int.Parse throws if the level attribute is not a whole number.
            if ((xe.GetAttribute("id")).Length > 0)
            {//表示是一个资源信息        
                string strID = xe.GetAttribute("id");//提取资源信息
                resinfo.id = strID;
                resinfo.level = int.Parse(xe.GetAttribute("level"));
                resinfo.time = xe.GetAttribute("time");
                if (!m_TerritoryInfoMaps.ContainsKey(resinfo.id))
                {
                    m_TerritoryInfoMaps.Add(resinfo.id, resinfo);
                }
            }
        }
    }
    void ResloveLocalHeroInfo(XmlDocument doc)
    {
        XmlNodeList xnl = doc.SelectSingleNode("XmlInfo").ChildNodes;
        foreach (XmlElement xe in xnl)
        {
           
            // Same pattern as territories, keyed by the hid attribute; a hero entry with an empty
            // or non-numeric herolevel makes int.Parse throw.
            if ((xe.GetAttribute("hid")).Length > 0)
            {//表示是一个资源信息    
                HeroInfo heroinfo = new HeroInfo();
                string strID = xe.GetAttribute("hid");//提取资源信息
                heroinfo.id = strID;
                heroinfo.herolevel = int.Parse(xe.GetAttribute("herolevel"));
                if (!m_HeroInfoMaps.ContainsKey(heroinfo.id))
                {
                    m_HeroInfoMaps.Add(heroinfo.id, heroinfo);
                }
            }
        }
    }
    void ResloveTerritoryLockInfo(XmlDocument doc)
    {
        XmlNodeList xnl = doc.SelectSingleNode("XmlInfo").ChildNodes;
        foreach (XmlElement xe in xnl)
        {
            // Only the presence of a tid matters; the value stored is the id itself, and
            // GetTerritoryLock checks membership alone.
            if ((xe.GetAttribute("tid")).Length > 0)
            {//表示是一个资源信息    
                string strID = xe.GetAttribute("tid");//提取资源信息
                if (!m_TerritoryUnLockMaps.ContainsKey(strID))
                {
                    m_TerritoryUnLockMaps.Add(strID, strID);
                }
            }
        }
    }
    void ResloveUserMoneyInfo(XmlDocument doc)
    {
        XmlNodeList xnl = doc.SelectSingleNode("XmlInfo").ChildNodes;
        foreach (XmlElement xe in xnl)
        {
            if ((xe.GetAttribute("type")).Length > 0)
            {//表示是一个资源信息    
                string strType = xe.GetAttribute("type");//提取资源信息
                // The value is read from an attribute named by the type: an element with
                // type="gold" and gold="100" stores gold → "100". A later element with the same
                // type overwrites the earlier one.
                string strValue = xe.GetAttribute(strType);
                if (!m_UserMoneyMaps.ContainsKey(strType))
                {
                    m_UserMoneyMaps.Add(strType, strValue);
                }
                else
                {
                    m_UserMoneyMaps[strType] = strValue;
                }

            }
        }
    }
    public int GetTerritoryLevel(string id)
    {
        if(m_TerritoryInfoMaps.ContainsKey(id))
        {
            return m_TerritoryInfoMaps[id].level;
        }
        return 0;
    }
    public int GetHeroLevel(string id)
    {
        if (m_HeroInfoMaps.ContainsKey(id))
        {
            return m_HeroInfoMaps[id].herolevel;
        }
        return 0;
    }
    /// <summary>
    /// Returns seconds elapsed since the stored time, or 0 when the id is unknown or has no time.
    /// The stored text is converted through CTools before subtraction.
    /// </summary>
    public int GetTerritoryTime(string id)
    {
        if (m_TerritoryInfoMaps.ContainsKey(id))
        {
            if(m_TerritoryInfoMaps[id].time != "")
            {
                return GetTimeSpan(CTools.ConvertUtcToDateTime(m_TerritoryInfoMaps[id].time));
            }
            else
            {
                return 0;
            }
            
        }
        return 0;
    }
    public bool GetTerritoryLock(string id)
    {
        return m_TerritoryUnLockMaps.ContainsKey(id);
    }
    public string GetUserMoney(string name)
    {
        if(m_UserMoneyMaps.ContainsKey(name))
        {
            return m_UserMoneyMaps[name];
        }
        // Unknown money types read as the string "0" rather than null, so callers can parse the
        // result without a presence check.
        return "0";
    }

    /// <summary>
    /// Subtracts from local DateTime.Now and truncates the fractional seconds, so 90.7 seconds
    /// returns 90.
    /// </summary>
    private int GetTimeSpan(DateTime dt)
    {
        return (int)(DateTime.Now - dt).TotalSeconds;
    }
    public void SetPlayerMoney(string uid,string type,string value)
    {
        m_XMLInfoManager.UpdateMoneyInfo(uid, type, value);
    }

    /// <summary>
    /// The memory map is updated before the XML. A new territory also gets the current time as its
    /// start, and the XML time is written before its level.
    /// </summary>
    public void SetTerritoryLevel(string uid,string id,int level)
    {
        //先更新内存
        if (m_TerritoryInfoMaps.ContainsKey(id))
        {
            m_TerritoryInfoMaps[id].level = level;
       
        }
        else
        {
            TerritoryInfo resinfo = new TerritoryInfo();
            resinfo.level = level;
            resinfo.time = CTools.ConvertDateTimeToUtc(DateTime.Now).ToString();
            m_TerritoryInfoMaps.Add(id, resinfo);
            m_XMLInfoManager.UpdateTerritoryInfoTime(uid, id);
        }
        //再更新本地存储
        m_XMLInfoManager.UpdateTerritoryInfoLevel(uid,id,level);
     
    }
    /// <summary>
    /// Both branches write the same level to the XML; they differ only in whether the memory entry
    /// already existed.
    /// </summary>
    public void SetHeroLevel(string uid, string id, int level)
    {
        //先更新内存
        if (m_HeroInfoMaps.ContainsKey(id))
        {
            m_HeroInfoMaps[id].herolevel = level;
            //更新本地XML
            m_XMLInfoManager.UpdateHeroLevel(uid, id, level);
        }
        else
        {
            HeroInfo heroinfo = new HeroInfo();
            heroinfo.herolevel = level;
            m_HeroInfoMaps.Add(id, heroinfo);
            m_XMLInfoManager.UpdateHeroLevel(uid, id, level);
        }
       
    }
    /// <summary>
    /// Only territories already in memory get a new time; an unknown id changes neither memory nor
    /// the XML.
    /// </summary>
    public void SetTerritoryTime(string uid,string id)
    {
        //先更新内存
        if (m_TerritoryInfoMaps.ContainsKey(id))
        {
            m_TerritoryInfoMaps[id].time = CTools.ConvertDateTimeToUtc(DateTime.Now).ToString();
            //再更新本地存储
            m_XMLInfoManager.UpdateTerritoryInfoTime(uid, id);
        }
    }
    /// <summary>
    /// Either branch leaves the id mapped to itself, so repeated calls are harmless in memory; the
    /// XML update runs on every call.
    /// </summary>
    public void SetTerritoryLock(string uid, string id)
    {
        //更新内存数据
        if (m_TerritoryUnLockMaps.ContainsKey(id))
        {
            m_TerritoryUnLockMaps[id] = id;
     
        }
        else
        {
            m_TerritoryUnLockMaps.Add(id, id);
        }
        //再更新本地数据
        m_XMLInfoManager.UpdateTerritoryLock(uid, id);
    }
    void ResloveLocalResInfo(XmlDocument doc)
    {
        Debug.Log("----解析本地资源信息");
        // Resource entries are keyed by path; a duplicate path is logged and the first entry is
        // kept.
        XmlNodeList xnl = doc.SelectSingleNode("Info").ChildNodes;
        foreach (XmlElement xe in xnl)
        {
            CResInfo resinfo = new CResInfo();
            if((xe.GetAttribute("version"))!= null)
            {//表示是一个资源信息        
                resinfo.m_ResName = xe.GetAttribute("name");//提取资源信息
                resinfo.m_ResPath = xe.GetAttribute("path");
                 resinfo.m_ResURL = xe.GetAttribute("url");
                resinfo.m_ResMD5 = xe.GetAttribute("md5");
                if(m_LocalResInfoMaps.ContainsKey(resinfo.m_ResPath))
                {
                    Debug.Log("ERROR ResloveLocalResInfo has ContainsKey:" + resinfo.m_ResPath);
                }
                else
                {
                    m_LocalResInfoMaps.Add(resinfo.m_ResPath, resinfo);
                }
                
            }
        }
        Debug.Log("m_isSaveRes" + m_isSaveRes.ToString());
        // On a first install every listed resource is copied from streaming assets before the
        // chain continues. With no entries, the chain continues at once, because no copy callback
        // would ever fire.
        if (m_isSaveRes)
        {
            List<CResInfo> ResJson = new List<CResInfo>();
            foreach (KeyValuePair<string,CResInfo> kv in m_LocalResInfoMaps)
            {
                CResInfo resinfo = kv.Value;
                ResJson.Add(resinfo);
            }
            int rescount = ResJson.Count;
            int savecount = 0;
            if(rescount <= 0)
            {
                if (m_Callback != null)
                {
                    m_Callback();
                }
            }
            else
            {
                for (int i = 0; i < rescount; i++)
                {
                    StartCoroutine(SaveResToPersistentDataPath(ResJson[i].m_ResPath, () =>
                    {
                        // Each copy coroutine increments the shared savecount captured by the
                        // lambda; only the one that makes it equal rescount clears m_isSaveRes and
                        // continues. A copy that exits early without calling back leaves the chain
                        // waiting.
                        savecount++;
                        if (savecount == rescount)
                        {
                            Debug.Log("资源转存完毕触发回调");
                            m_isSaveRes = false;
                            if (m_Callback != null)
                            {
                                m_Callback();
                            }
                        }

                    }));

                }
            }
        }
        else
        {
            if (m_Callback != null)
            {
                m_Callback();
            }
        }
        
    }

    void ResloveGameInfo(XmlDocument doc)
    {
        XmlNodeList xnl = doc.SelectSingleNode("Info").ChildNodes;
        foreach (XmlElement xe in xnl)
        {
            CResInfo resinfo = new CResInfo();
            if ((xe.GetAttribute("version")) != null)
            {//表示是一个资源信息        
                resinfo.m_ResName = xe.GetAttribute("name");//提取资源信息
                resinfo.m_ResPath = xe.GetAttribute("path");
                resinfo.m_ResURL = xe.GetAttribute("url");
                resinfo.m_ResMD5 = xe.GetAttribute("md5");
            }
        }
    }
    void ResloveNewResInfo(XmlDocument doc)
    {
        Debug.Log("------ResloveNewResInfo");
        // Fills the server map the same way the local map is filled, then goes straight on to the
        // MD5 comparison.
        XmlNodeList xnl = doc.SelectSingleNode("Info").ChildNodes;
        foreach (XmlElement xe in xnl)
        {
            CResInfo resinfo = new CResInfo();
            if ((xe.GetAttribute("version")) != null)
            {//表示是一个资源信息        
                resinfo.m_ResName = xe.GetAttribute("name");//提取资源信息
                resinfo.m_ResPath = xe.GetAttribute("path");
                resinfo.m_ResURL = xe.GetAttribute("url");
                resinfo.m_ResMD5 = xe.GetAttribute("md5");
                if(m_ServerResInfoMaps.ContainsKey(resinfo.m_ResPath))
                {
                    Debug.Log("ERROR ResloveLocalResInfo has ContainsKey:" + resinfo.m_ResPath);
                }
                else
                {
                    m_ServerResInfoMaps.Add(resinfo.m_ResPath, resinfo);
                }
            }
        }
        CompareResMd5();
    }
    void SetLocalVersionInfo(XmlDocument doc)
    {
        Debug.Log("更新本地资源版本");
        XmlNodeList xnl = doc.SelectSingleNode("XmlInfo").ChildNodes;
        foreach (XmlElement xe in xnl)
        {
            if ((xe.GetAttribute("version")) != null)
            {
                // Every child that has a version attribute gets the current m_Version, and the
                // check is marked as up to date.
                xe.SetAttribute("version", GameVersion);
                Debug.Log("更新本地资源版本为:" + GameVersion);
            }
        }
        m_isVesion = true;
    }
    IEnumerator DownloadRes(CResInfo resinfo,Action<string> callback)
    {
        String respath = strDownloadPath() + "/" + resinfo.m_ResPath;
        // The relative path from the resource list is resolved and must stay inside persistent
        // storage; otherwise nothing is written and no callback runs, so the download count never
        // completes.
        if (!IsInsideFolder(strDownloadPath(), respath))
        {
            Debug.Log("ERROR DownloadRes path outside download folder:" + resinfo.m_ResPath);
            yield break;
        }
        string[] files = resinfo.m_ResPath.Split('/');
        int filecount = files.Length;
        // For a path such as ui/main/a.ab the parts are ui, main and a.ab; the loop creates ui and
        // then ui/main, because the file cannot be created in a folder that does not exist.
        if (filecount > 1)
        {//如果该资源中包含文件夹则需要提取路径中的文件夹名称，如果不存在需要创建文件夹否则后续的存储文件流报错
            string patchdir = "";
            for (int i = 0; i < (filecount - 1); i++)
            {
                patchdir = string.Format("{0}/{1}", patchdir, files[i]);
                if (!Directory.Exists(strDownloadPath() + "/" + patchdir))
                {
                    Directory.CreateDirectory(strDownloadPath() + "/" + patchdir);
                }
            }
        }
        if (File.Exists(respath))
        {//如果存在此资源则删除
            File.Delete(respath);
        }
        string totalBytes;
        // A HEAD request fetches Content-Length so that progress can show a total before the body
        // arrives.
        using (UnityWebRequest webRequest = UnityWebRequest.Head(DownLoadServerVersionFileURL + resinfo.m_ResPath))
        {
            yield return webRequest.SendWebRequest();
            totalBytes = webRequest.GetResponseHeader("Content-Length");
        }
        using (UnityWebRequest webRequest = UnityWebRequest.Get(DownLoadServerVersionFileURL + resinfo.m_ResPath))
        {
            webRequest.SendWebRequest();
            // float.TryParse leaves m_CountByte at 0 when the header is missing or not a number,
            // so the total then shows as 0 KB.
            float.TryParse(totalBytes, out m_CountByte);
            if(!m_DownLoadABInfo.ContainsKey(resinfo.m_ResPath))
            {
                ABCacheInfo abinfo = new ABCacheInfo();
                m_DownLoadABInfo.Add(resinfo.m_ResPath, abinfo);
            }
            m_DownLoadABInfo[resinfo.m_ResPath].m_CountByte = m_CountByte / 1024;
            // The GET was sent without yielding on it, so progress is polled once per frame until
            // it completes.
            while (!webRequest.isDone)
            {
                m_DownLoadABInfo[resinfo.m_ResPath].m_CurrDownLoadByte = webRequest.downloadedBytes / 1024f;
                yield return new WaitForEndOfFrame();
            }
            // Only a successful response is written to disk and counted; a failed file gives no
            // callback, so the version is not advanced.
            if (webRequest.isDone && !webRequest.isNetworkError && !webRequest.isHttpError)
            {
                Stream sw = new FileInfo(respath).Create();
                sw.Write(webRequest.downloadHandler.data, 0, webRequest.downloadHandler.data.Length);
                sw.Flush();
                sw.Close();
                sw.Dispose();
                // Forces the shown progress to equal the total, since the header total and the
                // received byte count may differ.
                m_DownLoadABInfo[resinfo.m_ResPath].m_CurrDownLoadByte = m_DownLoadABInfo[resinfo.m_ResPath].m_CountByte;
                if (callback != null)
                {
                    callback(respath);
                }
            }
        }
    }
    IEnumerator SaveResToPersistentDataPath(string path,Action callback )
    {
        String savepath = Application.persistentDataPath + "/" + path;
        // Copies one file from streaming assets into persistent storage under the same relative
        // path, refusing paths that resolve outside persistent storage.
        if (!IsInsideFolder(Application.persistentDataPath, savepath))
        {
            Debug.Log("ERROR SaveResToPersistentDataPath path outside data folder:" + path);
            yield break;
        }
        String respath = Application.streamingAssetsPath + "/" + path;
        string[] files = path.Split('/');
        int filecount = files.Length;
        if (filecount > 1)
        {//如果该资源中包含文件夹则需要提取路径中的文件夹名称，如果不存在需要创建文件夹否则后续的存储文件流报错
            string patchdir = "";
            for (int i = 0; i < (filecount - 1); i++)
            {
                patchdir = string.Format("{0}/{1}", patchdir, files[i]);
                if (!Directory.Exists(Application.persistentDataPath+"/" + patchdir))
                {
                    Directory.CreateDirectory(Application.persistentDataPath + "/" + patchdir);
                }
            }
        }
        if (File.Exists(savepath))
        {//如果存在此资源则删除
            File.Delete(savepath);
        }
        // The file is read through UnityWebRequest rather than File APIs, and its body is written
        // out once the request reports done.
        using (UnityWebRequest webRequest = UnityWebRequest.Get(respath))
        {
            webRequest.SendWebRequest();
            while (!webRequest.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (webRequest.isDone)
            {
                Stream sw = new FileInfo(savepath).Create();
                sw.Write(webRequest.downloadHandler.data, 0, webRequest.downloadHandler.data.Length);
                sw.Flush();
                sw.Close();
                sw.Dispose();
                if (callback != null)
                {
                    callback();
                }
            }
        }
    }
    public IEnumerator DownloadServerResFile(string url, Action callback)
    {

        Debug.Log("DownloadServerResFile");
        string filePath = Application.persistentDataPath + "/"+ m_ServerVersion + ".xml";
        // The server list is fetched only when no file for that version is already stored;
        // otherwise the callback runs at once and the stored file is used.
        if (!System.IO.File.Exists(filePath))
        {//如果服务器有对应的版本文件时比较md5值否则下载服务器对应的资源文件
            UnityWebRequest request = UnityWebRequest.Get(url);
            yield return request.SendWebRequest();
            if (request.isDone && !request.isNetworkError && !request.isHttpError)
            {
                // The downloaded bytes are written in 20 KB pieces, yielding a frame after each
                // piece: a 50 KB list takes pieces of 20, 20 and 10 KB over three frames.
                int packLength = 20 * 1024;
                byte[] results = request.downloadHandler.data;
                int nReadSize = 0;
                byte[] nbytes = new byte[packLength];
                Debug.Log("可能出错的地方:" + filePath);
                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                {
                    using (Stream netStream = new MemoryStream(results))
                    {
                        nReadSize = netStream.Read(nbytes, 0, packLength);
                        while (nReadSize > 0)
                        {
                            fs.Write(nbytes, 0, nReadSize);
                            nReadSize = netStream.Read(nbytes, 0, packLength);
                            yield return null;
                        }

                        if (callback != null)
                        {
                            callback();//回调下一个函数，进行其他操作
                        }

                    }
                }
            }
            request.Dispose();
        }
        else if (callback != null)
        {
            callback();//已有该版本文件，直接比较md5值
        }
    }
    string strFilePath()
    {
        return "file://" + Application.persistentDataPath;
    }
    string strDownloadPath()
    {
     
        return Application.persistentDataPath;
        // 设置asset保存地址
    }
    private static bool IsInsideFolder(string baseDir, string path)
    {
        // Both paths are made absolute and the base gets one trailing separator, so /data/app/x
        // passes while /data/app2/x and /data/app/../y fail; the comparison is ordinal and
        // case-sensitive.
        string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(path);
        return full.StartsWith(root, StringComparison.Ordinal);
    }


}
