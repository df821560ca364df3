// Stand-in for the engine (UnityEngine): WWW and WWWForm: real HTTP through .NET's HttpClient (GET, or POST of a form
// or bytes, with headers); file:// addresses read the file. A coroutine that yields a WWW resumes once it is done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWW : IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient(new HttpClientHandler
        {
            AllowAutoRedirect = true,
            AutomaticDecompression = System.Net.DecompressionMethods.All,
        });

        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
        string m_Charset;

        public string url { get; }

        public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, (Dictionary<string, string>)null) { }
        public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, ToDictionary(headers)) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Task.Run(() => Fetch(url, postData, headers));
        }

        static Dictionary<string, string> ToDictionary(Hashtable headers)
        {
            var d = new Dictionary<string, string>();
            if (headers != null) foreach (DictionaryEntry e in headers) d[e.Key.ToString()] = e.Value?.ToString();
            return d;
        }

        async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                {
                    string path = FilePath(url);
                    if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
                    else m_Error = "Couldn't open file " + path;
                    return;
                }
                using (var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url))
                {
                    string contentType = "application/x-www-form-urlencoded";
                    if (headers != null)
                        foreach (var h in headers)
                        {
                            if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                            else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    using (HttpResponseMessage response = await s_Http.SendAsync(request, m_Cancel.Token).ConfigureAwait(false))
                    {
                        var rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        rh["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        foreach (var h in response.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        foreach (var h in response.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        m_Charset = response.Content.Headers.ContentType?.CharSet;
                        m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        m_ResponseHeaders = rh;
                        if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException) when (m_Cancel.IsCancellationRequested)
            {
                m_Error = "Request aborted";
            }
            catch (Exception e)
            {
                m_Error = e.InnerException?.Message ?? e.Message;
            }
            finally
            {
                m_Done = true;
            }
        }

        // file:///C:/x, file:///tmp/x and file:////tmp/x all name a local path.
        static string FilePath(string url)
        {
            string path = Uri.UnescapeDataString(url.Substring(5).TrimStart('/'));
            if (Path.DirectorySeparatorChar == '/' || !(path.Length > 1 && path[1] == ':')) path = "/" + path;
            if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
            return path;
        }

        public bool isDone => m_Done;
        public float progress => m_Done ? 1f : 0f;
        public string error => m_Done ? m_Error : null;
        public byte[] bytes => m_Done ? m_Bytes : new byte[0];
        public int size => bytes.Length;
        public Dictionary<string, string> responseHeaders => m_Done ? m_ResponseHeaders : new Dictionary<string, string>();

        public string text
        {
            get
            {
                if (!m_Done) return "";
                Encoding enc = Encoding.UTF8;
                if (!string.IsNullOrEmpty(m_Charset))
                {
                    try { enc = Encoding.GetEncoding(m_Charset.Trim('"')); } catch (ArgumentException) { }
                }
                string s = enc.GetString(m_Bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public void Dispose()
        {
            if (!m_Done) m_Cancel.Cancel();
        }

        // There is no local bundle cache: the bundle is downloaded.
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
        /// <summary>
        /// The crc is ignored here, while Unity compares the downloaded content against a non-zero
        /// crc and reports an error when they differ.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url);

    }

    // Form fields for a POST: url-encoded, or multipart once binary data is added.
    public sealed class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mimeType)> m_Fields = new List<(string, byte[], string, string)>();
        bool m_Multipart;
        readonly string m_Boundary = "----form" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public void AddField(string fieldName, string value, Encoding e) => m_Fields.Add((fieldName, e.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents) => AddBinaryData(fieldName, contents, null, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => AddBinaryData(fieldName, contents, fileName, null);
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Multipart = true;
            m_Fields.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = m_Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded",
        };

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                if (!m_Multipart)
                {
                    for (int i = 0; i < m_Fields.Count; i++)
                    {
                        string pair = (i > 0 ? "&" : "") + Uri.EscapeDataString(m_Fields[i].name) + "="
                            + System.Web.HttpUtility.UrlEncode(m_Fields[i].data);
                        byte[] b = Encoding.ASCII.GetBytes(pair);
                        ms.Write(b, 0, b.Length);
                    }
                    return ms.ToArray();
                }
                foreach (var f in m_Fields)
                {
                    var head = new StringBuilder();
                    head.Append("--").Append(m_Boundary).Append("\r\n");
                    head.Append("Content-Disposition: form-data; name=\"").Append(f.name).Append('"');
                    if (f.fileName != null) head.Append("; filename=\"").Append(f.fileName).Append('"');
                    head.Append("\r\n");
                    head.Append("Content-Type: ").Append(f.mimeType ?? "text/plain; charset=\"utf-8\"").Append("\r\n\r\n");
                    byte[] hb = Encoding.UTF8.GetBytes(head.ToString());
                    ms.Write(hb, 0, hb.Length);
                    ms.Write(f.data, 0, f.data.Length);
                    ms.Write(new byte[] { 13, 10 }, 0, 2);
                }
                byte[] end = Encoding.ASCII.GetBytes("--" + m_Boundary + "--\r\n");
                ms.Write(end, 0, end.Length);
                return ms.ToArray();
            }
        }
    }
}
