/*
 * Runs the garage scene. Start publishes the static instance, starts the customize menu, level
 * select, message system and tutorial manager, shows the current car with its saved customization,
 * refreshes the top bar, and then fires the "startGarage" tutorial trigger. View changes go
 * through OpacityAnimationHandler, a coroutine that fades one control out and another in. The car
 * dealer shows a car by index and remembers it in dealerCar, so EquipCar can make that car current
 * and save. All of this reads and writes Account.instance.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The garage scene's controller: starts the garage's menus and tutorial, switches between the
/// garage views and opens its dialogs.
/// </summary>
public class Garage : MonoBehaviour {
	public static Garage instance;

	/// <summary>What OpacityAnimationHandler fades: from out, to in. Either may be null.</summary>
	public class OpacityOptions {
		public dfControl from;
		public dfControl to;

		public OpacityOptions(dfControl from, dfControl to) {
			this.from = from;
			this.to = to;
		}
	}

	public dfControl MenuBar;
	public dfControl GarageUI;
	public dfControl LoadingScreen;
	public dfLabel LoadingScreenModeDescription;
	public dfLabel LoadingScreenDescription;
	public AudioSource buySound;
	public CustomizeMenu customizeMenu;
	public LevelSelect levelSelect;
	public MessageSystem messageSystem;

	public dfControl CustomizeUI;
	public dfControl UpgradeUI;
	public dfControl CarDealerUI;
	public dfLabel CarDealerName;
	public dfLabel CarDealerPrice;
	public dfControl UpgradeWindow;
	public dfLabel UpgradeTitle;
	public dfControl GoToShop;
	public dfControl FuelShop;

	/// <summary>
	/// Stays 0 until ShowCarDealer sets it, so EquipCar before any dealer visit equips car 0.
	/// </summary>
	int dealerCar;

	void Start () {
		instance = this;
		customizeMenu.SetCustomize();
		levelSelect.startLevelSelect();
		messageSystem.StartMessageSystem();
		TutorialManager tutorialManager = FindObjectOfType(typeof(TutorialManager)) as TutorialManager;
		tutorialManager.StartTutorialManager();
		ShowCar(Account.instance.CurrentCar);
		SetDecals();
		SetCredits();
		// This trigger fires after every menu has been started and the car has been shown.
		tutorialManager.CheckTutorial("startGarage");
	}

	void ShowCar(int index) {
		for (int i = 0; i < Account.instance.Cars.Count; i++) {
			// Every car needs a GarageModel here. An index outside the list hides every model.
			Account.instance.Cars[i].GarageModel.SetActive(i == index);
		}
	}

	public void OpacityAnimationHandler(OpacityOptions options) {
		StartCoroutine(OpacityAnimation(options));
	}

	/// <summary>Fades both controls over 0.3 s of game time; hidden controls get full opacity back.</summary>
	IEnumerator OpacityAnimation(OpacityOptions options) {
		if (options.to != null) {
			// Opacity is zeroed before the control is made visible, so it never appears at full
			// opacity before the fade starts.
			options.to.Opacity = 0;
			options.to.IsVisible = true;
		}
		// t grows by deltaTime / 0.3 each frame. At 60 frames per second (about 0.0167 s each),
		// the fade takes about 18 frames.
		for (float t = 0; t < 1; t += Time.deltaTime / 0.3f) {
			if (options.from != null) options.from.Opacity = 1 - t;
			if (options.to != null) options.to.Opacity = t;
			yield return new WaitForEndOfFrame();
		}
		if (options.from != null) {
			options.from.IsVisible = false;
			options.from.Opacity = 1;
		}
		if (options.to != null) options.to.Opacity = 1;
	}

	public void SetCredits() {
		Account.instance.topBar.UpdateTopBar();
	}

	public void BuySound() {
		buySound.Play();
	}

	public void OpenGoToShop() {
		OpacityAnimationHandler(new OpacityOptions(null, GoToShop));
	}

	public void OpenGoToShopForFuel() {
		OpacityAnimationHandler(new OpacityOptions(null, FuelShop));
	}

	public void CloseFuelShop() {
		OpacityAnimationHandler(new OpacityOptions(FuelShop, null));
	}

	public void ShowCustomize() {
		OpacityAnimationHandler(new OpacityOptions(GarageUI, CustomizeUI));
		customizeMenu.OpenCustomize();
	}

	public void ShowUpgrade() {
		OpacityAnimationHandler(new OpacityOptions(GarageUI, UpgradeUI));
		customizeMenu.OpenUpgrade();
	}

	public void CloseCustomize() {
		// The menu is closed first, then CustomizeUI fades back to GarageUI.
		customizeMenu.CloseCustomize();
		OpacityAnimationHandler(new OpacityOptions(CustomizeUI, GarageUI));
	}

	public void CloseUpgrade() {
		customizeMenu.CloseUpgrade();
		OpacityAnimationHandler(new OpacityOptions(UpgradeUI, GarageUI));
	}

	public void SelectEngine() {
		ShowUpgradeWindow("Engine");
	}

	public void SelectIntake() {
		ShowUpgradeWindow("Intake");
	}

	public void SelectWheel() {
		ShowUpgradeWindow("Wheel");
	}

	public void SelectTurbo() {
		ShowUpgradeWindow("Turbo");
	}

	public void SelectBody() {
		ShowUpgradeWindow("Body");
	}

	void ShowUpgradeWindow(string part) {
		UpgradeTitle.Text = part;
		OpacityAnimationHandler(new OpacityOptions(null, UpgradeWindow));
	}

	public void DeselectUpgrade() {
		OpacityAnimationHandler(new OpacityOptions(UpgradeWindow, null));
	}

	public void ShowCarDealer(int index) {
		dealerCar = index;
		// An index outside Cars throws before any label changes.
		Account.Car car = Account.instance.Cars[index];
		CarDealerName.Text = car.Name;
		CarDealerPrice.Text = Account.instance.ConvertMoney(car.Price);
		ShowCar(index);
		OpacityAnimationHandler(new OpacityOptions(GarageUI, CarDealerUI));
	}

	/// <summary>Back to the garage, showing the current car again.</summary>
	public void CloseCarDealer() {
		ShowCar(Account.instance.CurrentCar);
		OpacityAnimationHandler(new OpacityOptions(CarDealerUI, GarageUI));
	}

	/// <summary>The car shown by the dealer becomes the current car.</summary>
	public void EquipCar() {
		Account.instance.CurrentCar = dealerCar;
		ShowCar(dealerCar);
		SetDecals();
		// Saves everything, so CurrentCar is stored and the next scene's Account loads the new
		// car.
		Account.instance.Save();
	}

	/// <summary>Applies the current car's saved customization to its model.</summary>
	public void SetDecals() {
		// Uses the current car's own stored values, so call it again after CurrentCar changes, as
		// EquipCar does.
		Account.Car car = Account.instance.Cars[Account.instance.CurrentCar];
		car.GarageModel.GetComponent<CustomizableCar>().SetCar(car.customizeValues);
	}
}
