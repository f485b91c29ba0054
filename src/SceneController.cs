using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Changes the screen scene behind the preloader. MainScene stays loaded (and active) the whole
/// time and holds the long-lived objects; the screen scenes (MapScene, GameScene, CartoonScene)
/// are loaded additively on top of it, one at a time.
/// </summary>
public class SceneController : SingletonMonoBehaviour<SceneController>
{
    private bool isLoading;

    /// <summary>
    /// Path of the screen scene loaded on top of MainScene; empty before the first load.
    /// </summary>
    public string CurrScenePath { get; set; }

    public int LoadedSceneCount()
    {
        return SceneManager.sceneCount;
    }

    public string GetScenePath(int index)
    {
        return SceneManager.GetSceneAt(index).path;
    }

    /// <summary>
    /// Covers the screen, drops the current screen scene and loads sceneName in its place. With
    /// stopMusic the music of the scene being left is stopped first (the cartoon's music would
    /// otherwise go on playing on the map, which only starts its own music when none plays).
    /// A call made while a change is running is ignored.
    /// </summary>
    public void LoadScene(string sceneName, bool stopMusic = false)
    {
        if (isLoading)
        {
            return;
        }

        isLoading = true;
        StartCoroutine(LoadSceneCoroutine(sceneName, stopMusic));
    }

    private IEnumerator LoadSceneCoroutine(string sceneName, bool stopMusic)
    {
        // The cover fades in over the scene being left.
        if (WindowManager.Instance != null)
        {
            UiPreloader uiPreloader = WindowManager.Instance.GetPreloader();
            uiPreloader.InAnimation();

            while (uiPreloader.IsAnimation())
            {
                yield return null;
            }

            // Windows still open on the old screen would stay stacked over the new one.
            WindowManager.Instance.RemoveAll();
        }

        if (stopMusic)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.StopMusic();
        }

        if (!string.IsNullOrEmpty(CurrScenePath))
        {
            AsyncOperation unloadOperation = SceneManager.UnloadSceneAsync(CurrScenePath);

            while (unloadOperation != null && !unloadOperation.isDone)
            {
                yield return null;
            }
        }

        AsyncOperation loadOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

        while (!loadOperation.isDone)
        {
            yield return null;
        }

        // An additive scene is added after the scenes already loaded.
        CurrScenePath = GetScenePath(LoadedSceneCount() - 1);

        // One frame so the new scene's Start runs first: MapController subscribes to the
        // preloader's hide event there.
        yield return null;

        isLoading = false;

        WindowManager.Instance.GetPreloader().OutAnimation();
    }
}
