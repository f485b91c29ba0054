/*
 * Singleton holding the text table for the current language. The Instance getter creates a
 * persistent object on first use, and Awake picks the saved, system or default language.
 * SetLanguage stores the choice in PlayerPrefs, reloads the table and raises onChangeLanguage. Get
 * returns the key itself when no entry exists, while GetSprite and GetTexture use the looked-up
 * text as a Resources path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour {
	private static Localization		instance;
	private List<SystemLanguage>	languages = new List<SystemLanguage> { 
		// Русский язык.
		SystemLanguage.Russian,
		// Английский язык.
		SystemLanguage.English,
	};
	private SystemLanguage			defaultLanguage = SystemLanguage.English;
	private Dictionary<string, string>	localizedText = new Dictionary<string, string> ();

	public static event Action<SystemLanguage>		onChangeLanguage;

	public static Localization Instance {
		get {
			// Создам объект менеджера локализации, если его небыло.
			if (instance == null) {
				// AddComponent runs Awake straight away on this active object, which assigns
				// instance, so the getter can return it in the same call.
				new GameObject ("LocalizationManager").AddComponent<Localization> ();
			}
			return instance;
		}
	}

	public SystemLanguage Language {
		// The language is stored in PlayerPrefs under "language"; Unknown comes back when nothing
		// is saved, and Awake treats that as an unsupported language.
		get { return (SystemLanguage)PlayerPrefs.GetInt ("language", (int)SystemLanguage.Unknown); }
		private set { PlayerPrefs.SetInt ("language", (int)value); }
	}

	public SystemLanguage[] Languages {
		get { return languages.ToArray (); }
	}

	public SystemLanguage DefaultLanguage {
		get { return defaultLanguage; }
	}

	#region MonoBehaviour

	private void Awake () {
		// Делаем одиночкой.
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);

			// Проверяем сохронённый язык.
			if (languages.Contains (Language) == false) {
				// Для России.
				if (Application.systemLanguage == SystemLanguage.Russian) {
					// An unsaved or unsupported language becomes Russian on Russian systems and
					// the default otherwise; SetLanguage saves that choice and loads its table.
					SetLanguage (SystemLanguage.Russian);
				} else {
					SetLanguage (defaultLanguage);
				}
			} else {
				// A valid saved language only needs its table loaded; no change event is raised on
				// this path.
				LoadLocalizedText (Language);
			}
		}
	}

	#endregion

	#region Public methods

	public void SetLanguage (SystemLanguage value) {
		Debug.Log ("SetLanguage: " + value);

		// Unsupported languages are logged and ignored, leaving the saved language, the table and
		// the listeners untouched.
		if (languages.Contains (value) == false) {
			Debug.LogError ("Does not scontain language " + value);
			return;
		}

		Language = value;

		LoadLocalizedText (Language);

		if (onChangeLanguage != null) {
			onChangeLanguage (Language);
		}
	}

	#endregion

	#region Private methods

	private void LoadLocalizedText (SystemLanguage language) {
		// For example, English loads the resource "Localization/English".
		LoadLocalizedText ("Localization/" + language);
	}

	private void LoadLocalizedText (string fileName) {
		// Формирует пустой словарь.
		localizedText = new Dictionary<string, string> ();

		// Загружаем файл ресурса.
		TextAsset		textAsset = Resources.Load<TextAsset> (fileName);

		// Проверка наличия файла.
		if (textAsset != null) {
			// Построчное чтение
			string[]		dataLines = textAsset.text.Split ("\n" [0]);

			// Данные в словарь.
			for (int i = 0; i < dataLines.Length; i++) {
				// Each line is split on " ~ ": the first part is the key and the second is the
				// text, with literal \n sequences turned into line breaks. Lines without the
				// separator are skipped, parts after a second separator are dropped, and Add
				// throws if a key appears twice.
				string[]		items = dataLines [i].Split (new string[]{ " ~ " }, StringSplitOptions.None);
				if (items.Length > 1) {
					localizedText.Add (items [0], items [1].Replace ("\\n", "\n"));
				}
			}

			Debug.Log ("Data loaded, dictionary contains: " + localizedText.Count + " entries");
		} else {
			// The table stays empty in this case, so every Get call returns its key unchanged.
			Debug.LogError ("Cannot find file! " + fileName);
		}
	}

	public string Get (string key) {
		// A missing key falls back to the key itself, so text without a translation shows its key
		// instead of failing.
		if (localizedText.ContainsKey (key) == false) {
			return key;
		}

		return localizedText [key];
	}

	public Sprite GetSprite (string key) {
		if (localizedText.ContainsKey (key) == false) {
			return null;
		}

		// The table value for the key is used as a Resources path; null comes back when either the
		// key or the asset is missing.
		Sprite		sprite;

		// Проверяем наличие в папке ресурсов.
		sprite = Resources.Load<Sprite> (Get (key));
		if (sprite != null) {
			return sprite;
		}

		return null;
	}

	public Texture GetTexture (string key) {
		if (localizedText.ContainsKey (key) == false) {
			return null;
		}

		// Uses the same lookup as GetSprite, but loads a Texture from the mapped path.
		Texture		texture = Resources.Load<Texture> (Get (key));
		if (texture != null) {
			return texture;
		}

		return null;
	}
		
	#endregion
}
