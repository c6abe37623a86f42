/*
 * Holds the player's currencies, levels, cars and one-time purchases and keeps them in
 * PlayerPrefs. Awake publishes the component as the static instance and loads every saved value
 * over the scene's values. MiniSave writes only fuel, money, diamonds and the ads flag, while Save
 * writes everything. Both go through Sync, which walks the same key list in either direction
 * through Pref. VideoAd shows a rewarded video; in its completion callback it grants the reward
 * chosen by videoState, mini-saves and refreshes the top bar.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's account: currencies, progress and cars. One per scene; the scene's values stand
/// until a save exists, and Awake replaces them with the saved ones.
/// </summary>
public class Account : MonoBehaviour {
	/// <summary>
	/// Set in Awake, so it refers to the Account of the scene that loaded most recently.
	/// </summary>
	public static Account instance;

	public enum GameState { TutorialCatchTheCriminal, TutorialPrisonerTransport, GangTutorial, GangRace, BossRace, MarkedMan, TakedownRace }
	public enum VideoState { DoubleReward, Fuel, FreeMoney }

	[System.Serializable]
	public class Car {
		public string Name;
		public int Price;
		/// <summary>Seconds the import takes, counted from boughtTime (seconds since midnight of boughtDay).</summary>
		public int ImportTime;
		public bool inImport;
		public int boughtTime;
		public int boughtDay;
		public GameObject GarageModel;
		public CustomizableCar.CustomizeValues customizeValues = new CustomizableCar.CustomizeValues();
	}

	[System.Serializable]
	public class Gang {
		public string Name;
	}

	[System.Serializable]
	public class OneTimePurchase {
		public string Name;
		public int Cost;
		public bool Bought;
	}

	[System.Serializable]
	public class PublicationCodes {
		public string houseAd;
		public string fullscreenHouseAd;
		public string PackageName;
	}

	public int Fuel;
	public int Money;
	public int Diamonds;
	public int PlayerLevel = 1;
	public int Experience;
	public int ExpPerLevel = 100;
	public int currentRaceDoekoez;
	public int CurrentCar;
	public int LevelCareer;
	public int LevelTimed;
	public int LevelMarked;
	public int MaxLevel = 25;
	public int baseReward;
	public int RewardPerLevel;
	public bool Ads;
	public GameState gameState;
	public VideoState videoState;
	public TopBar topBar;
	public List<Car> Cars = new List<Car>();
	public List<Gang> Career = new List<Gang>();
	public List<OneTimePurchase> OneTimePurchases = new List<OneTimePurchase>();
	public PublicationCodes publicationCodes = new PublicationCodes();
	public int FuelPricePerUnit = 100;
	public int FreeMoneyReward = 500;

	void Awake () {
		instance = this;
		Sync(false, true);
	}

	/// <summary>Groups thousands, e.g. 12500 gives "12,500".</summary>
	public string ConvertMoney(int money) {
		return money.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>Price of a refill to 10 fuel.</summary>
	public int GetFuelPrice() {
		// A refill always tops up to 10 fuel. With Fuel 3, the price is (10 - 3) * 100 = 700.
		return (10 - Fuel) * FuelPricePerUnit;
	}

	public void VideoAd() {
		// The reward is applied only inside the callback. DoubleReward adds the race earnings a
		// second time, Fuel fills the tank to 10, and any other state adds FreeMoneyReward.
		RewardedVideoAds.Show(delegate {
			if (videoState == VideoState.DoubleReward) {
				Money += currentRaceDoekoez;
			} else if (videoState == VideoState.Fuel) {
				Fuel = 10;
			} else {
				Money += FreeMoneyReward;
			}
			MiniSave();
			topBar.UpdateTopBar();
		});
	}

	/// <summary>Saves the currencies only.</summary>
	public void MiniSave() {
		Sync(true, false);
	}

	public void Save() {
		Sync(true, true);
	}

	/// <summary>Saves every value, or loads it with the current value as the default.</summary>
	void Sync(bool save, bool all) {
		Fuel = Pref("Fuel", Fuel, save);
		Money = Pref("Money", Money, save);
		Diamonds = Pref("Diamonds", Diamonds, save);
		// The flag is stored as 1 or 0, and only a stored 1 reads back as true.
		Ads = Pref("Ads", Ads ? 1 : 0, save) == 1;
		// A mini-save stops here, so levels, cars and purchases keep their last full save.
		if (!all) return;
		PlayerLevel = Pref("PlayerLevel", PlayerLevel, save);
		Experience = Pref("Experience", Experience, save);
		LevelCareer = Pref("LevelCareer", LevelCareer, save);
		LevelTimed = Pref("LevelTimed", LevelTimed, save);
		LevelMarked = Pref("LevelMarked", LevelMarked, save);
		CurrentCar = Pref("CurrentCar", CurrentCar, save);
		gameState = (GameState)Pref("gameState", (int)gameState, save);
		// Keys are built from the car's index, so Cars[1]'s wheel is stored under "Car1Wheel".
		for (int i = 0; i < Cars.Count; i++) {
			Car car = Cars[i];
			car.inImport = Pref("Car" + i + "inImport", car.inImport ? 1 : 0, save) == 1;
			car.boughtTime = Pref("Car" + i + "boughtTime", car.boughtTime, save);
			car.boughtDay = Pref("Car" + i + "boughtDay", car.boughtDay, save);
			car.customizeValues.Wheel = Pref("Car" + i + "Wheel", car.customizeValues.Wheel, save);
			car.customizeValues.Spoiler = Pref("Car" + i + "Spoiler", car.customizeValues.Spoiler, save);
			car.customizeValues.Neon = Pref("Car" + i + "Neon", car.customizeValues.Neon, save);
		}
		for (int i = 0; i < OneTimePurchases.Count; i++) {
			OneTimePurchases[i].Bought = Pref("OneTimePurchase" + i, OneTimePurchases[i].Bought ? 1 : 0, save) == 1;
		}
	}

	static int Pref(string key, int value, bool save) {
		if (save) PlayerPrefs.SetInt(key, value);
		// A load passes the current value as the default, so a key never saved leaves the scene's
		// value unchanged.
		return save ? value : PlayerPrefs.GetInt(key, value);
	}
}
