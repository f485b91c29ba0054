/*
 * Defines what a screen controller must provide: a page enum for the play, pause, loss and win
 * screens, plus abstract hooks that a subclass implements to show score, steps, tasks, collected
 * words, boost selection and page changes.
 */
using UnityEngine;
using UnityEngine.UI;


public abstract class InterfaceController : BaseMonoBehaviour
{
    public enum E_Page
    {
        Play,
        Pause,
        Loss,
        Win
    }

    public abstract void UpdateLevelTask();
    public abstract void SetScore(int score);
    public abstract void SetSteps(int steps);
    public abstract void Restart(Level level);
    public abstract void ShowPlay();
    public abstract void ShowPause();
    public abstract void ShowWin(int stars, int score);
    public abstract void ShowLoss(bool isScore);
    public abstract void ShowCollectWord(string word, int score = 0);
    public abstract void HideCollectWord();
    public abstract void SelectBoost(E_BoostType boosttype);
    public abstract void UnselectBoost();
}
