/*
 * Stores named int, float and bool values in one XML file under persistentDataPath, each as a
 * child element of a Root element tagged with a Type attribute. The constructor builds the file
 * path, creates its folder, pads or trims the optional key to 32 characters and calls Read. Read
 * loads the file, or creates and saves an empty one. The Get and Set methods work only on the
 * in-memory document, so changes reach disk only when Sava is called. With a key, the whole file
 * is stored as Base64 AES text and decrypted on Read.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using UnityEngine;

public class XmlManager
{
    /// <summary>
    /// Full file path: persistentDataPath, then the relative path given to the constructor, then
    /// .xml.
    /// </summary>
    string Path;

    public XmlNode Root;

    XmlDocument Doc;

    /// <summary>
    /// Turned on by passing a key. Read and Sava check it to choose between plain and encrypted
    /// files.
    /// </summary>
    public bool Encryption = false;

    public string Key = "PLACEHOLDER_KEY";

    /// <summary>
    /// True only when Read created the file because it did not exist.
    /// </summary>
    bool isone = false;

    /// <param name="key">密钥</param>
    public XmlManager(string path,string key=null)
    {
        Path = Application.persistentDataPath + "/";
        Path = Path + path + ".xml";
        //获取文件名所在目录，确认文件夹是否存在。。创建文件夹和文件来存档
        int lastslash = Path.Length - 1;

        // Finds the last slash so the folder part can be split off. Example: path "save/slot1"
        // gives .../save/slot1.xml and the folder .../save/, which CreateDirectory makes along
        // with any missing parents.
        for (int i = Path.Length - 1; i >= 0; i--)
        {
            if (Path[i] == '/' || Path[i] == '\\')
            {
                lastslash = i;
                break;
            }
        }

        StringBuilder stringBuilder = new StringBuilder();

        for (int i = 0; i <= lastslash; i++)
        {
            stringBuilder.Append(Path[i]);
        }

        if (Directory.Exists(stringBuilder.ToString()) == false)
        {
            Directory.CreateDirectory(stringBuilder.ToString());
        }

        if (key != null)
        {
            Encryption = true;

            Key = key;
        }
        if (Encryption == true)
        {
            // Short keys are extended by appending their own characters from the start. Because a
            // also walks the added characters, the key cycles: "abc" becomes "abcabc…" up to 32
            // characters. An empty key throws on Key[0].
            if (Key.Length < 32)
            {

                int a = 0;

                while (Key.Length < 32)
                {

                    Key += Key[a];

                    a++;

                }

            }
            else if (Key.Length > 32)
            {

                // Longer keys keep only their first 32 characters.
                StringBuilder stringBuilder2 = new StringBuilder();

                for (int i = 0; i < 32; i++)
                {

                    stringBuilder2.Append(key[i]);

                }

                Key = stringBuilder2.ToString();

            }
        }

        // Read runs after the key is fixed because an existing encrypted file has to be decrypted
        // with that key.
        Read();
    }
    public void Read()
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        if (File.Exists(Path) == false)
        {
            // A missing file becomes a document holding only <Root Type="root"/>. It is written
            // immediately so the file exists, and isone marks this first run.
            XmlElement xmlElement = xmlDoc.CreateElement("Root");
            XmlAttribute type = xmlDoc.CreateAttribute("Type");
            type.Value = "root";

            xmlElement.SetAttributeNode(type);
            Root = xmlElement;

            xmlDoc.AppendChild(Root);

            Doc = xmlDoc;
            Sava();
            isone = true;
        }
        else
        {
            if (Encryption == true)
            {
                xmlDoc.LoadXml(Decrypt(File.ReadAllText(Path)));
            }
            else
            {
                xmlDoc.Load(Path);
            }
            
            // Root is null if the file's top element is not named Root.
            Root = xmlDoc.SelectSingleNode("Root");
        }

        Doc = xmlDoc;
    }

    #region 判断文件是否创建
    public bool IsCreate
    {
        get { return isone; }
    }
    #endregion

    #region 获取Int类型的节点
    /// <summary>
    /// Returns 0 when the node is missing, has no Type or holds another type, so a stored 0 cannot
    /// be told apart from an absent value. Text that is not an integer throws FormatException.
    /// </summary>
    public int GetInt(string name)
    {
        XmlNode xmlNode = GetNode(name);
        if (xmlNode == null)
        {
            return 0;
        }

        XmlAttribute type = xmlNode.Attributes["Type"];

        if (type == null)
        {
            return 0;
        }

        if (type.Value == "Int")
        {
            return int.Parse(xmlNode.InnerText);
        }

        return 0;
    }

    public void SetInt(string name, int value)
    {
        XmlNode xmlNode = GetNode(name);

        if (xmlNode == null)
        {
            // name becomes the element name, so it must be a valid XML name or CreateElement
            // throws.
            XmlElement elt = Doc.CreateElement(name);

            elt.InnerText = value.ToString();

            XmlAttribute type = Doc.CreateAttribute("Type");

            type.Value = "Int";

            elt.SetAttributeNode(type);

            Root.AppendChild(elt);
        }
        else
        {
            // Attributes[0] is the Type attribute on elements this class created. When the stored
            // type differs, the call leaves the value unchanged without notice.
            if (xmlNode.Attributes[0].Value == "Int")
            {
                xmlNode.InnerText = value.ToString();
            }
        }
    }

    #endregion

    public float GetFloat(string name)
    {
        XmlNode xmlNode = GetNode(name);
        if (xmlNode == null)
        {
            return 0f;
        }

        XmlAttribute type = xmlNode.Attributes["Type"];

        if (type == null)
        {
            return 0f;
        }

        if (type.Value == "Float")
        {
            return float.Parse(xmlNode.InnerText);
        }

        return 0f;
    }

    public void SetFloat(string name, float value)
    {
        XmlNode xmlNode = GetNode(name);

        if (xmlNode == null)
        {
            XmlElement elt = Doc.CreateElement(name);

            // F5 keeps five decimals, so 1.234567f is stored as "1.23457". Both this formatting
            // and float.Parse in GetFloat use the current culture.
            elt.InnerText = value.ToString("F5");

            XmlAttribute type = Doc.CreateAttribute("Type");

            type.Value = "Float";

            elt.SetAttributeNode(type);

            Root.AppendChild(elt);
        }
        else
        {
            if (xmlNode.Attributes[0].Value == "Float")
            {
                xmlNode.InnerText = value.ToString("F5");
            }
        }
    }

    public bool GetBool(string name)
    {
        XmlNode xmlNode = GetNode(name);
        if (xmlNode == null)
        {
            return false;
        }

        XmlAttribute type = xmlNode.Attributes["Type"];

        if (type == null)
        {
            return false;
        }

        // bool.ToString writes "True" or "False", which bool.Parse reads back. A type other than
        // Bool returns false without parsing.
        return type.Value == "Bool" && bool.Parse(xmlNode.InnerText);
    }

    public void SetBool(string name, bool value)
    {
        XmlNode xmlNode = GetNode(name);

        if (xmlNode == null)
        {
            XmlElement elt = Doc.CreateElement(name);

            elt.InnerText = value.ToString();

            XmlAttribute type = Doc.CreateAttribute("Type");

            type.Value = "Bool";

            elt.SetAttributeNode(type);

            Root.AppendChild(elt);
        }
        else
        {
            if (xmlNode.Attributes[0].Value == "Bool")
            {
                xmlNode.InnerText = value.ToString();
            }
        }
    }

    #region 判断节点是否存在

    public bool Exists(string name)
    {
        // name is an XPath expression relative to Root, so "a/b" looks for nested elements and an
        // invalid expression throws.
        if (Root.SelectNodes(name).Count <= 0)
        {
            return false;
        }

        return true;
    }

    #endregion

    #region 获取节点
    public XmlNode GetNode(string name)
    {
        XmlNodeList celist = Root.SelectNodes(name);
        if (celist.Count <= 0)
        {
            return null;
        }

        // When several elements match, only the first in document order is used.
        return celist[0];
    }
    #endregion

    #region 保存数据
    public void Sava()
    {
        if (Encryption == true)
        {
            // The indented XML text is encrypted and written as Base64, replacing the file.
            // Without a key, Doc is written as plain XML.
            string text = ConvertXmlToString(Doc);
            File.WriteAllText(Path, Encrypt(text));
        }
        else
        {
            Doc.Save(Path);
        }
    }

    #endregion
    public override string ToString()
    {
        return "XmlManage:" + Path + Root.ToString() + ":" + ConvertXmlToString(Doc);
    }

    public void Delate()
    {
        // Only the file is removed. Doc stays in memory, so a later Sava writes it back.
        if (File.Exists(Path))
        {
            File.Delete(Path);
        }
    }

    //数据加密
    private string Encrypt(string toE)
    {
        byte[] keyArray = Encoding.UTF8.GetBytes(Key);
        // The key is 32 characters, which is more than 32 bytes when it holds non-ASCII text.
        Array.Resize(ref keyArray, 32);

        // Keeping the first 32 bytes gives a 256-bit key. ECB mode and PKCS7 padding must match
        // Decrypt for the text to come back.
        RijndaelManaged rijndaelManaged = new RijndaelManaged
        {
            Key = keyArray,
            Mode = CipherMode.ECB,
            Padding = PaddingMode.PKCS7
        };

        ICryptoTransform cryptoTransform = rijndaelManaged.CreateEncryptor();

        byte[] toEncryptArray = Encoding.UTF8.GetBytes(toE);

        byte[] resultArray = cryptoTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);

        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }

    //数据解密
    private  string Decrypt(string toD)
    {
        byte[] keyArray = Encoding.UTF8.GetBytes(Key);
        // The key is 32 characters, which is more than 32 bytes when it holds non-ASCII text.
        Array.Resize(ref keyArray, 32);

        RijndaelManaged rijndaelManaged = new RijndaelManaged
        {
            Key = keyArray,
            Mode = CipherMode.ECB,
            Padding = PaddingMode.PKCS7
        };

        ICryptoTransform cryptoTransform = rijndaelManaged.CreateDecryptor();

        byte[] toEncryptArray = null;
        byte[] resultArray = null;

        // Bad Base64 and a wrong key both surface as one generic exception, and the original
        // exception is discarded. When thrown from Read, it escapes the constructor.
        try
        {
            toEncryptArray = Convert.FromBase64String(toD);
            resultArray = cryptoTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        }
        catch (Exception)
        {
            throw new Exception("解密失败核对密码");
        }

        return Encoding.UTF8.GetString(resultArray);

    }

    /// <summary>
    /// xml格式数据 转换为string 
    /// </summary>
    /// <param name="xmlDoc"></param>
    /// <returns></returns>
    public string ConvertXmlToString(XmlDocument xmlDoc)
    {
        Stream stream = new MemoryStream();
        XmlTextWriter xmlWriter = new XmlTextWriter(stream, null);
        xmlWriter.Formatting = Formatting.Indented;
        xmlDoc.Save(xmlWriter);
        StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8);
        // Writing left the stream at its end, so it is rewound to 0 to let the reader see the XML
        // just written.
        stream.Position = 0;
        string xmlString = sr.ReadToEnd();
        sr.Close();
        stream.Close();
        return xmlString;
    }
}
