/*
 * Map world: Init fetches the world by worldIndex, initializes the child MapLevel components and
 * shows only map objects below the last open level. GetLevelPosition, valid only after Init,
 * returns a level's anchored position, or zero if no level matches.
 */
using UnityEngine;

public class UiWorld : MonoBehaviour {
	[SerializeField]
	int worldIndex;


	MapLevel[] mapLevels;

	MapLevelObject[] mapLevelObjects;

	
	public RectTransform rectTransform;


	public World world {
		get;
		private set;
	}

	public void Init() {
		world = LevelManager.Instance.GetWorld(worldIndex);

		mapLevels = gameObject.GetComponentsInChildren<MapLevel>();
		
		for(int i = 0; i < mapLevels.Length; i++) {
			mapLevels[i].Init();
		}

		var lastOpenLevel = LevelManager.Instance.GetLastOpenLevel();

		mapLevelObjects = gameObject.GetComponentsInChildren<MapLevelObject>();
		
		for(int i = 0; i < mapLevelObjects.Length; i++) {
			if(mapLevelObjects[i].LevelIndex < lastOpenLevel.index) {
				mapLevelObjects[i].gameObject.SetActive(true);
			}
			else {
				mapLevelObjects[i].gameObject.SetActive(false);
			}
		}

		switch (world.index) {
			// For world index 2 this overrides the first map object: it is shown only while the
			// last open level lies strictly between that object's level and the world's last
			// level.
			case 2:
				if(lastOpenLevel.index > mapLevelObjects[0].LevelIndex && lastOpenLevel.index < world.lastLevelIndex) {
					mapLevelObjects[0].gameObject.SetActive(true);
				}
				else {
					mapLevelObjects[0].gameObject.SetActive(false);
				}
			break;
		}
	}


	public Vector2 GetLevelPosition(int levelIndex) {
		for(int i = 0; i < mapLevels.Length; i++) {
			if(mapLevels[i].level.index == levelIndex) {
				return mapLevels[i].rectTransform.anchoredPosition;
			}
		}
		return Vector3.zero;
	}
}
