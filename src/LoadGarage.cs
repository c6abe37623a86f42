/*
 * Runs the start screen. Start registers the static instance, starts the tutorial manager and
 * checks the tutorial for this screen. A tap hides Play, shows Loading, plays the click sound and
 * loads Garage; LoadTutorial instead saves the tutorial game state and loads World.
 */
using UnityEngine;
using System.Collections;

public class LoadGarage : MonoBehaviour {
	public static LoadGarage instance;
	public dfButton Play;
	public dfSprite Loading;
	public AudioSource Button;
	
	// Use this for initialization
	void Start () {
		
		instance = this;
		
		(FindObjectOfType(typeof(TutorialManager)) as TutorialManager).StartTutorialManager();
		CheckTutorial();
	}
	
	public void CheckTutorial() {
		// The key passed is this method's own name, "CheckTutorial".
		TutorialManager.instance.CheckTutorial(System.Reflection.MethodInfo.GetCurrentMethod().Name);
	}
	
	public void PlayButton()
	{
		Button.Play ();
	}

	public void LoadTutorial() {
		Account.instance.gameState = Account.GameState.TutorialCatchTheCriminal;
		Account.instance.Save();
		Play.IsVisible = false;
		Loading.IsVisible = true;
		StartCoroutine(loadTut());
	}
	
	public void OnMouseDown(dfControl control, dfMouseEventArgs mouseEvent) {
		
		
		Play.IsVisible = false;
		Loading.IsVisible = true;
		
		PlayButton ();
		StartCoroutine(loadlevel());
	}
	
	IEnumerator loadlevel() {
		
		AsyncOperation async = Application.LoadLevelAsync("Garage");
		
		yield return async;
	}
	
	IEnumerator loadTut() {
		
		AsyncOperation async = Application.LoadLevelAsync("World");
		
		yield return async;
	}
	
}
