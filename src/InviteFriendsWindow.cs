/*
 * Window that lists the player's social friends as invite rows. Once the show animation ends, it
 * asks the network controller for friends and builds one row per friend under the scroll content.
 * Each row's click goes to OnClickInviteButton. friends and uiInviteFriends are kept
 * index-aligned, so the entry at i in one list matches the entry at i in the other. Hide destroys
 * all rows and clears the close callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InviteFriendsWindow : Window
{
	public Action onClickCloseButton;
	[SerializeField]
	private ScrollRect scrollRect;
	[SerializeField]
	private GameObject inviteFriendPrefab;

	List<Friend> friends = new List<Friend>();
	List<UiInviteFriend> uiInviteFriends = new List<UiInviteFriend>();

	public override void Show(bool animation = true)
	{
		base.Show(animation);
	}

	public override void Hide(bool animation = true)
	{
		base.Hide(animation);
		// Destroys the row objects, but the friends list is left as it is until the next fetch
		// replaces it.
		for (int i = 0; i < uiInviteFriends.Count; i++)
		{
			Destroy(uiInviteFriends[i].gameObject);
		}
		uiInviteFriends.Clear();
		onClickCloseButton = null;
	}

	public override void OnEndShowAnimation()
	{
		base.OnEndShowAnimation();
		// Friends are fetched only after the show animation, and the result replaces the stored
		// list before rows are built.
		Action<List<Friend>> callback = (List<Friend> friends) => {
			this.friends = friends;
			UpdateFriends();
		};

		NetworkController.Instance.GetFriends(callback);
	}

	public void OnClickCloseButton()
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
		if (onClickCloseButton != null)
		{
			onClickCloseButton();
		}
	}

	public void OnClickInviteButton(string id)
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

		// The reward grants 10 coins and refreshes the top bar. It removes the invited friend's
		// row and its data at the same index, which keeps the two lists aligned. It also advances
		// an active invite-friends daily quest and saves prefs.
		Action callback = () => {
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_SPINNER_REWARD);
			Player.Coins += 10;
			WindowManager.Instance.GetTopBar().SetCoins(Player.Coins);
			for (int i = 0; i < friends.Count; i++)
			{
				if (friends[i].id == id)
				{
					Destroy(uiInviteFriends[i].gameObject);
					uiInviteFriends.RemoveAt(i);
					friends.RemoveAt(i);
					break;
				}
			}

			if (DailyQuestManager.CurrDailyQuest != null && DailyQuestManager.CurrDailyQuest.Type == E_DailyQuestType.InviteFriends)
			{
				DailyQuestManager.CurrDailyQuest.Value++;
			}

			PlayerPrefs.Save();
		};

		switch (Player.SocialType)
		{
			case E_SocialType.Vk:
				break;
			case E_SocialType.Ok:
				break;
		}
	}

	/// <summary>
	/// Appends rows without clearing existing ones, and subscribes each row's click to
	/// OnClickInviteButton.
	/// </summary>
	void UpdateFriends()
	{
		for (int i = 0; i < friends.Count; i++)
		{
			var uiInviteFriend = Instantiate(inviteFriendPrefab).GetComponent<UiInviteFriend>();
			uiInviteFriend.transform.SetParent(scrollRect.content);
			uiInviteFriend.transform.localPosition = Vector3.zero;
			uiInviteFriend.Show(friends[i].id, friends[i].photoUrl, friends[i].name);
			uiInviteFriend.clickButtonEvent += OnClickInviteButton;
			uiInviteFriends.Add(uiInviteFriend);
		}
	}
}
