/*
 * Finds windows by type among a serialized set and tracks open windows as a stack. Add draws only
 * the Window layer and moves earlier windows to z 1500 out of sight, placing the new one at the
 * origin; Remove reveals the new top window, or restores every layer once none are open.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindowManager : MonoBehaviour
{
  public static WindowManager Instance { get; private set; }

  [SerializeField] private Window[]           windows;
  [SerializeField] private UiPreloader        uiPreloader;
  [SerializeField] private UiTopBar           uiTopBar;

  private List<Window>        windowList = new List<Window>();
  private Vector3             visiblePosition   = Vector3.zero;
  private Vector3             invisiblePosition = new Vector3(0, 0, 1500);

  private static WindowManager instance;

  private void Awake()
  {
    Instance = this;
  }

  private void Start()
  {
  }

  public T GetWindow<T>() where T : Window
  {
    for(int i = 0; i < windows.Length; i++)
    {
      // Returns the first window of type T or a subclass; if none matches it logs an error and
      // returns null.
      if(windows[i] is T)
      {
        return (T)windows[i];
      }
    }

    Debug.LogError("Window not found: ");
    return null;
  }

  public UiPreloader GetPreloader()
  {
    return uiPreloader;
  }

  public UiTopBar GetTopBar()
  {
    return uiTopBar;
  }

  public void Add(Window window)
  {
    // Shifting 1 by the layer index gives a mask with only that layer.
    CameraController.currCamera.cullingMask = 1 << LayerMask.NameToLayer("Window");

    for(int i = 0; i < windowList.Count; i++)
    {
      windowList[i].rectTransform.anchoredPosition3D = invisiblePosition;
    }

    window.rectTransform.anchoredPosition3D = visiblePosition;
    windowList.Add(window);
  }

  public void Remove(Window window)
  {
    windowList.Remove(window);

    if(windowList.Count > 0)
    {
      if(windowList[windowList.Count - 1].rectTransform != null)
      {
        windowList[windowList.Count - 1].rectTransform.anchoredPosition3D = visiblePosition;
      }
    }
    else
    {
      CameraController.currCamera.cullingMask = -1;
    }
  }

  public void RemoveAll()
  {
    // Backwards, so a Hide that takes its window off the list would skip no entries.
    for(int i = windowList.Count - 1; i >= 0; i--)
    {
      if(windowList[i].gameObject != null)
      {
        windowList[i].Hide(false);
      }
    }

    windowList.Clear();
    CameraController.currCamera.cullingMask = -1;
  }
}
