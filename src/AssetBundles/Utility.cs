/*
 * Maps the running platform to the name used as the platform folder for bundles; BundleManager
 * appends it to the server base URL, and again as the manifest file name.
 */
namespace AssetBundles
{
    public class Utility
    {
        public const string assetBundlesOutputPath = "AssetBundles";

        /// <summary>
        /// Получить имя платформы по которой создавать бандлы.
        /// </summary>
        /// <returns></returns>
        public static string GetPlatformName()
        {
            switch (UnityEngine.Application.platform)
            {
                case UnityEngine.RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case UnityEngine.RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case UnityEngine.RuntimePlatform.tvOS:
                    return "tvOS";
                case UnityEngine.RuntimePlatform.Android:
                    return "Android";
                case UnityEngine.RuntimePlatform.WebGLPlayer:
                    return "WebGL";
                case UnityEngine.RuntimePlatform.OSXPlayer:
                    return "OSX";
                // Any other platform, editors included, gets null, which string concatenation
                // turns into empty text in those URLs.
                default:
                    return null;
            }
        }
    }
}
