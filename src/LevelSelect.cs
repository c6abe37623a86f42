/*
 * Drives the garage's mode-selection panel. Choosing career, timed or marked-man mode fills one
 * shared info window with star progress, reward and name, moves a highlight glow, and writes the
 * chosen mode into Account.instance.gameState. Pressing play may first show a boss taunt and then
 * the one-time purchase screen; StartGame spends one fuel, saves and loads the "World" scene
 * asynchronously. startLevelSelect must run before Update or the Select methods, since it sets the
 * static instance, hides the panels and preselects career mode. Panel changes go through
 * Garage.instance.OpacityAnimationHandler with a from/to pair of controls.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class LevelSelect : MonoBehaviour {

	public static LevelSelect instance;
	public dfSprite LevelSelectUI;

	/// <summary>
	/// Seconds that must pass after the last Escape close before another is accepted; with
	/// escapeStart 10 and a cooldown of 1, Escape works again only once Time.time exceeds 11.
	/// </summary>
	private float escapeCooldown = 1;
	private float escapeStart;

	//Lower Info Window
	public dfSprite ModeDescription;
	public dfLabel ModeName;
	public dfLabel ModeExplanation;
	public dfSprite ModeStats;
	public dfLabel ModeRank;
	public dfProgressBar ModeProgression;
	public dfLabel ModeReward;
	public dfLabel ModeCost;

	public List<dfProgressBar> Stars = new List<dfProgressBar>();
	public dfSprite CareerGlow;
	public dfSprite TimedRaceGlow;
	public dfSprite MarkedManGlow;
	public dfSprite OneTimePurchaseScreen;
	public List<dfButton> OneTimePurchaseItems = new List<dfButton>();
	public List<dfButton> CareerGangs = new List<dfButton>();
	public List<dfSprite> BossSmackTalk = new List<dfSprite>();

	/// <summary>
	/// The highlight of the selected mode; each Select method hides it before setting its own, so
	/// only one glow shows at a time.
	/// </summary>
	private dfSprite currentGlow;

	public bool TimedRaceUnlocked;
	public bool MarkedManUnlocked;
	// Use this for initialization
	public void startLevelSelect () {
		// Other scripts reach this component through the static instance, so this call must come
		// before them.
		instance = this; 
		LevelSelectUI.IsVisible = false;
		OneTimePurchaseScreen.IsVisible = false;
		ModeDescription.IsVisible = false;
		ModeStats.IsVisible = false;
		CareerGlow.IsVisible = false;
		TimedRaceGlow.IsVisible = false;
		MarkedManGlow.IsVisible = false;
		currentGlow = null;
		for(int i = 0; i < BossSmackTalk.Count;i++){
			BossSmackTalk[i].IsVisible = false;
		}
		SelectCareer ();
	}
	
	// Update is called once per frame
	void Update () {
		// Input.GetKey stays true every frame while the key is held, so the cooldown keeps one
		// press from calling hideLevelSelect on many frames.
		if (Input.GetKey(KeyCode.Escape) && LevelSelectUI.IsVisible && escapeStart + escapeCooldown < Time.time) {
			escapeStart = Time.time;
			hideLevelSelect ();
		}
	}

	public void showLevelSelect(){
		Garage.instance.OpacityAnimationHandler (new Garage.OpacityOptions (Garage.instance.GarageUI, LevelSelectUI));
		// Career levels come in blocks of four per gang: LevelCareer 1 to 4 gives 0, 5 to 8 gives
		// 1. With LevelCareer 6, maxCareer is 1, so gang buttons 0 and 1 are enabled and the rest
		// disabled.
		int maxCareer = (Account.instance.LevelCareer - 1) / 4;
		for (int i = 0; i < CareerGangs.Count; i++) {
			if(i <= maxCareer){
				CareerGangs[i].Enable();
				// The first child of a gang button is shown on gangs before the current one and
				// hidden on the current and later ones.
				if(i != maxCareer){
					CareerGangs[i].transform.GetChild(0).GetComponent<dfControl>().IsVisible = true;
				}else{
					CareerGangs[i].transform.GetChild(0).GetComponent<dfControl>().IsVisible = false;
				}
			}else{
				CareerGangs[i].Disable();
				CareerGangs[i].transform.GetChild(0).GetComponent<dfControl>().IsVisible = false;
			}
		}
	}

	public void hideLevelSelect(){
		Garage.instance.OpacityAnimationHandler (new Garage.OpacityOptions (LevelSelectUI,Garage.instance.GarageUI));
	}

	public void LoadLevel(){
		Garage.instance.OpacityAnimationHandler (new Garage.OpacityOptions (null, Garage.instance.LoadingScreen));
		StartCoroutine (loadlevel ());
	}

	private IEnumerator loadlevel(){
		var gameState = Account.instance.gameState;
		// The state checks are separate ifs; a state not listed leaves the loading-screen texts as
		// they were.
		if (gameState == Account.GameState.BossRace) {
			Garage.instance.LoadingScreenModeDescription.Text = "Race";
			Garage.instance.LoadingScreenDescription.Text = "Race against AI and finish first place!";
		}
		if (gameState == Account.GameState.GangRace) {
			Garage.instance.LoadingScreenModeDescription.Text = "Race";
			Garage.instance.LoadingScreenDescription.Text = "Race against AI and finish first place!";
		}
		if (gameState == Account.GameState.MarkedMan) {
			Garage.instance.LoadingScreenModeDescription.Text = "Prisoner Transport";
			Garage.instance.LoadingScreenDescription.Text = "Cross the finish line alive!";
		}
		if (gameState == Account.GameState.TakedownRace) {
			Garage.instance.LoadingScreenModeDescription.Text = "Catch the Criminal";
			Garage.instance.LoadingScreenDescription.Text = "Perform a takedown to arrest your enemies";
		}
		if (gameState == Account.GameState.GangTutorial) {
			Garage.instance.LoadingScreenModeDescription.Text = "Race";
			Garage.instance.LoadingScreenDescription.Text = "Race against AI and finish first place!";
		}
		Account.instance.Save ();
		AsyncOperation async = Application.LoadLevelAsync("World");
		// Yielding the AsyncOperation resumes the coroutine only after the scene has loaded.
		yield return async;
		
	}

	public void SelectCareer(){
		int slot = 0;


		// slot is the position inside the current block of four: level 1 gives 0, level 4 gives 3,
		// level 5 gives 0 again.
		if (Account.instance.LevelCareer == 1) {
			slot = 0;
		}
		else if (Account.instance.LevelCareer > 0)
		{
			slot = (Account.instance.LevelCareer - 1) % 4;

		}
		else
		{
			slot = Account.instance.LevelCareer % 4;
		}

		// One star per five levels, filled left to right. With MaxLevel 25 and level 12, filledStars
		// is 2.4, giving stars 1, 1, 0.4, 0, 0. Stars must hold at least five bars.
		int MaxStars = Account.instance.MaxLevel/5;

		// The float cast keeps the level ratio from being cut to zero by integer division.
		float filledStars = MaxStars * ((float)Account.instance.LevelCareer/Account.instance.MaxLevel);

		for (int i = 0; i < 5; i++) {
			Stars[i].Value = Mathf.Clamp (filledStars, 0, 1);
			filledStars--;
		}

		// The reward grows linearly with the mode's level: baseReward plus RewardPerLevel for each
		// level.
		int reward = Account.instance.baseReward + Account.instance.RewardPerLevel * Account.instance.LevelCareer;

		ModeReward.Text = Account.instance.ConvertMoney(reward);
		// Career needs an entry for every (LevelCareer-1)/4 the player can reach.
		ModeName.Text = "Gang Challenge: " + Account.instance.Career[(Account.instance.LevelCareer-1)/4].Name;
		ModeExplanation.Text = "Win races against a gang and challenge the leader to advance your career!";
		if (!ModeDescription.IsVisible) {
			ModeDescription.IsVisible = true;
			ModeStats.IsVisible = true;
		}
		if (currentGlow != null) {
			currentGlow.IsVisible = false;
		}
		currentGlow = CareerGlow;
		currentGlow.IsVisible = true;

		// The fourth level of each block is a boss race and the first three are gang races. A
		// negative slot, possible when LevelCareer is below zero, sets no state and leaves
		// gameState unchanged.
		if (slot < 3) {
			Account.instance.gameState = Account.GameState.GangRace;
		} else if(slot == 3){
			Account.instance.gameState = Account.GameState.BossRace;
		}
	}

	public void SelectTimedRace(){
		ModeName.Text = "Timed Race";
		ModeExplanation.Text = "Race against the clock!";

		int MaxStars = Account.instance.MaxLevel/5;
		// Same star scheme as SelectCareer, driven by LevelTimed.
		float filledStars = MaxStars * (((float)Account.instance.LevelTimed)/Account.instance.MaxLevel);
		for (int i = 0; i < 5; i++) {
			Stars[i].Value = Mathf.Clamp (filledStars, 0, 1);
			filledStars--;
		}

		int reward = Account.instance.baseReward + Account.instance.RewardPerLevel * Account.instance.LevelTimed;

		ModeReward.Text = Account.instance.ConvertMoney (reward);
		if (!ModeDescription.IsVisible) {
			ModeDescription.IsVisible = true;
			ModeStats.IsVisible = true;
		}

		if (currentGlow != null) {
			currentGlow.IsVisible = false;
		}
		currentGlow = TimedRaceGlow;
		currentGlow.IsVisible = true;

		// Timed race sets TakedownRace, so loadlevel shows the "Catch the Criminal" texts.
		Account.instance.gameState = Account.GameState.TakedownRace;
	}

	public void SelectMarkedMan(){
		ModeName.Text = "Marked Man";
		ModeExplanation.Text = "Cross the finish line alive!";

		int MaxStars = Account.instance.MaxLevel/5;
		float filledStars = MaxStars * ((float)Account.instance.LevelMarked/Account.instance.MaxLevel);

		for (int i = 0; i < 5; i++) {
			Stars[i].Value = Mathf.Clamp (filledStars, 0, 1);
			filledStars--;
		}

		int reward = Account.instance.baseReward + Account.instance.RewardPerLevel * Account.instance.LevelMarked;
		ModeReward.Text = Account.instance.ConvertMoney (reward);
		if (!ModeDescription.IsVisible) {
			ModeDescription.IsVisible = true;
			ModeStats.IsVisible = true;
		}

		if (currentGlow != null) {
			currentGlow.IsVisible = false;
		}
		currentGlow = MarkedManGlow;
		currentGlow.IsVisible = true;

		Account.instance.gameState = Account.GameState.MarkedMan;
	}


	/// <summary>
	/// Goes straight to StartGame, skipping the taunt and purchase screens.
	/// </summary>
	public void StartCareerFromTutorial(){
		Account.instance.gameState = Account.GameState.GangTutorial;
		StartGame ();
	}

	public void PlayRace(){
		// Boss races first show the taunt sprite for the current gang; CloseSmackTalk then opens
		// the purchase screen. BossSmackTalk needs an entry for each gang index.
		if (Account.instance.gameState == Account.GameState.BossRace) {
			TutorialManager.instance.GarageTutorialContainer.IsVisible = true;
			int maxCareer = (Account.instance.LevelCareer - 1) / 4;
			Garage.instance.OpacityAnimationHandler(new Garage.OpacityOptions(null,BossSmackTalk[maxCareer]));
		} else {
			OpenOneTimPurchaseScreen ();
		}

	}

	public void CloseSmackTalk(){
		// Recomputes the same index as PlayRace, so the sprite hidden here is the one that was
		// shown.
		int maxCareer = (Account.instance.LevelCareer - 1) / 4;
		BossSmackTalk [maxCareer].IsVisible = false;
		TutorialManager.instance.GarageTutorialContainer.IsVisible = false;
		OpenOneTimPurchaseScreen ();
	}

	public void OpenOneTimPurchaseScreen(){
		Garage.instance.OpacityAnimationHandler (new Garage.OpacityOptions (null,OneTimePurchaseScreen));
		// Buttons past the number of entries in OneTimePurchases are hidden. Each shown price is
		// one fifth of the current car's Price by integer division, so a Price of 1234 shows 246.
		for (int i = 0; i < OneTimePurchaseItems.Count; i++) {
			if(i < Account.instance.OneTimePurchases.Count){

				OneTimePurchaseItems[i].transform.FindChild("Buy").transform.FindChild("Price").GetComponent<dfLabel>().Text 
				= Account.instance.ConvertMoney(Account.instance.Cars[Account.instance.CurrentCar].Price/5);
				OneTimePurchaseItems[i].transform.FindChild("Reward").GetComponent<dfLabel>().Text 
					= Account.instance.OneTimePurchases[i].Name;
			}else{
				OneTimePurchaseItems[i].IsVisible = false;
			}
		}
	}

	public void StartGame(){
		// The check passes with at least one fuel. Save runs before the decrement, and loadlevel
		// saves again later.
		if (Account.instance.Fuel - 1 >= 0) {
			Account.instance.Save();
			Account.instance.Fuel--;
			LoadLevel();
		}
		else {
			Garage.instance.OpenGoToShopForFuel();
		}
	}

	public void PurchaseOptions(int item){
		// A purchase goes through when Money exactly equals Cost, leaving zero. The button is
		// disabled afterwards so it cannot be pressed again on this screen.
		if (Account.instance.Money - Account.instance.OneTimePurchases[item].Cost >= 0) {
			Account.instance.OneTimePurchases[item].Bought = true;
			Account.instance.Money -= Account.instance.OneTimePurchases[item].Cost;
			Garage.instance.BuySound();
			OneTimePurchaseItems[item].Disable();
			Account.instance.topBar.UpdateTopBar();
		} else {
			Garage.instance.OpenGoToShop();
		}
	}

	/// <summary>
	/// These wrappers map buttons one to four to item indices 0 to 3.
	/// </summary>
	public void PurchaseOption1(){
		PurchaseOptions (0);
	}
	public void PurchaseOption2(){
		PurchaseOptions (1);
	}
	public void PurchaseOption3(){
		PurchaseOptions (2);
	}
	public void PurchaseOption4(){
		PurchaseOptions (3);
	}


}
