/*
 * Runs a scripted tutorial as a sequence of Tutorial entries, each holding ordered Events that
 * pair a trigger string with the name of a method on this component. tutorialState selects the
 * current Tutorial, and that Tutorial's state selects its current event. CheckTutorial compares an
 * incoming trigger with that event and calls the named method through Invoke. The called methods
 * fade in a window, type its text and record it in CurrentTutorial; some also pause time and
 * disable the audio listener. Close hides that window and advances the position through
 * IncreaseState, which writes every advance to PlayerPrefs for StartTutorialManager to read back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#region Singleton
public class TutorialManager : MonoBehaviour
{
    #region attributes declarations

    /// <summary>
    /// Serialized tutorial step list. state is the index of the current event in Events and is
    /// saved per tutorial position.
    /// </summary>
    [Serializable]
    public class Tutorial
    {
        
        public string Name = string.Empty;
        [Serializable]
        public class Event
        {
            /// <summary>
            /// TriggerMethod is matched against CheckTutorial's trigger string, and TargetMethod
            /// must name a method on TutorialManager, since it is run with Invoke.
            /// </summary>
            public string TriggerMethod;
            public string TargetMethod;
        }
        public List<Event> Events = new List<Event>();
        public int state = 0;
    }
    public static TutorialManager instance;

    /// <summary>
    /// Not serialized, so its value comes only from Load and from later advances, not from the
    /// inspector.
    /// </summary>
    [NonSerialized]
    public int tutorialState;

    #region tutorial windows decleration

    public dfSprite GarageTutorialContainer;
    public dfSprite GameTutorialContainer;
    public dfSprite T_TextA;
    public dfSprite T_ExplainControls;
    public dfSprite T_ExplainCatchTheCriminal;
    public dfSprite T_CriminalRewardScreen;
        public dfSprite T_ItemCustomization;
    public dfSprite T_TextB;
    public dfSprite T_PrisonerTransportRewardScreen;
	    public dfSprite T_ExplainCarDealer;

    public dfSprite T_GangIntroduction;
    public dfSprite T_GangIntroductionPart2;
    public dfSprite T_ExplainGangRaces;
    public dfSprite T_GangRewardScreen;
    public dfSprite T_GangRewardScreenPart2;

    public dfSprite T_DifficultRaceEndScreen;
    public dfSprite T_ExplainUpgrades;
    public dfSprite T_GangRace;
    public dfSprite T_GangReward;
	    public dfSprite T_ExplainLadderProgression;
	    public dfSprite T_ExplainLadderProgressionPart2;
    #endregion

    public List<Tutorial> Tutorials = new List<Tutorial>();
    public bool TutorialsCompleted;

    /// <summary>
    /// The window Close will hide. It is null when no window is open, which also keeps Close from
    /// advancing the tutorial twice.
    /// </summary>
    private dfSprite CurrentTutorial;

    #endregion



    /// <summary>
    /// Sets the static instance and loads saved positions, so it must run before CheckTutorial
    /// relies on them. Both containers start hidden until a tutorial shows one.
    /// </summary>
    public void StartTutorialManager()
    {
        instance = this;

        Load();

        if(GarageTutorialContainer!=null)
        {
            GarageTutorialContainer.IsVisible = false;
        }

        if (GameTutorialContainer != null)
        {
            GameTutorialContainer.IsVisible = false;
        }
    }

    public bool CheckTutorial(string trigger)
    {
        if (TutorialsCompleted)
        {
			return false;
        }

        // Reaching the end is latched in TutorialsCompleted, so later calls return false before
        // indexing Tutorials.
        if (tutorialState >= Tutorials.Count)
        {
            Debug.Log("Tutorials Completed");
            TutorialsCompleted = true;

            return false;
        }

        // On "startGarage", some tutorials are chosen by name and state instead of by events:
        // TutorialD with state 0 explains upgrades, and with state 1 or more introduces gangs. If
        // no case matches, the trigger falls through to normal event matching.
        if (trigger == "startGarage")
        {
           
            Tutorial tut = Tutorials[tutorialState];
            // Start of the game
            if (tut.Name == "TutorialA")
            {
                // Shown directly, without fade or typed text and without changing any state.
                T_TextA.IsVisible = true;
                return true;
            }
            else if (tut.Name == "TutorialA1")
            {
                if (tut.state > 0)
                {
                    ShowItemCustomization();
                    return true;
                }
            }
            else if (tut.Name == "TutorialC")
            {
                if (tut.state > 0)
                {
                    ExplainCarDealer();
                    return true;
                }

            }
            else if (tut.Name == "TutorialD")
            {
                if (tut.state == 0)
                {
                    ExplainUpgrades();
                    return true;
                }
                else if (tut.state > 0)
                {
                    GangIntroduction();
                    return true;
                }
            }
        }

        // Events[state] below needs the state to lie within Events; a tutorial without events is
        // reported and ignored.
        if (Tutorials[tutorialState].Events.Count == 0)
        {
            Debug.LogError("This Tutorial has no events!");
			return false;
        }

        Tutorial.Event e = Tutorials[tutorialState].Events[Tutorials[tutorialState].state];

        if (e.TriggerMethod == trigger)
        {
            // TargetMethod is looked up by name at run time, so renaming a window method breaks
            // every event that names it without any compile error.
            Invoke(e.TargetMethod, 0);

            return true;
        }

        return false;
    }

    #region Methods
    #region Garage

    public void ShowTutorialTextA()
    {
        StartCoroutine(FadeInOpacityAnimation(T_TextA));
        TextAnimation(T_TextA);
    }

    public void CloseTutorialTextA()
    {
        // State advances before the fade and the garage tutorial load, so the saved position
        // already points past this text.
        IncreaseState();

        StartCoroutine(FadeOutOpacityAnimation(T_TextA));
        LoadGarage.instance.LoadTutorial();
    }

    public void ExplainControls()
    {
        GameTutorialContainer.IsVisible = true;

        StartCoroutine(FadeInOpacityAnimation(T_ExplainControls));
        // Game time stops while the controls are explained; Close sets timeScale back to 1.
        Time.timeScale = 0;

        GameManager.instance.audioListener.enabled = false;
        TextAnimation(T_ExplainControls);
        CurrentTutorial = T_ExplainControls;
    }

    public void CloseExplainControls()
    {
        Close();
        GameManager.instance.audioListener.enabled = true;
    }

    public void ExplainCatchTheCriminal()
    {
        GameTutorialContainer.IsVisible = true;

        StartCoroutine(FadeInOpacityAnimation(T_ExplainCatchTheCriminal));
        Time.timeScale = 0;
        GameManager.instance.audioListener.enabled = false;
        TextAnimation(T_ExplainCatchTheCriminal);

        CurrentTutorial = T_ExplainCatchTheCriminal;
    }

    public void CriminalRewardScreen()
    {
        GameTutorialContainer.IsVisible = true;

        StartCoroutine(FadeInOpacityAnimation(T_CriminalRewardScreen));
        TextAnimation(T_CriminalRewardScreen);
        CurrentTutorial = T_CriminalRewardScreen;
    }

    public void CloseCriminalRewardScreen()
    {
        Close();
        // Close runs first, so the state advance is saved before Quit is called.
        GameManager.instance.Quit();
    }

    public void ShowItemCustomization()
    {
        Garage.instance.SetDecals();
        Garage.instance.ShowCustomize();
        GarageTutorialContainer.IsVisible = true;
        StartCoroutine(FadeInOpacityAnimation(T_ItemCustomization));
        // Money is overwritten, not added to, so the player has exactly 1000 for the customization
        // step.
        Account.instance.Money = 1000;
        Account.instance.topBar.UpdateTopBar();
        TextAnimation(T_ItemCustomization);

        CurrentTutorial = T_ItemCustomization;
    }

    public void ShowTutorialTextB()
    {
        GarageTutorialContainer.IsVisible = true;

        StartCoroutine(FadeInOpacityAnimation(T_TextB));
        TextAnimation(T_TextB);
        CurrentTutorial = T_TextB;
    }

    /// <summary>
    /// Close advances the tutorial before gameState is set and the level loads.
    /// </summary>
    public void StartPrisonerTransport()
    {
        Close();
        Account.instance.gameState = Account.GameState.TutorialPrisonerTransport;
        LevelSelect.instance.LoadLevel();
    }

    public void PrisonerRewardScreen()
    {
        GameTutorialContainer.IsVisible = true;

        StartCoroutine(FadeInOpacityAnimation(T_PrisonerTransportRewardScreen));
        TextAnimation(T_PrisonerTransportRewardScreen);
        CurrentTutorial = T_PrisonerTransportRewardScreen;

    }
    public void ClosePrisonRewardScreen()
    {
        Close();
        GameManager.instance.Quit();
    }

    public void ExplainCarDealer()
    {
        GarageTutorialContainer.IsVisible = true;
        CurrentTutorial = T_ExplainCarDealer;
        StartCoroutine(FadeInOpacityAnimation(T_ExplainCarDealer));
        TextAnimation(T_ExplainCarDealer);
        // Sets the balance to exactly the price of Cars[0], enough to buy that car and no more.
        Account.instance.Money = Account.instance.Cars[0].Price;
        Account.instance.topBar.UpdateTopBar();
        Garage.instance.ShowCarDealer(0);
    }

    #endregion

    #region Garage 2 (GangRace)

    public void GangIntroduction()
    {
        Garage.instance.EquipCar();  
        GarageTutorialContainer.IsVisible = true;
        StartCoroutine(FadeInOpacityAnimation(T_GangIntroduction));
        TextAnimation(T_GangIntroduction);
        CurrentTutorial = T_GangIntroduction;
    }

    public void GangIntroductionPart2()
    {
        // Part 2 replaces part 1 without calling Close, so the tutorial does not advance between
        // the two windows.
        T_GangIntroduction.IsVisible = false;
        StartCoroutine(FadeInOpacityAnimation(T_GangIntroductionPart2));
        TextAnimation(T_GangIntroductionPart2);
        CurrentTutorial = T_GangIntroductionPart2;
    }

    public void CloseGangIntroduction()
    {
        Close();
        Account.instance.gameState = Account.GameState.GangTutorial;
        LevelSelect.instance.LoadLevel();
    }
    #endregion

    #region GameScenes (GangRace)
    public void ExplainGangRaces()
    {
        GameTutorialContainer.IsVisible = true;

        StartCoroutine(FadeInOpacityAnimation(T_ExplainGangRaces));
        TextAnimation(T_ExplainGangRaces);

        CurrentTutorial = T_ExplainGangRaces;

        Time.timeScale = 0;

        GameManager.instance.audioListener.enabled = false;
    }

    public void GangRewardScreen()
    {
        GameTutorialContainer.IsVisible = true;

        StartCoroutine(FadeInOpacityAnimation(T_GangRewardScreen));
        TextAnimation(T_GangRewardScreen);
        CurrentTutorial = T_GangRewardScreen;
    }

    public void GangRewardScreenPart2()
    {
        // Unlike the other part 2 methods, this hides whatever CurrentTutorial is, so a window
        // must already be open.
        CurrentTutorial.IsVisible = false;
        StartCoroutine(FadeInOpacityAnimation(T_GangRewardScreenPart2));
        TextAnimation(T_GangRewardScreenPart2);
        CurrentTutorial = T_GangRewardScreenPart2;
    }

    public void CloseGangRewardScreenPart2()
    {
        Close();
        Account.instance.gameState = Account.GameState.GangRace;
        GameManager.instance.Retry();
    }

    /// <summary>
    /// Make enemies much faster/harder
    /// </summary>

    public void SetDifficultEnemies()
    {
        // Both values are multiplied in place, so a maxspeed of 40 becomes 200; each further call
        // multiplies again.
        for (int i = 0; i < RaceManager.instance.raceAIs.Count; i++)
        {
            RaceManager.instance.raceAIs[i].maxspeed *= 5;
            RaceManager.instance.raceAIs[i].engineTorque *= 5;
        }
        // Advances the tutorial without opening a window.
        IncreaseState();
    }

    public void DifficultRaceEndScreen()
    {
        GameTutorialContainer.IsVisible = true;

        StartCoroutine(FadeInOpacityAnimation(T_DifficultRaceEndScreen));
        TextAnimation(T_DifficultRaceEndScreen);
        CurrentTutorial = T_DifficultRaceEndScreen;
    }

    public void CloseDifficultRaceEndScreen()
    {
        Close();
        GameManager.instance.Quit();
    }
    #endregion

    #region GarageScene (GangRace)

    public void ExplainUpgrades()
    {
        GarageTutorialContainer.IsVisible = true;

        StartCoroutine(FadeInOpacityAnimation(T_ExplainUpgrades));
        TextAnimation(T_ExplainUpgrades);
        CurrentTutorial = T_ExplainUpgrades;
        Account.instance.Money = Account.instance.Cars[0].Price;
        Account.instance.topBar.UpdateTopBar();
        Garage.instance.ShowUpgrade();
        Garage.instance.customizeMenu.OpenUpgrade();
    }

    public void StartGangRace()
    {
        GarageTutorialContainer.IsVisible = true;

        StartCoroutine(FadeInOpacityAnimation(T_GangRace));
        TextAnimation(T_GangRace);
        CurrentTutorial = T_GangRace;
    }

    public void CloseGangRace()
    {
        Close();
        Account.instance.gameState = Account.GameState.GangRace;
        LevelSelect.instance.LoadLevel();
    }

    #endregion

    #region GameScene (GangRace)

    public void GangReward()
    {
        GameTutorialContainer.IsVisible = true;

        StartCoroutine(FadeInOpacityAnimation(T_GangReward));
        TextAnimation(T_GangReward);
        CurrentTutorial = T_GangReward;
    }
    public void CloseGangReward()
    {
        Close();
        GameManager.instance.Quit();
    }

    #endregion
	#region GarageScene (GangRace)

	public void ExplainLadderProgression()
	{
		GarageTutorialContainer.IsVisible = true;
		
		StartCoroutine(FadeInOpacityAnimation(T_ExplainLadderProgression));
		TextAnimation(T_ExplainLadderProgression);
		CurrentTutorial = T_ExplainLadderProgression;
		LevelSelect.instance.showLevelSelect ();
	}
	
	public void ExplainLadderProgressionPart2()
	{
		T_ExplainLadderProgression.IsVisible = false;
		
		StartCoroutine(FadeInOpacityAnimation(T_ExplainLadderProgressionPart2));
		TextAnimation(T_ExplainLadderProgressionPart2);
		CurrentTutorial = T_ExplainLadderProgressionPart2;
	}
	
	public void CloseLadderProgressionPart2()
	{
		Close();
	}

	#endregion

	#endregion
    #region Help Methods

    /// <summary>
    /// Windows without a TutorialText component are shown without typed text.
    /// </summary>
    public void TextAnimation(dfSprite window)
    {
        TutorialText t = window.GetComponent<TutorialText>();
        if (t != null)
        {
            t.ShowText();
        }
    }

    public void Close()
    {
        // Time runs again before the fade-out starts, since the fade reads its step from Time.deltaTime.
        Time.timeScale = 1;
        if (CurrentTutorial != null)
        {
            if(GarageTutorialContainer != null)
            {
                GarageTutorialContainer.IsVisible = false;
            }            

            if (GameTutorialContainer != null)
            {
                GameTutorialContainer.IsVisible = false;
            }

            // Hidden here, then shown again at full opacity by the fade-out coroutine, which fades
            // it to 0 and hides it.
            CurrentTutorial.IsVisible = false;
            StartCoroutine(FadeOutOpacityAnimation(CurrentTutorial));
            // Cleared before IncreaseState, so a repeated Close only restores time and audio.
            CurrentTutorial = null;
            
            IncreaseState();
        }

        // The null check lets Close run when no GameManager instance is set.
        if (GameManager.instance != null)
        {
            GameManager.instance.audioListener.enabled = true;
        }
    }

    /// <summary>
    /// Moves to the next event of the current tutorial. On its last event it moves to the next
    /// tutorial instead and leaves that state at its last index: with 3 events, state 2 moves
    /// tutorialState on. It indexes Tutorials directly, so tutorialState must be below
    /// Tutorials.Count.
    /// </summary>
    public void IncreaseState()
    {
        Tutorial tut = Tutorials[tutorialState];
        if (tut.state + 1 < tut.Events.Count)
        {
            tut.state++;
        }
        else
        {
            tutorialState++;
        }
        Save();
    }

    /// <summary>
    /// Writes zeros to PlayerPrefs only; the in-memory positions keep their values until Load runs.
    /// </summary>
    public void ResetStates()
    {
        for (int i = 0; i < Tutorials.Count; i++)
        {
            PlayerPrefs.SetInt("TutorialState" + i, 0);
        }

        PlayerPrefs.SetInt("tutorialState", 0);
    }

    /// <summary>
    /// Each tutorial is saved under "TutorialState" plus its list position, and the overall
    /// position under "tutorialState". Reordering Tutorials therefore makes saved states apply to
    /// other entries.
    /// </summary>
    public void Save()
    {
        
        for (int i = 0; i < Tutorials.Count; i++)
        {
            PlayerPrefs.SetInt("TutorialState" + i, Tutorials[i].state);
        }

        PlayerPrefs.SetInt("tutorialState", tutorialState);
    }

    public void Load()
    {

        for (int i = 0; i < Tutorials.Count; i++)
        {
            // Missing keys read as 0, so a first run starts every tutorial at its first event.
            Tutorials[i].state = PlayerPrefs.GetInt("TutorialState" + i, 0);
        }

        tutorialState = PlayerPrefs.GetInt("tutorialState", 0);
    }

    private IEnumerator FadeInOpacityAnimation(dfControl item)
    {
        // The step is taken once from the frame time at start and reused each frame: at 0.016 s it
        // is about 0.053, which takes 19 frames to full opacity. WaitForEndOfFrame keeps the loop
        // running while timeScale is 0.
        float speed = Time.deltaTime / 0.3f;

        if (item != null)
        {
            item.Opacity = 0;
            item.IsVisible = true;

            while (item.Opacity <= 0.99)
            {

                item.Opacity += speed;
                yield return new WaitForEndOfFrame();
            }
            // Snapped to exactly 1, since the last step can overshoot.
            item.Opacity = 1;
        }
        yield return null;
    }

    private IEnumerator FadeOutOpacityAnimation(dfControl item)
    {
        float speed = Time.deltaTime / 0.3f;
        if (item != null)
        {
            item.IsVisible = true;
            item.Opacity = 1;

            while (item.Opacity >= 0.01)
            {
                item.Opacity -= speed;
                yield return new WaitForEndOfFrame();
            }
            item.IsVisible = false;
            // Opacity goes back to 1 after hiding, so a window later made visible directly, as
            // T_TextA is, appears fully opaque.
            item.Opacity = 1;
        }
        yield return null;
    }
    #endregion

}
#endregion
