using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level node of a world map: its number, open or locked, and the stars won. A tap on an open
/// node opens the level window through the map interface.
/// </summary>
public class MapLevel : MonoBehaviour {
	[SerializeField]
	int levelIndex;

	[SerializeField]
	Text levelText;
	[SerializeField]
	GameObject openGameObject;
	[SerializeField]
	GameObject closeGameObject;
	[SerializeField]
	GameObject[] starGameObjects;


	public RectTransform rectTransform;


	public Level level {
		get;
		private set;
	}

	/// <summary>
	/// Called by UiWorld when the world is built, so the node shows the saved progress.
	/// </summary>
	public void Init() {
		level = LevelManager.Instance.GetLevel(levelIndex);

		levelText.text = levelIndex.ToString();

		openGameObject.SetActive(level.IsOpen);
		closeGameObject.SetActive(!level.IsOpen);

		for(int i = 0; i < starGameObjects.Length; i++) {
			starGameObjects[i].SetActive(level.IsOpen && i < level.Stars);
		}
	}

	public void OnClickButton() {
		// A locked level does not react.
		if(!level.IsOpen) {
			return;
		}

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
		FindObjectOfType<MapInterface>().ShowLevelWindow(level.index);
	}
}
