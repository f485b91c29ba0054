using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using System;

namespace AssetBundles
{
    public class BundleManager : MonoBehaviour
    {
        const int bundles_version = 15;
        /// <summary>
        /// One number drives both the server folder and the cache version, so raising it makes
        /// every pack download again.
        /// </summary>
        public const int BUNDLES_VERSION = bundles_version;
        public const string BUNDLES_URI = "https://assets.example/bundles";

        private static BundleManager instance;

        private AssetBundleManifest assetBundleManifest = null;
        private Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();
        private Dictionary<string, string> assetBundleVariants = new Dictionary<string, string>();

        /// <summary>
        /// Singleton. Получить экземпляр загрузчика ассетов из бандлов. Автоматически создает instance на сцене, если не обнаружен.
        /// </summary>
        public static BundleManager Instance
        {
            get
            {
                // AddComponent runs Awake at once, which assigns instance before this getter
                // returns.
                if (instance == null)
                {
                    GameObject go = new GameObject("BundleManager");
                    go.AddComponent<BundleManager>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Базовая ссылка к папке с бандлами на сервере для текущей платформы
        /// </summary>
        public string BaseURL { get; private set; }

        private void Awake()
        {
            // A second manager keeps running but never replaces the first one as the singleton.
            if (instance != null)
            {
                return;
            }
            instance = this;

            // For Android this gives BUNDLES_URI + "/15/Android". An unknown platform yields null,
            // so the URL ends in "/15/".
            BaseURL = BUNDLES_URI + "/" + BUNDLES_VERSION + "/" + Utility.GetPlatformName();
                        
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Задать вариант бандла.
        /// </summary>
        /// <param name="assetBundleName">Имя бандла (которое задается в бандле, например, "campaign_2.0")</param>
        /// <param name="variantName">Имя варианта (например, "sd", "hd" или "fhd")</param>
        public void SetAssetBundleVariantName(string assetBundleName, string variantName)
        {
            // The new variant only affects later lookups. A pack already loaded stays stored under
            // its old full name.
            if (assetBundleVariants.ContainsKey(assetBundleName))
            {
                assetBundleVariants[assetBundleName] = variantName;
            }
            else
            {
                assetBundleVariants.Add(assetBundleName, variantName);
            }
        }

        /// <summary>
        /// Получить бандл с добавлением варианта, если он есть
        /// </summary>
        /// <param name="assetBundleName"></param>
        /// <returns></returns>
        private string GetAssetBundleVariantName(string assetBundleName)
        {
            // A dot with no variant set means the caller already named one. "words" with variant "hd"
            // becomes "words.hd", "campaign_2.0" with "hd" becomes "campaign_2.0.hd", and "words.sd" is
            // returned unchanged.
            string[] abnames = assetBundleName.Split('.');

            if (abnames.Length > 1 && !assetBundleVariants.ContainsKey(assetBundleName)) {
                return assetBundleName;
            }
            
            if (assetBundleVariants.ContainsKey(assetBundleName))
            {
                return string.Format("{0}.{1}", assetBundleName, assetBundleVariants[assetBundleName]);
            }
            else
            {
                return assetBundleName;
            }
        }

        /// <summary>
        /// Получить манифест бандлов (null, если не загружен).
        /// </summary>
        /// <returns></returns>
        public AssetBundleManifest GetAssetBundleManifest()
        {
            return assetBundleManifest;
        }

        /// <summary>
        /// Получить инстанс бандла.
        /// </summary>
        /// <param name="assetBundleName"></param>
        /// <returns></returns>
        public AssetBundle GetAssetBundle(string assetBundleName)
        {
            // The variant is resolved again here, so it has to match the one in effect when the
            // pack was downloaded, or this returns null.
            assetBundleName = GetAssetBundleVariantName(assetBundleName);

            if (assetBundles.ContainsKey(assetBundleName))
            {
                return assetBundles[assetBundleName];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Загрузить ассет из бандла.
        /// </summary>
        /// <typeparam name="T">Тип запрашиваемого ассета</typeparam>
        /// <param name="assetBundleName"></param>
        /// <param name="assetName"></param>
        /// <returns></returns>
        public T GetAsset<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
        {
            AssetBundle bundle = GetAssetBundle(assetBundleName);
            // Null comes back both when the pack is not loaded and when it has no asset by that
            // name.
            if (bundle != null)
            {
                return bundle.LoadAsset<T>(assetName);
            }
            return null;
        }

        /// <summary>
        /// Загрузить и разобрать манифест бандлов.
        /// </summary>
        public DownloadOperation DownloadAssetBundleManifest()
        {
            DownloadOperation downloadOperation = new DownloadOperation();
            StartCoroutine(DownloadAssetBundleManifest(downloadOperation));
            return downloadOperation;
        }

        /// <summary>
        /// The manifest is stored in the platform folder under the platform's name, so the path
        /// repeats it, as in ".../15/Android/Android".
        /// </summary>
        private IEnumerator DownloadAssetBundleManifest(DownloadOperation downloadOperation)
        {
            Debug.Log("Begin download manifest url: " + BaseURL + "/" + Utility.GetPlatformName());
            
            using (WWW www = new WWW(BaseURL + "/" + Utility.GetPlatformName()))
            { 
                downloadOperation.size = www.bytesDownloaded;
                while (!www.isDone)
                {
                    downloadOperation.progress = www.progress;
                    downloadOperation.bytesDownloaded = www.bytesDownloaded;
                    yield return null;
                }
                // isDone is set before the error check, so callers must read error after isDone
                // turns true.
                downloadOperation.isDone = true;

                if (!string.IsNullOrEmpty(www.error))
                {
                    downloadOperation.error = www.error;

                    Debug.Log("Error download manifest: " + www.error);

                    yield break;
                }

                AssetBundle bundle = www.assetBundle;
                assetBundleManifest = (AssetBundleManifest) bundle.LoadAsset("AssetBundleManifest", typeof(AssetBundleManifest));
                Debug.Log("Complete download manifest");
                // Passing false frees the bundle's data but keeps the loaded manifest object
                // usable.
                bundle.Unload(false);
            }
        }

        /// <summary>
        /// Загрузить бандл и сохранить в памяти
        /// </summary>
        /// <param name="assetBundleName">Имя бандла</param>
        public DownloadOperation DownloadAssetBundle(string assetBundleName)
        {
            DownloadOperation downloadOperation = new DownloadOperation();
            string bundleName = GetAssetBundleVariantName(assetBundleName);

            StartCoroutine(DownloadAssetBundle(downloadOperation, bundleName));

            return downloadOperation;
        }

        private IEnumerator DownloadAssetBundle(DownloadOperation downloadOperation, string bundleName)
        {
            Debug.Log("Begin download " + bundleName + " url: " + BaseURL + "/" + bundleName);
            // A cached copy is reused only while its version equals BUNDLES_VERSION.
            using (WWW www = WWW.LoadFromCacheOrDownload(BaseURL + "/" + bundleName, BUNDLES_VERSION))
            {
                downloadOperation.size = www.bytesDownloaded;
                while (!www.isDone)
                {
                    downloadOperation.progress = www.progress;
                    downloadOperation.bytesDownloaded = www.bytesDownloaded;
                    yield return null;
                }

                downloadOperation.isDone = true;

                if (!string.IsNullOrEmpty(www.error))
                {
                    downloadOperation.error = www.error;

                    Debug.Log("Error download bundle " + bundleName + ": " + www.error);

                    yield break;
                }
                Debug.Log("Complete download bundle " + bundleName);

                AssetBundle assetBundle = www.assetBundle;
                // Add throws if this name is already loaded. Unload a pack before downloading it
                // again.
                assetBundles.Add(bundleName, assetBundle);
            }
        }

        /// <summary>
        /// Выгрузить бандл из памяти.
        /// </summary>
        /// <param name="assetBundleName"></param>
        public void Unload(string assetBundleName, bool unloadAllLoadedObjects)
        {
            assetBundleName = GetAssetBundleVariantName(assetBundleName);
            // Unknown or already unloaded names are ignored.
            if (!assetBundles.ContainsKey(assetBundleName))
            {
                return;
            }
            assetBundles[assetBundleName].Unload(unloadAllLoadedObjects);
            assetBundles.Remove(assetBundleName);
        }

        /// <summary>
        /// Выгрузить все загруженные бандлы.
        /// </summary>
        public void UnloadAll(bool unloadAllLoadedObjects)
        {
            // The keys are copied first, because Unload removes entries and the dictionary cannot
            // change while it is being enumerated.
            string[] all = new string[assetBundles.Keys.Count];
            assetBundles.Keys.CopyTo(all, 0);
            for (int i = 0; i < all.Length; i++)
            {
                Unload(all[i], unloadAllLoadedObjects);
            }
        }
    }

    /// <summary>
    /// The download coroutine rewrites these fields every frame. Callers poll them until isDone is
    /// true and then check error.
    /// </summary>
    public class DownloadOperation
    {
        /// <summary>
        /// Прогресс загрузки: от 0 до 1.
        /// </summary>
        public float progress;

        /// <summary>
        /// Завершена ли загрузка (полный размер файла).
        /// </summary>
        public bool isDone;

        /// <summary>
        /// Строка ошибки, если есть.
        /// </summary>
        public string error;

        /// <summary>
        /// Размер файла (при получении файла)
        /// </summary>
        public int size = 0;

        /// <summary>
        /// Получено байт из полного размера файла.
        /// </summary>
        public int bytesDownloaded = 0;
    }
}
