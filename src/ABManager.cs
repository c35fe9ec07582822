/*
 * Loads Unity AssetBundles from the persistent data folder, the streaming assets folder or over
 * HTTP, and caches each loaded bundle in m_AssetBundlesMap. ResloveResInfo fills m_ABMaps from an
 * XML resource list, and GetAssetBundle checks that list before it falls back to fixed folder
 * paths. Concurrent requests for one bundle are queued in m_LoadABCallback or m_LoadQueueCallback,
 * so a single load serves every waiting caller; the queue entry is removed once its callbacks have
 * run. DownloadAB saves remote files to disk and tracks progress, while DownLoadAB reads a file or
 * URL into memory and builds the bundle, both as coroutines on this MonoBehaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Xml;
using UnityEngine;
using UnityEngine.Networking;
using XLua;

/// <summary>
/// One resource-list entry, either parsed from an XML element or filled in after a download.
/// </summary>
public class CResInfo
{
    public string m_ResName = "";
    public string m_ResURL = "";
    public string m_ResMD5 = "";
    public string m_ResPath = "";
}

/// <summary>
/// Both values are in kilobytes, because DownloadAB divides the byte counts by 1024.
/// </summary>
public class ABCacheInfo
{
    public float m_CountByte;           //缓存面板下载大小，给用户看
    public float m_CurrDownLoadByte;    //缓存面板下载大小，给用户看
}

[LuaCallCSharp(GenFlag.No)]
public class CABManager : MonoBehaviour
{
    /// <summary>
    /// Callbacks waiting on a download, keyed by URL; only ForAssetBundle uses this queue.
    /// </summary>
    Dictionary<string, List<Action<AssetBundle>>> m_LoadQueueCallback = new Dictionary<string, List<Action<AssetBundle>>>();
    /// <summary>
    /// Loaded bundles keyed by name, and also by URL through AddBundlesMap; a hit here lets the
    /// getters return without any I/O.
    /// </summary>
    Dictionary<string, AssetBundle> m_AssetBundlesMap = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// Keyed by the XML name attribute, and replaced by a new dictionary on every parse.
    /// </summary>
    public Dictionary<string, CResInfo> m_ABMaps = new Dictionary<string, CResInfo>();
    public Dictionary<string, ABCacheInfo> m_DownLoadABInfo = new Dictionary<string, ABCacheInfo>();
    /// <summary>
    /// Callbacks waiting on a name-based load: the first caller creates the list and starts the
    /// load, and later callers only append to it.
    /// </summary>
    Dictionary<string, List<Action<AssetBundle>>> m_LoadABCallback = new Dictionary<string, List<Action<AssetBundle>>>();

    /// <summary>
    /// Set by the first Awake only; later instances leave it unchanged.
    /// </summary>
    public static CABManager instance;

    private CXMLInfoManager m_XMLInfoManager;

    /// <summary>
    /// Holds the Content-Length of the most recent download and is overwritten by each DownloadAB.
    /// </summary>
    float m_CountByte = 0;
    float m_CurrDownLoadByte = 0;
    /// <summary>
    /// DownloadAB increments the first counter when a download starts and the second when it
    /// finishes; IsLoadOver compares the two.
    /// </summary>
    public int m_nDownLoadCount = 0;
    public int m_nDownLoadOverCount = 0;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        m_XMLInfoManager = CXMLInfoManager.instance;
    }

    //解析本地XML
    public void ResloveLocalResInfo(XmlDocument doc)
    {
        // The download widget opens only after the list has been parsed.
        ResloveResInfo(doc);
        CUIManager.instance.OpenBottomWindow("downloadwidget", null, null);
    }

    //读取XML内容
    public void ResloveResInfo(XmlDocument doc)
    {
        // A fresh map, so entries from any earlier parse are discarded.
        m_ABMaps = new Dictionary<string, CResInfo>();

        // Only direct children of the root "Info" node are read.
        var nodelist = doc.SelectSingleNode("Info").ChildNodes;
        //遍历所有子节点
        foreach (XmlElement xe in nodelist) //nodelist 必须是XmlElement类型
        {
            // Elements without a version attribute are ignored.
            if (xe.HasAttribute("version"))
            {
                var strPath = xe.GetAttribute("path");
                // The extension is the text after the last dot, so "ui/login.unity3d" gives
                // "unity3d"; a path with no dot yields the whole path and is skipped.
                string[] strPathArray = strPath.Split('.');
                var strExtension = strPathArray[strPathArray.Length - 1];
                if ((strExtension.CompareTo("unity3d")) != 0)
                    continue;
                CResInfo info = new CResInfo();
                info.m_ResName = xe.GetAttribute("name");
                info.m_ResPath = xe.GetAttribute("path");
                info.m_ResURL = xe.GetAttribute("url");
                info.m_ResMD5 = xe.GetAttribute("md5");


                // The first entry for a name wins, and later duplicates are logged and dropped.
                if (m_ABMaps.ContainsKey(info.m_ResName))
                {
                    Debug.Log("ERROR ResloveLocalResInfo has ContainsKey:" + info.m_ResPath + " " + info.m_ResName);
                    continue;
                }
                m_ABMaps.Add(info.m_ResName, info);

            }
        }
    }

    /// <summary>
    /// Loads the asset whose name equals the bundle name and casts it to GameObject; if the bundle
    /// fails to load, the callback is never invoked.
    /// </summary>
    [LuaCallCSharp(GenFlag.No)]
    public void GetAssetBundleObj(string name, Action<GameObject> callback)
    {
        if (m_AssetBundlesMap.ContainsKey(name))
        {
            GameObject objAsset = (GameObject)m_AssetBundlesMap[name].LoadAsset(name);
            callback(objAsset);
            return;
        }
        GetAssetBundle(name, delegate(AssetBundle ab)
        {
            // The inner GetAssetBundle may already have cached the bundle, so this check avoids a
            // duplicate-key Add.
            if (ab != null && !m_AssetBundlesMap.ContainsKey(name))
                m_AssetBundlesMap.Add(name, ab);
            if (ab != null)
            {
                GameObject objAsset = (GameObject)ab.LoadAsset(name);
                callback(objAsset);
            }
        });
    }
    /// <summary>
    /// Resolution order: the loaded cache, then the pending queue, then the XML resource list, then
    /// the persistent or streaming folders by name.
    /// </summary>
    [LuaCallCSharp(GenFlag.No)]
    public void GetAssetBundle(string name, Action<AssetBundle> callback)
    {
        if (m_AssetBundlesMap.ContainsKey(name))
        {
            callback(m_AssetBundlesMap[name]);
            return;
        }
        // A load is already running for this name, so the caller just waits on its result.
        if (m_LoadABCallback.ContainsKey(name))
        {
            m_LoadABCallback[name].Add(callback);
            return;
        }
        else
        {
            var lstCallback = new List<Action<AssetBundle>>();
            lstCallback.Add(callback);
            m_LoadABCallback.Add(name, lstCallback);
        }

        // Listed bundles load from the persistent data folder through their relative m_ResPath.
        if (m_ABMaps.ContainsKey(name))
        {
          
            GetAssetBundle(m_ABMaps[name], delegate(AssetBundle ab)
            {
                // If another load stored the bundle in the meantime, this caller is served
                // directly from the cache.
                if (m_AssetBundlesMap.ContainsKey(name))
                {
                    callback(m_AssetBundlesMap[name]);
                    return;
                }
                if (ab != null)
                {
                    m_AssetBundlesMap.Add(name, ab);
                }
                else
                {
                    Debug.Log("在沙盘找不到ab包的路径：" + m_ABMaps[name].m_ResPath + " .找不到的ab包：" + m_ABMaps[name].m_ResPath);
                }
                // Runs every queued callback, including the first caller's, then removes the entry
                // so a later request starts a new load.
                if (m_LoadABCallback.ContainsKey(name))
                {
                    var cls = m_LoadABCallback[name];
                    for (int i = 0; i < cls.Count; i++)
                        cls[i](ab);
                    m_LoadABCallback.Remove(name);
                }

            });
            return;
        }

        string strPath = strFilePath() + "/AssetBundles/" + name + ".unity3d";
        if (!File.Exists(Application.persistentDataPath + "/AssetBundles/" + name + ".unity3d"))
        {
            strPath = Application.streamingAssetsPath + "/AssetBundles/" + name + ".unity3d";
        }
        LoadAssetBundle(strPath, delegate(AssetBundle ab)
        {
           
            if (ab != null)
            {
                m_AssetBundlesMap.Add(name, ab);
            }
            else
            {
                Debug.Log("在本地找不到ab包的路径：" + strPath);
            }
            if (m_LoadABCallback.ContainsKey(name))
            {
                var cls = m_LoadABCallback[name];
                for (int i = 0; i < cls.Count; i++)
                    cls[i](ab);
                m_LoadABCallback.Remove(name);
            }
        });
    }
    public void GetAssetBundle(CResInfo info, Action<AssetBundle> callback)
    {
        try
        {
            string strPath = strFilePath() + "/" + info.m_ResPath;
            LoadAssetBundle(strPath, callback);
        }
        catch (System.Exception ex)
        {
            CDebug.LogError("GetAssetBundle:" + ex.Message);
        }
    }

    /// <summary>
    /// Uses name as the cache key, while url keys m_ABMaps and the download queue; version is
    /// compared with the stored MD5 to decide between loading the local file and downloading a new
    /// one.
    /// </summary>
    void ForAssetBundle(string name, string url, string version, Action<AssetBundle> callback)
    {
        if (m_AssetBundlesMap.ContainsKey(name))
        {
            // A null cache entry is removed so that the bundle loads again.
            if (m_AssetBundlesMap[name] == null)
                m_AssetBundlesMap.Remove(name);
            else
            {
                callback(m_AssetBundlesMap[name]);
                return;
            }
        }
        // bFind ends up true only when the name is listed and its file exists on disk.
        bool bFind = m_ABMaps.ContainsKey(name);
        if (bFind)
        {
            bFind = File.Exists(m_ABMaps[name].m_ResPath);
        }

        if (bFind)
        {
            // A matching MD5 means the local file is current, so it is loaded without a download;
            // concurrent callers for the same URL share that load.
            if ((version.CompareTo(m_ABMaps[url].m_ResMD5)) == 0)
            {
                if(m_LoadQueueCallback.ContainsKey(url) )
                {
                    m_LoadQueueCallback[url].Add(callback);
                    return;
                }
               
                var lstCallback = new List<Action<AssetBundle>>();
                lstCallback.Add(callback);
                m_LoadQueueCallback.Add(url, lstCallback);
                LoadAssetBundle(m_ABMaps[url].m_ResPath, delegate (AssetBundle ab)
                {
                    if (!m_AssetBundlesMap.ContainsKey(name))
                    {
                        m_AssetBundlesMap.Add(name, ab);
                    }
                    var cblst = m_LoadQueueCallback[url];
                    int ncount = cblst.Count;
                    for (int i = 0; i < ncount; i++)
                    {
                        cblst[i](ab);
                    }
                    m_LoadQueueCallback.Remove(url);

                });
                return;
            }

            // The MD5 differs, so the stale file is deleted before a fresh download.
            bFind = File.Exists(m_ABMaps[url].m_ResPath);
            File.Delete(m_ABMaps[url].m_ResPath);
            if(!File.Exists(m_ABMaps[url].m_ResPath))
            {
                CDebug.Log("已删除旧资源："+ m_ABMaps[url].m_ResPath);
            }

            LoadAB(url, delegate (string path)
            {
                if (m_LoadQueueCallback.ContainsKey(url))
                {
                    m_LoadQueueCallback[url].Add(callback);
                    return;
                }
                var lstCallback = new List<Action<AssetBundle>>();
                lstCallback.Add(callback);
                m_LoadQueueCallback.Add(url, lstCallback);
                LoadAssetBundle(path, delegate (AssetBundle ab)
                {
                    // After the new download loads, the entry records the new MD5 and path and is
                    // persisted through CXMLInfoManager.
                    m_ABMaps[url].m_ResMD5 = version;
                    m_ABMaps[url].m_ResPath = path;
                    CXMLInfoManager.instance.UpdateABXMLInfo(m_ABMaps[url]);
                    if (m_LoadQueueCallback.ContainsKey(url))
                    {
                        if (!m_AssetBundlesMap.ContainsKey(name))
                        {
                            m_AssetBundlesMap.Add(name, ab);
                        }
                        var cblst = m_LoadQueueCallback[url];
                        int ncount = cblst.Count;
                        for (int i = 0; i < ncount; i++)
                        {
                            cblst[i](ab);
                        }
                        m_LoadQueueCallback.Remove(url);
                    }

                });
                return;
            });
            return;
        }
        // The resource is unlisted or its file is missing: download it, then register a new
        // CResInfo keyed by url.
        if (m_LoadQueueCallback.ContainsKey(url))
        {
            m_LoadQueueCallback[url].Add(callback);
            return;
        }
        var lstCallback2 = new List<Action<AssetBundle>>();
        lstCallback2.Add(callback);
        m_LoadQueueCallback.Add(url, lstCallback2);
        LoadAB(url, delegate (string path)
        {
            LoadAssetBundle(path, delegate (AssetBundle ab)
            {
                CResInfo info = new CResInfo();
                info.m_ResMD5 = version;
                info.m_ResURL = url;
                info.m_ResPath = path;
                if (m_ABMaps.ContainsKey(url))
                {
                    m_ABMaps[url] = info;
                }
                else
                {
                    m_ABMaps.Add(url, info);
                }

              
                // The bundle is cached under url here and also under name below.
                AddBundlesMap(url, ab);
                CXMLInfoManager.instance.UpdateABXMLInfo(info);
                CXMLInfoManager.instance.UpdateABXMLInfo(m_ABMaps[url]);
                if (m_LoadQueueCallback.ContainsKey(url))
                {
                    if (!m_AssetBundlesMap.ContainsKey(name))
                    {
                        m_AssetBundlesMap.Add(name, ab);
                    }
                    var cblst = m_LoadQueueCallback[url];
                    int ncount = cblst.Count;
                    for (int i = 0; i < ncount; i++)
                    {
                        cblst[i](ab);
                    }
                    m_LoadQueueCallback.Remove(url);
                }

            });
        });
    }

    /// <summary>
    /// Inserts the bundle or replaces the existing entry for the key.
    /// </summary>
    public void AddBundlesMap(string key, AssetBundle ab)
    {
        if (m_AssetBundlesMap.ContainsKey(key))
            m_AssetBundlesMap[key] = ab;
        else
            m_AssetBundlesMap.Add(key, ab);
    }



    /// <summary>
    /// Returns null when the bundle is not loaded; it never starts a load.
    /// </summary>
    public AssetBundle GetAssetBundle(string key)
    {
        if (m_AssetBundlesMap.ContainsKey(key))
            return m_AssetBundlesMap[key];
        return null;
    }
    /// <summary>
    /// Passing true to Unload also destroys objects already loaded from the bundle; the key is
    /// removed even when its bundle is null.
    /// </summary>
    public void UnLoadAB(string key, bool isunload = true)
    {
        Debug.Log("UnLoadAB:" + key + " " + m_AssetBundlesMap.ContainsKey(key));
        if (m_AssetBundlesMap.ContainsKey(key))
        {
            if (m_AssetBundlesMap[key] != null)
                m_AssetBundlesMap[key].Unload(isunload);
            m_AssetBundlesMap.Remove(key);
        }
    }
    public void UnLoadAB(bool isunload = true)
    {
        // result refers to the same dictionary, and each ElementAt call walks it from the start.
        var result = m_AssetBundlesMap;
        for (var i = 0; i < result.Count; i++)
        {
            var kv = result.ElementAt(i);
            if (kv.Value != null)
                kv.Value.Unload(isunload);
        }
        m_AssetBundlesMap.Clear();
    }
    //加载网络资源
    public void LoadAB(string url, Action<string> callback)
    {
        StartCoroutine(DownloadAB(url, callback));
    }
    //loadAB
    IEnumerator DownloadAB(string url, Action<string> callback)
    {
        string[] strArray = url.Split('/');
        string strFileName = strArray[strArray.Length - 1];
        string path = Application.persistentDataPath + "/AssetBundles/" + strFileName + ".unity3d";
        if (File.Exists(path))
        {
            Debug.Log("File:" + path);
            if (callback != null)
            {
                callback(path);
            }
            yield break;
        }

        string totalBytes = "";
        // A HEAD request reads Content-Length first; if the header is missing, TryParse leaves
        // m_CountByte at 0.
        using (UnityWebRequest webRequest = UnityWebRequest.Head(url))
        {
            yield return webRequest.SendWebRequest();
            totalBytes = webRequest.GetResponseHeader("Content-Length");
        }

        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            // The request is not awaited here but polled once per frame below so progress can be
            // updated.
            webRequest.SendWebRequest();
            float.TryParse(totalBytes, out m_CountByte);
            if (!m_DownLoadABInfo.ContainsKey(url))
            {
                ABCacheInfo info = new ABCacheInfo();
                m_DownLoadABInfo.Add(url, info);
            }
            m_DownLoadABInfo[url].m_CountByte = m_CountByte / 1024;
            m_nDownLoadCount++;
            while (!webRequest.isDone)
            {
                m_DownLoadABInfo[url].m_CurrDownLoadByte = webRequest.downloadedBytes / 1024f;
                yield return new WaitForEndOfFrame();
            }
            byte[] results = webRequest.downloadHandler.data;
            // On completion the progress is set to the total, so the panel shows 100%.
            m_DownLoadABInfo[url].m_CurrDownLoadByte = m_DownLoadABInfo[url].m_CountByte;
            m_nDownLoadOverCount++;
            // On a network or HTTP error nothing is written and the callback receives a null path.
            if (webRequest.isNetworkError || webRequest.isHttpError)
                path = null;
            else
                File.WriteAllBytes(path, results);
            if (callback != null)
            {
                callback(path);
            }
        }

    }
    /// <summary>
    /// Resets progress and counters; call this before a new batch so IsLoadOver compares fresh
    /// counts.
    /// </summary>
    public void InitDownLoadCount()
    {
        m_DownLoadABInfo.Clear();
        m_nDownLoadOverCount = 0;
        m_nDownLoadCount = 0;
        m_CountByte = 0;
        m_CurrDownLoadByte = 0;
    }

    /***************是否下载完成***********************/
    public bool IsLoadOver()
    {
        // Also returns true when no download has started, because both counts are 0.
        return m_nDownLoadOverCount == m_nDownLoadCount;
    }


    //加载assetbundle
    public void LoadAssetBundle(string path, Action<AssetBundle> useAb)
    {
        StartCoroutine(DownLoadAB(path, useAb));
    }
    IEnumerator DownLoadAB(string url, Action<AssetBundle> useAb)
    {
        //获取下载链接
        if (String.IsNullOrEmpty(url))
        {
            yield break;
        }
        UnityWebRequest request = UnityWebRequest.Get(url);
        //加载等待
        yield return request.SendWebRequest();
        // An HTTP error yields a null bundle for the caller.
        if (request.isHttpError)
        {
            //连接错误是不处理后面的资源加载
            request.Dispose();
            useAb(null);
            yield break;
        }
        //进度等待
        while (!request.isDone)
            yield return null;
        //利用下载器获取AssetBundle

        AssetBundle ab = AssetBundle.LoadFromMemory(request.downloadHandler.data);
        request.Dispose();

        // The request is disposed before the callback runs, so only the bundle is passed on.
        useAb(ab);
        yield break;

    }

    /// <summary>
    /// Unix time in seconds, or in milliseconds when bflag is false; Convert.ToInt64 rounds the
    /// fractional part to the nearest value.
    /// </summary>
    public static long GetTimeStamp(bool bflag = true)
    {
        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        long ret;
        if (bflag)
            ret = Convert.ToInt64(ts.TotalSeconds);
        else
            ret = Convert.ToInt64(ts.TotalMilliseconds);
        return ret;
    }
    /// <summary>
    /// Returns the last '/'-separated segment, so "a/b/c" gives "c"; an empty path gives "".
    /// </summary>
    string GetAppName(string path)
    {
        if (path.Length <= 0)
            return "";
        string[] array = path.Split('/');
        if (array.Length > 0)
            return array[array.Length - 1];
        return "";
    }

    string strFilePath()
    {
        return "file://" + Application.persistentDataPath;
    }



}
