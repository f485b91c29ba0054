/*
 * Shows the level-won result. Show stores stars, score and level, turns every star off and hides
 * the friend bar; once the show animation ends, a coroutine lights the stars, unlocks the restart
 * and map buttons, then shows the friend bar, uploading levels first when this level is not
 * synced.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class WinWindow : Window
{
  [SerializeField] private UiStar[]           uiStars;
  [SerializeField] private Text               scoreText;
  [SerializeField] private UiLevelFrendBar     uiLevelFrendBar;

  public   Action onClickRestartButton;
  public   Action onClickMapButton;
  
  private int     stars;
  private int     score;
  private Level   level;
  private bool    isButtonAccess;

  public void Show(int stars, int score, Level level, bool animation = true)
  {
    base.Show(animation);

    this.stars  = stars;
    this.score  = score;
    this.level  = level;

    // Button clicks are ignored until the star animation finishes.
    isButtonAccess = false;

    for(int i = 0; i < uiStars.Length; i++)
    {
      uiStars[i].IsOn = false;
    }

    scoreText.text = string.Format(Localization.Instance.Get("W_B_WIN"), this.score);
    uiLevelFrendBar.Hide();
  }

  public override void Hide(bool animation = true)
  {
    base.Hide(animation);

    onClickRestartButton  = null;
    onClickMapButton      = null;
  }

  public override void OnEndShowAnimation()
  {
    base.OnEndShowAnimation();

    // Uses the stars saved by Show, so Show must run first.
    StartCoroutine(Animation(stars));
  }

  public void ShowLevelFrendBar()
  {
    // Shown only when Player has an access token; otherwise the bar stays hidden.
    if(!string.IsNullOrEmpty(Player.AccessToken))
    {
      uiLevelFrendBar.Show(level.index);
    }
  }

  public void OnClickRestartButton()
  {
    if(!isButtonAccess)
    {
      return;
    }

    AudioManager.Instance.PlaySound(Config.SOUND_CLICK_1);

    if(onClickRestartButton != null)
    {
      onClickRestartButton();
    }
  }

  public void OnClickMapButton()
  {
    if(!isButtonAccess)
    {
      return;
    }

    AudioManager.Instance.PlaySound(Config.SOUND_CLICK_1);

    if(onClickMapButton != null)
    {
      onClickMapButton();
    }
  }

  /// <summary>
  /// The stars value must not exceed uiStars or SOUND_STARS in length. There is one second of
  /// delay, then 0.4 seconds per star.
  /// </summary>
  private IEnumerator Animation(int stars)
  {
    yield return new WaitForSeconds(1);

    for(int i = 0; i < stars; i++)
    {
      AudioManager.Instance.PlaySound(Config.SOUND_STARS[i]);
      uiStars[i].IsOn = true;
      yield return new WaitForSeconds(0.4f);
    }

    yield return new WaitForSeconds(1);

    // Set before the friend bar step, so the buttons work even if the upload never calls back.
    isButtonAccess = true;

    // A synced level shows the bar now; otherwise it waits for the upload callback.
    if(level.IsSync)
    {
      ShowLevelFrendBar();
    }
    else
    {
      NetworkController.Instance.UploadLevels(() =>
      {
        ShowLevelFrendBar();
      });
    }
  }
}
