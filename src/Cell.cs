/*
 * Places a grid cell, records its grid position and tags it, then adds two trigger colliders and
 * swaps which one is active when the cell is selected or unselected.
 */
using UnityEngine;
using UnityEngine.UI;  

public class Cell : BaseMonoBehaviour {

#region CONSTANS

    public const string TAG = "Cell";
    public const float WIDTH = 64f;
    public const float HEIGHT = 64f;

#endregion // CONSTANS
#region PRIVATE_FILEDS

    private CircleCollider2D circleCollider2D;
    private BoxCollider2D boxCollider2D;
#endregion // PRIVATE_FILEDS

#region PROPERTIES

    public Pos2 Pos {
        get;
        private set;
    }
#endregion // PROPERTIES

#region PUBLIC_METHODS

    /// <summary>
    /// Must run before Select or UnSelect, which use the colliders added here; after it both
    /// colliders are enabled until one of those is called.
    /// </summary>
    public void Initialize(Vector3 position, Pos2 pos) {
        transform.localPosition = position;
        Pos = pos;

        tag = TAG;

        circleCollider2D = gameObject.AddComponent<CircleCollider2D>();
        circleCollider2D.isTrigger = true;
        // A radius of 28 is less than half the 64-unit width, so the selected circle covers less
        // area than the box.
        circleCollider2D.radius = 28;
        boxCollider2D = gameObject.AddComponent<BoxCollider2D>();
        boxCollider2D.isTrigger = true;
        boxCollider2D.size = new Vector2(WIDTH, HEIGHT);
    }

    public void Select() {
        circleCollider2D.enabled = true;
        boxCollider2D.enabled = false;
    }

    public void UnSelect() {
        circleCollider2D.enabled = false;
        boxCollider2D.enabled = true;
    }

#endregion // PUBLIC_METHODS
}
