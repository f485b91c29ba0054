/*
 * Panel of boost slots indexed by E_BoostType. It switches between the slot row and a description
 * popup shown over a blackout, and it can put an ad element in place of the Find slot. Start fills
 * the counts from Player and closes the popup; UpdateBoosts must be called again whenever the
 * counts change.
 */
using UnityEngine;

public class UiBoostPanel : MonoBehaviour {
	[SerializeField]
	UiBoost[] uiBoosts;

	[SerializeField]
	UiBoostDescription uiBoostDescription;

	[SerializeField]
	GameObject boostsGameObject;
	[SerializeField]
	GameObject blackoutGameObject;
	[SerializeField]
	GameObject boostAdsGameObject;


	void Start() {
		UpdateBoosts();
		CloseDescription();
	}

	public void UpdateBoosts() {
		// Assumes at least one entry in uiBoosts per boost type.
		for(int i = 0; i < (int)E_BoostType.Count; i++) {
			uiBoosts[i].SetCount(Player.GetBoost((E_BoostType)i));
		}
	}

	public void SetAvailable(E_BoostType boostType, bool value) {
		uiBoosts[(int)boostType].SetAvailable(value);
	}

	public bool IsOpen() {
		// The panel counts as open while the description popup is active.
		return uiBoostDescription.IsShow();
	}

	public void OpenDescription(E_BoostType boostType) {
		blackoutGameObject.SetActive(true);
		boostsGameObject.SetActive(false);
		uiBoostDescription.Show(boostType, Player.GetBoost(boostType));
	}

	public void CloseDescription() {
		blackoutGameObject.SetActive(false);
		boostsGameObject.SetActive(true);

		uiBoostDescription.Hide();
	}

	public void ShowBoostAds() {
		boostAdsGameObject.SetActive(true);

		uiBoosts[(int)E_BoostType.Find].gameObject.SetActive(false);
	}

	public void HideBoostAds() {
		boostAdsGameObject.SetActive(false);

		uiBoosts[(int)E_BoostType.Find].gameObject.SetActive(true);
	}
}
