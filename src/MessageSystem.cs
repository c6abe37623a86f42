/*
 * Shows a countdown banner for the first car found in import. StartMessageSystem sets the instance
 * and scans the Account's cars. While the garage menu bar is visible, Update shows the banner and
 * redraws the time left each frame until the import ends. TimerCompleted then swaps the timer for
 * the completed label, and GoToCar opens the dealer at that car.
 */
using UnityEngine;
using System;

public class MessageSystem : MonoBehaviour
{
	public static MessageSystem instance;
	public dfButton Message;
	public dfLabel Name;
	public dfLabel Timer;
	public dfLabel Completed;

	bool showTimer = false;
	Account.Car importCar;

	// Use this for initialization
	public void StartMessageSystem ()
	{
		instance = this;
		InitMessageSystem();
	}
	
	// Update is called once per frame
	void Update ()
	{		
		if (showTimer && Garage.instance.MenuBar.IsVisible){
			if(Message.IsVisible == false)
				Message.IsVisible = true;

			DateTime time = System.DateTime.Now;
			// Seconds since midnight, the same scale as boughtTime; an earlier boughtDay counts as
			// finished.
			float currentTime = time.Hour * 60 * 60 + time.Minute * 60 + time.Second;
			float timeRemaining = importCar.boughtTime + importCar.ImportTime - currentTime;
			if (importCar.boughtDay < System.DateTime.Now.DayOfYear || importCar.boughtTime + importCar.ImportTime <= currentTime)
			{
				//Message completed
				TimerCompleted();
			}
			else{
				// Example: 125 seconds left shows 2:05.
				Timer.Text = "[color #ffcc00]" + String.Format("{0:0}:{1:00}", Mathf.Floor(timeRemaining/60), Mathf.Floor(timeRemaining%60)) + "[/color]";
			}
		}

	}
	
	public void InitMessageSystem(){
		for (int i = 0; i < Account.instance.Cars.Count; i++) {
			if(Account.instance.Cars[i].inImport){
				importCar = Account.instance.Cars[i];
				
				Name.Text = "Importing \n" + importCar.Name;
				showTimer = true;
				Message.IsVisible = true;
				Completed.IsVisible = false;
				Timer.IsVisible = true;
				break;
			}	
		}
		// Hidden even when a car was found; Update reveals it.
		Message.IsVisible = false;
	}

	public void TimerCompleted()
	{
		showTimer = false;
		Completed.IsVisible = true;
		Timer.IsVisible = false;
	}
	
	public void GoToCar(){
		Garage.instance.ShowCarDealer (Account.instance.Cars.IndexOf(importCar));
	}
}
