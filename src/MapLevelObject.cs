using UnityEngine;

/// <summary>
/// A decoration of a world map that appears once the player has passed its level (UiWorld shows
/// or hides it).
/// </summary>
public class MapLevelObject : MonoBehaviour {
	[SerializeField]
	int levelIndex;


	public int LevelIndex {
		get { return levelIndex; }
	}
}
