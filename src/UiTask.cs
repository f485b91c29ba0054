/*
 * Shows the level's task as an icon and a description, or hands phrase tasks to a separate phrase
 * view. Restart picks the sprite by task type and sizes the image to it. It then fills the text
 * through UpdateTask, which callers can also run to refresh progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiTask : BaseMonoBehaviour
{
	[SerializeField]
	private UiPhrase uiPhrase;
	[SerializeField]
	private LevelTask levelTask;
	[SerializeField]
	private Image taskImage;
	[SerializeField]
	private Text descriptionText;
	[SerializeField]
	private Sprite[] sprites;

	public void Restart(LevelTask levelTask)
	{
		this.levelTask = levelTask;

		switch (levelTask.TaskType)
		{
			case E_LevelTaskType.ChipsRemove:
				taskImage.sprite = sprites[3];
				break;

			case E_LevelTaskType.WordsCollect:
				// Words of 3 to 6 letters map to sprites 4 to 7; any other letter count uses
				// sprite 8.
				var task = levelTask as WordsCollectTask;
				switch (task.lettersCount)
				{
					case 3: taskImage.sprite = sprites[4]; break;
					case 4: taskImage.sprite = sprites[5]; break;
					case 5: taskImage.sprite = sprites[6]; break;
					case 6: taskImage.sprite = sprites[7]; break;
					default: taskImage.sprite = sprites[8]; break;
				}
				break;

			case E_LevelTaskType.AnchorDown:
				taskImage.sprite = sprites[2];
				break;
			case E_LevelTaskType.WordsFind:
				taskImage.sprite = sprites[0];
				break;
			case E_LevelTaskType.StepsMake:
				taskImage.sprite = sprites[1];
				break;
			case E_LevelTaskType.ParasitesRemove:
				taskImage.sprite = sprites[9];
				break;
			case E_LevelTaskType.PhraseCollect:
				descriptionText.gameObject.SetActive(false);
				uiPhrase.Show(levelTask as PhraseCollectTask);
				// Phrase tasks return early, so the icon resize and UpdateTask below are skipped
				// for them.
				return;
		}
		uiPhrase.Hide();
		descriptionText.gameObject.SetActive(true);
		// Sets the image to the sprite's size in world units; a 200x100-pixel sprite at 100 pixels
		// per unit gives 2x1.
		Vector2 size = taskImage.sprite.rect.size;
		size /= taskImage.sprite.pixelsPerUnit;
		taskImage.rectTransform.sizeDelta = size;
		UpdateTask();
	}

	public void UpdateTask()
	{
		if (levelTask.TaskType == E_LevelTaskType.PhraseCollect)
		{
			uiPhrase.UpdateTask();
		}
		else
		{
			descriptionText.text = levelTask.GetDescription();
		}
	}
}
