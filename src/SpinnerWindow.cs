/*
 * Runs a prize wheel window where a free spin unlocks once a day and an ad-rewarded spin every 30
 * minutes, with buttons rebuilt each second from the stored unlock times. A spin picks its prize
 * by weighted random before moving, accelerates until stopped or five seconds pass, then eases
 * onto that prize's angle and grants it. While animationIEnumerator is set only the stop button
 * shows, closing is ignored and OnEnable restarts it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class SpinnerWindow : Window
{
  public enum E_Prize { BoostSwap, Coins_5, Coins_200, Coins_10, BoostRemove, Coins_100, BoostFind, BoostsAll, BoostBreak, Coins_50, Count }

  [SerializeField] private Button            spinAdsButton;
  [SerializeField] private Button            spinAdsButtonDisabled;
  [SerializeField] private Text              spinAdsButtonDisabledText;
  [SerializeField] private Button            spinFreeButton;
  [SerializeField] private Button            spinFreeButtonDisabled;
  [SerializeField] private Text              spinFreeButtonDisabledText;
  [SerializeField] private Button            stopButton;
  [SerializeField] private UiBoost[]         uiBoosts;

  [SerializeField] private RectTransform     whellRectTransform;
  [SerializeField] private RectTransform     pointerRectTransform;
  [SerializeField] private AnimationCurve    accelerateAnimationCurve;
  [SerializeField] private PrizeWindow       prizeWindow;

  public   Action onClickCloseButton;

  /// <summary>
  /// Prize weights indexed by E_Prize; they add up to 1, matching the range of Random.value.
  /// </summary>
  private float[]        chancePrizes = { 0.15f, 0.03f, 0.01f, 0.15f, 0.15f, 0.03f, 0.15f, 0.09f, 0.15f, 0.09f };
  /// <summary>
  /// Wheel angle of each E_Prize segment, 36 degrees apart; a segment reaches 18 degrees past its
  /// angle.
  /// </summary>
  private float[]        anglePrizes  = { 0f, 36f, 72f, 108f, 144f, 180f, 216f, 252f, 288f, 324f };

  private bool           isStop;
  private E_Prize        currPrize;  
  private IEnumerator    animationIEnumerator;

  private void OnEnable()
  {
    TimeManager.onEverySecondUpdate += UpdateContent;

    if(animationIEnumerator != null)
    {
      StartCoroutine(animationIEnumerator);
    }
  }

  private void OnDisable()
  {
    TimeManager.onEverySecondUpdate -= UpdateContent;
  }

  public override void Show(bool animation = true)
  {
    base.Show(animation);

    UpdateContent();
    UpdateBoosts();
  }

  public override void Hide(bool animation = true)
  {
    base.Hide(animation);

    onClickCloseButton = null;
  }

  private void UpdateContent()
  {
    // All five are hidden first; then either the stop button alone or one free and one ads button
    // turn on.
    spinAdsButton.gameObject.SetActive(false);
    spinAdsButtonDisabled.gameObject.SetActive(false);
    spinFreeButton.gameObject.SetActive(false);
    spinFreeButtonDisabled.gameObject.SetActive(false);
    stopButton.gameObject.SetActive(false);

    if(animationIEnumerator != null)
    {
      stopButton.gameObject.SetActive(true);
    }
    else
    {
      // The stored ticks are the UTC moment the free spin unlocks; 90 seconds left gives
      // totalSeconds 90.
      var date = new DateTime(Player.SpinnerFreeDate);

      if(date >= DateTime.UtcNow)
      {
        spinFreeButtonDisabled.gameObject.SetActive(true);

        var totalSeconds = (int)date.Subtract(DateTime.UtcNow).TotalSeconds;
        spinFreeButtonDisabledText.text = totalSeconds.ToDateTimeFormat();
      }
      else
      {
        spinFreeButton.gameObject.SetActive(true);
      }

      date = new DateTime(Player.SpinnerAdsDate);

      if(date >= DateTime.UtcNow)
      {
        spinAdsButtonDisabled.gameObject.SetActive(true);

        var totalSeconds = (int)date.Subtract(DateTime.UtcNow).TotalSeconds;
        spinAdsButtonDisabledText.text = totalSeconds.ToDateTimeFormat();
      }
      else if(AdsController.Instance.IsReady())
      {
        spinAdsButton.gameObject.SetActive(true);
      }
      else
      {
        spinAdsButtonDisabled.gameObject.SetActive(true);
        spinAdsButtonDisabledText.text = Localization.Instance.Get("B_SPIN");
      }
    }
  }

  private void UpdateBoosts()
  {
    // uiBoosts must be ordered like E_BoostType: Swap, Break, Remove, Find.
    uiBoosts[(int)E_BoostType.Swap].SetCount(Player.BoostSwap);
    uiBoosts[(int)E_BoostType.Break].SetCount(Player.BoostBreak);
    uiBoosts[(int)E_BoostType.Remove].SetCount(Player.BoostRemove);
    uiBoosts[(int)E_BoostType.Find].SetCount(Player.BoostFind);
  }

  private void StartSpinner()
  {
    // Reset first: a true left from the last spin would end acceleration as soon as speed hit its
    // cap.
    isStop = false;
    // Stored before starting, so the coroutine's first UpdateContent already shows the stop
    // button.
    animationIEnumerator = Animation();
    StartCoroutine(animationIEnumerator);

    Statistics.StartSpinnerCount++;

    GameAnalyticsSDK.GameAnalytics.NewDesignEvent("startSpinner:levelId_" + LevelManager.Instance.CurrLevelIndex);
  }

  private void GivePrize(E_Prize prize)
  {
    switch(prize)
    {
      case E_Prize.BoostSwap:   Player.BoostSwap++;   UpdateBoosts(); break;
      case E_Prize.Coins_5:     Player.Coins += 5;    WindowManager.Instance.GetTopBar().SetCoins(Player.Coins, true); break;
      case E_Prize.Coins_200:   Player.Coins += 200;  WindowManager.Instance.GetTopBar().SetCoins(Player.Coins, true); break;
      case E_Prize.Coins_10:    Player.Coins += 10;   WindowManager.Instance.GetTopBar().SetCoins(Player.Coins, true); break;
      case E_Prize.BoostRemove: Player.BoostRemove++; UpdateBoosts(); break;
      case E_Prize.Coins_100:   Player.Coins += 100;  WindowManager.Instance.GetTopBar().SetCoins(Player.Coins, true); break;
      case E_Prize.BoostFind:   Player.BoostFind++;   UpdateBoosts(); break;
      case E_Prize.BoostsAll:
        Player.BoostSwap++;
        Player.BoostRemove++;
        Player.BoostBreak++;
        Player.BoostFind++;
        UpdateBoosts();
      break;
      case E_Prize.BoostBreak:  Player.BoostBreak++;  UpdateBoosts(); break;
      case E_Prize.Coins_50:    Player.Coins += 50;   WindowManager.Instance.GetTopBar().SetCoins(Player.Coins, true); break;
    }

    prizeWindow.Show(prize, true);
  }

  private IEnumerator Animation()
  {
    UpdateContent();

    yield return new WaitForSeconds(0.2f);
    var tick    = Resources.Load<AudioClip>(Config.SOUND_SPINNER);
    // The wheel is drawn at -angle, so 360 minus its z rotation recovers angle; a z of 324 gives
    // 36.
    var angle   = 360 - whellRectTransform.rotation.eulerAngles.z;
    var speed   = 0f;
    var speedMax = 10f;
    var segment = 0;

    var factor = 0f;

    // Cumulative pick: with rnd 0.17 the sum is 0.15 at index 0 and 0.18 at index 1, so the prize
    // is Coins_5.
    var rnd = UnityEngine.Random.value;
    var sum = 0f;

    for(int i = 0; i < chancePrizes.Length; i++)
    {
      sum += chancePrizes[i];

      if(sum >= rnd)
      {
        currPrize = (E_Prize)i;
        break;
      }
    }

    // Speed, in degrees per frame, grows by 15 per second up to 10; the loop ends only once a stop
    // is requested and speed is at the cap.
    while(!isStop || speed < speedMax)
    {
      if(speed > speedMax)
      {
        speed = speedMax;
      }
      else
      {
        speed += Time.deltaTime * 15;
      }

      angle += speed;
      if(angle >= 360) angle %= 360;

      whellRectTransform.rotation = Quaternion.Euler(0, 0, -angle);

      factor += Time.deltaTime;

      if(factor > 5)
      {
        isStop = true;
      }

      // The first segment whose upper edge exceeds angle is current, and a tick plays on each
      // change; angles of 342 and above match none.
      for(int i = 0; i < anglePrizes.Length; i++)
      {
        if(angle < anglePrizes[i] + 18)
        {
          if(segment != i)
          {
            AudioManager.Instance.PlaySound(tick);
          }

          segment = i;
          break;
        }
      }

      yield return null;
    }

    var startAngle  = angle;
    // Two extra turns plus jitter of up to 12 degrees, inside the segment's 18; for Coins_200 that
    // is 792 plus or minus 12.
    var targetAngle = anglePrizes[(int)currPrize] + 720 + UnityEngine.Random.Range(-12f, 12f);
    factor          = 0;

    while(factor < 1)
    {
      // At 0.1 per second the slow-down lasts about ten seconds; LerpUnclamped lets curve values
      // outside 0 to 1 overshoot.
      factor += Time.deltaTime * 0.1f;

      if(factor > 1) factor = 1;

      angle = Mathf.LerpUnclamped(startAngle, targetAngle, accelerateAnimationCurve.Evaluate(factor));
      // Kept below 360 for the segment lookup; 792 ends at 72, the Coins_200 angle.
      if(angle >= 360) angle %= 360;
      
      whellRectTransform.rotation = Quaternion.Euler(0, 0, -angle);

      for(int i = 0; i < anglePrizes.Length; i++)
      {
        if(angle < anglePrizes[i] + 18)
        {
          if(segment != i)
          {
            AudioManager.Instance.PlaySound(tick);
          }

          segment = i;
          break;
        }
      }

      yield return null;
    }

    // Cleared before UpdateContent so the spin buttons come back and closing works again.
    animationIEnumerator = null;

    UpdateContent();
    GivePrize(currPrize);
  }

  public void OnClickCloseButton()
  {
    AudioManager.Instance.PlaySound(Config.SOUND_CLICK_1);

    if(animationIEnumerator != null)
    {
      return;
    }

    if(onClickCloseButton != null)
    {
      onClickCloseButton();
    }
  }

  public void OnClickFreeSpinButton()
  {
    AudioManager.Instance.PlaySound(Config.SOUND_CLICK_1);

    // The next free spin unlocks 24 hours from now, saved before the spin starts.
    Player.SpinnerFreeDate = DateTime.UtcNow.AddDays(1).Ticks;
    PlayerPrefs.Save();
    StartSpinner();
  }

  public void OnClickAdsSpinButton()
  {
    AudioManager.Instance.PlaySound(Config.SOUND_CLICK_1);

    AdsController.Instance.ShowVideo((value) =>
    {
      // Spins only when the video callback reports true; the next ad spin then unlocks in 30
      // minutes.
      if(value == true)
      {
        Player.SpinnerAdsDate = DateTime.UtcNow.AddMinutes(30).Ticks;
        PlayerPrefs.Save();
        StartSpinner();
      }
    });
  }

  public void OnClickStopButton()
  {
    AudioManager.Instance.PlaySound(Config.SOUND_CLICK_1);

    // Only requests a stop; the wheel still reaches full speed before slowing onto the prize.
    isStop = true;
  }
}
