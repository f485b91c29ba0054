/*
 * Runs a cartoon scene: static SetCartoon stores which cartoon to show and which scene comes next,
 * Start loads and plays that cartoon prefab, and once it ends the continue button appears and
 * loads the stored scene.
 */
using AssetBundles;
using UnityEngine;
using UnityEngine.UI;

public class CartoonController : MonoBehaviour
{
    [SerializeField] private GameObject cartoonGameObject = null;
    [SerializeField] private GameObject continueGameObject = null;

    private Cartoon cartoon;

    /// <summary>
    /// Static so values set by SetCartoon before this scene loads are still there when Start runs.
    /// </summary>
    private static int currCartoonIndex = 0;
    private static string nextScene;

    public static void SetCartoon(int index, string nextScene)
    {
        currCartoonIndex = index;
        CartoonController.nextScene = nextScene;
    }

    private void Start()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlayMusic(BundleManager.Instance.GetAsset<AudioClip>("common", Config.MUSIC_CARTOON), true, 0f);
        WindowManager.Instance.GetTopBar().Hide(false);

        continueGameObject.SetActive(false);

        // Prefab name is Cartoon_ plus the index, e.g. Cartoon_3, from the common bundle.
        GameObject go = Instantiate<GameObject>(BundleManager.Instance.GetAsset<GameObject>("common", "Cartoon_" + currCartoonIndex.ToString()));
        cartoon = go.GetComponent<Cartoon>();
        cartoon.transform.SetParent(cartoonGameObject.transform, false);
        cartoon.endAnimationEvent += OnEndAnimationEvent;
        cartoon.Play(currCartoonIndex);
    }

    private void OnEndAnimationEvent()
    {
        continueGameObject.SetActive(true);
    }

    public void OnClickContinueButton()
    {
        // Ignores clicks until the cartoon has ended and the button is shown.
        if (continueGameObject.activeSelf) {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
            SceneController.Instance.LoadScene(nextScene, true);
        }
    }
}
