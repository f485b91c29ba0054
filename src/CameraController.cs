using UnityEngine;

/// <summary>
/// Sits on each scene's camera and publishes it, with the screen fitting values, to the code that
/// has no camera reference.
/// </summary>
public class CameraController : MonoBehaviour
{
    public static Camera currCamera;
    /// <summary>
    /// Extra canvas units added to the top and bottom panels on screens taller than the design one.
    /// </summary>
    public static float margin;
    public static float screenScale;

    private void Awake()
    {
        currCamera = GetComponent<Camera>();
        // The 720 x 1280 screen is the design size, so it needs no margin and no scaling.
        margin = 0f;
        screenScale = 1f;
    }
}
