/*
 * Guard window that shows a message and closes itself, either when a voice clip finishes or after
 * a set delay. Show only stores the clip and delay. The wait begins in OnEndShowAnimation, which
 * also allows manual closing. Hide stops the voice and any pending wait, and callers can yield on
 * WaitForHidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GuardWindow : Window
{
	[SerializeField]
	private Text messageText;

	AudioClip voice;
	float wait;
	/// <summary>
	/// Stays false until the show animation ends, so clicks during the animation are ignored.
	/// </summary>
	bool isCloseButtonAccess;
	Coroutine waitCoroutine;

	public void Show(string message, AudioClip voice, float wait = 3)
	{
		base.Show();
		this.voice = voice;
		this.wait = wait;
		messageText.text = message;
		isCloseButtonAccess = false;
		// Stops a wait left over from an earlier showing, so it cannot hide this new message.
		if (waitCoroutine != null)
		{
			StopCoroutine(waitCoroutine);
		}
		waitCoroutine = null;
	}

	public override void Hide(bool animation = true)
	{
		base.Hide(animation);
		SingletonMonoBehaviour<AudioManager>.Instance.StopVoice();
		isCloseButtonAccess = false;
		if (waitCoroutine != null)
		{
			StopCoroutine(waitCoroutine);
		}
		waitCoroutine = null;
	}

	public override void OnEndShowAnimation()
	{
		base.OnEndShowAnimation();
		// If a voice is already playing, the window closes when it stops; otherwise it closes
		// after wait seconds, 3 by default.
		if (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice())
		{
			waitCoroutine = StartCoroutine(WaitVoice());
		}
		else
		{
			waitCoroutine = StartCoroutine(WaitTime(wait));
		}
		isCloseButtonAccess = true;
	}

	/// <summary>
	/// The stored clip is cleared after playing, so each Show plays its voice at most once.
	/// </summary>
	public void PlayVoice()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlayVoice(voice);
		voice = null;
	}

	public void OnClickCloseButton()
	{
		if (!isCloseButtonAccess)
		{
			return;
		}
		
		Hide();
	}

	IEnumerator WaitTime(float wait)
	{
		yield return new WaitForSeconds(wait);
		Hide();
		waitCoroutine = null;
	}

	IEnumerator WaitVoice()
	{
		while (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayVoice())
		{
			yield return null;
		}
		Hide();
		waitCoroutine = null;
	}

	/// <summary>
	/// Yields once per frame until this window's GameObject is no longer active.
	/// </summary>
	public IEnumerator WaitForHidden()
	{
		while (gameObject.activeSelf)
		{
			yield return null;
		}
	}
}
