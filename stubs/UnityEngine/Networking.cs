// Stand-in for Unity's web requests (UnityEngine.Networking, WWW, WWWForm). Does the real work:
// http through HttpClient, file:// URLs and plain paths from disk. The transfer runs off the main
// thread; the scripts see it through the coroutine that polls it each frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<(string name, string value)> m_Fields = new List<(string, string)>();
        readonly List<(string name, byte[] data, string file, string mime)> m_Files = new List<(string, byte[], string, string)>();
        public void AddField(string fieldName, string value) => m_Fields.Add((fieldName, value));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) =>
            m_Files.Add((fieldName, contents, fileName ?? "file.dat", mimeType ?? "application/octet-stream"));

        // url-encoded fields; multipart once binary data was added
        internal (byte[] body, string contentType) Encode()
        {
            if (m_Files.Count == 0)
                return (Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => Uri.EscapeDataString(f.name) + "=" + Uri.EscapeDataString(f.value ?? "")))),
                    "application/x-www-form-urlencoded");
            string boundary = "----standin" + Guid.NewGuid().ToString("N");
            var ms = new MemoryStream();
            void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
            foreach (var f in m_Fields) W($"--{boundary}\r\nContent-Disposition: form-data; name=\"{f.name}\"\r\n\r\n{f.value}\r\n");
            foreach (var f in m_Files)
            {
                W($"--{boundary}\r\nContent-Disposition: form-data; name=\"{f.name}\"; filename=\"{f.file}\"\r\nContent-Type: {f.mime}\r\n\r\n");
                ms.Write(f.data, 0, f.data.Length);
                W("\r\n");
            }
            W($"--{boundary}--\r\n");
            return (ms.ToArray(), "multipart/form-data; boundary=" + boundary);
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest m_Request;
        public WWW(string url)
        {
            m_Request = Networking.UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }
        public override bool keepWaiting => !m_Request.isDone;
        public bool isDone => m_Request.isDone;
        public string error => m_Request.error;
        public string text => m_Request.downloadHandler.text;
        public byte[] bytes => m_Request.downloadHandler.data;
        public void Dispose() => m_Request.Dispose();
    }

    public enum AudioType { OGGVORBIS }
}

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        // UTF-8, a byte order mark dropped
        public string text => m_Data == null ? null : new StreamReader(new MemoryStream(m_Data), Encoding.UTF8, true).ReadToEnd();
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        // A placeholder texture with the PNG's width and height.
        public Texture2D texture
        {
            get
            {
                byte[] d = m_Data;
                // Only PNG data gives a texture: anything else, JPEG included, gives null here,
                // while Unity's texture handler also decodes JPEG.
                if (d == null || d.Length < 24 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return null;
                int Read(int at) => d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3];
                return new Texture2D(Read(16), Read(20));
            }
        }
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        // A placeholder clip named after the file it came from.
        public static AudioClip GetContent(UnityWebRequest www) =>
            www.downloadHandler?.data == null ? null : new AudioClip { name = Path.GetFileNameWithoutExtension(www.url) };
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        AssetBundle m_Bundle;
        readonly uint m_Crc;
        // A crc of 0 skips the check; any other value must equal the CRC-32 of the bytes.
        public DownloadHandlerAssetBundle(string url, uint crc) { m_Crc = crc; }
        public AssetBundle assetBundle => m_Bundle ?? (m_Data == null || m_Crc != 0 && m_Crc != Crc32(m_Data) ? null : m_Bundle = AssetBundle.LoadFromMemory(m_Data));

        static uint Crc32(byte[] data)
        {
            uint c = ~0u;
            foreach (byte b in data)
            {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320u & (0u - (c & 1)));
            }
            return ~c;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest m_Request;
        internal UnityWebRequestAsyncOperation(UnityWebRequest r) { m_Request = r; }
        public override bool isDone => m_Request.isDone;
        public UnityWebRequest webRequest => m_Request;
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbHEAD = "HEAD";
        static readonly HttpClient s_Client = new HttpClient();

        public string url;
        public string method;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        UnityWebRequestAsyncOperation m_Operation;
        volatile bool m_Done;
        long m_Downloaded, m_Length = -1;

        public UnityWebRequest() : this(null, kHttpVerbGET) { }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Post(string uri, WWWForm form)
        {
            var (body, type) = form.Encode();
            return new UnityWebRequest(uri, kHttpVerbPOST) { uploadHandler = new UploadHandlerRaw(body) { contentType = type }, downloadHandler = new DownloadHandlerBuffer() };
        }

        public bool isDone => m_Done;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public ulong downloadedBytes => (ulong)System.Threading.Interlocked.Read(ref m_Downloaded);
        public float downloadProgress => m_Done ? 1 : m_Length > 0 ? (float)downloadedBytes / m_Length : 0;

        public void SetRequestHeader(string name, string value) => m_RequestHeaders[name] = value;
        public string GetResponseHeader(string name) { lock (m_ResponseHeaders) return m_ResponseHeaders.TryGetValue(name, out var v) ? v : null; }

        // Requests sent during a frame start at its end, as the engine picks them up between frames.
        static readonly List<UnityWebRequest> s_Sent = new List<UnityWebRequest>();
        static UnityWebRequest()
        {
            StandIn.frameHooks += dt =>
            {
                foreach (var r in s_Sent) if (dt >= 0) Task.Run(r.Transfer);
                s_Sent.Clear();
            };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the same operation and queues nothing new, unlike Unity, which
            // throws an InvalidOperationException when a request is sent twice.
            if (m_Operation == null)
            {
                m_Operation = new UnityWebRequestAsyncOperation(this);
                s_Sent.Add(this);
            }
            return m_Operation;
        }
        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        async Task Transfer()
        {
            try
            {
                if (url != null && (url.StartsWith("http://") || url.StartsWith("https://"))) await TransferHttp();
                else TransferFile(url != null && url.StartsWith("file://") ? url.Substring(7) : url);
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = "Cannot connect to destination host: " + e.Message;
            }
            finally { m_Done = true; }
        }

        void TransferFile(string path)
        {
            if (!File.Exists(path)) { isNetworkError = true; error = "Cannot read file: " + path; return; }
            byte[] data = File.ReadAllBytes(path);
            lock (m_ResponseHeaders) m_ResponseHeaders["Content-Length"] = data.Length.ToString();
            m_Length = data.Length;
            if (method != kHttpVerbHEAD && downloadHandler != null) downloadHandler.m_Data = data;
            m_Downloaded = data.Length;
            responseCode = 200;
        }

        async Task TransferHttp()
        {
            var request = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler?.data != null)
            {
                request.Content = new ByteArrayContent(uploadHandler.data);
                if (uploadHandler.contentType != null) request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            foreach (var h in m_RequestHeaders)
            {
                if (request.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                if (request.Content != null) { request.Content.Headers.Remove(h.Key); request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
            }
            using (var response = await s_Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
            {
                lock (m_ResponseHeaders)
                    foreach (var h in response.Headers.Concat(response.Content.Headers)) m_ResponseHeaders[h.Key] = string.Join(",", h.Value);
                m_Length = response.Content.Headers.ContentLength ?? -1;
                var body = new MemoryStream();
                using (var stream = await response.Content.ReadAsStreamAsync())
                {
                    var buffer = new byte[16 * 1024];
                    int n;
                    while ((n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        body.Write(buffer, 0, n);
                        System.Threading.Interlocked.Add(ref m_Downloaded, n);
                    }
                }
                if (downloadHandler != null) downloadHandler.m_Data = body.ToArray();
                responseCode = (long)response.StatusCode;
                if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
            }
        }

        /// <summary>
        /// Dispose does nothing in this stub, so the handlers stay alive and a transfer already
        /// started keeps running; Unity's Dispose releases the request's resources and by default
        /// disposes its upload and download handlers too.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// The audio type is ignored here and nothing is decoded, whereas in Unity it selects how
        /// the downloaded clip is decoded.
        /// </summary>
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAudioClip() };
    }
}
