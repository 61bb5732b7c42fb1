// Stand-in for UnityEngine.WWW (Unity engine): local paths and file:// URLs are read at once;
// http(s) goes through HttpClient on a background task (isDone flips when it ends, error is set on
// failure). jar:file:// (inside an Android package) is not on this host and gives an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient s_Http = new HttpClient();

        private volatile bool m_IsDone;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;
        private Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();

        public WWW(string url)
        {
            this.url = url;
            if (string.IsNullOrEmpty(url))
            {
                Fail("Empty URL");
            }
            else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Task.Run(() => Download(url));
            }
            else if (url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase))
            {
                Fail("Cannot read '" + url + "': jar URLs (Android package contents) are not available on this host");
            }
            else
            {
                ReadLocal(url);
            }
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return m_IsDone; }
        }

        /// <summary>Null on success, else a message.</summary>
        public string error
        {
            get { return m_IsDone ? m_Error : null; }
        }

        public byte[] bytes
        {
            get { return m_IsDone ? m_Bytes : new byte[0]; }
        }

        /// <summary>
        /// This stays 0 until the request is done, since bytes is empty until then; Unity's WWW
        /// reports the bytes received so far while a download runs.
        /// </summary>
        public int bytesDownloaded
        {
            get { return bytes.Length; }
        }

        public string text
        {
            get { return m_IsDone ? TextAsset.DecodeText(m_Bytes) : string.Empty; }
        }

        /// <summary>Response headers, keys in upper case.</summary>
        public Dictionary<string, string> responseHeaders
        {
            get { return m_IsDone ? m_ResponseHeaders : new Dictionary<string, string>(); }
        }

        public override bool keepWaiting
        {
            get { return !m_IsDone; }
        }

        public static string UnEscapeURL(string s)
        {
            return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        private void ReadLocal(string location)
        {
            string path = location;
            if (location.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                Uri uri;
                path = Uri.TryCreate(location, UriKind.Absolute, out uri) && uri.IsFile
                    ? uri.LocalPath
                    : Uri.UnescapeDataString(location.Substring("file://".Length));
            }
            try
            {
                m_Bytes = File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                Fail("Couldn't open file " + path + ": " + e.Message);
                return;
            }
            m_IsDone = true;
        }

        private async Task Download(string address)
        {
            try
            {
                using (HttpResponseMessage response = await s_Http.GetAsync(address).ConfigureAwait(false))
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
                    {
                        headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    }
                    foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
                    {
                        headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    }
                    m_ResponseHeaders = headers;
                    m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            m_IsDone = true;
        }

        private void Fail(string message)
        {
            m_Error = message;
            m_IsDone = true;
        }
    }
}
