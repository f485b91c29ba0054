/*
 * Score display with a progress bar and three stars. Restart sets the star thresholds and clears
 * everything. SetScore then starts a coroutine that counts the shown score up by 2 per frame. The
 * coroutine fills the bar piecewise between thresholds and turns each star on, with its sound, the
 * first time its band is reached.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UiScore : MonoBehaviour {
	[SerializeField]
	Text scoreText;
	
	[SerializeField]
	Image scoreLineImage;

	[SerializeField]
	UiStar[] uiStars;
	
	[SerializeField]
	float[] scoreLineFactors;



	int scoreMax;
	int score;
	int currScore;

	/// <summary>
	/// Ascending thresholds for one, two and three stars; scoreLineFactors gives the bar fill at
	/// each threshold.
	/// </summary>
	int[] scoreStars = new int[3];


	Coroutine animationCoroutine;


	public void SetScore(int score) {
		this.score = score;
		
		// A restarted count continues from the shown score; a score below it leaves the display as
		// it is.
		if(animationCoroutine != null) {
			StopCoroutine(animationCoroutine);
		}
		animationCoroutine = StartCoroutine(Animation());
	}

	public void Restart(int scoreOneStar, int scoreTwoStar, int scoreThreeStar) {
		scoreStars[0] = scoreOneStar;
		scoreStars[1] = scoreTwoStar;
		scoreStars[2] = scoreThreeStar;

		// For Restart(100, 400, 500) this is 600, the point where the bar becomes full.
		scoreMax = scoreStars[0] + scoreStars[2];

		score = currScore = 0;
		scoreText.text = score.ToString();

		for(int i = 0; i < uiStars.Length; i++) {
			uiStars[i].IsOn = false;
		}
		
		scoreLineImage.fillAmount = 0;
	}

	IEnumerator Animation() {
		while(currScore < score) {
			currScore += 2;

			if(currScore > score) {
				currScore = score;
			}

			scoreText.text = currScore.ToString();

			if(currScore >= 0 && currScore < scoreStars[0]) {
				scoreLineImage.fillAmount = scoreLineFactors[0] / scoreStars[0] * currScore;
			}
			else if(currScore >= scoreStars[0] && currScore < scoreStars[1]) {
				if(!uiStars[0].IsOn) {
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_STARS[0]);
					uiStars[0].IsOn = true;
				}

				scoreLineImage.fillAmount = scoreLineFactors[0] + (scoreLineFactors[1] - scoreLineFactors[0]) / (scoreStars[1] - scoreStars[0]) * (currScore - scoreStars[0]);
			}
			else if(currScore >= scoreStars[1] && currScore < scoreStars[2]) {
				if(!uiStars[1].IsOn) {
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_STARS[1]);
					uiStars[1].IsOn = true;
				}

				scoreLineImage.fillAmount = scoreLineFactors[1] + (scoreLineFactors[2] - scoreLineFactors[1]) / (scoreStars[2] - scoreStars[1]) * (currScore - scoreStars[1]);
			}
			else if(currScore >= scoreStars[2] && currScore < scoreMax) {
				if(!uiStars[2].IsOn) {
					SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_STARS[2]);
					uiStars[2].IsOn = true;
				}

				scoreLineImage.fillAmount = scoreLineFactors[2] + (1 - scoreLineFactors[2]) / (scoreMax - scoreStars[2]) * (currScore - scoreStars[2]);
			}
			else {
				// At scoreMax and above, the bar is full.
				scoreLineImage.fillAmount = 1f;
			}

			yield return null;
		}
	}


	[ContextMenu("TestInit")]
	public void TestInit() {
		Restart(100, 400, 500);
	}

	[ContextMenu("TestTestAdd50Score")]
	public void TestAdd50Score() {
		SetScore(score += 50);
	}

	[ContextMenu("TestTestAdd100Score")]
	public void TestAdd100Score() {
		SetScore(score += 100);
	}
}
