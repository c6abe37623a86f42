using UnityEngine;

/// <summary>The race scene's interface: top bar, track progress and shop dialogs.</summary>
public class InterfaceManager : MonoBehaviour {
	public static InterfaceManager instance;
	public TopBar topBar;
	public dfProgressBar TrackProgress;
	public dfControl Shop;
	public dfControl GoToShop;

	void Awake () {
		instance = this;
	}

	public void UpdatePercentageTrack(int current, int total) {
		TrackProgress.Value = current / (float)total;
	}

	public void CloseShop() {
		Shop.IsVisible = false;
	}

	public void OpenGoToShop() {
		GoToShop.IsVisible = true;
	}
}
