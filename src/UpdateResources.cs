/*
 * Updates asset bundles from a plain text version list of name,version lines. Start loads the
 * local list from streaming assets, then the server list, and CompareVersion collects the names
 * that are new or have a different version. DownLoadRes then downloads those files one at a time,
 * overwriting each under the local AssetBundles folder. It rewrites the local list from the server
 * list only after the queue is empty and updates were needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class UpdateResources : MonoBehaviour {

    //版本控制文件
    public static readonly string VERSION_FILE = "version.txt";
    //本地资源文件路径
    public static readonly string LOCAL_RES_PATH = Application.streamingAssetsPath + "/AssetBundles/";
    //服务器资源下载路径
    public string SERVER_RES_URL = "";
    //本地版本号文件路径
    public static readonly string LOCAL_VERSION_PATH = Application.streamingAssetsPath + "/";
    //本地版本号集合
    private Dictionary<string, string> localVersion;
    //服务器版本号集合
    private Dictionary<string, string> serverVersion;
    //需要下载的文件
    private List<string> needDownLoadRes;

    //是否需要更新
    private bool IsUpdate;

    private void Awake()
    {
        localVersion = new Dictionary<string, string>();
        serverVersion = new Dictionary<string, string>();
        needDownLoadRes = new List<string>();
        IsUpdate = false;
    }

    private void Start()
    {
        //先获取本地版本号记录
        StartCoroutine(DownLoadFile(LOCAL_VERSION_PATH + VERSION_FILE, (UnityWebRequest localversion) =>
        {
            //记录本地文件版本号
            StoreVersionFile(localversion.downloadHandler.text, localVersion);
            //然后在获取服务器版本号记录
            StartCoroutine(DownLoadFile(SERVER_RES_URL + VERSION_FILE, (UnityWebRequest serverversion) =>
            {
                Debug.Log(SERVER_RES_URL + VERSION_FILE);
                //记录服务器文件版本号
                StoreVersionFile(serverversion.downloadHandler.text, serverVersion);
                //然后比较版本号记录，找出需要下载的文件，并下载
                CompareVersion();
                //下载文件
                DownLoadRes();
            }));

        }));
     }

    /// <summary>
    /// Called only after a request finishes without error; a failed request throws inside its
    /// coroutine instead, so the chain that would follow it stops.
    /// </summary>
    public delegate void HandleFinishDownload(UnityWebRequest request);
    /// <summary>
    /// 下载资源文件
    /// </summary>
    /// <param name="url"></param>
    /// <param name="handle"></param>
    /// <returns></returns>
    private IEnumerator DownLoadFile(string url, HandleFinishDownload handle)
    {
        //初始化
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            //发送请求并等待
            yield return request.SendWebRequest();
            //本身是否出错
            if (request.error != null)
            {

                throw new Exception("UnityWebRequest download had an error: " + request.error);
            }
            //判断是否完成
            if (request.isDone)
            {
                //完成回调
                handle(request);
            }
        }
    }

    private void StoreVersionFile(string content, Dictionary<string, string> version)
    {
        if (content == null || content.Length == 0)
        {
            return;
        }

        // Each line must split into exactly two parts on commas: "a.ab,3" maps a.ab to "3", while
        // blank lines or "a,b,c" are skipped. Dictionary.Add throws if a name appears twice.
        string[] lines = content.Split('\n');
        foreach (string line in lines)
        {
            string[] info = line.Split(',');
            //判断格式是否正确
            if (info != null && info.Length == 2)
            {
                //记录数据
                version.Add(info[0], info[1]);
            }
        }
    }
    //比对文件是否需要下载
    private void CompareVersion()
    {
        // Missing names and names whose version text is not equal are queued. Files present only
        // locally are kept as they are.
        foreach (KeyValuePair<string, string> pair in serverVersion)
        {
            //记录集中不存在该文件，表明是新的，需要下载
            if (!localVersion.ContainsKey(pair.Key))
            {
                needDownLoadRes.Add(pair.Key);
                continue;
            }
            string version;
            //获取本地版本号
            localVersion.TryGetValue(pair.Key, out version);

            if (version.Equals(pair.Value))
            {
                continue;
            }
            //需要重新下载
            needDownLoadRes.Add(pair.Key);
        }
        //判断是否需要下载
        IsUpdate = needDownLoadRes.Count > 0;
    }
    //更新本地版本文件
    private void UpdateLocalVersion()
    {
        //不需要更新退出
        if (!IsUpdate)
        {
            return;
        }

        StringBuilder sb = new StringBuilder();
        //拼接数据
        foreach (KeyValuePair<string, string> pair in serverVersion)
        {
            sb.Append(pair.Key).Append(",").Append(pair.Value).Append("\n");
        }
        //获取文件流
        Stream sw = new FileStream(LOCAL_VERSION_PATH + VERSION_FILE, FileMode.Create);
        //格式化编码
        Byte[] info = Encoding.UTF8.GetBytes(sb.ToString());
        //写数据
        sw.Write(info, 0, info.Length);
        //结束用f流
        sw.Flush();
        sw.Close();
    }
    //下载文件
    private void DownLoadRes()
    {
        // The queue is drained recursively, one request at a time, and each finished download
        // starts the next one. The version file is rewritten only when the queue becomes empty, so
        // an interrupted run leaves the old versions in place.
        if (needDownLoadRes.Count == 0)
        {
            UpdateLocalVersion();
            return;
        }

        string fileName = needDownLoadRes[0];
        needDownLoadRes.RemoveAt(0);
        StartCoroutine(DownLoadFile(SERVER_RES_URL + fileName, (request) =>
        {
            //替换本地的储存的文件资源
            ReplaceLocalResources(fileName, request.downloadHandler.data);
            //DownLoadRes:回调实现继续加载
            DownLoadRes();
        }));
    }

    //从服务器下载最新的资源文件覆盖本地资源
    private void ReplaceLocalResources(string filename, byte[] data)
    {
        // A file name that resolves outside the resource folder is logged and skipped, while the
        // queue still moves on to the next file.
        if (!IsInsideFolder(LOCAL_RES_PATH, LOCAL_RES_PATH + filename))
        {
            Debug.Log("ReplaceLocalResources path outside resource folder: " + filename);
            return;
        }
        //获取文件流
        Stream sw = new FileStream(LOCAL_RES_PATH + filename, FileMode.Create);
        //写二进制数据
        sw.Write(data, 0, data.Length);
        //结束用f流
        sw.Flush();
        sw.Close();
    }

    private static bool IsInsideFolder(string baseDir, string path)
    {
        // Both paths are made absolute and the base gets one trailing separator, so a sibling
        // folder whose name starts with the same text does not count as inside.
        string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string full = Path.GetFullPath(path);
        return full.StartsWith(root, StringComparison.Ordinal);
    }


}
