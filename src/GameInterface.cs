/*
 * Drives the in-level UI on top of a game controller. It resizes the top and boost panels by the
 * camera margin and resets the task, score, steps, word and booster widgets whenever a level
 * restarts. It also opens the pause, win, loss, energy, steps, rows and boost windows, whose
 * button handlers call back into the game controller. Coins, energy and boost counts are read and
 * spent through the static Player state, and GameAnalytics design events carry the current level
 * index and the elapsed session time. Restart must run before the pause, hint, win, loss and ad
 * paths, because they all read the stored level.
 */
using GameAnalyticsSDK;
using System;
using System.Collections;
using UnityEngine;

public class GameInterface : InterfaceController
{
    [SerializeField]
    private GameController gameController;
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private GameObject topPanelGO;
    [SerializeField]
    private UiSteps uiSteps;
    [SerializeField]
    private UiTask uiTask;
    [SerializeField]
    private UiWord uiWord;
    [SerializeField]
    private UiScore uiScore;
    [SerializeField]
    private UiBoostPanel uiBoostPanel;
    [SerializeField]
    private GameObject chipsGameObject;
    [SerializeField]
    private GameObject gridGameObject;
    [SerializeField]
    private GameObject bgGameObject;
    [SerializeField]
    private GameObject lineGameObject;
    [SerializeField]
    private SpriteRenderer bgSpriteRenderer;
    [SerializeField]
    private SpriteRenderer lineSpriteRenderer;
    [SerializeField]
    private PauseWindow pauseWindow;
    [SerializeField]
    private WinWindow winWindow;
    [SerializeField]
    private LossWindow lossWindow;
    [SerializeField]
    private StepsWindow stepsWindow;
    [SerializeField]
    private RowsWindow rowsWindow;
    [SerializeField]
    private BoostWindow boostWindow;
    [SerializeField]
    private int storeItemHintId;

    /// <summary>
    /// Set by Restart and null until the first Restart, which is how Restart tells a first start
    /// from a replay when it logs analytics.
    /// </summary>
    private Level level;
    /// <summary>
    /// Seconds spent in the current attempt; Update adds frame time to it and Restart zeroes it. It
    /// is sent with the win, loss and continue analytics events.
    /// </summary>
    private float sessionLevelTime;

    /// <summary>
    /// Multiplier for the coin price of extra steps or rows. Each purchase costs 15 times this
    /// value and then increments it, so within one attempt the prices run 15, 30, 45. The steps and
    /// rows offers share this one counter, and Restart resets it to 1.
    /// </summary>
    private int continueDegree = 1;

    /// <summary>
    /// Handle of the pending WaitShowBoostAds run, kept so Restart can stop it. It is null when
    /// nothing is pending, and also after the coroutine has shown the button.
    /// </summary>
    private Coroutine waitShowBoostAdsCoroutine = null;

    /// <summary>
    /// Adds CameraController.margin to the height of both the top panel and the boost panel each
    /// time the component is enabled.
    /// </summary>
    private void OnEnable()
    {
        RectTransform topPanelRT = topPanelGO.GetComponent<RectTransform>();
        // sizeDelta returns a struct copy, so it is read into a local, changed, and assigned back
        // to the RectTransform.
        Vector2 topPanelSizeDelta = topPanelRT.sizeDelta;
        topPanelSizeDelta.y += CameraController.margin;
        topPanelRT.sizeDelta = topPanelSizeDelta;

        RectTransform boostPanelRT = uiBoostPanel.GetComponent<RectTransform>();
        Vector2 boostPanelSizeDelta = boostPanelRT.sizeDelta;
        boostPanelSizeDelta.y += CameraController.margin;
        boostPanelRT.sizeDelta = boostPanelSizeDelta;
    }

    private void OnDisable()
    {

    }

    // Start is called before the first frame update
    private void Start()
    {
        // The start event takes the level index from LevelManager rather than from the stored
        // level, which may not be set yet.
        GameAnalytics.NewDesignEvent("startLevel:levelId_" + SingletonResources<LevelManager>.Instance.CurrLevelIndex);
    }

    // Update is called once per frame
    private void Update()
    {
        sessionLevelTime += Time.deltaTime;
    }

    public override void UpdateLevelTask()
    {
        uiTask.UpdateTask();
    }

    public override void SetScore(int score)
    {
        uiScore.SetScore(score);
    }

    public override void SetSteps(int steps)
    {
        uiSteps.Steps = steps;
    }

    /// <summary>
    /// Prepares every widget for a new or replayed level. It stores the level, resets the continue
    /// price and the timer, and sets up the bonus display, task, score thresholds, steps and
    /// booster availability. It then resets the delayed ad-booster button, colours the line sprite
    /// and hides the top bar through ShowPlay.
    /// </summary>
    public override void Restart(Level level)
    {
        // A non-null level means an attempt was already running, so this call is a replay and is
        // logged as a restart.
        if (this.level != null)
        {
            GameAnalytics.NewDesignEvent("restartLevel:levelId_" + SingletonResources<LevelManager>.Instance.CurrLevelIndex);
        }

        this.level = level;
        continueDegree = 1;
        sessionLevelTime = 0;

        // The word widget shows a bonus only when the level adds chips in some way.
        uiWord.SetShowBonus(this.level.rule.LevelAddChipsType != E_LevelAddChipsType.None);
        uiTask.Restart(this.level.task);
        uiScore.Restart(this.level.scoreOneStar, this.level.scoreTwoStar, this.level.scoreThreeStar);
        uiSteps.Restart(this.level.rule);
        // Starts the level with the task widget visible and the collected-word widget hidden.
        HideCollectWord();

        // A booster becomes available once the level index reaches its unlock level in Config; the
        // loop runs from Swap up to but not including Count.
        for (int i = (int)E_BoostType.Swap; i < (int)E_BoostType.Count; i++)
        {
            if (Config.AVAILABLE_WITH_LEVEL_BOOSTERS[i] <= level.index)
            {
                uiBoostPanel.SetAvailable((E_BoostType)i, true);
            }
            else
            {
                uiBoostPanel.SetAvailable((E_BoostType)i, false);
            }
        }

        uiBoostPanel.HideBoostAds();

        // Stops any ad-button timer left from the previous attempt, so the button cannot appear
        // early in the new one.
        if (waitShowBoostAdsCoroutine != null)
        {
            StopCoroutine(waitShowBoostAdsCoroutine);
        }
        waitShowBoostAdsCoroutine = null;

        // The delayed ad-booster button is scheduled only when booster slot 4 is unlocked for this
        // level, the player has no find boosts left, and the player is not a payer.
        if (Config.AVAILABLE_WITH_LEVEL_BOOSTERS[4] <= level.index && Player.BoostFind <= 0 && !Player.IsPayer)
        {
            waitShowBoostAdsCoroutine = StartCoroutine(WaitShowBoostAds());
        }

        Camera mainCamera = Camera.main;
        Color color = Config.COLOR_WHITESMOKE;
        // The background sprite and the camera clear colour are both set to the same colour.
        bgSpriteRenderer.color = color;
        mainCamera.backgroundColor = color;
        // The line colour tells how chips are added: red for RowStep, green for Regular and gray
        // for None. Any other value leaves the previous colour.
        switch (this.level.rule.LevelAddChipsType)
        {
            case E_LevelAddChipsType.RowStep:
                lineSpriteRenderer.color = Config.COLOR_RED;
                break;
            case E_LevelAddChipsType.Regular:
                lineSpriteRenderer.color = Config.COLOR_GREEN;
                break;
            case E_LevelAddChipsType.None:
                lineSpriteRenderer.color = Config.COLOR_GRAY;
                break;
        }

        ShowPlay();
    }

    public override void ShowPlay()
    {
        WindowManager.Instance.GetTopBar().Hide();
    }

    /// <summary>
    /// Subscribes a handler for each pause-window button, then shows the window. The undo button
    /// depends on an undo file existing on disk, and the hint button depends on the level's hint.
    /// </summary>
    public override void ShowPause()
    {
        pauseWindow.onClickResumeButton += delegate
        {
            pauseWindow.Hide();
            gameController.Resume();
        };
        pauseWindow.onClickRestartButton += delegate
        {
            ShowEnergyWindow(pauseWindow);
        };
        pauseWindow.onClickMapButton += delegate
        {
            // Going to the map needs a confirmation first. On OK the controller deletes the
            // level's progress, the music stops and the map scene loads.
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickCancelButton += delegate { messageWindow.Hide(); };
            messageWindow.onClickOkButton += delegate {
                gameController.DeleteLevel();
                SingletonMonoBehaviour<AudioManager>.Instance.StopMusic();
                SceneController.Instance.LoadScene("MapScene");
            };
            messageWindow.Show(Localization.Instance.Get("W_T_PROGRESS_LOSS"), Localization.Instance.Get("W_B_PROGRESS_LOSS"));
        };
        pauseWindow.onClickUndoButton += delegate
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            // Assigning with = here replaces the hide handler added below, so a cancel only hides
            // the top bar and leaves the pause window open.
            messageWindow.onClickCancelButton += delegate { messageWindow.onEndHideAnimation = () => WindowManager.Instance.GetTopBar().Hide(); messageWindow.Hide(); };
            messageWindow.onClickOkButton += delegate {
                // Undo costs 10 coins. With enough coins it undoes the move, deducts the coins,
                // saves PlayerPrefs and refreshes the coin display. Otherwise it opens the shop,
                // which refreshes the boost counts when closed.
                if (Player.Coins >= 10)
                {
                    messageWindow.Hide();
                    gameController.Undo();
                    Player.Coins -= 10;
                    PlayerPrefs.Save();
                    WindowManager.Instance.GetTopBar().SetCoins(Player.Coins);
                }
                else
                {
                    ShopWindow shopWindow = WindowManager.Instance.GetWindow<ShopWindow>();
                    shopWindow.onClickCloseButton += delegate
                    {
                        shopWindow.Hide();
                        uiBoostPanel.UpdateBoosts();
                    };
                    shopWindow.Show();
                    WindowManager.Instance.GetTopBar().Show();
                }
            };
            // Once the confirmation dialog finishes hiding after a paid undo, the pause window
            // closes too, so play resumes from the undone state.
            messageWindow.onEndHideAnimation += delegate
            {
                WindowManager.Instance.GetTopBar().Hide();
                pauseWindow.Hide();
            };
            messageWindow.Show(Localization.Instance.Get("W_T_STEP_CANCEL"), string.Format(Localization.Instance.Get("W_B_STEP_CANCEL"), 10));
            WindowManager.Instance.GetTopBar().Show();
        };
        pauseWindow.onClickHintButton += delegate
        {
            // A level without hint text ignores the hint button.
            if (string.IsNullOrEmpty(level.hint))
            {
                return;
            }

            // An already opened hint is shown directly. Otherwise the hint is bought as the store
            // item storeItemHintId. If the purchase handler is not initialized yet, this click
            // only starts store initialization, and a later click makes the purchase.
            if (level.IsHintOpen)
            {
                ShowHintWindow();
            }
            else
            {
                if (!SingletonMonoBehaviour<PurchaseHandler>.Instance.IsInitialized())
                {
                    SingletonResources<StoreController>.Instance.Initialize();
                }
                else
                {
                    SingletonResources<StoreController>.Instance.BuyStoreItem(storeItemHintId, delegate
                    {
                        // After a purchase, refreshes the hint button from the level's current
                        // state and then shows the hint.
                        pauseWindow.SetHintButton(!string.IsNullOrEmpty(level.hint), level.IsHintOpen);
                        ShowHintWindow();
                    });
                }
            }
        };
        pauseWindow.Show();
        // Undo is offered only when the undo.bytes file exists under persistentDataPath.
        pauseWindow.SetUndoButton(FileManager.Exists(Application.persistentDataPath + "/undo.bytes"));
        pauseWindow.SetHintButton(!string.IsNullOrEmpty(level.hint), level.IsHintOpen);
    }

    /// <summary>
    /// Logs the win and the session time, wires the restart, map and ad handlers, then shows the
    /// result window with the top bar.
    /// </summary>
    public override void ShowWin(int stars, int score)
    {
        GameAnalytics.NewDesignEvent("winLevel:levelId_" + SingletonResources<LevelManager>.Instance.CurrLevelIndex);
        GameAnalytics.NewDesignEvent("sessionLevelTime:levelId_" + SingletonResources<LevelManager>.Instance.CurrLevelIndex, sessionLevelTime);
        winWindow.onClickRestartButton += delegate
        {
            ShowEnergyWindow(winWindow);
        };
        winWindow.onClickMapButton += delegate
        {
            SingletonMonoBehaviour<AudioManager>.Instance.StopMusic();
            // For the level indices listed here, a numbered cartoon plays before the map scene
            // loads. Every other level loads the map directly.
            switch (SingletonResources<LevelManager>.Instance.CurrLevelIndex)
            {
                case 12:
                    CartoonController.SetCartoon(1, "MapScene");
                    SceneController.Instance.LoadScene("CartoonScene");
                    break;
                case 53:
                    CartoonController.SetCartoon(2, "MapScene");
                    SceneController.Instance.LoadScene("CartoonScene");
                    break;
                case 54:
                    CartoonController.SetCartoon(3, "MapScene");
                    SceneController.Instance.LoadScene("CartoonScene");
                    break;
                case 84:
                    CartoonController.SetCartoon(4, "MapScene");
                    SceneController.Instance.LoadScene("CartoonScene");
                    break;
                case 120:
                    CartoonController.SetCartoon(5, "MapScene");
                    SceneController.Instance.LoadScene("CartoonScene");
                    break;
                case 150:
                    CartoonController.SetCartoon(6, "MapScene");
                    SceneController.Instance.LoadScene("CartoonScene");
                    break;
                case 195:
                    CartoonController.SetCartoon(8, "MapScene");
                    SceneController.Instance.LoadScene("CartoonScene");
                    break;
                case 235:
                    CartoonController.SetCartoon(10, "MapScene");
                    SceneController.Instance.LoadScene("CartoonScene");
                    break;
                default:
                    SceneController.Instance.LoadScene("MapScene");
                    break;
            }
        };
        winWindow.onEndShowAnimation += delegate
        {
            // The interstitial check waits until the window has finished its show animation.
            StartCoroutine(ShowAds());
        };
        winWindow.Show(stars, score, level);
        WindowManager.Instance.GetTopBar().Show();
    }

    /// <summary>
    /// isScore picks the game-over title for failing on score instead of the plain game-over title.
    /// Analytics, handlers and the ad check match ShowWin.
    /// </summary>
    public override void ShowLoss(bool isScore)
    {
        GameAnalytics.NewDesignEvent("lossLevel:levelId_" + SingletonResources<LevelManager>.Instance.CurrLevelIndex);
        GameAnalytics.NewDesignEvent("sessionLevelTime:levelId_" + SingletonResources<LevelManager>.Instance.CurrLevelIndex, sessionLevelTime);
        lossWindow.onClickRestartButton += delegate
        {
            ShowEnergyWindow(lossWindow);
        };
        lossWindow.onClickMapButton += delegate
        {
            SingletonMonoBehaviour<AudioManager>.Instance.StopMusic();
            SceneController.Instance.LoadScene("MapScene");
        };
        lossWindow.onEndShowAnimation += delegate
        {
            StartCoroutine(ShowAds());
        };
        lossWindow.Show((isScore) ? Localization.Instance.Get("W_T_GAME_OVER_SCORE") : Localization.Instance.Get("W_T_GAME_OVER"),
                                Localization.Instance.Get("W_B_GAME_OVER"));
        WindowManager.Instance.GetTopBar().Show();
    }

    /// <summary>
    /// Replaces the task widget with the word widget showing word and score; HideCollectWord swaps
    /// them back.
    /// </summary>
    public override void ShowCollectWord(string word, int score = 0)
    {
        uiTask.gameObject.SetActive(false);
        uiWord.gameObject.SetActive(true);
        uiWord.SetWord(word, score);
    }

    public override void HideCollectWord()
    {
        uiTask.gameObject.SetActive(true);
        uiWord.gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing while the boost panel is open. With none of that boost left, it pauses the game
    /// and opens the shop, which refreshes boost counts and resumes when closed. Otherwise it shows
    /// the boost description and hands the boost to the controller.
    /// </summary>
    public override void SelectBoost(E_BoostType boostType)
    {
        if (uiBoostPanel.IsOpen())
        {
            return;
        }

        if (Player.GetBoost(boostType) <= 0)
        {
            gameController.Pause();
            ShopWindow shopWindow = WindowManager.Instance.GetWindow<ShopWindow>();
            shopWindow.onClickCloseButton += delegate {
                shopWindow.Hide();
                WindowManager.Instance.GetTopBar().Hide();
                uiBoostPanel.UpdateBoosts();
                gameController.Resume();
            };
            shopWindow.Show();
            WindowManager.Instance.GetTopBar().Show();
        }
        else
        {
            uiBoostPanel.OpenDescription(boostType);
            // The canvas drops to sorting order -1 while a boost is selected, and UnselectBoost
            // restores it to 99.
            canvas.sortingOrder = -1;
            gameController.SelectBoost(boostType);
        }
    }

    public override void UnselectBoost()
    {
        uiBoostPanel.CloseDescription();
        uiBoostPanel.UpdateBoosts();
        canvas.sortingOrder = 99;
    }

    /// <summary>
    /// Gates a restart on energy. Infinite energy restarts at once, positive energy asks for
    /// confirmation first, and zero energy opens the energy window, where the shop or a rewarded
    /// video can still lead to a restart. rootWindow is the window the restart came from, and it is
    /// hidden before every restart.
    /// </summary>
    public void ShowEnergyWindow(Window rootWindow)
    {
        if (Player.IsEnergyInfinity)
        {
            rootWindow.Hide();

            gameController.Restart();
        }
        else if (Player.Energy > 0)
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickCancelButton += delegate
            {
                messageWindow.Hide();
                WindowManager.Instance.GetTopBar().Hide();
            };
            messageWindow.onClickOkButton += delegate {
                // The interstitial check runs only for restarts from the pause window, because the
                // win and loss windows already run one after their show animation.
                if (rootWindow is PauseWindow)
                {
                    StartCoroutine(ShowAds());
                }
                messageWindow.Hide(false);
                rootWindow.Hide();

                gameController.Restart();
            };
            messageWindow.Show(Localization.Instance.Get("W_T_LEVEL_LOSS"), Localization.Instance.Get("W_B_LEVEL_LOSS"));
            WindowManager.Instance.GetTopBar().Show();
        }
        else
        {
            EnergyWindow energyWindow = WindowManager.Instance.GetWindow<EnergyWindow>();
            energyWindow.onClickCloseButton += delegate {
                energyWindow.Hide();
                WindowManager.Instance.GetTopBar().Hide();
            };
            energyWindow.onClickShopButton += delegate
            {
                ShopWindow shopWindow = WindowManager.Instance.GetWindow<ShopWindow>();
                shopWindow.onClickCloseButton += delegate
                {
                    uiBoostPanel.UpdateBoosts();
                    // Closing the shop restarts only if the purchase made energy infinite.
                    // Otherwise only the shop closes, and the energy window stays open.
                    if (Player.IsEnergyInfinity)
                    {
                        shopWindow.Hide(false);
                        energyWindow.Hide(false);
                        rootWindow.Hide();
                        gameController.Restart();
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
                // A skipped or failed video grants nothing. A rewarded one adds one energy and
                // then restarts.
                if (!isReward)
                {
                    return;
                }

                energyWindow.Hide(false);
                rootWindow.Hide();
                Player.Energy++;
                gameController.Restart();
            };
            energyWindow.Show();
            WindowManager.Instance.GetTopBar().Show();
        }
    }

    /// <summary>
    /// Offers 2 extra steps for 15 × continueDegree coins. For example, the first offer costs 15,
    /// after buying it continueDegree is 2, and the next offer costs 30. Cancelling ends the level
    /// as a loss.
    /// </summary>
    public void ShowStepsWindow()
    {
        stepsWindow.onClickCancelButton += delegate
        {
            stepsWindow.Hide();
            // gameController.Loss returns an IEnumerator, so it is started as a coroutine when the
            // window's hide animation ends.
            stepsWindow.onEndHideAnimation += delegate
            {
                StartCoroutine(gameController.Loss(false));
            };
        };
        stepsWindow.onClickOkButton += delegate
        {
            // Without enough coins the shop opens and the steps window stays up for another try;
            // the price stays the same.
            if (Player.Coins >= 15 * continueDegree)
            {
                GameAnalytics.NewDesignEvent("addSteps:levelId_" + SingletonResources<LevelManager>.Instance.CurrLevelIndex, sessionLevelTime);
                Player.Coins -= 15 * continueDegree;
                WindowManager.Instance.GetTopBar().SetCoins(Player.Coins);
                WindowManager.Instance.GetTopBar().Hide();
                stepsWindow.Hide();
                continueDegree++;
                gameController.ContinueAddSteps(2);
            }
            else
            {
                ShopWindow shopWindow = WindowManager.Instance.GetWindow<ShopWindow>();
                shopWindow.onClickCloseButton += delegate
                {
                    shopWindow.Hide();
                    uiBoostPanel.UpdateBoosts();
                };
                shopWindow.Show();
                WindowManager.Instance.GetTopBar().Show();
            }
        };
        stepsWindow.Show(2, 15 * continueDegree);
        WindowManager.Instance.GetTopBar().Show();
    }

    /// <summary>
    /// Follows the same flow and the same shared continueDegree price as ShowStepsWindow, but a
    /// purchase removes 2 rows. For example, buying steps first makes the rows offer cost 30.
    /// </summary>
    public void ShowRowsWindow()
    {
        rowsWindow.onClickCancelButton += delegate
        {
            rowsWindow.Hide();
            rowsWindow.onEndHideAnimation += delegate
            {
                StartCoroutine(gameController.Loss(false));
            };
        };
        rowsWindow.onClickOkButton += delegate
        {
            if (Player.Coins >= 15 * continueDegree)
            {
                GameAnalytics.NewDesignEvent("addRows:levelId_" + SingletonResources<LevelManager>.Instance.CurrLevelIndex, sessionLevelTime);
                Player.Coins -= 15 * continueDegree;
                WindowManager.Instance.GetTopBar().SetCoins(Player.Coins);
                WindowManager.Instance.GetTopBar().Hide();
                rowsWindow.Hide();
                continueDegree++;
                gameController.ContinueRemoveRows(2);
            }
            else
            {
                ShopWindow shopWindow = WindowManager.Instance.GetWindow<ShopWindow>();
                shopWindow.onClickCloseButton += delegate
                {
                    shopWindow.Hide();
                    uiBoostPanel.UpdateBoosts();
                };
                shopWindow.Show();
                WindowManager.Instance.GetTopBar().Show();
            }
        };
        rowsWindow.Show(2, 15 * continueDegree);
        WindowManager.Instance.GetTopBar().Show();
    }

    /// <summary>
    /// Shows an interstitial after a level only if ads are enabled, LastAdsLimit is not in the
    /// future, and the level index is at least 5. A persistent counter then limits how often an ad
    /// appears.
    /// </summary>
    IEnumerator ShowAds()
    {
        if (!AdsController.IsShowAds)
        {
            yield break;
        }

        if (AdsController.LastAdsLimit > DateTime.UtcNow)
        {
            yield break;
        }

        if (level.index < 5)
        {
            yield break;
        }

        // каждый 3 уровень до 56 и 2 потом
        if (level.index < 56)
        {
            // The counter is checked before it is incremented. Count 0 shows an ad and becomes 1,
            // counts 1 and 2 are skipped, and count 3 shows again. From index 56 on, odd counts
            // are skipped instead, so 0, 2, 4 show.
            if (Statistics.ShowAdsLevelCount % 3 != 0)
            {
                Statistics.ShowAdsLevelCount++;
                yield break;
            }
        }
        else
        {
            if (Statistics.ShowAdsLevelCount % 2 != 0)
            {
                Statistics.ShowAdsLevelCount++;
                yield break;
            }
        }

        // The counter also advances when an ad is shown, so each end of level that passes the
        // earlier checks moves it by exactly one.
        SingletonMonoBehaviour<AdsController>.Instance.ShowInterstitial();
        Statistics.ShowAdsLevelCount++;
        GameAnalytics.NewDesignEvent("showAds:endLevel:levelId_" + SingletonResources<LevelManager>.Instance.CurrLevelIndex);
    }

    /// <summary>
    /// Waits 180 seconds below level index 40 and 300 seconds otherwise, then polls each frame
    /// until an ad is ready. It then shows the ad-booster button and clears its own handle.
    /// </summary>
    IEnumerator WaitShowBoostAds()
    {
        if (level.index < 40)
        {
            yield return new WaitForSeconds(180);
        }
        else
        {
            yield return new WaitForSeconds(300);
        }

        while (!SingletonMonoBehaviour<AdsController>.Instance.IsReady())
        {
            yield return null;
        }

        uiBoostPanel.ShowBoostAds();
        waitShowBoostAdsCoroutine = null;
    }

    /// <summary>
    /// The click sound plays before the input check, so it is heard even when the click is ignored.
    /// </summary>
    public void OnClickPauseButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_2);
        if (!gameController.IsInputAccess())
        {
            return;
        }
        ShowPause();
        gameController.Pause();
    }

    /// <summary>
    /// index is a booster slot cast to E_BoostType. A booster still locked for this level pauses
    /// the game and shows the boost info window instead of selecting it.
    /// </summary>
    public void OnClickBoostButton(int index)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_2);
        if (!gameController.IsInputAccess())
        {
            return;
        }
        if (Config.AVAILABLE_WITH_LEVEL_BOOSTERS[index] <= level.index)
        {
            SelectBoost((E_BoostType)index);
        }
        else
        {
            gameController.Pause();
            boostWindow.onClickCloseButton += delegate {
                boostWindow.Hide();
                gameController.Resume();
            };
            boostWindow.Show((E_BoostType)index);
        }
    }

    /// <summary>
    /// Restores the panel and the canvas order on the UI side, then releases the boost in the
    /// controller.
    /// </summary>
    public void OnClickCancelBoostButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
        if (!gameController.IsInputAccess())
        {
            return;
        }
        UnselectBoost();
        gameController.UnselectBoost();
    }

    public void OnClickBoostAdsButton()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_2);
        if (!gameController.IsInputAccess())
        {
            return;
        }

        // Only acts when a video is ready. After confirmation the rewarded video plays, and only a
        // completed view grants the find boost through the controller and hides the ad button. The
        // dialog hides as soon as the video is requested.
        if (SingletonMonoBehaviour<AdsController>.Instance.IsReady())
        {
            MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
            messageWindow.onClickCancelButton += delegate { messageWindow.Hide(); };
            messageWindow.onClickOkButton += delegate {
                SingletonMonoBehaviour<AdsController>.Instance.ShowVideo(delegate (bool result) {
                    if (result == true)
                    {
                        GameAnalytics.NewDesignEvent("showAds:boostFind:levelId_" + SingletonResources<LevelManager>.Instance.CurrLevelIndex);
                        gameController.UseBoostAds();
                        uiBoostPanel.HideBoostAds();
                    }
                });
                messageWindow.Hide(false);
            };
            messageWindow.Show(Localization.Instance.Get("W_T_GET_BOOST_FIND"), Localization.Instance.Get("W_B_GET_BOOST_FIND"));
        }
    }

    /// <summary>
    /// Shows the level's raw hint text under a localized title, and closes on OK.
    /// </summary>
    private void ShowHintWindow()
    {
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickOkButton += delegate {
            messageWindow.Hide();
        };
        messageWindow.Show(Localization.Instance.Get("W_T_HINT"), level.hint);
    }
}
