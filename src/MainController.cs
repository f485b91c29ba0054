/*
 * Boots the app, sends it to its first scene, and then reacts to pause and resume. Awake sets the
 * frame rate and logging, clears pending local notifications, loads the word dictionary from the
 * localization bundle, and starts the time and daily-quest managers. Start then picks a scene from
 * saved state. On pause it saves PlayerPrefs and schedules reminders; on resume it clears them and
 * may show an interstitial. Context-menu methods let a developer reset saves or change energy from
 * the editor.
 */
using System;
using UnityEngine;

public class MainController : MonoBehaviour
{
    private void Awake()
    {
        Application.targetFrameRate = 60;
        // vSyncCount must be 0 for targetFrameRate to take effect.
        QualitySettings.vSyncCount = 0;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Turns off all Debug logging, including LevelManager's save warning.
        Debug.unityLogger.logEnabled = false;

        SingletonMonoBehaviour<NotificationHandler>.Instance.ClearLocalNotifications();

        var dictionary = AssetBundles.BundleManager.Instance.GetAssetBundle("localization").LoadAsset<TextAsset>("Dictionary");
        Wordbook.Instance.LoadDictionary(dictionary);

        TimeManager.Instance.Init();

        DailyQuestManager.ChangeDailyQuest();
    }

    private void Start()
    {
        // If several scenes are already loaded, nothing is loaded and only the path of scene 0 is
        // recorded. Otherwise a save file resumes GameScene, an open level 2 goes to the map, and
        // a fresh start plays the intro cartoon before GameScene.
        if (SceneController.Instance.LoadedSceneCount() > 1)
        {
            SceneController.Instance.CurrScenePath = SceneController.Instance.GetScenePath(0);
        }
        else if (FileManager.Exists(Application.persistentDataPath + "/save.bytes"))
        {
            SceneController.Instance.LoadScene("GameScene", true);
        }
        else if (LevelManager.Instance.GetLevel(2).IsOpen)
        {
            SceneController.Instance.LoadScene("MapScene", true);
        }
        else
        {
            CartoonController.SetCartoon(0, "GameScene");
            SceneController.Instance.LoadScene("CartoonScene", true);
        }

        SingletonMonoBehaviour<AdsController>.Instance.Init("YOUR_ADS_APP_KEY");
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            PlayerPrefs.Save();

            // Delays are in seconds: 259200 is three days, 2700 is 45 minutes and 86400 is one
            // day. The absence text uses a random key from NOTIFICATION_DAY_0 to
            // NOTIFICATION_DAY_4.
            if (SettingsGame.Notification)
            {
                //уведомления

                //3 дня отсутствия
                NotificationHandler.Instance.ScheduleLocalNotification(Localization.Instance.Get("NOTIFICATION_DAY_" + UnityEngine.Random.Range(0, 5)), 259200);

                //востановление всех жизней
                if (Player.Energy < 1 && !Player.IsEnergyInfinity)
                    NotificationHandler.Instance.ScheduleLocalNotification(Localization.Instance.Get("NOTIFICATION_ENERGY"), 2700);

                //доступно колесико фотуны
                int time = (int)(new DateTime(Player.SpinnerFreeDate).Subtract(DateTime.UtcNow).TotalSeconds);
                // Spinner dates are stored as ticks, so this delay is the seconds left until that
                // time, and it is scheduled only if that time is still ahead.
                if (time > 0)
                    NotificationHandler.Instance.ScheduleLocalNotification(Localization.Instance.Get("NOTIFICATION_SPINNER_FREE"), time);

                time = (int)(new DateTime(Player.SpinnerAdsDate).Subtract(DateTime.UtcNow).TotalSeconds);
                if (time > 0)
                    NotificationHandler.Instance.ScheduleLocalNotification(Localization.Instance.Get("NOTIFICATION_SPINNER_ADS"), time);

                //авторизация
                if (string.IsNullOrEmpty(Player.AccessToken))
                    NotificationHandler.Instance.ScheduleLocalNotification(string.Format(Localization.Instance.Get("NOTIFICATION_LOGIN"), 50), 86400);
            }
        }
        else
        {
            NotificationHandler.Instance.ClearLocalNotifications();
            // When IsAvailablePauseAds is false, this resume only sets it, so the interstitial
            // waits for a later resume.
            if (AdsController.IsShowAds && !PurchaseHandler.Instance.IsPurchaseProcess)
            {
                if (AdsController.Instance.IsAvailablePauseAds)
                    AdsController.Instance.ShowInterstitial();
                else
                    AdsController.Instance.IsAvailablePauseAds = true;
            }
        }
    }

    [ContextMenu("PlayerPrefs.DeleteAll")]
    private void WipeAll()
    {
        // Removes the save file and all PlayerPrefs, so the next Start finds no save and a closed
        // level 2 and plays the intro.
        FileManager.Delete(Application.persistentDataPath + "/save.bytes");
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }

    [ContextMenu("Add energy")]
    private void AddEnergy()
    {
        // Raises energy by one with no upper limit and refreshes the top bar.
        Player.Energy++;
        WindowManager.Instance.GetTopBar().SetEnergy(Player.Energy, true);
    }

    [ContextMenu("Remove energy")]
    private void RemoveEnergy()
    {
        Player.Energy--;
        WindowManager.Instance.GetTopBar().SetEnergy(Player.Energy, true);
    }
}
