/*
 * Runs one level of a word game played on a grid of chips. It builds chip objects from a level's
 * chip array, and each frame it turns a touch or mouse drag across neighbouring cells into a word.
 * When input ends, the move is resolved as a collected word, a fired bonus, a boost or a
 * same-letter swap. InputEnd drives that resolution: chips go through DeleteChip, which can chain
 * bonus coroutines counted by coroutinePlayCount, then the level task is updated, FallChips
 * refills the board, swirl, anchor and parasite actions run, and the win or loss check follows.
 * The selection lists, flags and currWord are shared by all these steps and are reset by
 * ClearSelection, ClearTarget and ClearVariables. isInputAccess stays false while a move resolves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using AssetBundles;

/// <summary>
/// Grid positions are (column, row) with row 0 at the bottom, because falling chips move from a
/// higher row index to a lower one. Row Grid.CELL_ROW is one extra row above the visible rows, used
/// for spawning and for the DeadLine check.
/// </summary>
public class GameController : MonoBehaviour {

	#region PUBLIC_ENUMS
	
	/// <summary>
	/// Update reads input only in Play. Pause, Win and Loss all stop it, and Win and Loss are
	/// entered only by their coroutines.
	/// </summary>
	public enum E_GameState { Play, Pause, Win, Loss }

	#endregion

	#region PRIVATE_CONSTANTS

	/// <summary>
	/// Distance in local units per frame, scaled by a SpeedFactor that grows by deltaTime every
	/// frame, so falls speed up; with a SpeedFactor of 0.5 a chip drops 15 units that frame.
	/// </summary>
	private const float CHIP_MOVE_SPEED = 30.0f;

	#endregion

	#region PRIVATE_VARIABLES
	
	[SerializeField]
	private InterfaceController	interfaceController;
	[SerializeField]
	private TutorialController	tutorialController;
	[SerializeField]
	private Grid				grid;
	[SerializeField]
	private Line				line;
	[SerializeField]
	private GameObject			chipContainer;
	/// <summary>
	/// Indexed by (int)E_ChipType, so the array order must follow the enum order.
	/// </summary>
	[SerializeField]
	private GameObject[]		chipPrefabs;
	[SerializeField]
	private GameObject			buletPrefab;
	[SerializeField]
	private GameObject			keyPrefab;
	[SerializeField]
	private GameObject			scoreFlyPrefab;
	[SerializeField]
	private GameObject			textFlyPrefab;
	/// <summary>
	/// Evaluated over the first 0.37 s of a bounce, and the result is added to the landed chip's y.
	/// </summary>
	[SerializeField]
	private AnimationCurve		chipBounceAnimationCurve;

	/// <summary>
	/// Score, steps and task progress live here and are changed during play; SaveLevel serializes a
	/// clone of it.
	/// </summary>
	private Level				level;
	private E_GameState			gameState;
	/// <summary>
	/// E_BoostType.Count serves as the no-boost value that ClearVariables restores.
	/// </summary>
	private E_BoostType			currBoost;
	/// <summary>
	/// Cleared while a move resolves or the Find boost runs, so Update ignores input until the move
	/// ends.
	/// </summary>
	private bool				isInputAccess;
	/// <summary>
	/// Set by VerificationWord when the dragged letters form an accepted word.
	/// </summary>
	private bool				isWordContains;
	/// <summary>
	/// True when the drag started on a bonus chip; a bonus can only be picked as the first cell.
	/// </summary>
	private bool				isBonusSelected;
	private bool				isBoostSelected;
	/// <summary>
	/// True when four or more identical letters were dragged on a level that adds chips; such a
	/// move re-rolls those letters instead of scoring.
	/// </summary>
	private bool				isSameLetters;
	/// <summary>
	/// Set by FillGrid when a parasite is present; ActionParaside clears it once no parasite is
	/// left on the board.
	/// </summary>
	private bool				isParasiteContains;
	/// <summary>
	/// Set by DeleteChip during the current move; while true, parasites do not spread at the end of
	/// that move.
	/// </summary>
	private bool				isParasiteRemoved;
	private string				currWord = string.Empty;
	/// <summary>
	/// When not empty, only this exact word is accepted; WaitForCollectWord sets it and
	/// CollectionWord clears it.
	/// </summary>
	private string				targetWord = string.Empty;

	/// <summary>
	/// Cells of the drag in order, or the cells picked for a boost.
	/// </summary>
	private List<Pos2>			posSelectedList = new List<Pos2>();
	/// <summary>
	/// Cells marked Target, removed together with the word or hit by the selected bonus.
	/// </summary>
	private List<Pos2>			posTargetList = new List<Pos2>();
	/// <summary>
	/// Cells emptied during the current move; it feeds the ChipsRemove task and chooses where a new
	/// bonus appears.
	/// </summary>
	private List<Pos2>			posRemovedList = new List<Pos2>();
	/// <summary>
	/// Letters of the removed letter chips, matched against the phrase task.
	/// </summary>
	private List<string>		letterRemovedList = new List<string>();
	
	/// <summary>
	/// Every dictionary word found by FindLongWord, mapped to the first path found for it.
	/// </summary>
	private Dictionary<string, List<Pos2>>					findWords = new Dictionary<string, List<Pos2>>();
	/// <summary>
	/// The hint word shown by the Find boost; the default pair means no hint.
	/// </summary>
	private KeyValuePair<string, List<Pos2>>				findWord = new KeyValuePair<string, List<Pos2>>();

	/// <summary>
	/// Sorted by Index in FillGrid, so the first battery with room gets the energy.
	/// </summary>
	private List<BatteryChipObject>		batteryChipObjects = new List<BatteryChipObject>();
	/// <summary>
	/// Sorted by FlowerIndex in FillGrid; InputEnd removes flowers from the front of this list.
	/// </summary>
	private List<LetterChipObject>		flowerChipObjects = new List<LetterChipObject>();
	private List<SwirlChipObject>		swirlChipObjects = new List<SwirlChipObject>();

	/// <summary>
	/// Set by CollectionWord to release a WaitForCollectWord loop.
	/// </summary>
	private bool						isWaitForCollectWordTriger;
	/// <summary>
	/// Counts running ActivationBonus(pos) and ShotBulet coroutines. ActivationBonus() resets it to
	/// 0, then waits for it to return to 0.
	/// </summary>
	private int							coroutinePlayCount;

	#endregion
	
	#region MONO_BEHAVIOUR

	private void Awake() {

	}

	/// <summary>
	/// In editor mode the editor level starts at once, with no music.
	/// </summary>
	private void Start() {
		if (Config.IS_EDITOR) {
			Restart();
			return;
		}

		// Picks a random game track from the common bundle.
		SingletonMonoBehaviour<AudioManager>.Instance.PlayMusic(BundleManager.Instance.GetAsset<AudioClip>("common", Config.MUSIC_GAME[Random.Range(0, Config.MUSIC_GAME.Length)]), true, 0f);

		// A save file means a level was left unfinished, so it is resumed instead of starting
		// over.
		if (FileManager.Exists(Application.persistentDataPath + "/save.bytes"))
			LoadLevel("save.bytes");
		else
			Restart();
	}

	/// <summary>
	/// In boost mode a cell is taken only when a press starts; otherwise the drag is tracked every
	/// frame while the button or finger is held.
	/// </summary>
	private void Update() {
		if (gameState != E_GameState.Play)
			return;

		if (isInputAccess) {
			if (isBoostSelected)
				InputProcessBoost();
			else
				InputProcess();

			// The grid highlights cells only while a press is held.
			if (Input.touchCount > 0 || Input.GetKey(KeyCode.Mouse0))
				grid.SelectCells();
			else
				grid.UnSelectCells();
		}
	}

	[ContextMenu("Save")]
	public void SaveLevel() {
		// Level 1 and editor sessions are never saved.
		if (level.index == 1 || Config.IS_EDITOR)
			return;

		// The previous save becomes undo.bytes, which lets Undo go back exactly one move.
		if (FileManager.Exists(Application.persistentDataPath + "/save.bytes"))
			FileManager.Copy(Application.persistentDataPath + "/save.bytes", Application.persistentDataPath + "/undo.bytes");

		// The clone keeps the level settings, and its chip array is then overwritten from the live
		// grid so the file matches the board after the fall.
		Level newLevel = level.Clone();

		for (int i = 0; i < Grid.CELL_COL; i++) {
			for (int j = 0; j < Grid.CELL_ROW; j++) {
				if (grid.GetChipObject(i, j) != null)
					newLevel.chips[i, j] = grid.GetChipObject(i, j).ChipBase;
				else
					newLevel.chips[i, j] = null;
			}
		}

		FileManager.Serialize(newLevel, Application.persistentDataPath + "/save.bytes");
	}

	[ContextMenu("Load")]
	public void LoadLevel(string fileName) {
		// Unlike Restart, loading keeps the saved score, steps and task progress and costs no
		// energy.
		level = FileManager.Deserialize<Level>(Application.persistentDataPath + "/" + fileName);
		LevelManager.Instance.CurrLevelIndex = level.index;

		// Stops any move still resolving, so it cannot act on the newly built board.
		StopAllCoroutines();

		gameState = E_GameState.Play;
		isInputAccess = true;
		isParasiteContains = false;
		targetWord = string.Empty;

		FillGrid(level.chips);
		
		interfaceController.Restart(level);
		interfaceController.SetScore(level.score);

		if (level.rule.RuleType == E_LevelRuleType.Steps) {
			StepsRule stepsRule = level.rule as StepsRule;
			// Remaining steps are the limit minus steps used; for example, a limit of 20 with 7
			// used shows 13.
			interfaceController.SetSteps(stepsRule.stepsLimit - level.steps);
		}

		interfaceController.UpdateLevelTask();
	}
	
	[ContextMenu("Delete")]
	public void DeleteLevel() {
		FileManager.Delete(Application.persistentDataPath + "/save.bytes");
		FileManager.Delete(Application.persistentDataPath + "/undo.bytes");
	}

	[ContextMenu("Undo")]
	public void Undo() {
		LoadLevel("undo.bytes");
		SaveLevel();
		FileManager.Delete(Application.persistentDataPath + "/undo.bytes");
	}

	/// <summary>
	/// A fresh start reloads the level, deletes both save files, costs one Player.Energy and zeroes
	/// score, steps and task.
	/// </summary>
	public void Restart() {
		if (Config.IS_EDITOR)
			level = LevelManager.Instance.LoadEditorLevel(LevelManager.Instance.EditorLevelIndex);
		else
			level = LevelManager.Instance.LoadLevel(LevelManager.Instance.CurrLevelIndex);

		StopAllCoroutines();

		DeleteLevel();

		Player.Energy--;

		gameState = E_GameState.Play;
		isInputAccess = true;
		isParasiteContains = false;
		targetWord = string.Empty;
		level.score = 0;
		level.steps = 0;
		level.task.Reset();

		FillGrid(level.chips);

		interfaceController.Restart(level);

		// The tutorial restarts only on levels it marks as tutorial levels.
		if (IsLevelTutorial())
			tutorialController.Restart(level.index);
	}

	public bool IsLevelTutorial() {
		return tutorialController != null && tutorialController.IsLevelTutorial(LevelManager.Instance.CurrLevelIndex);
	}

	/// <summary>
	/// Rebuilds the board from a [column, row] array covering the visible rows; null entries stay
	/// empty.
	/// </summary>
	public void FillGrid(ChipBase[,] chips) {
		findWord = new KeyValuePair<string, List<Pos2>>();
		grid.ClearBufferContains();
		grid.DestroyChipObjects();

		line.Clear();

		batteryChipObjects.Clear();
		flowerChipObjects.Clear();
		swirlChipObjects.Clear();

		// Returns every chip still under the container to the pool before new ones are spawned.
		foreach (Transform chip in chipContainer.transform) {
			ObjectPool.Recycle(chip.gameObject);
		}

		for (int i = 0; i < Grid.CELL_COL; i++) {
			for (int j = 0; j < Grid.CELL_ROW; j++) {
				ChipBase chipBase = chips[i, j];
				if (chipBase == null)
					continue;

				switch (chipBase.ChipType) {
				case E_ChipType.Letter:
					LetterChipBase letterChipBase = chipBase as LetterChipBase;
					
					LetterChipObject letterChipObject = ObjectPool.Spawn(chipPrefabs[(int)E_ChipType.Letter]).GetComponent<LetterChipObject>();
					letterChipObject.Initialize();
					letterChipObject.transform.parent = chipContainer.transform;
					letterChipObject.transform.localPosition = grid.GetCellLocalPosition(i, j);
					letterChipObject.LetterLimit = letterChipBase.letterLimit;
					letterChipObject.FreezeDegree = letterChipBase.freezeDegree;
					letterChipObject.LockedDegree = letterChipBase.lockedDegree;
					letterChipObject.Energy = letterChipBase.energy;
					letterChipObject.Flower = letterChipBase.flower;
					letterChipObject.FlowerIndex = letterChipBase.flowerIndex;
					// A negative letterId means the letter is chosen at random.
					if (letterChipBase.letterId < 0)
						letterChipObject.LetterId = Wordbook.Instance.RandomLetterId();
					else
						letterChipObject.LetterId = letterChipBase.letterId;
						
					if (letterChipObject.Flower)
						flowerChipObjects.Add(letterChipObject);

					grid.SetChipObject(letterChipObject, i, j);
					break;
				case E_ChipType.Bonus:
					BonusChipBase bonusChipBase = chipBase as BonusChipBase;

					BonusChipObject bonusChipObject = ObjectPool.Spawn(chipPrefabs[(int)E_ChipType.Bonus]).GetComponent<BonusChipObject>();
					bonusChipObject.Initialize();
					bonusChipObject.transform.parent = chipContainer.transform;
					bonusChipObject.transform.localPosition = grid.GetCellLocalPosition(i, j);
					bonusChipObject.BonusType = bonusChipBase.bonusType;

					grid.SetChipObject(bonusChipObject, i, j);
					break;
				case E_ChipType.Block:
					BlockChipObject blockChipObject = ObjectPool.Spawn(chipPrefabs[(int)E_ChipType.Block]).GetComponent<BlockChipObject>();
					blockChipObject.Initialize();
					blockChipObject.transform.parent = chipContainer.transform;
					blockChipObject.transform.localPosition = grid.GetCellLocalPosition(i, j);

					grid.SetChipObject(blockChipObject, i, j);
					break;
				case E_ChipType.Anchor:
					AnchorChipObject anchorChipObject = ObjectPool.Spawn(chipPrefabs[(int)E_ChipType.Anchor]).GetComponent<AnchorChipObject>();
					anchorChipObject.Initialize();
					anchorChipObject.transform.parent = chipContainer.transform;
					anchorChipObject.transform.localPosition = grid.GetCellLocalPosition(i, j);

					grid.SetChipObject(anchorChipObject, i, j);
					break;
				case E_ChipType.Fixed:
					FixedChipObject fixedChipObject = ObjectPool.Spawn(chipPrefabs[(int)E_ChipType.Fixed]).GetComponent<FixedChipObject>();
					fixedChipObject.Initialize();
					fixedChipObject.transform.parent = chipContainer.transform;
					fixedChipObject.transform.localPosition = grid.GetCellLocalPosition(i, j);

					grid.SetChipObject(fixedChipObject, i, j);
					break;
				case E_ChipType.Parasite:
					ParasiteChipObject parasiteChipObject = ObjectPool.Spawn(chipPrefabs[(int)E_ChipType.Parasite]).GetComponent<ParasiteChipObject>();
					parasiteChipObject.Initialize();
					parasiteChipObject.transform.parent = chipContainer.transform;
					parasiteChipObject.transform.localPosition = grid.GetCellLocalPosition(i, j);

					grid.SetChipObject(parasiteChipObject, i, j);

					isParasiteContains = true;
					break;
				case E_ChipType.Battery:
					BatteryChipObject batteryChipObject = ObjectPool.Spawn(chipPrefabs[(int)E_ChipType.Battery]).GetComponent<BatteryChipObject>();
					batteryChipObject.Initialize();
					batteryChipObject.transform.parent = chipContainer.transform;
					batteryChipObject.transform.localPosition = grid.GetCellLocalPosition(i, j);
					
					BatteryChipBase batteryChipBase = chipBase as BatteryChipBase;
					batteryChipObject.Index = batteryChipBase.index;
					batteryChipObject.EnergyCount = batteryChipBase.energyCount;

					batteryChipObjects.Add(batteryChipObject);
					grid.SetChipObject(batteryChipObject, i, j);
					break;
				case E_ChipType.Swirl:
					SwirlChipObject swirlChipObject = ObjectPool.Spawn(chipPrefabs[(int)E_ChipType.Swirl]).GetComponent<SwirlChipObject>();
					swirlChipObject.Initialize();
					swirlChipObject.transform.parent = chipContainer.transform;
					swirlChipObject.transform.localPosition = grid.GetCellLocalPosition(i, j);

					SwirlChipBase swirlChipBase = chipBase as SwirlChipBase;
					swirlChipObject.WaitStep = swirlChipBase.waitStep;
					
					swirlChipObjects.Add(swirlChipObject);
					grid.SetChipObject(swirlChipObject, i, j);
					break;
				}
			}
		}

		// Sorting gives batteries and flowers a fixed order that DeleteChip and InputEnd rely on.
		if (batteryChipObjects.Count > 0)
			batteryChipObjects = batteryChipObjects.OrderBy((BatteryChipObject o) => { return o.Index; }).ToList();

		if (flowerChipObjects.Count > 0)
			flowerChipObjects = flowerChipObjects.OrderBy((LetterChipObject o) => { return o.FlowerIndex; }).ToList();

		// Resets the selection, targets and flags left over from the previous board.
		ClearSelection();
		ClearTarget();
		ClearVariables();
	}

	#endregion

	#region PUBLIC_METHODS

	public void Pause() {
		gameState = E_GameState.Pause;
	}

	public void Resume() {
		gameState = E_GameState.Play;
		isInputAccess = true;
	}

	/// <summary>
	/// A coroutine so InputEnd and Win can start it; it finishes in its first step.
	/// </summary>
	public IEnumerator Loss(bool isScore = false) {
		DeleteLevel();
		ClearVariables();
		gameState = E_GameState.Loss;
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_WINDOW_LOSS);

		interfaceController.ShowLoss(isScore);
		
		yield break;
	}

	/// <summary>
	/// Deletes the save, shows the win text, fires every bonus left on the board through EndGame,
	/// converts unused steps into points, then rates the result in stars.
	/// </summary>
	private IEnumerator Win() {
		DeleteLevel();
		gameState = E_GameState.Win;

		yield return new WaitForSeconds(1f);

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_WIN);

		TextFly textFly = ObjectPool.Spawn(textFlyPrefab).GetComponent<TextFly>();
		textFly.Show(Localization.Instance.Get("FLY_WIN"), grid.GetCenterPosition());

		yield return new WaitForSeconds(1.5f);

		yield return EndGame();

		if (level.rule.RuleType == E_LevelRuleType.Steps) {
			StepsRule stepsRule = level.rule as StepsRule;

			if (stepsRule.stepsLimit - level.steps > 0) {
				textFly = ObjectPool.Spawn(textFlyPrefab).GetComponent<TextFly>();
				textFly.Show(Localization.Instance.Get("FLY_BONUS_SCORE"), grid.GetCenterPosition());
			}

			// Each unused step adds 25 points, one every half second; 3 steps left give 75.
			while (stepsRule.stepsLimit - level.steps > 0) {
				yield return new WaitForSeconds(0.5f);

				SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_BULETS[Random.Range(0, Config.SOUND_BULETS.Length)]);

				level.steps++;

				interfaceController.SetSteps(stepsRule.stepsLimit - level.steps);

				AddScore(25, grid.GetCenterPosition());
			}

			yield return new WaitForSeconds(1f);
		}

		yield return new WaitForSeconds(0.6f);

		// Uses the highest threshold reached; for example, thresholds of 100, 200 and 300 with a
		// score of 250 give 2 stars.
		int stars = 0;

		if (level.score >= level.scoreThreeStar)
			stars = 3;
		else if (level.score >= level.scoreTwoStar)
			stars = 2;
		else if (level.score >= level.scoreOneStar)
			stars = 1;

		// Finishing the task without reaching one star counts as a loss, with the score flag for
		// the window.
		if (stars == 0) {
			StartCoroutine(Loss(true));
			yield break;
		}

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_WINDOW_WIN);

		if (DailyQuestManager.CurrDailyQuest != null) {
			if (DailyQuestManager.CurrDailyQuest.Type == E_DailyQuestType.CollectStars) {
				// Only stars above the stored count are counted; stored 1 and earned 3 adds 2.
				DailyQuestManager.CurrDailyQuest.Value += stars > level.Stars ? stars - level.Stars : 0;
		} else if (DailyQuestManager.CurrDailyQuest.Type == E_DailyQuestType.CollectScore) {
				DailyQuestManager.CurrDailyQuest.Value += level.score;	
			}
		}
		
		// The first star on this level refunds one energy and gives the level's gift boost.
		if (level.Stars == 0 && stars > 0) {
            Player.Energy++;
            
			switch (level.LevelGiftType) {
			case E_LevelGiftType.Swap:
				Player.BoostSwap++;
				break;
			case E_LevelGiftType.Break:
				Player.BoostBreak++;
				break;
			case E_LevelGiftType.Remove:
				Player.BoostRemove++;
				break;
			case E_LevelGiftType.Find:
				Player.BoostFind++;
				break;
			}

			LevelManager.Instance.LevelGiftType = level.LevelGiftType;
		}
		
		// IsSync is cleared whenever the best score or the star count improves.
		if (level.BestScore < level.score) {
			level.BestScore = level.score;
			level.IsSync = false;
		}

		if (level.Stars < stars) {
			level.Stars = stars;
			level.IsSync = false;
		}

		PlayerPrefs.Save();

		interfaceController.ShowWin(stars, level.score);

		yield break;
	}
	
	#endregion
	
	#region PRIVATE_METHODS

	/// <summary>
	/// Touch comes first, then the mouse. A press off every cell reports (-1, -1), which cancels a
	/// bonus selection in InputPos.
	/// </summary>
	private void InputProcess() {
		if (Input.touchCount > 0) {
			RaycastHit2D raycastHit = Physics2D.Raycast(CameraController.currCamera.ScreenToWorldPoint(Input.touches[0].position), Vector2.zero);
			if (raycastHit.collider != null && raycastHit.collider.tag == "Cell")
				InputPos(raycastHit.collider.gameObject.GetComponent<Cell>().Pos);
			else
				InputPos(new Pos2(-1, -1));
		} else if (Input.GetKey(KeyCode.Mouse0)) {
			RaycastHit2D raycastHit = Physics2D.Raycast(CameraController.currCamera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			if (raycastHit.collider != null && raycastHit.collider.tag == "Cell")
				InputPos(raycastHit.collider.gameObject.GetComponent<Cell>().Pos);
			else
				InputPos(new Pos2(-1, -1));
		} else if (posSelectedList.Count > 0) {
			// InputEnd either clears the selection before its first yield or clears isInputAccess,
			// so it is started once per release.
			StartCoroutine(InputEnd());
		}
	}

	/// <summary>
	/// Reacts only on the frame a press begins, so each tap picks one cell.
	/// </summary>
	private void InputProcessBoost() {
		if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began) {
			RaycastHit2D raycastHit = Physics2D.Raycast(CameraController.currCamera.ScreenToWorldPoint(Input.touches[0].position), Vector2.zero);
			if (raycastHit.collider != null && raycastHit.collider.tag == "Cell")
				InputPosBoost(raycastHit.collider.gameObject.GetComponent<Cell>().Pos);
        } else if (Input.GetKeyDown(KeyCode.Mouse0)) {
			RaycastHit2D raycastHit = Physics2D.Raycast(CameraController.currCamera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
			if (raycastHit.collider != null && raycastHit.collider.tag == "Cell")
				InputPosBoost(raycastHit.collider.gameObject.GetComponent<Cell>().Pos);
		}
	}

	/// <summary>
	/// CalculateChipsPosition first moves chips in the grid and sets their targets. Each frame, a
	/// moving chip drops until it reaches its target, then bounces by the curve for 0.37 s and
	/// becomes Normal. The loop ends only when every chip up to row CELL_ROW is Normal, so callers
	/// must clear Select and Target states first.
	/// </summary>
	private IEnumerator FallChips() {
		CalculateChipsPosition();
		
		bool isAllChipsStop = false;
		while (!isAllChipsStop) {
			isAllChipsStop = true;

			for (int i = 0; i < Grid.CELL_COL; i++) {
				// Includes the extra row above the grid, where chips spawn.
				for (int j = 0; j < Grid.CELL_ROW + 1; j++) {
					ChipObject chipObject = grid.GetChipObject(i, j);
					if (chipObject == null)
						continue;

					if (chipObject.ChipStatus == E_ChipStatus.Move) {
						chipObject.SpeedFactor += Time.deltaTime;
						Vector3 position = chipObject.transform.localPosition;
						position.y -= CHIP_MOVE_SPEED * chipObject.SpeedFactor;
						if (position.y > chipObject.TargetPosition.y) {
							chipObject.transform.localPosition = position;
						} else {
							chipObject.transform.localPosition = chipObject.TargetPosition;
							chipObject.ChipStatus = E_ChipStatus.Bounce;
							chipObject.SpeedFactor = 0.0f;
						}
					} else if (chipObject.ChipStatus == E_ChipStatus.Bounce) {
						chipObject.BounceFactor += Time.deltaTime;
						Vector3 position = chipObject.TargetPosition;
						position.y += chipBounceAnimationCurve.Evaluate(chipObject.BounceFactor);
						if (chipObject.BounceFactor < 0.37f) {
							chipObject.transform.localPosition = position;
						} else {
							chipObject.transform.localPosition = chipObject.TargetPosition;
							chipObject.ChipStatus = E_ChipStatus.Normal;
							chipObject.BounceFactor = 0.0f;
						}
					}

                    if (chipObject.ChipStatus != E_ChipStatus.Normal)
                        isAllChipsStop = false;
				}
			}

			yield return null;
		}
	}

	/// <summary>
	/// The default position means no flying score text, so a score placed exactly at the origin
	/// shows none.
	/// </summary>
	private void AddScore(int score, Vector3 position = default(Vector3)) {
		level.score += score;

		interfaceController.SetScore(level.score);

		if (position != default(Vector3) && scoreFlyPrefab != null) {
			TextFly textFly = ObjectPool.Spawn(scoreFlyPrefab).GetComponent<TextFly>();
			textFly.Show(score.ToString(), position);
		}
	}

	/// <summary>
	/// Returns selected chips to Normal and clears the drawn line.
	/// </summary>
	private void ClearSelection() {
		for (int i = 0; i < posSelectedList.Count; i++) {
			ChipObject chipObject = grid.GetChipObject(posSelectedList[i]);
			if (chipObject != null)
				chipObject.ChipStatus = E_ChipStatus.Normal;
		}
		posSelectedList.Clear();

		line.Clear();
	}

	private void ClearTarget() {
		for (int i = 0; i < posTargetList.Count; i++) {
			ChipObject chipObject = grid.GetChipObject(posTargetList[i]);
			if (chipObject != null)
				chipObject.ChipStatus = E_ChipStatus.Normal;
		}
		posTargetList.Clear();
	}

	/// <summary>
	/// Leaves isInputAccess and targetWord unchanged.
	/// </summary>
	private void ClearVariables() {
		currWord = string.Empty;
		isWordContains = false;
		isBonusSelected = false;
		isBoostSelected = false;
		isSameLetters = false;
		currBoost = E_BoostType.Count;
	}

	/// <summary>
	/// Scans each column from the bottom. Each empty cell pulls down the nearest chip above it. A
	/// chip that cannot move stops the pull, and no new chip spawns under it. New letter chips fill
	/// the cells that are still empty, depending on the level's add-chips type. Example: with A at
	/// row 0, row 1 empty and B at row 2, B moves to row 1, and row 2 gets a new letter if spawning
	/// is allowed.
	/// </summary>
	private void CalculateChipsPosition() {
		int maxRow = Grid.CELL_ROW;
		// RowStep levels also fill the extra row above the grid.
		if (level.rule.LevelAddChipsType == E_LevelAddChipsType.RowStep)
			maxRow += 1;

		for (int i = 0; i < Grid.CELL_COL; i++) {
			for (int j = 0; j < maxRow; j++) {
				if (grid.GetChipObject(i, j) != null)
					continue;

				bool isBlocked = false;
				for (int k = j; k < Grid.CELL_ROW + 1; k++) {
					ChipObject chipObject = grid.GetChipObject(i, k);
					if (chipObject == null)
						continue;

					if (!chipObject.CanMove()) {
						isBlocked = true;
						break;
					}

					chipObject.TargetPosition = grid.GetCellLocalPosition(i, j);
					chipObject.ChipStatus = E_ChipStatus.Move;
					grid.SetChipObject(chipObject, i, j);
					grid.SetChipObject(null, i, k);
					break;
				}

				if (level.rule.LevelAddChipsType == E_LevelAddChipsType.None)
					continue;
				
				// In RowStep levels a column spawns only while its buffer holds chips; each spawn
				// uses one.
				if (level.rule.LevelAddChipsType == E_LevelAddChipsType.RowStep && grid.GetBufferContains(i) == 0)
					continue;

				if (isBlocked)
					continue;

				if (grid.GetChipObject(i, j) != null)
					continue;

				Vector3 position;
				float speedFactor = 0.0f;
				// Stacks a new chip 116 units above the chip below it while that chip is still
				// above the respawn point, and copies that chip's speed, so spawned chips fall as
				// a column instead of overlapping.
				if (j > 0) {
					ChipObject chipObject = grid.GetChipObject(i, j - 1);
					if (chipObject.transform.localPosition.y >= grid.GetRespawnPosition(i).y) {
						position = chipObject.transform.localPosition;
						position.y += 116.0f;
						speedFactor = chipObject.SpeedFactor;
					} else
						position = grid.GetRespawnPosition(i);
				} else
					position = grid.GetRespawnPosition(i);

				LetterChipObject letterChipObject = ObjectPool.Spawn(chipPrefabs[(int)E_ChipType.Letter]).GetComponent<LetterChipObject>();
				letterChipObject.Initialize();
				letterChipObject.transform.parent = chipContainer.transform;
				letterChipObject.transform.localPosition = position;
				letterChipObject.TargetPosition = grid.GetCellLocalPosition(i, j);
				letterChipObject.ChipStatus = E_ChipStatus.Move;
				letterChipObject.SpeedFactor = speedFactor;
				letterChipObject.LetterId = Wordbook.Instance.RandomLetterId();

				// While batteries are on the board, each new letter has a 25% chance to carry
				// energy.
				if (level.rule.LevelAddChipsType != E_LevelAddChipsType.None)
					if (batteryChipObjects.Count > 0)
						letterChipObject.Energy = Random.value < 0.25f;

				grid.SetChipObject(letterChipObject, i, j);
				grid.RemoveBufferContains(i);
			}
		}
	}

	/// <summary>
	/// Adds steps by lowering the steps used; for example, with 20 used of a 20 limit, adding 5
	/// leaves 5 steps. The rule is cast to StepsRule without a check.
	/// </summary>
	public void ContinueAddSteps(int steps) {
		Resume();

		level.steps -= steps;

		StepsRule stepsRule = level.rule as StepsRule;
		interfaceController.SetSteps(stepsRule.stepsLimit - level.steps);

		SaveLevel();
	}

	public void ContinueRemoveRows(int rows) {
		StartCoroutine(RemoveTopRows(rows));
	}

	/// <summary>
	/// Starts at the extra row CELL_ROW and goes down; rows = 2 clears rows CELL_ROW and CELL_ROW -
	/// 1. The removal is absolute, so lock and freeze layers do not protect chips.
	/// </summary>
	private IEnumerator RemoveTopRows(int rows) {
		yield return new WaitForSeconds(1f);

		List<Pos2> posList = new List<Pos2>();

		for (int j = Grid.CELL_ROW; j > Grid.CELL_ROW - rows; j--) {
			for (int i = 0; i < Grid.CELL_COL; i++) {
				ChipObject chipObject = grid.GetChipObject(i, j);
				if (chipObject != null && chipObject.CanRemoveBoost())
					posList.Add(new Pos2(i, j));
			}
		}

		yield return DeleteChips(posList, true);

		// A bonus among them fires on its own targets; the game goes on once it and those it hits are done.
		while (coroutinePlayCount > 0)
			yield return null;

		ClearSelection();
		ClearTarget();
		ClearVariables();

		Resume();

		SaveLevel();
	}
	
	/// <summary>
	/// True only when input is open and no drag or target marking is in progress.
	/// </summary>
	public bool IsInputAccess() {
		if (isInputAccess && posSelectedList.Count == 0 && posTargetList.Count == 0)
			return true;

		return false;
	}

	/// <summary>
	/// Clears any drag before the boost takes over input.
	/// </summary>
	public void SelectBoost(E_BoostType boostType) {
		ClearSelection();
		ClearTarget();
		ClearVariables();

		line.Clear();

		currBoost = boostType;
		isBoostSelected = true;
	}

	public void UnselectBoost() {
		interfaceController.UnselectBoost();
		isInputAccess = true;

		ClearSelection();
		ClearTarget();
		ClearVariables();
	}

	/// <summary>
	/// Sets the Find count to one and uses it at once; the Find case ignores the position.
	/// </summary>
	public void UseBoostAds() {
		Player.BoostFind = 1;
		SelectBoost(E_BoostType.Find);
		InputPosBoost(new Pos2(0, 0));
	}
	
	/// <summary>
	/// Waits until the next collected word; a non-empty word makes that exact word the only
	/// accepted one.
	/// </summary>
	public IEnumerator WaitForCollectWord(string word = "") {
		isWaitForCollectWordTriger = false;
		targetWord = word;

		while (!isWaitForCollectWordTriger) {
			yield return null;
		}
	}

	[ContextMenu("FindLongWord")]
	private KeyValuePair<string, List<Pos2>> FindLongWord() {
		findWords.Clear();

		for (int i = 0; i < Grid.CELL_COL; i++) {
			for (int j = 0; j < Grid.CELL_ROW; j++) {
				FindLongNext(new List<Pos2>(), new Pos2(i, j), string.Empty);
			}
		}

		if (findWords.Count == 0)
			return new KeyValuePair<string, List<Pos2>>();

		List<string> keys = new List<string>(findWords.Keys);
		keys.Sort(new System.Comparison<string>(SortStringByLength));

		KeyValuePair<string, List<Pos2>> longWord = new KeyValuePair<string, List<Pos2>>();

		foreach (string key in keys) {
			if (key.Length >= GetLetterLimit(findWords[key])) {
				longWord = new KeyValuePair<string, List<Pos2>>(key, findWords[key]);
				break;
			}
		}

		return longWord;
	}

	/// <summary>
	/// Each neighbour branch gets its own copy of the path, so a path already stored in findWords
	/// does not change later. A branch stops at a cell that cannot be used by Find, and it also
	/// stops once the prefix starts no dictionary word.
	/// </summary>
	private void FindLongNext(List<Pos2> posList, Pos2 nextPos, string prefix) {
		ChipObject chip = grid.GetChipObject(nextPos);

		if (chip == null || !chip.CanFindBoost()) {
			return;
		}

		LetterChipObject letterChipObject = chip as LetterChipObject;
		
		posList.Add(nextPos);
		prefix += Wordbook.Instance.Letters[letterChipObject.LetterId];

		if (posList.Count > 1) {
			if (!Wordbook.Instance.HasWords(prefix))
				return;

			if (Wordbook.Instance.HasWord(prefix) && !findWords.ContainsKey(prefix))
				findWords.Add(prefix, posList);
		}

		List<Pos2> posAround = grid.GetPosAround(nextPos);
		for (int i = 0; i < posAround.Count; i++) {
			if (posList.Contains(posAround[i]))
				continue;

			FindLongNext(new List<Pos2>(posList), posAround[i], prefix);
		}
	}

	/// <summary>
	/// The parameters are named in reverse order, so the result sorts longer strings first and
	/// equal lengths in descending string order.
	/// </summary>
	private int SortStringByLength(string y, string x) {
		if (x == null) {
			if (y == null)
				return 0;

			return -1;
		}

		if (y == null)
			return 1;

		int retval = x.Length.CompareTo(y.Length);

		if (retval != 0)
			return retval;

		return x.CompareTo(y);
	}

	/// <summary>
	/// The score preview is the word length squared; a 5-letter hint shows 25.
	/// </summary>
	private void ShowFindWord() {
		if (findWord.Equals(new KeyValuePair<string, List<Pos2>>()))
			return;

		interfaceController.ShowCollectWord(findWord.Key, findWord.Key.Length * findWord.Key.Length);

		for (int i = 0; i < findWord.Value.Count; i++) {
			LetterChipObject letterChipObject = grid.GetChipObject(findWord.Value[i]) as LetterChipObject;
			letterChipObject.SetFind();
		}
	}

	private void ClearFindWord() {
		// The default pair means there is no hint to clear.
		if (findWord.Equals(new KeyValuePair<string, List<Pos2>>()))
			return;

		for (int i = 0; i < findWord.Value.Count; i++) {
			LetterChipObject letterChipObject = grid.GetChipObject(findWord.Value[i]) as LetterChipObject;
			if (letterChipObject.ChipStatus == E_ChipStatus.Normal)
				letterChipObject.ChipStatus = E_ChipStatus.Normal;
		}

		findWord = new KeyValuePair<string, List<Pos2>>();
	}

	/// <summary>
	/// Moves back onto the second-to-last cell remove the last letter. Other cells already in the
	/// path are ignored, and a new cell must be adjacent to the last one. A bonus can only start a
	/// drag, and it blocks further extension.
	/// </summary>
	private void InputPos(Pos2 inputPos) {
		ChipObject chipObject = null;

		// While a bonus is held, any other cell, including off-grid, cancels the selection.
		if (isBonusSelected) {
			if (inputPos != posSelectedList[0]) {
				ClearSelection();
				ClearTarget();
				ClearVariables();
			}
			return;
		}

		if (inputPos.x < 0)
			return;

		if (posSelectedList.Contains(inputPos)) {
			if (posSelectedList.Count > 1 && inputPos == posSelectedList[posSelectedList.Count - 2]) {
				chipObject = grid.GetChipObject(posSelectedList[posSelectedList.Count - 1]);
				chipObject.ChipStatus = E_ChipStatus.Normal;
				currWord = currWord.Remove(currWord.Length - 1);
				posSelectedList.RemoveAt(posSelectedList.Count - 1);
				
				line.RemoveLast();

				VerificationWord();
			} else {
				return;
			}
		}

		if (posSelectedList.Count > 0 && !grid.IsBeside(inputPos, posSelectedList[posSelectedList.Count - 1]))
			return;

		chipObject = grid.GetChipObject(inputPos);

		if (chipObject == null || !chipObject.CanSelected())
			return;

		// A bonus takes its targets at once, so the drag already shows what it will hit.
		if (posSelectedList.Count == 0 && chipObject.ChipType == E_ChipType.Bonus) {
			BonusChipObject bonusChipObject = grid.GetChipObject(inputPos) as BonusChipObject;
			bonusChipObject.ChipStatus = E_ChipStatus.Select;
			posSelectedList.Add(inputPos);
			isBonusSelected = true;

			posTargetList = GetBonusTargets(bonusChipObject.BonusType, inputPos);
		} else if (chipObject.ChipType == E_ChipType.Letter) {
			LetterChipObject letterChipObject = grid.GetChipObject(inputPos) as LetterChipObject;
			letterChipObject.ChipStatus = E_ChipStatus.Select;
			posSelectedList.Add(inputPos);
			currWord += Wordbook.Instance.Letters[letterChipObject.LetterId];
			line.Add(grid.GetCellLocalPosition(inputPos));

			VerificationWord();
		}
	}

	/// <summary>
	/// Public so UseBoostAds can trigger Find directly.
	/// </summary>
	public void InputPosBoost(Pos2 inputPos) {
        ChipObject chipObject = null;

		switch (currBoost) {
		case E_BoostType.Swap:
			// Tapping a picked cell again unpicks it; the swap starts after the second pick.
			if (posSelectedList.Contains(inputPos)) {
				chipObject = grid.GetChipObject(inputPos);
				chipObject.ChipStatus = E_ChipStatus.Normal;
				posSelectedList.Remove(inputPos);
				return;
			}

			chipObject = grid.GetChipObject(inputPos);

			if (chipObject == null || !chipObject.CanSwapBoost())
				return;

			chipObject.ChipStatus = E_ChipStatus.Target;
			posSelectedList.Add(inputPos);

			if (posSelectedList.Count < 2)
				return;

			StartCoroutine(InputEnd());
			break;
		case E_BoostType.Break:
			// Break ignores the tapped cell and selects every chip on the board that it can break;
			// if there is none, the boost is cancelled.
			for (int i = 0; i < Grid.CELL_COL; i++) {
				for (int j = 0; j < Grid.CELL_ROW; j++) {
					chipObject = grid.GetChipObject(i, j);
					if (chipObject != null && chipObject.CanBreakBoost()) {
						chipObject.ChipStatus = E_ChipStatus.Target;
						posSelectedList.Add(new Pos2(i, j));
					}
				}
			}

			if (posSelectedList.Count == 0) {
				UnselectBoost();
				return;
			}

			StartCoroutine(InputEnd());
			break;
		case E_BoostType.Remove:
			chipObject = grid.GetChipObject(inputPos);

			if (chipObject == null || !chipObject.CanRemoveBoost())
				return;

			chipObject.ChipStatus = E_ChipStatus.Target;
			posSelectedList.Add(inputPos);

			StartCoroutine(InputEnd());
			break;
		case E_BoostType.Find:
			// Input stays closed while Find runs, even while a message window is waiting for an
			// answer.
			isInputAccess = false;

			// If a hint is already shown, using Find again only cancels the boost.
			if (!findWord.Equals(new KeyValuePair<string, List<Pos2>>())) {
				UnselectBoost();
				return;
			}

			findWord = FindLongWord();

			if (findWord.Equals(new KeyValuePair<string, List<Pos2>>())) {
				if (!Config.IS_EDITOR) {
					MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
					messageWindow.onClickOkButton += delegate {
						messageWindow.Hide(true);
						UnselectBoost();
					};
					messageWindow.Show(Localization.Instance.Get("W_T_WORD_NOT_FOUND"), Localization.Instance.Get("W_B_WORD_NOT_FOUND"), true);
				} else {
					UnselectBoost();
				}
			} else if (findWord.Key.Length < 5 && !Config.IS_EDITOR) {
				MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
				messageWindow.onClickCancelButton += delegate {
					messageWindow.Hide(true);
					UnselectBoost();
					ClearFindWord();
				};
				messageWindow.onClickOkButton += delegate {
					messageWindow.Hide(true);
					StartCoroutine(InputEnd());
				};
				messageWindow.Show(Localization.Instance.Get("W_T_WORD_SHORT"), string.Format(Localization.Instance.Get("W_B_WORD_SHORT"), findWord.Key.Length), true);
			} else {
				StartCoroutine(InputEnd());
			}

			break;
		}
	}

	/// <summary>
	/// Re-checks the path after every added or removed letter. It sets isWordContains or
	/// isSameLetters, plays a sound, marks the path as valid or invalid, and marks the side
	/// neighbours of a valid word as targets.
	/// </summary>
	private void VerificationWord() {
		isWordContains = false;
		isSameLetters = false;

		if (!string.IsNullOrEmpty(targetWord)) {
			if (targetWord == currWord) {
				if (currWord.Length < 5) {
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_MATCH_3);
				} else {
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_MATCH_5);
				}

				isWordContains = true;
			}
		} else {
			// A word counts when its length reaches the highest letter limit in its path and the
			// wordbook contains it.
			if (currWord.Length >= GetLetterLimit(posSelectedList) && Wordbook.Instance.Contains(currWord)) {
				if (currWord.Length < 5) {
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_MATCH_3);
				} else {
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_MATCH_5);
				}

				isWordContains = true;
			} else if (level.rule.LevelAddChipsType != E_LevelAddChipsType.None && currWord.Length >= 4 && IsSameLetters(currWord)) {
				if (currWord.Length < 5) {
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_MATCH_3);
				} else {
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_MATCH_5);
				}

				isSameLetters = true;
			}
		}

		if (!isWordContains) {
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_SELECT_1);
		}

		for (int i = 0; i < posSelectedList.Count; i++) {
			LetterChipObject letterChipObject = grid.GetChipObject(posSelectedList[i]) as LetterChipObject;
			letterChipObject.ChipStatus = E_ChipStatus.Select;

			if (isWordContains || isSameLetters)
				letterChipObject.SetSituation(currWord.Length, true);
			else
				letterChipObject.SetSituation(currWord.Length, false);
		}

		// Old targets are cleared first, because the path may have changed since the last check.
		ClearTarget();

		if (isWordContains) {
			// Side neighbours in Normal state that accept side targeting are removed together with
			// the word.
			List<Pos2> posList = grid.GetPosSide(posSelectedList);
			for (int i = 0; i < posList.Count; i++) {
				ChipObject chipObject = grid.GetChipObject(posList[i]);
				if (chipObject != null && chipObject.ChipStatus == E_ChipStatus.Normal && chipObject.CanTargetSide()) {
					posTargetList.Add(posList[i]);
					chipObject.ChipStatus = E_ChipStatus.Target;
				}
			}

			// The preview shows the word length squared, for example 36 for 6 letters.
			interfaceController.ShowCollectWord(currWord, currWord.Length * currWord.Length);
		} else {
			interfaceController.ShowCollectWord(currWord, 0);
		}
	}

	/// <summary>
	/// Compares every letter with the first one; strings of length 0 or 1 count as same letters.
	/// </summary>
	private bool IsSameLetters(string value) {
		for (int i = 1; i < value.Length; i++) {
			if (value[0] != value[i])
				return false;
		}

		return true;
	}
	
	/// <summary>
	/// The base limit is 3, raised to the highest LetterLimit in the path; limits of 0, 5 and 4
	/// give 5. Every position must hold a letter chip.
	/// </summary>
	private int GetLetterLimit(List<Pos2> posList) {
		int letterLimit = 3;
		for (int i = 0; i < posList.Count; i++) {
			LetterChipObject letterChipObject = grid.GetChipObject(posList[i]) as LetterChipObject;
			if (letterChipObject.LetterLimit > letterLimit)
				letterLimit = letterChipObject.LetterLimit;
		}

		return letterLimit;
	}
	
	/// <summary>
	/// A cell stays a target only if its chip is Normal and accepts bonus targeting; the others are
	/// removed in place, and i steps back so no entry is skipped.
	/// </summary>
	private List<Pos2> GetBonusTargets(E_BonusType bonusType, Pos2 pos) {
		List<Pos2> posList = null;

		switch (bonusType) {
		case E_BonusType.Bomb:
			posList = grid.GetPosAround(pos);
			break;
		case E_BonusType.Row:
			posList = grid.GetPosRow(pos);
			break;
		case E_BonusType.Firework:
			posList = grid.GetPosRandom(pos);
			break;
		}

		for (int i = 0; i < posList.Count; i++) {
			ChipObject chipObject = grid.GetChipObject(posList[i]);
			if (chipObject != null && chipObject.ChipStatus == E_ChipStatus.Normal && chipObject.CanTargetBonus()) {
				chipObject.ChipStatus = E_ChipStatus.Target;
			} else {
				posList.RemoveAt(i);
				i--;
			}
		}

		return posList;
	}

	/// <summary>
	/// Resolves a finished drag or boost in a fixed order. It handles the move itself, then
	/// batteries and flowers, then the task update and the fall, then swirls, anchors and
	/// parasites, then the win check, the RowStep push and the out-of-steps or deadline check, and
	/// finally the save.
	/// </summary>
	private IEnumerator InputEnd() {
		line.Clear();
		interfaceController.HideCollectWord();

		// Nothing valid was selected: a buzz sounds, and if the word exists but is below the
		// letter limit, the limit is shown, for example CAT under a limit of 5.
		if (!isWordContains && !isBonusSelected && !isBoostSelected && !isSameLetters) {
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_FALSE);

			int letterLimit = GetLetterLimit(posSelectedList);
			if (currWord.Length < letterLimit && Wordbook.Instance.Contains(currWord)) {
				TextFly textFly = ObjectPool.Spawn(scoreFlyPrefab).GetComponent<TextFly>();
				textFly.Show(string.Format(letterLimit < 5 ? Localization.Instance.Get("FLY_LETTERS_MIN2") : Localization.Instance.Get("FLY_LETTERS_MIN"), letterLimit), grid.GetCenterPosition());
			}
			
			ClearSelection();
			ClearTarget();
			ClearVariables();
			
			// Clearing resets chip states, so a pending hint is shown again.
			ShowFindWord();
			
			yield break;
		}
		
		// Input stays closed until the end of this coroutine or until a window takes over.
		isInputAccess = false;
		isParasiteRemoved = false;
		posRemovedList.Clear();
		letterRemovedList.Clear();

		// Only word moves use a step; bonuses, boosts and letter swaps are free.
		if (!isBonusSelected && !isBoostSelected && !isSameLetters) {
			level.steps++;

			if (level.rule.RuleType == E_LevelRuleType.Steps) {
				StepsRule stepsRule = level.rule as StepsRule;
				interfaceController.SetSteps(stepsRule.stepsLimit - level.steps);
			}
		}
		
		// The Find boost keeps its hint, because ActivationBoost shows it.
		if (currBoost != E_BoostType.Find)
			ClearFindWord();

		if (isWordContains) {
			yield return CollectionWord();
		} else if (isBonusSelected) {
			yield return ActivationBonus();
		} else if (isBoostSelected) {
			yield return ActivationBoost();
		} else if (isSameLetters) {
			yield return ReplacingLetters();
		}
		
		if (batteryChipObjects.Count > 0) {
			List<Pos2> batteryRemovPositions = new List<Pos2>();
			for (int i = 0; i < batteryChipObjects.Count; i++) {
				if (batteryChipObjects[i].EnergyCount == BatteryChipBase.ENERGY_COUNT_MAX && batteryChipObjects[i].ChipStatus == E_ChipStatus.Normal) {
					batteryRemovPositions.Add(grid.GetPos(batteryChipObjects[i]));
				}
			}
			batteryChipObjects.RemoveRange(0, batteryRemovPositions.Count);

			for (int i = 0; i < batteryRemovPositions.Count; i++) {
				yield return DeleteChip(batteryRemovPositions[i]);
			}
		}
		
		// A word of 6 letters removes one flower and each extra letter one more, capped by the
		// flowers left; 8 letters remove 3.
		if (flowerChipObjects.Count > 0 && !isSameLetters && currWord.Length >= 6) {
			int flowerRemoveCount = currWord.Length - 6 + 1;
			if (flowerRemoveCount > flowerChipObjects.Count)
				flowerRemoveCount = flowerChipObjects.Count;

			List<Pos2> flowerRemovPositions = new List<Pos2>();
			for (int i = 0; i < flowerRemoveCount; i++) {
				flowerRemovPositions.Add(grid.GetPos(flowerChipObjects[i]));
			}
			flowerChipObjects.RemoveRange(0, flowerRemoveCount);

			for (int i = 0; i < flowerRemovPositions.Count; i++) {
				yield return DeleteChip(flowerRemovPositions[i]);
			}
		}

		// Task progress is taken from this move's removed cells and letters, the current word, or
		// the remaining battery and flower counts.
		switch (level.task.TaskType) {
		case E_LevelTaskType.StepsMake:
			StepsMakeTask stepsMakeTask = level.task as StepsMakeTask;
			stepsMakeTask.steps = level.steps;

			break;
		case E_LevelTaskType.ChipsRemove:
			ChipsRemoveTask chipsRemoveTask = level.task as ChipsRemoveTask;
			chipsRemoveTask.chipsCollected += posRemovedList.Count;

			break;
		case E_LevelTaskType.WordsCollect:
			WordsCollectTask wordsCollectTask = level.task as WordsCollectTask;
			if (currWord.Length >= wordsCollectTask.lettersCount)
				wordsCollectTask.wordCollected++;

			break;
		case E_LevelTaskType.WordsFind:
			WordsFindTask wordsFindTask = level.task as WordsFindTask;
			for (int i = 0; i < wordsFindTask.words.Length; i++) {
				if (currWord == wordsFindTask.words[i])
					wordsFindTask.isWordFinds[i] = true;
			}
			
			break;
		case E_LevelTaskType.ParasitesRemove:
			// Parasites are recounted only after one was removed during this move.
			if (isParasiteContains && isParasiteRemoved) {
				ParasitesRemoveTask parasitesRemoveTask = level.task as ParasitesRemoveTask;
				parasitesRemoveTask.parasiteCount = 0;

				for (int i = 0; i < Grid.CELL_COL; i++) {
					for (int j = 0; j < Grid.CELL_ROW; j++) {
						ChipObject chipObj = grid.GetChipObject(i, j);
						if (chipObj != null && chipObj.ChipType == E_ChipType.Parasite)
							parasitesRemoveTask.parasiteCount++;
					}
				}
			}

			break;
		case E_LevelTaskType.PhraseCollect:
			PhraseCollectTask phraseCollectTask = level.task as PhraseCollectTask;
			for (int i = 0; i < letterRemovedList.Count; i++) {
				for (int j = 0; j < phraseCollectTask.phrase.Length; j++) {
					if (phraseCollectTask.isCollects[j])
						continue;

					if (letterRemovedList[i] == phraseCollectTask.phrase[j].ToString()) {
						phraseCollectTask.isCollects[j] = true;
						break;
					}
				}
			}
			break;
		case E_LevelTaskType.BatteriesCharge:
			BatteriesChargeTask batteriesChargeTask = level.task as BatteriesChargeTask;
			batteriesChargeTask.batteriesCharged = batteriesChargeTask.batteriesLimit - batteryChipObjects.Count;
			break;
		case E_LevelTaskType.FlowersRemove:
			FlowersRemoveTask flowersRemoveTask = level.task as FlowersRemoveTask;
			flowersRemoveTask.flowersCharged = flowersRemoveTask.flowersLimit - flowerChipObjects.Count;
			break;
		default:
			break;
		}

		interfaceController.UpdateLevelTask();

		// Every chip is back in Normal state here, so the fall can finish.
		yield return FallChips();

		// Swirls, and later parasites, act only after word moves.
		if (swirlChipObjects.Count > 0 && !isBonusSelected && !isBoostSelected && !isSameLetters) {
			yield return ActionSwirl();
		}

		if (level.task.TaskType == E_LevelTaskType.AnchorDown) {
			yield return ActionAnchor();
		}
		
		if (isParasiteContains && !isParasiteRemoved && !isBonusSelected && !isBoostSelected && !isSameLetters) {
			yield return ActionParaside();
		}

		// The win is checked before the row push and the out-of-steps check, so a move that
		// completes the task cannot also lose.
		if (level.task.IsComplete()) {
			StartCoroutine(Win());
			yield break;
		}

		// After a word move, every column whose row 6 chip is missing or can move gets one
		// buffered chip, which the next fall spawns in the extra row.
		if (level.rule.LevelAddChipsType == E_LevelAddChipsType.RowStep && !isBonusSelected && !isBoostSelected && !isSameLetters) {
			for (int i = 0; i < Grid.CELL_COL; i++) {
				ChipObject chipObject = grid.GetChipObject(i, 6);
				if (chipObject != null) {
					if (!chipObject.CanMove())
						continue;
				}

				grid.AddBufferContains(i);
			}

			yield return FallChips();
		}

		ClearSelection();
		ClearTarget();
		ClearVariables();

		switch (level.rule.RuleType) {
		case E_LevelRuleType.Steps:
			StepsRule stepsRule = level.rule as StepsRule;
			// When the steps run out, the game interface deletes the save and offers more steps;
			// other interfaces end in a loss.
			if (level.steps >= stepsRule.stepsLimit) {
				if (this.interfaceController is GameInterface) {
					DeleteLevel();
					(this.interfaceController as GameInterface).ShowStepsWindow();
					gameState = E_GameState.Pause;
				} else {
					StartCoroutine(Loss());
				}

				yield break;
			}

			break;
		case E_LevelRuleType.DeadLine:
			for (int i = 0; i < Grid.CELL_COL; i++) {
				// Any chip left in the extra row above the grid ends the level the same way.
				if (grid.GetChipObject(i, Grid.CELL_ROW) != null) {
					if (this.interfaceController is GameInterface) {
						DeleteLevel();
						(this.interfaceController as GameInterface).ShowRowsWindow();
						gameState = E_GameState.Pause;
					} else {
						StartCoroutine(Loss());
					}

					yield break;
				}
			}

			break;
		}

		// The board is saved before input reopens, so a reload resumes after this move.
		SaveLevel();
		
		isInputAccess = true;
	}
	
	/// <summary>
	/// Fires bonuses one at a time, choosing the lowest column and then the lowest row. After each
	/// fall it scans again, since chained bonuses and falling chips change the board. It stops when
	/// no bonus is left.
	/// </summary>
	private IEnumerator EndGame() {
		ClearSelection();
		ClearTarget();
		ClearVariables();

		bool isBonusContains = true;

		while (isBonusContains) {
			isBonusContains = false;
			for (int i = 0; i < Grid.CELL_COL; i++) {
				bool isBonus = false;
				for (int j = 0; j < Grid.CELL_ROW; j++) {
					BonusChipObject bonusChipObject = grid.GetChipObject(i, j) as BonusChipObject;
					if (bonusChipObject != null) {
						isBonusContains = true;
						isBonus = true;
						posSelectedList.Add(new Pos2(i, j));
						yield return ActivationBonus();
						posSelectedList.Clear();
						yield return FallChips();
						break;
					}
				}

				if (isBonus)
					break;
			}
		}
	}
		
	/// <summary>
	/// The score is the word length squared, placed at the first cell; a 6-letter word gives 36.
	/// </summary>
	private IEnumerator CollectionWord() {
		AddScore(currWord.Length * currWord.Length, grid.GetCellPosition(posSelectedList[0]));

		yield return DeleteChips(posSelectedList);

		// On levels that add chips, words longer than 4 letters leave a bonus in the last emptied
		// cell: 5 letters a Bomb, 6 a Row, 7 or more a Firework.
		if (level.rule.LevelAddChipsType != E_LevelAddChipsType.None && currWord.Length > 4 && posRemovedList.Count > 0) {
			Pos2 bonusPos = posRemovedList[posRemovedList.Count - 1];

			BonusChipObject bonusChipObject = ObjectPool.Spawn(chipPrefabs[(int)E_ChipType.Bonus]).GetComponent<BonusChipObject>();
			bonusChipObject.Initialize();
			bonusChipObject.transform.parent = chipContainer.transform;
			bonusChipObject.transform.localPosition = grid.GetCellLocalPosition(bonusPos);
			bonusChipObject.ChipStatus = E_ChipStatus.Normal;
			if (currWord.Length >= 7)
				bonusChipObject.BonusType = E_BonusType.Firework;
			else if (currWord.Length == 6)
				bonusChipObject.BonusType = E_BonusType.Row;
			else if (currWord.Length == 5)
				bonusChipObject.BonusType = E_BonusType.Bomb;
			bonusChipObject.PlayCreate();
			grid.SetChipObject(bonusChipObject, bonusPos);

			// On Regular levels the new bonus uses up one spawn from its column's buffer.
			if (level.rule.LevelAddChipsType == E_LevelAddChipsType.Regular)
				grid.RemoveBufferContains(bonusPos.x);
		}

		yield return DeleteChips(posTargetList);

		// Praise tiers: 5 letters get Fine, 6 Genial, 7 Excellent, 8 or more Amazing.
		if (currWord.Length > 7) {
			if (!Config.IS_EDITOR)
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(BundleManager.Instance.GetAsset<AudioClip>("localization", "Other_Amazing"));

			TextFly textFly = ObjectPool.Spawn(textFlyPrefab).GetComponent<TextFly>();
			textFly.Show(Localization.Instance.Get("FLY_AMAZING"), grid.GetCenterPosition());
		} else if (currWord.Length > 6) {
			if (!Config.IS_EDITOR)
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(BundleManager.Instance.GetAsset<AudioClip>("localization", "Other_Excellent"));

			TextFly textFly = ObjectPool.Spawn(textFlyPrefab).GetComponent<TextFly>();
			textFly.Show(Localization.Instance.Get("FLY_EXCELLENT"), grid.GetCenterPosition());
		} else if (currWord.Length > 5) {
			if (!Config.IS_EDITOR)
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(BundleManager.Instance.GetAsset<AudioClip>("localization", "Other_Ingeniously"));

			TextFly textFly = ObjectPool.Spawn(textFlyPrefab).GetComponent<TextFly>();
			textFly.Show(Localization.Instance.Get("FLY_GENIAL"), grid.GetCenterPosition());
		} else if (currWord.Length > 4) {
			if (!Config.IS_EDITOR)
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(BundleManager.Instance.GetAsset<AudioClip>("localization", "Other_Fine"));

			TextFly textFly = ObjectPool.Spawn(textFlyPrefab).GetComponent<TextFly>();
			textFly.Show(Localization.Instance.Get("FLY_FINE"), grid.GetCenterPosition());
		}

		if (DailyQuestManager.CurrDailyQuest != null) {
			if (DailyQuestManager.CurrDailyQuest.Type == E_DailyQuestType.CollectWords || DailyQuestManager.CurrDailyQuest.Type == E_DailyQuestType.CollectWordsBig)
				DailyQuestManager.CurrDailyQuest.Value++;
		}

		// Clears the target word and releases any WaitForCollectWord loop.
		targetWord = string.Empty;
		isWaitForCollectWordTriger = true;
	}

	/// <summary>
	/// Deletes the selected bonus, which starts ActivationBonus(pos) through DeleteChip, then waits
	/// until all chained bonuses and bullets have finished.
	/// </summary>
	private IEnumerator ActivationBonus() {
		coroutinePlayCount = 0;
		posRemovedList.Clear();

		yield return DeleteChip(posSelectedList[0]);

		while (coroutinePlayCount > 0) {
			yield return null;
		}
	}

	private IEnumerator ActivationBonus(Pos2 bonusPos) {
		// The counter is raised before the first yield, so the waiting loop sees the work in
		// progress.
		coroutinePlayCount++;

		List<Pos2> posList = null;
		// Read before the cell is emptied: StartCoroutine runs this method up to its first yield,
		// before DeleteChip sets the cell to null.
		BonusChipObject bonusChipObject = grid.GetChipObject(bonusPos) as BonusChipObject;
		// Targets marked while the bonus was dragged are used once and then cleared, so chained
		// bonuses compute their own.
		if (posTargetList.Count == 0) {
			posList = GetBonusTargets(bonusChipObject.BonusType, bonusPos);
		} else {
			posList = new List<Pos2>(posTargetList);
			posTargetList.Clear();
		}

		yield return new WaitForSeconds(0.3f);

		// Scores one point per target plus one; a bomb that hits 6 chips gives 7.
		AddScore(posList.Count + 1, bonusChipObject.transform.position);

		if (bonusChipObject.BonusType == E_BonusType.Firework) {
			for (int i = 0; i < posList.Count; i++) {
				StartCoroutine(ShotBulet(bonusPos, posList[i]));
				yield return new WaitForSeconds(0.1f);
			}
		} else {
			yield return DeleteChips(posList);
		}

		coroutinePlayCount--;
	}

	/// <summary>
	/// Spends one boost, sends an analytics event naming the level and the boost, then applies the
	/// effect.
	/// </summary>
	private IEnumerator ActivationBoost() {
		Player.AddBoost(currBoost, -1);
        
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("boostUse:levelId_" + LevelManager.Instance.CurrLevelIndex + ":boostType_" + currBoost.ToString());

		yield return new WaitForSeconds(0.15f);

		switch (currBoost) {
		case E_BoostType.Swap:
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_BOOST_SWAP);

			ChipObject chipObject0 = grid.GetChipObject(posSelectedList[0]);
			ChipObject chipObject1 = grid.GetChipObject(posSelectedList[1]);
			chipObject0.ChipStatus = E_ChipStatus.Normal;
			chipObject1.ChipStatus = E_ChipStatus.Normal;
			
			// Time advances by 2 × deltaTime, so the swap takes about half a second; different z
			// values keep the two chips in a fixed draw order.
			for (float time = 0.0f; time <= 1.0f; time += 2.0f * Time.deltaTime) {
				Vector3 position = Vector3.Slerp(grid.GetCellLocalPosition(posSelectedList[0]), grid.GetCellLocalPosition(posSelectedList[1]) , time);
				position.z = -10;
				chipObject0.transform.localPosition = position;
				position = Vector3.Slerp(grid.GetCellLocalPosition(posSelectedList[1]), grid.GetCellLocalPosition(posSelectedList[0]), time);
				position.z = -20;
				chipObject1.transform.localPosition = position;
				yield return null;
			}
			chipObject0.transform.localPosition = grid.GetCellLocalPosition(posSelectedList[1]);
			chipObject1.transform.localPosition = grid.GetCellLocalPosition(posSelectedList[0]);
			grid.SetChipObject(chipObject0, posSelectedList[1]);
			grid.SetChipObject(chipObject1, posSelectedList[0]);
			break;
		case E_BoostType.Break:
			AddScore(posSelectedList.Count, grid.GetCenterPosition());

			yield return DeleteChips(posSelectedList);
			break;
		case E_BoostType.Remove:
			ChipObject chipObject = grid.GetChipObject(posSelectedList[0]);
			// Removing a bonus fires it, and ActivationBonus reads the same first selected cell.
			if (chipObject.ChipType == E_ChipType.Bonus) {
				yield return ActivationBonus();
			} else {
				yield return DeleteChip(posSelectedList[0], true);
				AddScore(1, chipObject.transform.position);
			}

			break;
		case E_BoostType.Find:
			ShowFindWord();
			break;
		}
		
		interfaceController.UnselectBoost();
		yield break;
	}

	/// <summary>
	/// Each selected chip stays in place and gets a random letter. A copy carrying the old letter
	/// plays the delete animation in front of it, one chip every 0.15 s.
	/// </summary>
	private IEnumerator ReplacingLetters() {
		for (int i = 0; i < posSelectedList.Count; i++) {
			LetterChipObject letterChipObject = grid.GetChipObject(posSelectedList[i]) as LetterChipObject;
			LetterChipObject letterChipObjectNew = ObjectPool.Spawn(chipPrefabs[(int)E_ChipType.Letter]).GetComponent<LetterChipObject>();
			letterChipObjectNew.Initialize();
			letterChipObjectNew.transform.parent = chipContainer.transform;
			Vector3 position = letterChipObject.transform.localPosition;
			position.z = -10;
			letterChipObjectNew.transform.localPosition = position;
			letterChipObjectNew.LetterLimit = letterChipObject.LetterLimit;
			letterChipObjectNew.FreezeDegree = letterChipObject.FreezeDegree;
			letterChipObjectNew.LockedDegree = letterChipObject.LockedDegree;
			letterChipObjectNew.LetterId = letterChipObject.LetterId;

			letterChipObject.LetterId = Wordbook.Instance.RandomLetterId();
			letterChipObject.ChipStatus = E_ChipStatus.Normal;

			letterChipObjectNew.PlayDelete();
			yield return new WaitForSeconds(0.15f);
		}
	}

	/// <summary>
	/// Raises and lowers coroutinePlayCount around its work, so ActivationBonus waits for the
	/// bullet to hit.
	/// </summary>
	private IEnumerator ShotBulet(Pos2 startPos, Pos2 targetPos) {
		coroutinePlayCount++;

		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_BULETS[Random.Range(0, Config.SOUND_BULETS.Length)]);

		Bulet bulet = ObjectPool.Spawn(buletPrefab).GetComponent<Bulet>();
		bulet.Init(grid.GetCellPosition(startPos), grid.GetCellPosition(targetPos), 0.5f);
		bulet.SetColor(0);

		yield return new WaitForSeconds(0.5f);
		yield return DeleteChip(targetPos);
		
		coroutinePlayCount--;
	}

	/// <summary>
	/// Only shows the energy flight; DeleteChip already raised the battery's count.
	/// </summary>
	private IEnumerator ShotEnergy(Pos2 startPos, Pos2 batteryPos) {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_ENERGY);

		Bulet bulet = ObjectPool.Spawn(buletPrefab).GetComponent<Bulet>();
		bulet.Init(grid.GetCellPosition(startPos), grid.GetCellPosition(batteryPos), 0.5f);
		bulet.SetColor(1);
        yield break;
    }

	/// <summary>
	/// Deletes one chip after another, each waiting for its own delay.
	/// </summary>
	private IEnumerator DeleteChips(List<Pos2> posList, bool absolute = false) {
		for (int i = 0; i < posList.Count; i++) {
			yield return DeleteChip(posList[i], absolute);
		}
	}

	/// <summary>
	/// Empty cells and chips already removed are skipped, since bonus targets can overlap. A
	/// non-absolute hit on a letter chip first takes off one protective layer in this order:
	/// flower, then lock, then freeze. The chip stays in place until none is left. Example: a chip
	/// with lock 2 is removed by the third hit. An absolute delete skips all these layers.
	/// </summary>
	private IEnumerator DeleteChip(Pos2 pos, bool absolute = false) {
		ChipObject chipObject = grid.GetChipObject(pos);

		if (chipObject == null || chipObject.ChipStatus == E_ChipStatus.Removed)
			yield break;
		
		switch (chipObject.ChipType) {
		case E_ChipType.Letter:
			LetterChipObject letterChipObject = chipObject as LetterChipObject;

			if (absolute) {
				letterChipObject.LockedDegree = 0;
				letterChipObject.FreezeDegree = 0;
			} else {
				if (letterChipObject.Flower) {
					letterChipObject.Flower = false;
					letterChipObject.PlayFlowerDelete();
					yield return new WaitForSeconds(1f);
					yield break;
				}

				if (letterChipObject.LockedDegree > 0) {
					letterChipObject.LockedDegree--;
					letterChipObject.PlayLockedDelete();

					if (DailyQuestManager.CurrDailyQuest != null) {
						if (DailyQuestManager.CurrDailyQuest.Type == E_DailyQuestType.RemoveLocked || DailyQuestManager.CurrDailyQuest.Type == E_DailyQuestType.RemoveLockedBig)
							DailyQuestManager.CurrDailyQuest.Value += 1;
					}

					yield return new WaitForSeconds(0.15f);
					yield break;
				}

				if (letterChipObject.FreezeDegree > 0) {
					letterChipObject.FreezeDegree--;
					letterChipObject.PlayFreezeDelete();

					if (DailyQuestManager.CurrDailyQuest != null) {
						if (DailyQuestManager.CurrDailyQuest.Type == E_DailyQuestType.RemoveFreez || DailyQuestManager.CurrDailyQuest.Type == E_DailyQuestType.RemoveFreezBig)
							DailyQuestManager.CurrDailyQuest.Value += 1;
					}

					yield return new WaitForSeconds(0.15f);
					yield break;
				}
			}

			// Energy goes to the first battery, in Index order, that is not yet full.
			if (letterChipObject.Energy) {
				for (int i = 0; i < batteryChipObjects.Count; i++) {
					if (batteryChipObjects[i].EnergyCount < BatteryChipBase.ENERGY_COUNT_MAX) {
						Pos2 batteryPos = grid.GetPos(batteryChipObjects[i]);
						letterChipObject.Energy = false;
						StartCoroutine(ShotEnergy(pos, batteryPos));
						batteryChipObjects[i].EnergyCount++;

						yield return new WaitForSeconds(0.3f);
						break;
					}
				}
			}
			
			letterRemovedList.Add(Wordbook.Instance.Letters[letterChipObject.LetterId]);

			break;
		case E_ChipType.Bonus:
			if (DailyQuestManager.CurrDailyQuest != null) {
				if (DailyQuestManager.CurrDailyQuest.Type == E_DailyQuestType.DeleteBonus || DailyQuestManager.CurrDailyQuest.Type == E_DailyQuestType.DeleteBonusBig)
					DailyQuestManager.CurrDailyQuest.Value += 1;
			}

			// The bonus fires in its own coroutine, which reads the chip before the cell below is
			// emptied.
			StartCoroutine(ActivationBonus(pos));
			break;
		case E_ChipType.Parasite:
			if (DailyQuestManager.CurrDailyQuest != null) {
				if (DailyQuestManager.CurrDailyQuest.Type == E_DailyQuestType.DeleteParasite)
					DailyQuestManager.CurrDailyQuest.Value += 1;
			}

			isParasiteRemoved = true;
			break;
		case E_ChipType.Block:
			if (DailyQuestManager.CurrDailyQuest != null) {
				if (DailyQuestManager.CurrDailyQuest.Type == E_DailyQuestType.DeleteBlock)
					DailyQuestManager.CurrDailyQuest.Value += 1;
			}

			break;
		case E_ChipType.Anchor:
			if (DailyQuestManager.CurrDailyQuest != null) {
				if (DailyQuestManager.CurrDailyQuest.Type == E_DailyQuestType.CollectAnchor)
					DailyQuestManager.CurrDailyQuest.Value += 1;
			}

			break;
		}

		if (DailyQuestManager.CurrDailyQuest != null) {
			if (DailyQuestManager.CurrDailyQuest.Type == E_DailyQuestType.DeleteChips)
				DailyQuestManager.CurrDailyQuest.Value += 1;
		}

		chipObject.PlayDelete();
		grid.SetChipObject(null, pos);
		posRemovedList.Add(pos);

		// Batteries hold the sequence for 1.15 s instead of 0.15 s.
		if (chipObject.ChipType == E_ChipType.Battery)
			yield return new WaitForSeconds(1.15f);
		else
			yield return new WaitForSeconds(0.15f);
	}
	
	/// <summary>
	/// Collects each anchor in the bottom row and flies a key toward column 3's respawn position.
	/// After a fall it checks again, since new anchors may have reached the bottom.
	/// </summary>
	private IEnumerator ActionAnchor() {
		bool isAnchor = true;
		while (isAnchor) {
			isAnchor = false;
			for (int i = 0; i < Grid.CELL_COL; i++) {
				ChipObject chipObject = grid.GetChipObject(i, 0);
				if (chipObject != null && chipObject.ChipType == E_ChipType.Anchor) {
					isAnchor = true;

					Pos2 pos = new Pos2(i, 0);
					yield return DeleteChip(pos);

					Key key = ObjectPool.Spawn(keyPrefab).GetComponent<Key>();
					key.Init(grid.GetCellPosition(pos), grid.transform.position + grid.GetRespawnPosition(3), 1.0f);

					yield return new WaitForSeconds(1f);
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_KEY);
					AnchorDownTask anchorDownTask = level.task as AnchorDownTask;
					anchorDownTask.anchorCollected++;
					interfaceController.UpdateLevelTask();
				}
			}

			if (isAnchor)
				yield return FallChips();
		}
	}
	
	/// <summary>
	/// Scans columns, then rows, for the first parasite that has a Normal side neighbour that can
	/// be taken over. A new parasite appears over that chip and replaces it after one second. If
	/// the board has no parasite left, isParasiteContains is cleared so later moves skip this step.
	/// </summary>
	private IEnumerator ActionParaside() {
		ChipObject parentChipObject = null;
		ChipObject childChipObject = null;
		Pos2 parentPos = new Pos2(-1, -1);
		Pos2 childPos = new Pos2(-1, -1);
		bool isChildFound = false;

		for (int i = 0; i < Grid.CELL_COL && !isChildFound; i++) {
			for (int j = 0; j < Grid.CELL_ROW && !isChildFound; j++) {
				parentChipObject = grid.GetChipObject(i, j);
				if (parentChipObject != null) {
					if (parentChipObject.ChipType == E_ChipType.Parasite) {
						parentPos = new Pos2(i, j);						
						List<Pos2> posSide = grid.GetPosSide(parentPos);
						for (int k = 0; k < posSide.Count; k++) {
							childChipObject = grid.GetChipObject(posSide[k]);
							if (childChipObject != null) {
								if (childChipObject.ChipStatus == E_ChipStatus.Normal && childChipObject.CanParasited()) {
									childPos = posSide[k];
									isChildFound = true;
									break;
								}
							}
						}
					}

				}
			}
		}

		if (parentPos.x < 0) {
			isParasiteContains = false;
			yield break;
		}

		if (childPos.x < 0)
			yield break;

		ParasiteChipObject parasiteChipObject = ObjectPool.Spawn(chipPrefabs[(int)E_ChipType.Parasite]).GetComponent<ParasiteChipObject>();
		parasiteChipObject.Initialize();
		parasiteChipObject.transform.parent = chipContainer.transform;
		Vector3 position = grid.GetCellLocalPosition(childPos);
		position.z = -10;
		parasiteChipObject.transform.localPosition = position;
		parasiteChipObject.PlayCreate();

		yield return new WaitForSeconds(1f);

		grid.DestroyChipObject(childPos);
		grid.SetChipObject(parasiteChipObject, childPos);

		if (level.task.TaskType == E_LevelTaskType.ParasitesRemove) {
			ParasitesRemoveTask parasitesRemoveTask = level.task as ParasitesRemoveTask;
			parasitesRemoveTask.parasiteCount++;

			interfaceController.UpdateLevelTask();
		}
	}
	
	/// <summary>
	/// Each swirl counts down its wait. At zero it rotates the cells around it by one place in
	/// GetPosAround order: the chip at entry i moves to entry i + 1 and the last one moves to entry
	/// 0. Then the countdown restarts.
	/// </summary>
	private IEnumerator ActionSwirl() {
		foreach (SwirlChipObject swirlChipObject in swirlChipObjects) {
			swirlChipObject.CurrWaitStep--;
			if (swirlChipObject.CurrWaitStep > 0) {
				continue;
			}
			// start
			Pos2 swirlPosition = grid.GetPos(swirlChipObject);
			List<Pos2> posFromList = grid.GetPosAround(swirlPosition);
			List<Pos2> posToList = new List<Pos2>(posFromList);
			posToList.RemoveAt(0);
			posToList.Add(posFromList[0]);

			ChipObject[] chipObjects = new ChipObject[posFromList.Count];
			for (int i = 0; i < chipObjects.Length; i++) {
				chipObjects[i] = grid.GetChipObject(posFromList[i]);
				if (chipObjects[i] != null)
					chipObjects[i].ChipStatus = E_ChipStatus.Normal;
			}

			float factor = 0.0f;
			while (factor < 1.0f) {
				factor += Time.deltaTime * 2.0f;

				for (int i = 0; i < chipObjects.Length; i++) {
					Vector3 position = Vector3.Slerp(grid.GetCellLocalPosition(posFromList[i]), grid.GetCellLocalPosition(posToList[i]), factor);
					position.z = -10.0f;
					if (chipObjects[i] != null)
						chipObjects[i].transform.localPosition = position;
				}
				
				yield return null;
			}

			for (int i = 0; i < chipObjects.Length; i++) {
				if (chipObjects[i] != null)
					chipObjects[i].transform.localPosition = grid.GetCellLocalPosition(posToList[i]);
				// Empty cells are moved as well, so gaps rotate together with the chips.
				grid.SetChipObject(chipObjects[i], posToList[i]);
			}
			// end
			swirlChipObject.CurrWaitStep = swirlChipObject.WaitStep;
		}

		// Lets chips fall into any gap the rotation created.
		yield return FallChips();
	}

	/// <summary>
	/// Ends on the first frame that any key or mouse button is pressed.
	/// </summary>
	private IEnumerator WaitForAnyKeyDown() {
		while (!Input.anyKeyDown)
			yield return null;
	}

	#endregion

	[ContextMenu("Win")]
	public void OnClickWinButton() {
	}

}
