/*
 * Bar of friends shown for a level. Show hides every slot, asks NetworkController for the level's
 * friends and, when they arrive, fills one slot per friend and plays the show animation. The
 * pending request is kept so that Hide and OnDestroy can abort it. The invite button opens an
 * invite window or, for Fb, sends invites and pays coins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class UiLevelFrendBar : MonoBehaviour {
	[SerializeField]
	Animator animator;

	[SerializeField]
	UiLevelFriend[] uiLevelFriends;


	int showHash = Animator.StringToHash("ShowAnimation");


	UnityWebRequest getLevelFriendsRequest;


	void OnDestroy() {
		if(getLevelFriendsRequest != null) {
			getLevelFriendsRequest.Abort();
		}
	}

	/// <summary>
	/// Stops at the first null slot without making a request.
	/// </summary>
	public void Show(int levelIndex) {
		for(int i = 0; i < uiLevelFriends.Length; i++) {
			if(uiLevelFriends[i] != null) {
				uiLevelFriends[i].gameObject.SetActive(false);
			}
			else {
				return;
			}
		}

		animator.enabled = false;

		Action<List<Friend>> getLevelFriendsCallback = (List<Friend> friends) => {
			// Unity's == reports a destroyed object as null, so a reply that arrives after
			// destruction is dropped.
			if(gameObject == null) {
				return;
			}

			gameObject.SetActive(true);

			getLevelFriendsRequest = null;

			for(int i = 0; i < friends.Count; i++) {
				uiLevelFriends[i].Show(friends[i].photoUrl, friends[i].score, friends[i].name);
			}

			animator.enabled = true;
			animator.Play(showHash, -1, 0f);
			// Update(0) applies the clip's first frame at once, before the next render.
			animator.Update(0f);
		};

		getLevelFriendsRequest = NetworkController.Instance.GetLevelFriends(levelIndex, getLevelFriendsCallback);
	}

	public void Hide() {
		for(int i = 0; i < uiLevelFriends.Length; i++) {
			uiLevelFriends[i].gameObject.SetActive(false);
		}

		if(getLevelFriendsRequest != null) {
			getLevelFriendsRequest.Abort();
		}

		gameObject.SetActive(false);
	}

	public void OnClickInviteButton() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

		switch(Player.SocialType) {
			case E_SocialType.Vk:
				var inviteFriendsWindow = WindowManager.Instance.GetWindow<InviteFriendsWindow>();
				inviteFriendsWindow.onClickCloseButton += () => {
					inviteFriendsWindow.Hide(true);
				};
				inviteFriendsWindow.Show(true);
				break;

			case E_SocialType.Ok:
				var inviteFriendsWindow2 = WindowManager.Instance.GetWindow<InviteFriendsWindow>();
				inviteFriendsWindow2.onClickCloseButton += () => {
					inviteFriendsWindow2.Hide(true);
				};
				inviteFriendsWindow2.Show(true);
				break;

			case E_SocialType.Fb:
				NetworkController.Instance.InviteFbFriend((string[] inviteFriendIds) => {
					if(inviteFriendIds.Length == 0) {
						return;
					}

					SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_SPINNER_REWARD);

					// Pays 10 coins per invited friend (3 invites give 30) and counts them toward
					// an InviteFriends daily quest; an empty reply changes nothing.
					Player.Coins += 10 * inviteFriendIds.Length;

					WindowManager.Instance.GetTopBar().SetCoins(Player.Coins);

					if(DailyQuestManager.CurrDailyQuest != null && DailyQuestManager.CurrDailyQuest.Type == E_DailyQuestType.InviteFriends) {
						DailyQuestManager.CurrDailyQuest.Value += inviteFriendIds.Length;
					}

					PlayerPrefs.Save();
				});
				
				break;
		}
	}

	public void OnShowEndAnimation() {
		// Disables the animator, which Show enables again for the next play.
		animator.enabled = false;
	}
}
