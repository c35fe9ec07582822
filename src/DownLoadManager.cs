/*
 * Wraps UnityWebRequest calls in coroutines on a scene MonoBehaviour. Each public method starts
 * one coroutine, which builds the request and adds a "token" header when the token is non-empty.
 * The coroutine then waits for completion and hands the callback parsed JsonData, raw text, a
 * Sprite, an AudioClip or an AssetBundle, or null on failure. The form-based Post coroutines raise
 * OnBeginDownload before sending and OnDownLoaded after completion. The GET, raw-body and media
 * downloads raise neither. Callbacks run on the main thread when the coroutine resumes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using LitJson;
using System.Collections.Generic;
using System;
using XLua;

/// <summary>
/// Http Mnage.
/// Http管理类
/// </summary>
public class DownLoadManager : MonoBehaviour
{

    private static DownLoadManager instance = null;
    /// <summary>
    /// Found with FindObjectOfType on first access and then cached. It returns null while no
    /// DownLoadManager exists in the scene. A destroyed instance compares equal to null, so a
    /// replacement is searched for.
    /// </summary>
    public static DownLoadManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType<DownLoadManager>();
            }

            return instance;
        }
    }

    private event Action OnBeginDownloadHandler;
    public event Action OnBeginDownload
    {
        add
        {
            // Removing before adding keeps each handler subscribed once, so adding the same
            // delegate twice still invokes it a single time per download.
            OnBeginDownloadHandler -= value;
            OnBeginDownloadHandler += value;
        }
        remove
        {
            OnBeginDownloadHandler -= value;
        }
    }

    private event Action OnDownLoadedHandler;
    public event Action OnDownLoaded
    {
        add
        {
            OnDownLoadedHandler -= value;
            OnDownLoadedHandler += value;
        }
        remove
        {
            OnDownLoadedHandler -= value;
        }
    }

    #region 设备ID
    string m_DeviceUniqueIdentifier = "";
    public string DeviceUniqueIdentifier
    {
        get 
        {
            // An empty string marks the ID as not yet read, and the SystemInfo value is cached on
            // first access.
            if (m_DeviceUniqueIdentifier.Length <= 0)
            {
                m_DeviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
            }

            return m_DeviceUniqueIdentifier; 
        }
    }
    #endregion

    #region Http请求
    /// <summary>
    /// HTTP Post
    /// </summary>
    /// <param name="url">请求URL</param>
    /// <param name="keys">键值对</param>
    /// <param name="token">设备TokenID</param>
    /// <param name="act">回调函数</param>
    public void HttpPost(string url, Dictionary<string, string> keys, string token, Action<JsonData> act)
    {
        // act receives the parsed response, or null when the request failed.
        StartCoroutine(Post(url, keys, token, (JsonData data) =>
        {
            var code = data != null && data.ContainsKey("code") ? data["code"] : null;
            if (code != null)
            {
                int ctype = int.Parse(code.ToString());
            }
            act(data);
        }));
    }

    /// <summary>
    /// Sends data as a raw UTF-8 JSON body and passes the response text to act without parsing it.
    /// </summary>
    public void HttpPost(string url, string data, string token, Action<string> act)
    {
        StartCoroutine(Post(url, data, token, act));
    }

    /// <summary>
    /// Passes the response as a plain string rather than JsonData, so the caller parses it.
    /// </summary>
    public void LuaHttpGet(string url, string token, Action<string> act)
    {
        StartCoroutine(LuaGet(url, token, act));
    }
    /// <summary>
    /// HTTP POST
    /// </summary>
    /// <param name="url">URL</param>
    /// <param name="key">KEY</param>
    /// <param name="value">KEY对应Value值</param>
    /// <param name="token">token</param>
    /// <param name="act">回调函数</param>
    public void HttpPost(string url, string key, byte[] value, string token, System.Action<JsonData> act)
    {
        StartCoroutine(Post(url, key, value, token, act));
    }

    /// <summary>
    /// HTTP GET
    /// </summary>
    /// <param name="url">链接</param>
    /// <param name="token">TOken</param>
    /// <param name="act">回调函数</param>
    public void HttpGet(string url, string token, Action<JsonData> act)
    {
        StartCoroutine(Get(url, token, act));
    }

    public void LoadImage(string url, System.Action<Sprite> useImag)
    {
        StartCoroutine(DownLoadImage(url, useImag));
    }

    public void LoadAudioClip(string url, Action<AudioClip> act)
    {
        StartCoroutine(DownLoadAudio(url, act));
    }

    public void LoadAssetBuddlle(string url, System.Action<AssetBundle> useAB) {
        StartCoroutine(DownLoadAB(url, useAB));
    }

    /// <summary>
    /// token must be non-null, and an empty string sends no header. Each dictionary entry becomes
    /// one form field, and a null keys throws before the request is made.
    /// </summary>
    IEnumerator Post(string url, Dictionary<string, string> keys, string token, System.Action<JsonData> ToJson)
    {
        WWWForm wf = new WWWForm();
        foreach(KeyValuePair<string, string> dic in keys)
        {
            wf.AddField(dic.Key, dic.Value);
        }
        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, wf))
        {
            // The begin event fires before sending and the end event fires after completion, on
            // success and failure alike.
            OnBeginDownloadHandler?.Invoke();
            if (token.Length > 0)
            {
                webRequest.SetRequestHeader("token", token);
            }

            yield return webRequest.SendWebRequest();
            OnDownLoadedHandler?.Invoke();

            // A network failure or an HTTP error status gives the callback null. Any other body
            // goes to JsonMapper.ToObject, which throws on text that is not JSON, and in that case
            // the callback is not reached.
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                CDebug.Log("Error: " + webRequest.error);
                ToJson(null);
            }
            else
            {
                string text = webRequest.downloadHandler.text;
                CDebug.Log(text);

                JsonData data = JsonMapper.ToObject(text);
                ToJson(data);
            }
        }
    }

    IEnumerator Post(string url, string key, byte[] value, string token,Action<JsonData> ToJson)
    {
        // Follows the same flow as the dictionary overload, but the form carries one binary field.
        WWWForm wf = new WWWForm();
        wf.AddBinaryData(key, value);
        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, wf))
        {
            OnBeginDownloadHandler?.Invoke();
            if (token.Length > 0)
            {
                webRequest.SetRequestHeader("token", token);
            }
            
            yield return webRequest.SendWebRequest();
            OnDownLoadedHandler?.Invoke();

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                CDebug.Log("Error: " + webRequest.error);
                ToJson(null);
            }
            else
            {
                string text = webRequest.downloadHandler.text;
                CDebug.Log(text);

                JsonData data = JsonMapper.ToObject(text);
                ToJson(data);
            }
        }
    }

    /// <summary>
    /// Checking error != null covers both network failures and HTTP error statuses. Content-Type is
    /// set only alongside a token.
    /// </summary>
    IEnumerator Get(string url, string token, Action<JsonData> ToJson)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            if (token.Length > 0)
            {
                webRequest.SetRequestHeader("token", token);
                webRequest.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
            }
            yield return webRequest.SendWebRequest();
            if (webRequest.error != null)
            {
                Debug.Log(webRequest.error);
                ToJson(null);
            }
            else
            {
                string text = webRequest.downloadHandler.text;
                CDebug.Log(text);
                JsonData data = JsonMapper.ToObject(text);
                ToJson(data);
            }
        }
    }

    IEnumerator LuaGet(string url, string token, Action<string> callback)
    {
        // Built by hand with a DownloadHandlerBuffer so the body text can be read, and disposed
        // explicitly after the callback instead of by a using block.
        UnityWebRequest request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
        if (token.Length > 0)
        {
            request.SetRequestHeader("token", token);
            request.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
        }

        yield return request.Send();

        if (request.isNetworkError || request.isHttpError)
        {
            CDebug.Log("Error: " + request.error);
            callback(null);
        }
        else
        {
            string text = request.downloadHandler.text;
            CDebug.Log(text);
            callback(text);
        }
        request.Dispose();
    }

    /// <summary>
    /// Posts a form whose single "keywords" field carries the url itself.
    /// </summary>
    IEnumerator Post(string url, string token, System.Action<JsonData> ToJson)
    {
        WWWForm wf = new WWWForm();
        wf.AddField("keywords", url);
        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, wf))
        {
            OnBeginDownloadHandler?.Invoke();
            if (token.Length > 0)
            {
                webRequest.SetRequestHeader("token", token);
            }

            yield return webRequest.SendWebRequest();
            OnDownLoadedHandler?.Invoke();

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                CDebug.Log("Error: " + webRequest.error);
                ToJson(null);
            }
            else
            {
                string text = webRequest.downloadHandler.text;
                CDebug.Log(text);

                JsonData data = JsonMapper.ToObject(text);

                ToJson(data);
            }
        }
    }

    /// <summary>
    /// Sends a caller-built form unchanged and otherwise matches the other form-based Post
    /// coroutines.
    /// </summary>
    IEnumerator Post(string url, WWWForm form, string token, System.Action<JsonData> ToJson)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Post(url, form))
        {
            OnBeginDownloadHandler?.Invoke();
            if (token.Length > 0)
            {
                webRequest.SetRequestHeader("token", token);
            }

            yield return webRequest.SendWebRequest();
            OnDownLoadedHandler?.Invoke();

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                CDebug.Log("Error: " + webRequest.error);
                ToJson(null);
            }
            else
            {
                string text = webRequest.downloadHandler.text;
                CDebug.Log(text);

                JsonData data = JsonMapper.ToObject(text);
                ToJson(data);
            }
        }
    }

    IEnumerator Post(string url, string jsdata, string token, System.Action<string> ToJson)
    {
        // The body is jsdata encoded as UTF-8 and sent as JSON. The response text goes to the
        // callback unparsed, or null on failure.
        UnityWebRequest request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST);
        request.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(jsdata));
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
        if (token.Length > 0)
        {
            request.SetRequestHeader("token", token);
            request.SetRequestHeader("Content-Type", "application/json;charset=utf-8");
        }

        yield return request.Send();

        if (request.isNetworkError || request.isHttpError)
        {
            CDebug.Log("Error: " + request.error);
            ToJson(null);
        }
        else
        {
            string text = request.downloadHandler.text;
            CDebug.Log(text);
             
            ToJson(text);
        }
        request.Dispose();

    }
    #endregion

    #region Image 方式一下载方式
    IEnumerator DownLoadImage(string url, System.Action<Sprite> useSprite)
    {
        // An empty or null url ends the coroutine without calling useSprite, so the caller gets no
        // callback.
        if(string.IsNullOrEmpty(url))
        {
            yield break;
        }

        // A first request with no download handler is polled each frame only to see whether the
        // URL responds. On error it is disposed and useSprite gets null.
        UnityWebRequest www = new UnityWebRequest(url);
        www.SendWebRequest();
        while (!www.isDone)
        {
            yield return null;
        }
        if (!www.isDone || !string.IsNullOrEmpty(www.error))
        {
            CDebug.LogError("Load Failed");
            www.Dispose();
            useSprite(null);
        }
        else
        {
            // The second request fetches the texture, which is also set as mainTexture of this
            // GameObject's Renderer, so a Renderer must be present on it.
            using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
            {
                yield return request.SendWebRequest();

                Texture2D tex2d = (request.downloadHandler as DownloadHandlerTexture).texture;
                gameObject.GetComponent<Renderer>().material.mainTexture = tex2d;
                // The sprite covers the whole texture with a centred pivot at 100 pixels per unit,
                // so a 200×100 image becomes a 2×1 unit sprite.
                Rect aRect = new Rect(0f, 0f, tex2d.width, tex2d.height);

                Sprite sp = Sprite.Create(tex2d,
                    aRect,


                    new Vector2(0.5f, 0.5f),
                100f
                );

                www.Dispose();

                CDebug.Log("下载------>>>" + sp.name + ",完成");

                useSprite(sp);
            }
        }
    }

    IEnumerator DownLoadAudio(string url, Action<AudioClip> useClip)
    {
        // An empty url ends without a callback. The clip is decoded as Ogg Vorbis, and null is
        // passed on a network or HTTP error.
        if (string.IsNullOrEmpty(url))
        {
            yield break;
        }

        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.OGGVORBIS))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                useClip(null);
            }
            else
            {
                AudioClip sound = DownloadHandlerAudioClip.GetContent(www);
                useClip(sound);
            }

            www.Dispose();
        }
    }
    #endregion

    #region 下载ab包
    IEnumerator DownLoadAB(string url, System.Action<AssetBundle> useAb) { 
        if(string.IsNullOrEmpty(url))
        {
            yield break;
        }

        UnityWebRequest www = new UnityWebRequest(url);
        // A CRC of 0 skips Unity's CRC check on the downloaded bundle.
        DownloadHandlerAssetBundle handler = new DownloadHandlerAssetBundle(www.url, 0);
        www.downloadHandler = handler;
        yield return www.SendWebRequest();
        // error is non-null for network and HTTP failures, and useAb then receives null.
        if (www.error != null)
        {
            Debug.Log(www.error);
            useAb(null);
        }
        else
        {
            AssetBundle resource = handler.assetBundle;
            useAb(resource);
        }
        www.Dispose();
    }
    #endregion
}
