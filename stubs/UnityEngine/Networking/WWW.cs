// Stand-in for Unity's WWW and WWWForm (namespace UnityEngine): WWW wraps a UnityWebRequest GET, as Unity's does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
        }

        // Text fields only, so the body is application/x-www-form-urlencoded (UTF-8), as Unity sends it.
        internal HttpContent CreateContent() => new FormUrlEncodedContent(m_Fields);
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest m_Request;
        private AssetBundle m_AssetBundle;
        private bool m_AssetBundleBuilt;

        public WWW(string url)
        {
            m_Request = UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }

        // No bundle cache is kept: every call downloads (what Unity does on a cache miss).
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public override bool keepWaiting => !m_Request.isDone;

        public bool isDone => m_Request.isDone;

        // 0..1 by the response's Content-Length as the bytes arrive; 0 while the length is unknown.
        public float progress
        {
            get
            {
                if (m_Request.isDone)
                    return 1f;
                long length = m_Request.ContentLength;
                return length > 0 ? Math.Min(1f, (float)m_Request.DownloadedBytes / length) : 0f;
            }
        }

        public int bytesDownloaded => (int)m_Request.DownloadedBytes;

        // null while running and on success; "404 Not Found" for an HTTP error; the network error otherwise.
        public string error
        {
            get
            {
                if (!m_Request.isDone)
                    return null;
                if (m_Request.isNetworkError)
                    return m_Request.error;
                if (m_Request.ResponseCode >= 400)
                    return m_Request.ResponseCode + " " + m_Request.ReasonPhrase;
                return null;
            }
        }

        // The downloaded zip opened as a bundle, built once; null before the end, after an error or
        // when the data is not a bundle.
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_AssetBundleBuilt && m_Request.isDone && error == null)
                {
                    m_AssetBundleBuilt = true;
                    try
                    {
                        m_AssetBundle = AssetBundle.LoadFromZip(m_Request.downloadHandler.data);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("The AssetBundle '" + m_Request.Url + "' can't be loaded: " + e.Message);
                    }
                }
                return m_AssetBundle;
            }
        }

        // A new blank texture of the downloaded picture's size (read from a PNG or JPEG header); an
        // 8 x 8 one, as Unity's question mark, when the data is no such picture. null before the end.
        public Texture2D texture
        {
            get
            {
                if (!m_Request.isDone)
                    return null;
                byte[] data = m_Request.downloadHandler.data;
                if (!TryReadPngSize(data, out int width, out int height) && !TryReadJpegSize(data, out width, out height))
                    width = height = 8;
                return new Texture2D(width, height);
            }
        }

        public void Dispose()
        {
            m_Request.Dispose();
        }

        private static bool TryReadPngSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            // Signature 89 'P' 'N' 'G', then the IHDR chunk: width and height big-endian at 16 and 20.
            if (d.Length < 24 || d[0] != 0x89 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G')
                return false;
            width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
            height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
            return width > 0 && height > 0;
        }

        private static bool TryReadJpegSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
                return false;
            // Walks the segments to a start-of-frame marker (C0..CF except C4, C8, CC): height, then width.
            int i = 2;
            while (i + 9 < d.Length && d[i] == 0xFF)
            {
                byte marker = d[i + 1];
                int length = (d[i + 2] << 8) | d[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = (d[i + 5] << 8) | d[i + 6];
                    width = (d[i + 7] << 8) | d[i + 8];
                    return width > 0 && height > 0;
                }
                i += 2 + length;
            }
            return false;
        }
    }
}
