using System.Collections;
using UnityEngine;

/// <summary>
/// Map screen UI controller: opens the level window from a level node and starts the level, and
/// opens the spinner, daily quest, starter pack, rate and level-gift windows.
/// </summary>
public class MapInterface : MonoBehaviour
{
    [SerializeField]
    private LevelWindow levelWindow;
    [SerializeField]
    private SpinnerWindow spinnerWindow;
    [SerializeField]
    private DailyQuestWindow dailyQuestWindow;
    [SerializeField]
    private StarterPackWindow starterPackWindow;
    [SerializeField]
    private RateWindow rateWindow;
    [SerializeField]
    private PrizeWindow prizeWindow;
    [SerializeField]
    private GameObject loginGameObject;

    private void Start()
    {
        // Log-in is offered only to a player who is not logged in.
        loginGameObject.SetActive(string.IsNullOrEmpty(Player.AccessToken));
    }

    /// <summary>
    /// Called by MapController once the preloader has uncovered the map.
    /// </summary>
    public void AfterStart()
    {
        WindowManager.Instance.GetTopBar().Show();

        StartCoroutine(ShowStartWindows());
    }

    /// <summary>
    /// First the gift won on the last level, if any. Then at most one more window per visit, in
    /// this order: the daily quest (once a day, and again when it is complete to take its coins),
    /// the starter pack offer, the rate offer (each at most once per session).
    /// </summary>
    private IEnumerator ShowStartWindows()
    {
        E_LevelGiftType levelGiftType = SingletonResources<LevelManager>.Instance.LevelGiftType;
        if (levelGiftType != E_LevelGiftType.None)
        {
            // The boost itself was given when the level was won; this only shows it, once.
            SingletonResources<LevelManager>.Instance.LevelGiftType = E_LevelGiftType.None;
            PlayerPrefs.Save();

            prizeWindow.Show(levelGiftType);
            while (prizeWindow.IsShow())
            {
                yield return null;
            }
        }

        DailyQuest dailyQuest = DailyQuestManager.CurrDailyQuest;

        if (dailyQuest != null && (!DailyQuestWindow.isShowDailyQuest || dailyQuest.IsComplete()))
        {
            ShowDailyQuestWindow(dailyQuest);
        }
        else if (!Player.IsPurchasedStarterPack && !StarterPackWindow.isShowStarterPack)
        {
            starterPackWindow.Show();
            // Show does nothing until the store is ready; the offer then waits for a later visit.
            if (starterPackWindow.IsShow())
            {
                StarterPackWindow.isShowStarterPack = true;
                starterPackWindow.onClickCloseButton += delegate
                {
                    starterPackWindow.Hide();
                };
            }
        }
        else if (!Player.IsRateApp && !RateWindow.isShowRateApp)
        {
            rateWindow.Show();
        }
    }

    /// <summary>
    /// A complete quest pays its coins when the window is closed, and is then cleared for the rest
    /// of the day (the next day brings a new one).
    /// </summary>
    private void ShowDailyQuestWindow(DailyQuest dailyQuest)
    {
        DailyQuestWindow.isShowDailyQuest = true;

        dailyQuestWindow.onClickCloseButton += delegate
        {
            if (dailyQuest.IsComplete())
            {
                Player.Coins += dailyQuest.Coins;
                DailyQuestManager.CurrDailyQuest = null;
                PlayerPrefs.Save();
                WindowManager.Instance.GetTopBar().SetCoins(Player.Coins, true);
            }
            dailyQuestWindow.Hide();
        };
        dailyQuestWindow.Show(dailyQuest);
    }

    /// <summary>
    /// Opens the level window for an open level node.
    /// </summary>
    public void ShowLevelWindow(int levelIndex)
    {
        Level level = SingletonResources<LevelManager>.Instance.LoadLevel(levelIndex);

        levelWindow.onClickCloseButton += delegate
        {
            levelWindow.Hide();
        };
        levelWindow.onClickPlayButton += delegate
        {
            SingletonResources<LevelManager>.Instance.CurrLevelIndex = levelIndex;
            PlayerPrefs.Save();
            ShowEnergyWindow();
        };
        levelWindow.Show(level);
        WindowManager.Instance.GetTopBar().Show();
    }

    /// <summary>
    /// Play gate. Unlimited or any energy starts the level (the game takes one energy). With none,
    /// the energy window offers the shop (the level starts if unlimited energy was bought) or a
    /// video that gives one energy.
    /// </summary>
    private void ShowEnergyWindow()
    {
        if (Player.IsEnergyInfinity || Player.Energy > 0)
        {
            StartLevel();
            return;
        }

        EnergyWindow energyWindow = WindowManager.Instance.GetWindow<EnergyWindow>();
        energyWindow.onClickCloseButton += delegate
        {
            energyWindow.Hide();
        };
        energyWindow.onClickShopButton += delegate
        {
            ShopWindow shopWindow = WindowManager.Instance.GetWindow<ShopWindow>();
            shopWindow.onClickCloseButton += delegate
            {
                if (Player.IsEnergyInfinity)
                {
                    shopWindow.Hide(false);
                    energyWindow.Hide(false);
                    StartLevel();
                }
                else
                {
                    shopWindow.Hide();
                }
            };
            shopWindow.Show();
            WindowManager.Instance.GetTopBar().Show();
        };
        energyWindow.onVideoResult += delegate (bool isReward)
        {
            if (!isReward)
            {
                return;
            }

            energyWindow.Hide(false);
            Player.Energy++;
            PlayerPrefs.Save();
            StartLevel();
        };
        energyWindow.Show();
        WindowManager.Instance.GetTopBar().Show();
    }

    private void StartLevel()
    {
        levelWindow.Hide(false);
        SingletonMonoBehaviour<AudioManager>.Instance.StopMusic();
        SceneController.Instance.LoadScene("GameScene");
    }

    public void OnClickSpinnerButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_2);

        spinnerWindow.onClickCloseButton += delegate
        {
            spinnerWindow.Hide();
        };
        spinnerWindow.Show();
        WindowManager.Instance.GetTopBar().Show();
    }

    public void OnClickLoginButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_2);

        // The account may come with other progress, so the map is built again.
        NetworkController.Instance.LoginFb(delegate
        {
            SceneController.Instance.LoadScene("MapScene");
        });
    }
}
