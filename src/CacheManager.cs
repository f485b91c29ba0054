using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads pictures by url (friend photos) and keeps each one, so a photo seen again is not
/// downloaded again while the game runs.
/// </summary>
public class CacheManager
{
    private static CacheManager instance;

    private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

    public static CacheManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CacheManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Run by the caller's StartCoroutine. The callback gets the picture; on a download error it
    /// is not called and nothing is kept, so a later call tries again.
    /// </summary>
    public IEnumerator LoadTexture2D(string url, Action<Texture2D> callback)
    {
        Texture2D texture2D;

        if (!textures.TryGetValue(url, out texture2D))
        {
            using (WWW www = new WWW(url))
            {
                while (!www.isDone)
                {
                    yield return null;
                }

                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log("Error download texture " + url + ": " + www.error);
                    yield break;
                }

                texture2D = www.texture;
            }

            textures[url] = texture2D;
        }

        if (callback != null)
        {
            callback(texture2D);
        }
    }
}
