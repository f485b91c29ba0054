/*
 * Displays a phrase as a row of tiles, each closed until the collect task marks its letter as
 * collected. Show picks the letter sprite set for the current language and builds the tiles once.
 * It then calls UpdateTask, which runs a coroutine to refresh every tile. Tiles that change from
 * closed to a letter wait 0.2 s and spawn a particle effect, so new letters appear one after
 * another.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UiPhrase : MonoBehaviour
{
    [SerializeField]
    private Sprite closeSprite;
    private Sprite[] letterSprites;
    [SerializeField]
    private Sprite[] letterRussianSprites;
    [SerializeField]
    private Sprite[] letterEnglishSprites;

    [SerializeField]
    private GameObject container;
    [SerializeField]
    private Image itemPrefab;
    [SerializeField]
    private GameObject phraseParticlePrefab;

    private Image[] items = new Image[0];
    private PhraseCollectTask task;

    public void Show(PhraseCollectTask task)
    {
        this.gameObject.SetActive(true);

        this.task = task;
        // Languages other than these three leave letterSprites unchanged from earlier calls.
        switch (Localization.Instance.Language)
        {
            case SystemLanguage.Russian: this.letterSprites = this.letterRussianSprites; break;
            case SystemLanguage.English:
            case SystemLanguage.French: this.letterSprites = this.letterEnglishSprites; break;
        }

        // Tiles are built only on the first Show, one per character of that phrase. Later phrases
        // are drawn on the same tiles, so they must be no longer.
        if (this.items.Length == 0)
        {
            this.items = new Image[task.phrase.Length];
            for (var loop = 0; loop < task.phrase.Length; loop++)
            {
                this.items[loop] = Instantiate(this.itemPrefab);
                this.items[loop].transform.SetParent(this.container.transform);
            }
            // The template is hidden after cloning, so only the clones are shown.
            this.itemPrefab.gameObject.SetActive(false);
        }

        this.UpdateTask();
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void UpdateTask()
    {
        // Coroutines cannot start on an inactive object, so updates while hidden are skipped; the
        // next Show refreshes the tiles.
        if (this.gameObject.activeInHierarchy)
        {
            this.StartCoroutine(this.UpdateAnimation());
        }
    }

    private IEnumerator UpdateAnimation()
    {
        for (var loop = 0; loop < task.phrase.Length; loop++)
        {
            // Space
            if (task.phrase[loop] == ' ')
            {
                // Spaces get no sprite and are never closed.
                this.items[loop].sprite = null;
                continue;
            }

            // Has Letter
            if (task.isCollects[loop])
            {
                // Collected
                if (this.items[loop].sprite == this.closeSprite)
                {
                    // The delay adds up: three newly collected letters open at about 0.2, 0.4 and
                    // 0.6 s.
                    yield return new WaitForSeconds(.2f);
                    ObjectPool.Spawn(this.phraseParticlePrefab, this.items[loop].transform.position);
                }

                // Wordbook turns the character into an id, which is used as the index into the
                // language's sprite array.
                this.items[loop].sprite = this.letterSprites[Wordbook.Instance.GetLetterId(task.phrase[loop].ToString())];
            }
            // Not collected
            else
            {
                this.items[loop].sprite = this.closeSprite;
            }
        }
    }
}
