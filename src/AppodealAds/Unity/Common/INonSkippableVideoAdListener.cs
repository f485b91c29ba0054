/*
 * Callbacks for non-skippable video load, failure, display, completion and close, with close
 * reporting completion.
 */
namespace AppodealAds.Unity.Common
{
  public interface INonSkippableVideoAdListener
  {
    void onNonSkippableVideoLoaded();

    void onNonSkippableVideoFailedToLoad();

    void onNonSkippableVideoShown();

    void onNonSkippableVideoFinished();

    void onNonSkippableVideoClosed(bool finished);
  }
}
