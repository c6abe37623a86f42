using UnityEngine;

/// <summary>
/// The race scene's controller: starts the tutorial manager and the track, then checks the
/// tutorial; Quit and Retry leave the race.
/// </summary>
public class GameManager : MonoBehaviour {
	public static GameManager instance;
	public AudioListener audioListener;
	public Race race;

	void Start () {
		instance = this;
		(FindObjectOfType(typeof(TutorialManager)) as TutorialManager).StartTutorialManager();
		race.SetRace();
		InterfaceManager.instance.topBar.UpdateTopBar();
		CheckTutorial();
	}

	public void CheckTutorial() {
		// Passes its own method name, "CheckTutorial", as LoadGarage does.
		TutorialManager.instance.CheckTutorial(System.Reflection.MethodInfo.GetCurrentMethod().Name);
	}

	public void Quit() {
		Application.LoadLevelAsync("Garage");
	}

	public void Retry() {
		// Saved first, as the garage does before a race: the new scene's Account loads it.
		Account.instance.Save();
		Application.LoadLevelAsync("World");
	}
}
