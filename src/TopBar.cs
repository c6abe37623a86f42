/*
 * Refreshes the garage top bar from Account.instance: fuel out of ten, money and diamonds, player
 * level and experience progress.
 */
using UnityEngine;

public class TopBar : MonoBehaviour {

	public dfLabel FuelBar;
	public dfLabel LevelText;
	public dfProgressBar Level;
	public dfLabel Credits;
	public dfLabel Diamonds;
	public dfLabel currentRaceDoekoez;

	public void UpdateTopBar(){
	    FuelBar.Text = Account.instance.Fuel + "/10";
		Credits.Text = Account.instance.ConvertMoney (Account.instance.Money);
		Diamonds.Text = Account.instance.ConvertMoney (Account.instance.Diamonds);
		LevelText.Text = Account.instance.PlayerLevel.ToString ();
		Level.Value = Account.instance.Experience / 100;

		// The race-earnings label is optional and is skipped when unset.
		if(currentRaceDoekoez != null){
			currentRaceDoekoez.Text = "+ " +Account.instance.ConvertMoney(Account.instance.currentRaceDoekoez);
		}

		// With PlayerLevel 3 and ExpPerLevel 100 the target is 300, so 150 experience fills the
		// bar halfway.
		int targetExp = Account.instance.PlayerLevel * Account.instance.ExpPerLevel;
		Level.Value = Account.instance.Experience / (float)targetExp;
	}

	
}
