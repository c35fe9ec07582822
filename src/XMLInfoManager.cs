using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.IO;
using System.Text;
using System.Globalization;
using UnityEngine.Networking;



public class XMLInfoManager : MonoBehaviour
{

    /// <summary>
    /// action receives the callback so it can call it after processing the nodes; nothing here
    /// invokes callback itself.
    /// </summary>
    public void LoadXML(string xmlpath, Action<XmlNodeList, Action> action, Action callback)
    {
        StartCoroutine(IeLoadcallback(xmlpath, action, callback));
    }

    private IEnumerator IeLoadcallback(string xmlname, Action<XmlNodeList, Action> action, Action callback = null)
    {
        string url = strFilePath() + "/" + xmlname + ".xml";
        WWW www = new WWW(url);

        yield return www;

        var xmlDoc = new XmlDocument();
        // A null resolver stops the parser from fetching external DTDs or entities that the file
        // references.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(www.text);
        www.Dispose();
        // LastChild is the root element when nothing follows it at top level. Its children, such
        // as each row element under the root, are what callers receive.
        XmlNodeList nodeList = xmlDoc.LastChild.ChildNodes;

        action(nodeList, callback);
    }

    public void LoadXML(string xmlpath, Action<XmlNodeList> action)
    {
        StartCoroutine(IeLoadxml(xmlpath, action));
    }
    public void LoadXML(string xmlpath, Action<XmlDocument> doc)
    {
        StartCoroutine(IeLoadxml(xmlpath, doc));
    }
    public void LoadXML(string xmlpath, Action<string> doc)
    {
        StartCoroutine(IeLoadstrxml(xmlpath, doc));
    }
    private IEnumerator IeLoadxml(string xmlname, Action<XmlNodeList> action)
    {
        string url = strFilePath() + "/" + xmlname + ".xml";

        using (var www = new WWW(url))
        {
            yield return www;
            var xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(www.text);
            XmlNodeList nodeList = xmlDoc.LastChild.ChildNodes;
            action(nodeList);
        }
    }
    private IEnumerator IeLoadxml(string xmlname, Action<XmlDocument> action)
    {
        string url = strFilePath() + "/" + xmlname + ".xml";
        UnityWebRequest req = UnityWebRequest.Get(url);
        // On an HTTP error the request is released and the coroutine ends without calling action,
        // so the caller never hears back.
        yield return req.SendWebRequest();
        if (req.isHttpError)
        {
            req.Dispose();
            yield break;
        }
        while (!req.isDone)
        {
            yield return null;
        }
        string resText = req.downloadHandler.text;
        req.Dispose();
        XmlDocument xmlDoc = new XmlDocument();
        XmlReader reader = XmlReader.Create(new StringReader(resText));
        xmlDoc.Load(reader);

        action(xmlDoc);
    }
    private IEnumerator IeLoadstrxml(string xmlname, Action<string> action)
    {
        string url = strFilePath() + "/" + xmlname + ".xml";
        using (var www = new WWW(url))
        {
            yield return www;
            action(www.text);
        }
    }

    /// <summary>
    /// group is passed through untouched so one handler can tell apart results from several loads,
    /// which may finish in any order. The file is read from a subfolder, as path/name.xml.
    /// </summary>
    private IEnumerator LoadGroupData(int group,string path, string name, Action<XmlNodeList,int> action)
    {
        string url = strFilePath() + "/" + path + "/" + name + ".xml";

        using (var www = new WWW(url))
        {
            yield return www;

            var xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(www.text);
            XmlNodeList nodeList = xmlDoc.LastChild.ChildNodes;
            action(nodeList,group);
        }
    }

    /// <summary>
    /// 创建XML文件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="action"></param>
    public void CreateXML(string path,string name, Action<XmlDocument> action)
    {
        // The action fills the empty document, which is saved only when no file exists. Otherwise
        // action never runs and the error is logged. The folder must already exist for Save to
        // succeed.
        string xmldoc = Application.persistentDataPath + "/" + path + "/" + name + ".xml";
        if (!File.Exists(xmldoc))
        {
            XmlDocument doc = new XmlDocument();
            action(doc);
            doc.Save(xmldoc);
        }
        else
        {
            CDebug.LogError("Create Failed!==>" + xmldoc);
        }
        
    }
    /// <summary>
    /// 创建XML文件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="action"></param>
    public void CreateXML(string path , Action<XmlDocument> action)
    {
        // Here path is relative to persistentDataPath and must include the extension.
        string xmldoc = Application.persistentDataPath + "/" + path;
        if (!File.Exists(xmldoc))
        {
            XmlDocument doc = new XmlDocument();
            action(doc);
            doc.Save(xmldoc);
        }
        else
        {
            CDebug.LogError("Create Failed!==>" + xmldoc);
        }

    }

    public void UpdateXML(string path, Action<XmlNodeList> action)
    {
        string xmldoc = Application.persistentDataPath + "/" + path + ".xml";

        if (File.Exists(xmldoc))
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // An exception from Load or from action escapes before Save, so the file on disk keeps
            // its old contents. Edits made through the listed nodes are saved because those nodes
            // still belong to doc.
            doc.Load(xmldoc);
            XmlNodeList nodeList = doc.LastChild.ChildNodes;
            action(nodeList);
            doc.Save(xmldoc);
        }
        else
        {
            Debug.Log("Update Failed!!");
        }
    }

    /// <summary>
    /// 修改XML文件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="action"></param>
    public void UpdateXML(string path, Action<XmlDocument> action)
    {
        string xmldoc = Application.persistentDataPath + "/" + path + ".xml";

        if (File.Exists(xmldoc))
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(xmldoc);
            action(doc);
            doc.Save(xmldoc);
        }
        else
        {
            Debug.Log("Update Failed!!");
        }
    }
    /// <summary>
    /// Example: "1.5,2,-3" gives (1.5, 2, -3), while "1,2" has two parts and gives Vector3.zero.
    /// The invariant culture makes the decimal separator a dot whatever the device locale, and a
    /// non-numeric part throws FormatException.
    /// </summary>
    public Vector3 StringToVector3(string _pos)
    {
        string[] spos = _pos.Split(',');

        if (spos.Length != 3)
            return Vector3.zero;

        return new Vector3(float.Parse(spos[0], CultureInfo.InvariantCulture), float.Parse(spos[1], CultureInfo.InvariantCulture), float.Parse(spos[2], CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Replaces the file's plain text with its encrypted Base64 form in place. Running it twice
    /// encrypts twice, and DecrtyptLoadXML removes only one layer.
    /// </summary>
    public static void EncrtyptSaveXML(string xmlpath, Action callback = null)
    {
        StreamReader sr = File.OpenText(xmlpath);
        string data = sr.ReadToEnd();
        sr.Close();
        StreamWriter st = File.CreateText(xmlpath);
        st.Write(Encrypt(data));
        st.Close();
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Returns null when the file is absent instead of throwing, and it does not write the
    /// decrypted text back to disk.
    /// </summary>
    public static string DecrtyptLoadXML(string xmlpath)
    {
        if (hasFile(xmlpath))
        {
            StreamReader sr = File.OpenText(xmlpath);
            string data = sr.ReadToEnd();
            sr.Close();

            return Decrypt(data);
        }
        return null;
    }

    static string Encrypt(string toE)       //加密函数返回加密后的字符串
    {
        // Rijndael accepts the UTF-8 bytes of this string only if they come to 16, 24 or 32 bytes.
        // PKCS7 pads the input up to whole 16-byte blocks, so 20 bytes of text become 32 bytes of
        // ciphertext, which is 44 Base64 characters.
        byte[] keyArray = Encoding.UTF8.GetBytes("PLACEHOLDER_KEY_0123456789ABCDEF");
        System.Security.Cryptography.RijndaelManaged rDel = new System.Security.Cryptography.RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
        rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

        System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateEncryptor();
        byte[] toEncryptArray = Encoding.UTF8.GetBytes(toE);
        byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return Convert.ToBase64String(resultArray, 0, resultArray.Length);

    }

    static string Decrypt(string toD)       ////解密    加密字符串解密   加密时候的key这里同样要相同，不然解密就会出现乱码或不能解密。  
    {
        byte[] keyArray = Encoding.UTF8.GetBytes("PLACEHOLDER_KEY_0123456789ABCDEF");
        System.Security.Cryptography.RijndaelManaged rDel = new System.Security.Cryptography.RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = System.Security.Cryptography.CipherMode.ECB;
        rDel.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

        System.Security.Cryptography.ICryptoTransform cTransform = rDel.CreateDecryptor();
        // Invalid Base64 throws FormatException, and a wrong key or corrupted data usually fails
        // the padding check with a CryptographicException. Neither is caught here.
        byte[] toDecryptArray = Convert.FromBase64String(toD);
        byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
        return Encoding.UTF8.GetString(resultArray);
    }

    public static bool hasFile(string fileName)
    {
        return File.Exists(fileName);
    }

    /// <summary>
    /// 初始化加载
    /// </summary>
    public void getXmlInfo()
    {
    }

    public string GetDataPath()
    {
        // On Android this returns the writable persistent folder. Elsewhere it points into the
        // Resources/Xml folder under dataPath.
        if (Application.platform == RuntimePlatform.Android)
        {
            return Application.persistentDataPath;
        }

        return Application.dataPath + "/Resources" + "/Xml";
    }

    public string strFilePath()
    {
        return "file://" + Application.persistentDataPath;
    }

    public delegate void LoadXmlCallBack_Delegate();
    public event LoadXmlCallBack_Delegate CallBack_Event;

    /// <summary>
    /// The null check skips raising the event when nobody has subscribed, which would otherwise
    /// throw NullReferenceException.
    /// </summary>
    public void HandleSendMovieInit()
    {
        if (CallBack_Event != null)
        {
            CallBack_Event();
        }
    }
}
