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

        // A new blank texture (the stand-in's textures hold no pixels). null before the end.
        public Texture2D texture
        {
            get
            {
                if (!m_Request.isDone)
                    return null;
                return new Texture2D(8, 8);
            }
        }

        public void Dispose()
        {
            m_Request.Dispose();
        }
    }
}
