/*
 * Runs a scripted walkthrough for each of a fixed set of level numbers. Each script pauses the
 * game, shows a character window with localized text and voice, moves a hint pointer over the
 * board, and waits for the player to act before letting play go on. IsLevelTutorial tells a caller
 * whether a level has a script, and Restart stops any running script and starts the coroutine for
 * the given level. The coroutine switches GameController between Pause and Resume and waits on
 * ManWindow, UiTutorialButton and GameController at each step. It can also refill the grid or
 * apply a boost itself. When a level's script reaches its end, it sets IsComplete and raises the
 * static onComplete event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;

public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// The scripts use this controller's Pause, Resume, FillGrid, InputPosBoost and
    /// WaitForCollectWord to freeze play, replace the board, apply a boost to a cell and wait for a
    /// collected word.
    /// </summary>
    [SerializeField] GameController gameController;
    /// <summary>
    /// Used only to open a boost through OnClickBoostButton, in levels 5, 21, 22 and 26, before the
    /// script targets a cell with it.
    /// </summary>
    [SerializeField] GameInterface gameInterface;
    /// <summary>
    /// Every script step shares this one object: Hide, ShowPoint, ShowMove and ShowClick all act on
    /// it. Some steps also rotate its transform, so a step that turns it must turn it back, and
    /// Restart resets it for a run that was stopped.
    /// </summary>
    [SerializeField] Pointer pointer;
    /// <summary>
    /// The click-catcher placed over a target rectangle. Its WaitForClick holds a boost step until
    /// the player taps there, and Hide must follow so it does not stay over the board.
    /// </summary>
    [SerializeField] UiTutorialButton uiTutorialButton;

    /// <summary>
    /// Looked up in Start rather than set in the inspector, so it is null until Start has run. The
    /// coroutine first uses it after its opening 1.5 second wait.
    /// </summary>
    ManWindow manWindow;
    /// <summary>
    /// Static, so one subscription hears any TutorialController instance finish. It is raised once
    /// for each run that reaches the end of Tutorial, and never for a run cut short by Restart,
    /// since StopAllCoroutines ends the coroutine before the Invoke.
    /// </summary>
    public static event Action onComplete;

    /// <summary>
    /// Set to false when a run starts and to true just before onComplete. A run stopped by Restart,
    /// or ended by an exception, leaves it false. It is publicly settable, so callers can change it
    /// outside a run.
    /// </summary>
    public bool IsComplete { get; set; }

    /// <summary>
    /// Hides the pointer and the click-catcher when the scene starts, so neither shows until a
    /// script step calls it up.
    /// </summary>
    void Start()
    {
        manWindow = WindowManager.Instance.GetWindow<ManWindow>();

        pointer.Hide();
        uiTutorialButton.Hide();
    }

    /// <summary>
    /// Returns true for exactly the 21 level numbers that have a case in Tutorial, and false for
    /// every other value, including 0 and negatives. The two lists must change together. A number
    /// added here with no case in Tutorial would pause the game through Restart, then complete
    /// after 1.5 seconds with nothing shown and no Resume. A case added only in Tutorial still runs
    /// through Restart, but this method would report false for it.
    /// </summary>
    public bool IsLevelTutorial(int levelIndex)
    {
        switch (levelIndex)
        {
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
            case 6:
            case 9:
            case 13:
            case 14:
            case 18:
            case 21:
            case 22:
            case 23:
            case 25:
            case 26:
            case 28:
            case 32:
            case 57:
            case 121:
            case 151:
            case 196:

                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Pauses the game, hides the pointer (turned back upright) and the click-catcher before
    /// starting, so a previous run that was cut short leaves no pointer or button visible.
    /// StopAllCoroutines must come before StartCoroutine, or two tutorial scripts would drive the
    /// same pointer and window.
    /// </summary>
    public void Restart(int levelIndex)
    {
        // Pausing first keeps the board frozen through the opening wait and the first window.
        // Every level case calls Resume itself once the player has to act; the path for a level
        // with no case never does.
        gameController.Pause();

        pointer.Hide();
        pointer.transform.eulerAngles = Vector3.zero;
        uiTutorialButton.Hide();

        StopAllCoroutines();
        // The coroutine runs synchronously up to its first yield, so IsComplete is already false
        // when this call returns.
        StartCoroutine(Tutorial(levelIndex));
    }

    public void Skip(){
        
    }

    /// <summary>
    /// Each case is a fixed sequence of steps. A step shows a ManWindow line and waits until it
    /// hides, then guides input with the pointer and waits for a word, a key press or a tap,
    /// pausing the game between steps. Each line uses the text key LEVEL_n_k, the voice clip
    /// Level_n_k from the "localization" bundle and a 3 second duration. A level with no case falls
    /// through the switch and completes after the opening wait alone, still paused.
    /// </summary>
    IEnumerator Tutorial(int levelIndex)
    {
        IsComplete = false;
        // The delay before any step, with the board already paused by Restart.
        yield return new WaitForSeconds(1.5f);

        switch (levelIndex)
        {
            // Level 1 teaches word building in four rounds. It guides a word on the starting
            // board, then three times pauses, replaces the whole board with FillGrid and guides
            // the next word. The last board lays the LEVEL_1_WORD letters out as a cross.
            case 1:
                manWindow.Show(Localization.Instance.Get("LEVEL_1_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_1_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                gameController.Resume();
                // The pointer drags along the row at y = -22 from x = -138 to x = 128. The script
                // then waits on WaitForCollectWord with the localized LEVEL_1_WORD text before
                // going on.
                pointer.ShowMove(new Vector3(-138f, -22f, 0), new Vector3(128f, -22f, 0));
                yield return gameController.WaitForCollectWord(Localization.Instance.Get("LEVEL_1_WORD"));

                // Hides the hint and keeps the board frozen for two seconds before it is replaced.
                pointer.Hide();
                gameController.Pause();
                yield return new WaitForSeconds(2f);

                {
                    // The indices read below, 0 to 4, need LEVEL_1_WORD to have at least five
                    // characters in the current language. A shorter word throws
                    // IndexOutOfRangeException inside the coroutine, which ends it without setting
                    // IsComplete or raising onComplete.
                    var letters = Localization.Instance.Get("LEVEL_1_WORD").ToCharArray();
                    // The array is created with both sizes and an initializer, so Grid.CELL_COL
                    // and Grid.CELL_ROW must be constants equal to 7 for this to compile. Every
                    // cell that is not a letter is a FixedChipBase. The pointer paths show that
                    // the first index is the column and the second the row. Here letters 0 to 3
                    // sit in columns 1 to 4 of row 3, and letter 4 sits in column 5 of row 2.
                    // Column 1 is at x ≈ -138, and each column lies about 66 further right, so
                    // column 4 is at 60 and column 5 at 128. Row 3 is at y ≈ -22 and row 2 at y ≈
                    // -92.
                    gameController.FillGrid(new ChipBase[Grid.CELL_COL, Grid.CELL_ROW] {
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new LetterChipBase() { letterId = Wordbook.Instance.GetLetterId(letters[0]) },   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new LetterChipBase() { letterId = Wordbook.Instance.GetLetterId(letters[1]) },   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new LetterChipBase() { letterId = Wordbook.Instance.GetLetterId(letters[2]) },   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new LetterChipBase() { letterId = Wordbook.Instance.GetLetterId(letters[3]) },   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new LetterChipBase() { letterId = Wordbook.Instance.GetLetterId(letters[4]) },   new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase(),  new FixedChipBase() }
            });

                    manWindow.Show(Localization.Instance.Get("LEVEL_1_2"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_1_2"), duration: 3f);
                    yield return manWindow.WaitForHidden();
                    gameController.Resume();
                    // Traces this board in word order: from (-138, -22) across to (60, -22) over
                    // letters 0 to 3, then to (128, -92) for letter 4, one column right and one
                    // row lower.
                    pointer.ShowMove(new Vector3(-138f, -22f, 0), new Vector3(60f, -22f, 0), new Vector3(128, -92f, 0));
                    yield return gameController.WaitForCollectWord(Localization.Instance.Get("LEVEL_1_WORD"));

                    pointer.Hide();
                    gameController.Pause();
                    yield return new WaitForSeconds(2f);

                    // LEVEL_1_WORD2 must have at least three characters, since indices 0 to 2 are
                    // read.
                    letters = Localization.Instance.Get("LEVEL_1_WORD2").ToCharArray();
                    // Places LEVEL_1_WORD2 as a straight run in columns 2 to 4 of row 3. The next
                    // ShowMove follows it from x = -74 to x = 60 at y = -22.
                    gameController.FillGrid(new ChipBase[Grid.CELL_COL, Grid.CELL_ROW] {
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new LetterChipBase() { letterId = Wordbook.Instance.GetLetterId(letters[0]) },   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new LetterChipBase() { letterId = Wordbook.Instance.GetLetterId(letters[1]) },   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new LetterChipBase() { letterId = Wordbook.Instance.GetLetterId(letters[2]) },   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase(),  new FixedChipBase() }
            });

                    manWindow.Show(Localization.Instance.Get("LEVEL_1_3"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_1_3"), duration: 3f);
                    yield return manWindow.WaitForHidden();
                    gameController.Resume();
                    pointer.ShowMove(new Vector3(-74f, -22f, 0), new Vector3(60f, -22f, 0));
                    yield return gameController.WaitForCollectWord(Localization.Instance.Get("LEVEL_1_WORD2"));

                    pointer.Hide();
                    gameController.Pause();
                    yield return new WaitForSeconds(1f);

                    manWindow.Show(Localization.Instance.Get("LEVEL_1_4"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_1_4"), duration: 3f);
                    yield return manWindow.WaitForHidden();
                    // Points at (0, 312) and waits for any key or mouse press. The board stays
                    // paused through this step, since no Resume comes before it.
                    pointer.ShowPoint(new Vector3(0f, 312f, 0f));
                    yield return WaitForAnyKeyDown();

                    pointer.Hide();
                    // Switches back to LEVEL_1_WORD, whose five letters are laid out again as a
                    // cross.
                    letters = Localization.Instance.Get("LEVEL_1_WORD").ToCharArray();
                    // The cross puts letter 0 at column 2 row 3, letter 1 in the centre at column
                    // 3 row 3, letter 2 at column 3 row 4, letter 3 at column 4 row 3, and letter
                    // 4 at column 3 row 2.
                    gameController.FillGrid(new ChipBase[Grid.CELL_COL, Grid.CELL_ROW] {
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new LetterChipBase() { letterId = Wordbook.Instance.GetLetterId(letters[0]) },   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new LetterChipBase() { letterId = Wordbook.Instance.GetLetterId(letters[4]) },   new LetterChipBase() { letterId = Wordbook.Instance.GetLetterId(letters[1]) },   new LetterChipBase() { letterId = Wordbook.Instance.GetLetterId(letters[2]) },   new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new LetterChipBase() { letterId = Wordbook.Instance.GetLetterId(letters[3]) },   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase(),  new FixedChipBase() },
                { new FixedChipBase(),  new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),   new FixedChipBase(),  new FixedChipBase(),  new FixedChipBase() }
                });
                    pointer.Hide();

                    manWindow.Show(Localization.Instance.Get("LEVEL_1_6"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_1_6"), duration: 3f);
                    yield return manWindow.WaitForHidden();
                    gameController.Resume();
                    // Visits the cross in word order: (-74, -22) for letter 0, (-6, -22) for the
                    // centre letter 1, (-6, 46) for letter 2 one row up, (60, -22) for letter 3
                    // and (-6, -92) for letter 4 one row down. A higher row index therefore sits
                    // higher on screen.
                    pointer.ShowMove(new Vector3(-74f, -22f, 0), new Vector3(-6f, -22f, 0), new Vector3(-6f, 46f, 0), new Vector3(60f, -22f, 0), new Vector3(-6f, -92f, 0));
                    yield return gameController.WaitForCollectWord(Localization.Instance.Get("LEVEL_1_WORD"));

                    pointer.Hide();
                }
                break;

            // Level 2 only explains. It shows two window lines around one point-and-press step at
            // (0, 312), then resumes play with no pointer guidance.
            case 2:
                manWindow.Show(Localization.Instance.Get("LEVEL_2_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_2_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                pointer.ShowPoint(new Vector3(0f, 312f, 0f));
                yield return WaitForAnyKeyDown();

                pointer.Hide();
                manWindow.Show(Localization.Instance.Get("LEVEL_2_2"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_2_2"), duration: 3f);
                yield return manWindow.WaitForHidden();

                gameController.Resume();
                break;

            // Shows no window. Play resumes at once and the pointer traces four corners: (-74, 46)
            // and (60, 46) on one row, then (60, -22) and (-74, -22) on the row below.
            case 3:
                gameController.Resume();
                pointer.ShowMove(new Vector3(-74f, 46f, 0), new Vector3(60f, 46f, 0), new Vector3(60f, -22f, 0), new Vector3(-74f, -22f, 0));
                // Here string.Empty goes to WaitForCollectWord instead of a localized word, so no
                // key is looked up for this level.
                yield return gameController.WaitForCollectWord(string.Empty);

                pointer.Hide();
                break;

            // Level 4 shows a line, a point-and-press step at (0, 312) and a second line, then
            // guides LEVEL_4_WORD.
            case 4:
                manWindow.Show(Localization.Instance.Get("LEVEL_4_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_4_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                pointer.ShowPoint(new Vector3(0f, 312f, 0f));
                yield return WaitForAnyKeyDown();

                pointer.Hide();
                manWindow.Show(Localization.Instance.Get("LEVEL_4_2"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_4_2"), duration: 3f);
                yield return manWindow.WaitForHidden();
                gameController.Resume();
                // The path runs from column 2 to column 4 along y = -22, then to (-5, -90), the
                // middle column one row lower.
                pointer.ShowMove(new Vector3(-74f, -22f, 0), new Vector3(74f, -22f, 0), new Vector3(-5f, -90f, 0));
                yield return gameController.WaitForCollectWord(Localization.Instance.Get("LEVEL_4_WORD"));

                pointer.Hide();
                break;

            // Level 5 walks through the Swap boost. The player taps the boost button at the
            // bottom, then two board cells, and the script applies each cell to the boost itself
            // before guiding a seven-stop word.
            case 5:
                manWindow.Show(Localization.Instance.Get("LEVEL_5_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_5_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                pointer.ShowPoint(new Vector3(-194, -320f, 0f));
                // The 180 degree turn about z flips the pointer toward the boost button it points
                // at. The catcher rectangle below shares the pointer's x of -194 and sits 100
                // units lower.
                pointer.transform.eulerAngles = new Vector3(0f, 0, 180f);
                uiTutorialButton.Show(new Rect(-194f, -420f, 112f, 173f));
                yield return uiTutorialButton.WaitForClick();
                // Turns the pointer upright again right after the tap, so the later ShowClick
                // steps draw normally. Restart does the same for a run stopped before this line.
                pointer.transform.eulerAngles = Vector3.zero;
                pointer.Hide();
                uiTutorialButton.Hide();

                // One boost is granted before the button is pressed, so the scripted use never
                // finds an empty stock.
                Player.BoostSwap++;
                // Opens the Swap boost as its on-screen button would, with the board still paused.
                gameInterface.OnClickBoostButton((int)E_BoostType.Swap);

                manWindow.Show(Localization.Instance.Get("LEVEL_5_2"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_5_2"), duration: 3f);
                yield return manWindow.WaitForHidden();

                pointer.ShowClick(new Vector3(-70f, -30f, 0f));
                uiTutorialButton.Show(new Rect(-66f, -24, 70, 70));
                yield return uiTutorialButton.WaitForClick();
                pointer.Hide();
                uiTutorialButton.Hide();

                // The cell given to the boost is fixed at (2, 3). Where the player tapped inside
                // the catcher does not change it.
                gameController.InputPosBoost(new Pos2(2, 3));

                // The board has stayed paused since Restart. One second passes here before the
                // second instruction.
                yield return new WaitForSeconds(1f);

                manWindow.Show(Localization.Instance.Get("LEVEL_5_3"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_5_3"), duration: 3f);
                yield return manWindow.WaitForHidden();

                pointer.ShowClick(new Vector3(60f, -94f, 0f));
                uiTutorialButton.Show(new Rect(66f, -90, 70, 70));
                yield return uiTutorialButton.WaitForClick();
                pointer.Hide();
                uiTutorialButton.Hide();

                // Second cell for the swap, also fixed, at (4, 2).
                gameController.InputPosBoost(new Pos2(4, 2));

                yield return new WaitForSeconds(1f);

                manWindow.Show(Localization.Instance.Get("LEVEL_5_4"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_5_4"), duration: 3f);
                yield return manWindow.WaitForHidden();

                gameController.Resume();
                // Seven stops trace LEVEL_5_WORD across the board as the two boost picks left it.
                pointer.ShowMove(new Vector3(-138f, -27f, 0), new Vector3(-71f, -89f, 0), new Vector3(-8f, -88f, 0), new Vector3(62f, -26f, 0), new Vector3(62f, 40f, 0), new Vector3(-4f, -26f, 0), new Vector3(-71f, -27f, 0));
                yield return gameController.WaitForCollectWord(Localization.Instance.Get("LEVEL_5_WORD"));

                pointer.Hide();
                break;

            // Level 6 shows a line, guides LEVEL_6_WORD, pauses for two seconds after it is
            // collected, then shows a closing line and resumes.
            case 6:
                manWindow.Show(Localization.Instance.Get("LEVEL_6_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_6_1"), duration: 3f);
                yield return manWindow.WaitForHidden();

                gameController.Resume();
                pointer.ShowMove(new Vector3(-137f, 106f, 0f), new Vector3(-60f, 106, 0f), new Vector3(-60f, -22f, 0f), new Vector3(-6f, -22f, 0f));
                yield return gameController.WaitForCollectWord(Localization.Instance.Get("LEVEL_6_WORD"));

                pointer.Hide();
                gameController.Pause();
                yield return new WaitForSeconds(2f);

                manWindow.Show(Localization.Instance.Get("LEVEL_6_2"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_6_2"), duration: 3f);
                yield return manWindow.WaitForHidden();
                gameController.Resume();
                break;

            // Level 9 has one line and one point-and-press step at (0, 312), then play resumes.
            case 9:
                manWindow.Show(Localization.Instance.Get("LEVEL_9_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_9_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                pointer.ShowPoint(new Vector3(0f, 312f, 0f));
                yield return WaitForAnyKeyDown();

                pointer.Hide();

                gameController.Resume();
                break;

            // Level 13 points at a board spot, (67, 29), between two lines, then guides a
            // three-stop word that turns a corner at (-137, -22).
            case 13:
                manWindow.Show(Localization.Instance.Get("LEVEL_13_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_13_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                pointer.ShowPoint(new Vector3(67f, 29f, 0f));
                yield return WaitForAnyKeyDown();

                pointer.Hide();
                manWindow.Show(Localization.Instance.Get("LEVEL_13_2"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_13_2"), duration: 3f);
                yield return manWindow.WaitForHidden();

                gameController.Resume();
                pointer.ShowMove(new Vector3(-137f, 47f, 0f), new Vector3(-137f, -22f, 0f), new Vector3(-6f, -22f, 0f));
                yield return gameController.WaitForCollectWord(Localization.Instance.Get("LEVEL_13_WORD"));

                pointer.Hide();
                break;

            // Like level 3, this level has no window. The pointer traces a five-stop zigzag that
            // alternates between y = 46 and y = 112, then waits with string.Empty.
            case 14:
                gameController.Resume();
                pointer.ShowMove(new Vector3(-137f, 46f, 0f), new Vector3(-67f, 112f, 0f), new Vector3(-6f, 46f, 0f), new Vector3(67f, 112f, 0f), new Vector3(137f, 64f, 0f));
                yield return gameController.WaitForCollectWord(string.Empty);

                pointer.Hide();
                break;

            // Level 18 has two lines around a point-and-press step at (-6, 173), then play resumes
            // with no guided word.
            case 18:
                manWindow.Show(Localization.Instance.Get("LEVEL_18_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_18_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                pointer.ShowPoint(new Vector3(-6f, 173f, 0f));
                yield return WaitForAnyKeyDown();

                pointer.Hide();
                manWindow.Show(Localization.Instance.Get("LEVEL_18_2"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_18_2"), duration: 3f);
                yield return manWindow.WaitForHidden();

                gameController.Resume();
                break;

            // Level 21 follows the boost pattern of level 5 for the Find boost. The boost button
            // sits at x = 209, and a single tap on a 460 by 460 catcher is applied as the fixed
            // cell (0, 0).
            case 21:
                manWindow.Show(Localization.Instance.Get("LEVEL_21_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_21_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                pointer.ShowPoint(new Vector3(209, -320f, 0f));
                pointer.transform.eulerAngles = new Vector3(0f, 0, 180f);
                uiTutorialButton.Show(new Rect(209f, -420f, 112f, 173f));
                yield return uiTutorialButton.WaitForClick();
                pointer.transform.eulerAngles = Vector3.zero;
                pointer.Hide();
                uiTutorialButton.Hide();

                // Grants one Find boost before opening it, just as level 5 does for Swap.
                Player.BoostFind++;
                gameInterface.OnClickBoostButton((int)E_BoostType.Find);

                manWindow.Show(Localization.Instance.Get("LEVEL_21_2"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_21_2"), duration: 3f);
                yield return manWindow.WaitForHidden();

                pointer.ShowClick(new Vector3(1f, -30f, 0f));
                // This catcher is far larger than the 70 by 70 ones used for single cells, so any
                // tap inside that area ends the wait.
                uiTutorialButton.Show(new Rect(0f, -24, 460f, 460f));
                yield return uiTutorialButton.WaitForClick();
                pointer.Hide();
                uiTutorialButton.Hide();

                gameController.InputPosBoost(new Pos2(0, 0));

                yield return new WaitForSeconds(1f);

                manWindow.Show(Localization.Instance.Get("LEVEL_21_3"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_21_3"), duration: 3f);
                yield return manWindow.WaitForHidden();

                gameController.Resume();
                break;

            // Level 22 follows the same pattern for the Remove boost. The button sits at x = 72,
            // and one targeted cell, (3, 5), is followed by a two second wait.
            case 22:
                manWindow.Show(Localization.Instance.Get("LEVEL_22_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_22_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                pointer.ShowPoint(new Vector3(72f, -320f, 0f));
                pointer.transform.eulerAngles = new Vector3(0f, 0, 180f);
                uiTutorialButton.Show(new Rect(72f, -420f, 112f, 173f));
                yield return uiTutorialButton.WaitForClick();
                pointer.transform.eulerAngles = Vector3.zero;
                pointer.Hide();
                uiTutorialButton.Hide();

                Player.BoostRemove++;
                gameInterface.OnClickBoostButton((int)E_BoostType.Remove);

                manWindow.Show(Localization.Instance.Get("LEVEL_22_2"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_22_2"), duration: 3f);
                yield return manWindow.WaitForHidden();

                pointer.ShowClick(new Vector3(1f, 108f, 0f));
                uiTutorialButton.Show(new Rect(0f, 107f, 70f, 70f));
                yield return uiTutorialButton.WaitForClick();
                pointer.Hide();
                uiTutorialButton.Hide();

                gameController.InputPosBoost(new Pos2(3, 5));

                yield return new WaitForSeconds(2f);

                manWindow.Show(Localization.Instance.Get("LEVEL_22_3"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_22_3"), duration: 3f);
                yield return manWindow.WaitForHidden();

                gameController.Resume();
                break;

            // Level 23 guides LEVEL_23_WORD, then shows a second line and resumes without waiting
            // on WaitForHidden. The player plays for the next word while that window may still be
            // showing. The third line then waits as usual.
            case 23:
                manWindow.Show(Localization.Instance.Get("LEVEL_23_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_23_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                gameController.Resume();
                pointer.ShowMove(new Vector3(-137f, -151f, 0f), new Vector3(125f, -151f, 0f));
                yield return gameController.WaitForCollectWord(Localization.Instance.Get("LEVEL_23_WORD"));

                pointer.Hide();
                gameController.Pause();
                yield return new WaitForSeconds(2f);

                manWindow.Show(Localization.Instance.Get("LEVEL_23_2"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_23_2"), duration: 3f);
                gameController.Resume();

                // Pausing right after this collected word, and waiting two seconds, keeps the
                // board still while the closing line shows.
                yield return gameController.WaitForCollectWord(string.Empty);
                gameController.Pause();
                yield return new WaitForSeconds(2f);

                manWindow.Show(Localization.Instance.Get("LEVEL_23_3"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_23_3"), duration: 3f);
                yield return manWindow.WaitForHidden();
                gameController.Resume();
                break;

            // Level 25 guides one straight word along y = -22 from x = -138 to x = 125, then
            // pauses for two seconds and shows a closing line.
            case 25:
                manWindow.Show(Localization.Instance.Get("LEVEL_25_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_25_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                gameController.Resume();
                pointer.ShowMove(new Vector3(-138f, -22f, 0f), new Vector3(125f, -22f, 0f));
                yield return gameController.WaitForCollectWord(Localization.Instance.Get("LEVEL_25_WORD"));

                pointer.Hide();
                gameController.Pause();
                yield return new WaitForSeconds(2f);

                manWindow.Show(Localization.Instance.Get("LEVEL_25_2"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_25_2"), duration: 3f);
                yield return manWindow.WaitForHidden();
                gameController.Resume();
                break;

            // Level 26 follows the boost pattern for the Break boost. The button sits near x =
            // -64, one tap on the large catcher is applied as cell (0, 0), and an 8 second wait
            // comes before the closing line, against 1 or 2 seconds in the other boost levels.
            case 26:
                manWindow.Show(Localization.Instance.Get("LEVEL_26_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_26_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                pointer.ShowPoint(new Vector3(-61f, -320f, 0f));
                pointer.transform.eulerAngles = new Vector3(0f, 0, 180f);
                uiTutorialButton.Show(new Rect(-64f, -420f, 112f, 173f));
                yield return uiTutorialButton.WaitForClick();
                pointer.transform.eulerAngles = Vector3.zero;
                pointer.Hide();
                uiTutorialButton.Hide();

                Player.BoostBreak++;
                gameInterface.OnClickBoostButton((int)E_BoostType.Break);

                manWindow.Show(Localization.Instance.Get("LEVEL_26_2"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_26_2"), duration: 3f);
                yield return manWindow.WaitForHidden();

                pointer.ShowClick(new Vector3(1, -30f, 0f));
                uiTutorialButton.Show(new Rect(0f, -24, 460f, 460f));
                yield return uiTutorialButton.WaitForClick();
                pointer.Hide();
                uiTutorialButton.Hide();

                gameController.InputPosBoost(new Pos2(0, 0));

                yield return new WaitForSeconds(8f);
                manWindow.Show(Localization.Instance.Get("LEVEL_26_3"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_26_3"), duration: 3f);
                yield return manWindow.WaitForHidden();

                gameController.Resume();
                break;

            // Level 28 uses no pointer. It shows one line, then lets the player play until
            // WaitForCollectWord returns, with string.Empty as its argument.
            case 28:
                manWindow.Show(Localization.Instance.Get("LEVEL_28_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_28_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                gameController.Resume();

                yield return gameController.WaitForCollectWord(string.Empty);

                // Waits, as the other levels do after a collected word, for the word's fall and the
                // swirl to end: a Resume before that would let the held selection be collected again.
                gameController.Pause();
                yield return new WaitForSeconds(2f);
                manWindow.Show(Localization.Instance.Get("LEVEL_28_2"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_28_2"), duration: 3f);
                yield return manWindow.WaitForHidden();
                gameController.Resume();
                break;

            // Level 32 has one line and one point-and-press step at (-152, 120), then play
            // resumes.
            case 32:
                manWindow.Show(Localization.Instance.Get("LEVEL_32_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_32_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                pointer.ShowPoint(new Vector3(-152f, 120f, 0f));
                yield return WaitForAnyKeyDown();

                pointer.Hide();
                gameController.Resume();
                break;

            // Level 57 has two lines around a point-and-press step at (191, 175).
            case 57:
                manWindow.Show(Localization.Instance.Get("LEVEL_57_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_57_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                pointer.ShowPoint(new Vector3(191f, 175f, 0f));
                yield return WaitForAnyKeyDown();

                pointer.Hide();
                manWindow.Show(Localization.Instance.Get("LEVEL_57_2"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_57_2"), duration: 3f);
                yield return manWindow.WaitForHidden();

                gameController.Resume();
                break;

            // Level 121 is the only script that shows its lines with the HelmetLessen emotion. Its
            // two point-and-press steps point first at (195, 102), then at the board at (-56,
            // -40).
            case 121:
                manWindow.Show(Localization.Instance.Get("LEVEL_121_1"), emotion: ManWindow.E_Emotion.HelmetLessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_121_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                pointer.ShowPoint(new Vector3(195, 102f, 0f));
                yield return WaitForAnyKeyDown();

                pointer.Hide();
                manWindow.Show(Localization.Instance.Get("LEVEL_121_2"), emotion: ManWindow.E_Emotion.HelmetLessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_121_2"), duration: 3f);
                yield return manWindow.WaitForHidden();

                pointer.ShowPoint(new Vector3(-56f, -40f, 0f));
                yield return WaitForAnyKeyDown();

                pointer.Hide();
                gameController.Resume();
                break;

            // Level 151 points at (-70, -31) between two lines, then guides a five-stop
            // LEVEL_151_WORD and shows a closing line after a two second wait.
            case 151:
                manWindow.Show(Localization.Instance.Get("LEVEL_151_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_151_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                pointer.ShowPoint(new Vector3(-70f, -31f, 0f));
                yield return WaitForAnyKeyDown();

                pointer.Hide();
                manWindow.Show(Localization.Instance.Get("LEVEL_151_2"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_151_2"), duration: 3f);
                yield return manWindow.WaitForHidden();

                gameController.Resume();
                pointer.ShowMove(new Vector3(-138f, 43f, 0f), new Vector3(-72f, 43f, 0f), new Vector3(-6, 107f, 0), new Vector3(-6f, 43f, 0f), new Vector3(138f, 43f, 0f));
                yield return gameController.WaitForCollectWord(Localization.Instance.Get("LEVEL_151_WORD"));

                pointer.Hide();
                yield return new WaitForSeconds(2f);

                manWindow.Show(Localization.Instance.Get("LEVEL_151_3"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_151_3"), duration: 3f);
                yield return manWindow.WaitForHidden();
                gameController.Resume();
                break;

            // Level 196 points at (-6, -31), then guides a five-stop LEVEL_196_WORD. Here the
            // Pause comes after the two second wait rather than before it.
            case 196:
                manWindow.Show(Localization.Instance.Get("LEVEL_196_1"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_196_1"), duration: 3f);
                yield return manWindow.WaitForHidden();
                pointer.ShowPoint(new Vector3(-6f, -31, 0f));
                yield return WaitForAnyKeyDown();

                pointer.Hide();
                gameController.Resume();
                pointer.ShowMove(new Vector3(60f, 110f, 0f), new Vector3(60f, 180f, 0f), new Vector3(-6, 180f, 0), new Vector3(-71f, 110f, 0f), new Vector3(-6f, 110f, 0f));
                yield return gameController.WaitForCollectWord(Localization.Instance.Get("LEVEL_196_WORD"));

                pointer.Hide();
                yield return new WaitForSeconds(2f);

                gameController.Pause();
                manWindow.Show(Localization.Instance.Get("LEVEL_196_2"), emotion: ManWindow.E_Emotion.Lessen, audioClip: BundleManager.Instance.GetAsset<AudioClip>("localization", "Level_196_2"), duration: 3f);
                yield return manWindow.WaitForHidden();
                gameController.Resume();
                break;
        }

        // Reached after every case and after the no-case path. A run stopped by Restart, or ended
        // by an exception, never gets here.
        IsComplete = true;
        // The null-conditional call lets a run with no subscribers finish without error.
        onComplete?.Invoke();
    }

    /// <summary>
    /// Polls once per frame. Input.anyKeyDown is true only on the frame a key or mouse button goes
    /// down, so a key held down from earlier does not end the wait. Tutorial yields this enumerator
    /// directly, so StopAllCoroutines in Restart stops it along with the script.
    /// </summary>
    IEnumerator WaitForAnyKeyDown()
    {
        while (!Input.anyKeyDown)
        {
            yield return null;
        }
    }
}
