using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using AssetBundles;

public class LoaderContoller : MonoBehaviour {
	[SerializeField]
	private LanguageWindow		languageWindow;
	[SerializeField]
	private ErrorWindow			errorWindow;
	[SerializeField]
	private Text				statusText;
	[SerializeField]
	private Image				progressBarImage;

	/// <summary>
	/// Runs the loading steps in a fixed order: analytics, Facebook, language, packages, guest
	/// sign-up, store, then the main menu.
	/// </summary>
	private IEnumerator Start () {
		GameAnalytics.Initialize ();

		// Инициализации Facebook.
		NetworkController.Instance.InitFb ();

		// Ожидаем инициализации фейсбука.
		yield return new WaitForSeconds (0.5f);

		// English is set before the packages download because the localization package variant is
		// picked from the current language.
		Localization.Instance.SetLanguage (SystemLanguage.English);

		// Скачивание пакетов.
		yield return DownloadBundles ();

		// Ожидаем закгрузки данных игрока.
		yield return new WaitForSeconds (0.5f);

		// Регистрация гостевого пользователя.
		if (Player.Id == 0) {
			yield return RegistrationUserGuest ();

			// Ожидаем закгрузки данных игрока.
			yield return new WaitForSeconds (0.5f);
		}

		// Инициализация магазина.
		yield return StoreInitialized ();

		// Ожидаем инициализации магазина.
		yield return new WaitForSeconds (0.5f);

		// Загрузка главного меню.
		yield return LoadScene ();
	}

	/// <summary>
	/// Asks for a language only when there is no session key, and waits until the window is hidden.
	/// </summary>
	private IEnumerator SelectLanguge () {
		if (string.IsNullOrEmpty (Player.SessionKey)) {
			languageWindow.onClickLanguageButton	+= (value) => {
				Localization.Instance.SetLanguage (value);
				languageWindow.Hide (true);
			};
			languageWindow.Show (Localization.Instance.Get ("W_T_LANGUAGE"), Localization.Instance.Get ("W_B_LANGUAGE"), true);

			while (languageWindow.IsShow ()) {
				yield return null;
			}
		}
	}

	private IEnumerator DownloadBundles () {
		string[]		bundleNames = new string[]{
			// Сцены
			"scenes", 
			// Общие файлы.
			"common",
			// Языковые файлы.
			"localization"
		};

		// Указываем язык для bundle.
		AssetBundles.BundleManager.Instance.SetAssetBundleVariantName ("localization", Localization.Instance.Language.ToString ().ToLower ());

		// Закачиваем все пакеты.
		for (int i = 0; i < bundleNames.Length; i++) {
			DownloadOperation	downloadOperation = BundleManager.Instance.DownloadAssetBundle (bundleNames [i]);

			// Ожидаем пока загрузиться пакет.
			while (downloadOperation.isDone == false) {
				// Shows the package number and its own percent, for example package 2 of 3 at 40%.
				statusText.text			= string.Format (Localization.Instance.Get ("DOWNLOAD_PACKAGE"), i + 1, bundleNames.Length, downloadOperation.progress * 100f);
				// Overall fill spreads packages evenly, for example index 1 at 50% gives (1+0.5)/3
				// = 0.5.
				progressBarImage.fillAmount = (i + downloadOperation.progress) / bundleNames.Length;
				yield return null;
			}

			// Обработка ошибок.
			if (string.IsNullOrEmpty (downloadOperation.error) == false) {
				// Закрываем окно ошибки.
				errorWindow.onClickCloseButton += () => {
					errorWindow.Hide (false);
				};

				// Показываем окно ошибки.
				errorWindow.Show (Localization.Instance.Get ("W_T_ERROR"), downloadOperation.error, true);

				// Ожидаем закрытия окна.
				while (errorWindow.IsShow ()) {
					yield return null;
				}

				// Повторения загрузки.
				i--;
				continue;
			}
		}

		// В случае удачной загрузки показываем полную обводку прогресс-бара.
		progressBarImage.fillAmount	= 1f;
	}

	private IEnumerator RegistrationUserGuest () {
		statusText.text	= Localization.Instance.Get ("REGISTRATION_USER");

		while (true) {
			// Retries with no limit until a player id is set; an error window shown elsewhere is
			// waited out before each retry.
			UnityWebRequest		www = NetworkController.Instance.RegistrationUserGuest (null);

			while (www.isDone == false) {
				yield return null;
			}
			// Waits one more frame after the request so the response can update Player.Id.
			yield return null;

			// Перепроверяем был ли получен id пользователя.
			if (Player.Id == 0) {
				// Получаем ссылку на окно ошибки.
				ErrorWindow		errorWindow = WindowManager.Instance.GetWindow<ErrorWindow> ();

				// Ожидаем закрытия окна.
				while (errorWindow.IsShow ()) {
					yield return null;
				}

				// Повторения регистрации.
				continue;
			}
			break;
		}
	}

	private IEnumerator StoreInitialized () {
		statusText.text		= Localization.Instance.Get ("STORE_INIT");

		// Подписка на события окончания регистрации.
		bool		isInitialized = false;
		// Success and failure both end the wait, so loading goes on even when the store fails to
		// start.
		System.Action		OnInitialized = () => {
			isInitialized = true;
		};
		System.Action		OnInitializeFailed = () => {
			isInitialized = true;
		};
		PurchaseHandler.onInitialized		+= OnInitialized;
		PurchaseHandler.onInitializeFailed	+= OnInitializeFailed;

		// Запуск ининциализации магазина.
		SingletonResources<StoreController>.Instance.Initialize ();

		// Ожидаем успеха инициализации.
		while (isInitialized == false) {
			yield return null;
		}

		// Отписка события.
		PurchaseHandler.onInitialized		-= OnInitialized;
		PurchaseHandler.onInitializeFailed	-= OnInitializeFailed;

		// Получаем ссылку на окно ошибки.
		ErrorWindow		errorWindow = WindowManager.Instance.GetWindow<ErrorWindow> ();

		// Ожидаем закрытия окна.
		while (errorWindow.IsShow ()) {
			yield return null;
		}
	}

	private IEnumerator LoadScene () {
		statusText.text		= Localization.Instance.Get ("LOADING");
		AsyncOperation	asyncOperation = SceneManager.LoadSceneAsync ("MainScene");

		while (asyncOperation.isDone == false) {
			yield return null;
		}
	}

	#region DEBUG

	[ContextMenu ("PlayerPrefs.DeleteAll")]
	private void WipeAll () {
		FileManager.Delete (Application.persistentDataPath + "/save.bytes");
		PlayerPrefs.DeleteAll ();
		PlayerPrefs.Save ();
	}

	#endregion
}
