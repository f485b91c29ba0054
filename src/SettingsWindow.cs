/*
 * A settings screen. Show hides every logout button and link group, reveals those for the
 * logged-in social network (or the Fb link group alone when there is no access token), and writes
 * the app version and player id. Logout asks for confirmation through the shared MessageWindow. A
 * coroutine then logs out of the network, registers a guest account until the player id is
 * nonzero, and loads the map scene. Other buttons redeem promo codes or open external links.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsWindow : Window {

  public System.Action onClickCloseButton;

  [SerializeField]
  private Button logoutVkButton;
  [SerializeField]
  private Button logoutOkButton;
  [SerializeField]
  private Button logoutFbButton;

  [SerializeField]
  private GameObject promoGameObject;
  [SerializeField]
  private InputField promoInputField;

  [SerializeField]
  private GameObject linksVkGameObject;
  [SerializeField]
  private GameObject linksOkGameObject;
  [SerializeField]
  private GameObject linksFbGameObject;

  [SerializeField]
  private Text versionText;

  public override void Show(bool animation = true) {
    base.Show(animation);

    logoutVkButton.gameObject.SetActive(false);
    logoutOkButton.gameObject.SetActive(false);
    logoutFbButton.gameObject.SetActive(false);
    linksVkGameObject.SetActive(false);
    linksOkGameObject.SetActive(false);
    linksFbGameObject.SetActive(false);

    // With a token whose social type the switch does not list, no logout button or link group is
    // revealed.
    if (!string.IsNullOrEmpty(Player.AccessToken)) {
      switch (Player.SocialType) {
        case E_SocialType.Vk: logoutVkButton.gameObject.SetActive(true); linksVkGameObject.SetActive(true); break;
        case E_SocialType.Ok: logoutOkButton.gameObject.SetActive(true); linksOkGameObject.SetActive(true); break;
        case E_SocialType.Fb: logoutFbButton.gameObject.SetActive(true); linksFbGameObject.SetActive(true); break;
      }
    }
    else {
      linksFbGameObject.SetActive(true);
    }

    versionText.text = string.Format(Localization.Instance.Get("SETTINGS_VERSION"), Application.version, Player.Id);
  }

  public override void Hide(bool animation = true) {
    base.Hide(animation);

    onClickCloseButton = null;
  }

  public void OnClickCloseButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

    if (onClickCloseButton != null) {
      onClickCloseButton();
    }
  }

  public void OnClickLogoutButton() {
    // Handlers are added with +=, and MessageWindow's Hide clears them, so each logout prompt
    // starts with no leftover handlers.
    var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
    messageWindow.onClickCancelButton += () => {
      messageWindow.Hide();
    };
    messageWindow.onClickOkButton += () => {
      messageWindow.Hide();
      StartCoroutine(LogoutUser());
    };
    messageWindow.Show(Localization.Instance.Get("W_T_LOGOUT"), Localization.Instance.Get("W_B_LOGOUT"));
  }

  private System.Collections.IEnumerator LogoutUser() {
    SingletonMonoBehaviour<AdsController>.Instance.IsAvailablePauseAds = false;
    bool isLogout = false;
    System.Action callback = () => {
      isLogout = true;
    };
    switch (Player.SocialType) {
      case E_SocialType.Vk: break;
      case E_SocialType.Ok: break;
      case E_SocialType.Fb: NetworkController.Instance.LogoutFb(callback); break;
    }

    // Checks once per frame until the logout callback has set isLogout.
    while (!isLogout) {
      yield return null;
    }

    // Retries guest registration until Player.Id is nonzero, and after each failed attempt waits
    // for the ErrorWindow to close before trying again.
    while (true) {
      var registrationUserGuest = NetworkController.Instance.RegistrationUserGuest(null);
      while (!registrationUserGuest.isDone) {
        yield return null;
      }

      // One extra frame passes after the request is done before Player.Id is read.
      yield return null;
      if (Player.Id != 0) {
        break;
      }

      var errorWindow = WindowManager.Instance.GetWindow<ErrorWindow>();
      while (errorWindow.IsShow()) {
        yield return null;
      }
    }

    SceneController.Instance.LoadScene("MapScene");
  }

  public void OnClickPromoButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

    // Codes shorter than three characters are ignored without a request, and a sent code clears
    // the field.
    if (promoInputField.text.Length < 3) {
      return;
    }

    NetworkController.Instance.UseCode(promoInputField.text);
    promoInputField.text = string.Empty;
  }

  public void OnClickSiteButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
    Application.OpenURL("http://studio.example/");
  }

  public void OnClickVkGroupButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
    Application.OpenURL("https://vk.com/wordica");
  }

  public void OnClickOkGroupButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
    Application.OpenURL("https://ok.ru/group/53388346917070");
  }

  public void OnClickVkgamesButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
    Application.OpenURL("https://vk.com/vkgames");
  }

  public void OnClickMiveviaButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
    Application.OpenURL("http://partner.example");
  }
}
