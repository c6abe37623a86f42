/*
 * Drives TutorialManager through its saved tutorial steps across the Loading, World and Garage
 * scenes. Progress lives in PlayerPrefs under "tutorialState" and one "TutorialStateN" key for
 * each tutorial. Each scene's manager reads these keys on load, so a test can jump to any step by
 * writing them before Load. The tests check typed window text, time pauses and audio muting, scene
 * switches made by closing windows, the garage setup for each step, and the handling of events
 * that are not current.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
    /// <summary>
    /// Writes the current tutorial and that tutorial's state before loading, so the new scene's
    /// manager starts at that step. It then returns the new singleton.
    /// </summary>
    static TutorialManager At(string scene, int tutorial, int state)
    {
        PlayerPrefs.SetInt("tutorialState", tutorial);
        PlayerPrefs.SetInt("TutorialState" + tutorial, state);
        Load(scene);
        return TutorialManager.instance;
    }

    static string Text(dfSprite window)
    {
        // Returns the text the window has typed out so far.
        return window.GetComponent<TutorialText>().TextToShow.Text;
    }

    [Fact]
    public void FirstWindowTypesItsTextAndClosingLoadsTheTutorialRace()
    {
        Load("Loading");
        TutorialManager tm = TutorialManager.instance;
        Assert.True(tm.T_TextA.IsVisible);
        // On the first frame only the first letter is typed. After 300 frames the whole sentence
        // is shown.
        Assert.Equal("W", Text(tm.T_TextA));
        Engine.Step(300);
        Assert.EndsWith("rookie. A criminal is on the run. Catch him!", Text(tm.T_TextA));

        // gameState is set to a different mode first, to show that closing the window replaces it
        // with TutorialCatchTheCriminal.
        Account.instance.gameState = Account.GameState.MarkedMan;
        tm.CloseTutorialTextA();
        // Tutorial 1 is saved at once, and World loads on the next step.
        Assert.Equal(1, PlayerPrefs.GetInt("tutorialState"));
        Engine.Step();
        Assert.Equal("World", Engine.loadedScene);
        Assert.Equal(Account.GameState.TutorialCatchTheCriminal, Account.instance.gameState);
    }

    [Fact]
    public void ProgressIsSavedAndLoadedByTheNextSceneAndReset()
    {
        Load("Loading");
        TutorialManager.instance.CloseTutorialTextA();
        Engine.Step(2);
        TutorialManager tm = TutorialManager.instance;
        Assert.Equal(1, tm.tutorialState);
        Assert.True(tm.T_ExplainControls.IsVisible);

        tm.CloseExplainControls();
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialState1"));
        // Quitting and stepping twice reaches the garage. There, tutorial 1 loads with its saved
        // state 1 and shows the item customization window.
        GameManager.instance.Quit();
        Engine.Step(2);
        tm = TutorialManager.instance;
        Assert.Equal(1, tm.Tutorials[1].state);
        Assert.True(tm.T_ItemCustomization.IsVisible);

        // ResetStates leaves the in-memory tutorialState at 1, yet the next Loading scene starts
        // at tutorial 0 with its first window.
        tm.ResetStates();
        Assert.Equal(1, tm.tutorialState);
        Load("Loading");
        Assert.Equal(0, TutorialManager.instance.tutorialState);
        Assert.True(TutorialManager.instance.T_TextA.IsVisible);
    }

    [Fact]
    public void InGameWindowsPauseAndRewardScreensQuitOrRetry()
    {
        TutorialManager tm = At("World", 1, 0);
        AudioListener audio = GameManager.instance.audioListener;
        Assert.True(tm.T_ExplainControls.IsVisible);
        // An open in-game window stops time and disables the audio listener. Closing the window
        // restores both.
        Assert.Equal(0, Time.timeScale);
        Assert.False(audio.enabled);
        Engine.Step(20);
        Assert.True(Text(tm.T_ExplainControls).Length > 5);
        tm.CloseExplainControls();
        Assert.Equal(1, Time.timeScale);
        Assert.True(audio.enabled);

        tm.ExplainCatchTheCriminal();
        Assert.Equal(0, Time.timeScale);
        Assert.False(audio.enabled);
        tm.CriminalRewardScreen();
        tm.CloseCriminalRewardScreen();
        Assert.Equal(1, Time.timeScale);
        Engine.Step();
        Assert.Equal("Garage", Engine.loadedScene);

        // At tutorial 3, state 3, RaceFinished fires. The two-part gang reward screen then reloads
        // World as a gang race whose three AIs have maxspeed 500, 550 and 600 and torque 1500, and
        // it saves the tutorial state as 5.
        tm = At("World", 3, 3);
        Assert.True(tm.CheckTutorial("RaceFinished"));
        Engine.Step();
        tm.GangRewardScreenPart2();
        Assert.False(tm.T_GangRewardScreen.IsVisible);
        Assert.True(tm.T_GangRewardScreenPart2.IsVisible);
        tm.CloseGangRewardScreenPart2();
        Engine.Step(2);
        Assert.Equal("World", Engine.loadedScene);
        Assert.Equal(Account.GameState.GangRace, Account.instance.gameState);
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(500 + 50 * i, RaceManager.instance.raceAIs[i].maxspeed);
            Assert.Equal(1500, RaceManager.instance.raceAIs[i].engineTorque);
        }
        Assert.Equal(5, PlayerPrefs.GetInt("TutorialState3"));
    }

    [Fact]
    public void GarageStartPicksTheStepByTutorialAndState()
    {
        // A saved wheel of 2 shows on the garage model. Money depends on the step: 1000 at
        // tutorial 1 state 1, 2500 at state 0 and 5000 at tutorial 2, where CurrentCar 2 shows
        // Patrol Cruiser at the dealer.
        PlayerPrefs.SetInt("Car0Wheel", 2);
        TutorialManager tm = At("Garage", 1, 1);
        Engine.Step(30);
        Assert.True(tm.T_ItemCustomization.IsVisible);
        Assert.True(Garage.instance.CustomizeUI.IsVisible);
        Assert.Equal(1000, Account.instance.Money);
        Assert.True(Account.instance.Cars[0].GarageModel.GetComponent<CustomizableCar>().Wheels[0].Variations[2].activeSelf);

        tm = At("Garage", 1, 0);
        Assert.False(tm.GarageTutorialContainer.IsVisible);
        Assert.Equal(2500, Account.instance.Money);

        PlayerPrefs.SetInt("CurrentCar", 2);
        tm = At("Garage", 2, 0);
        Assert.True(tm.T_ExplainCarDealer.IsVisible);
        Assert.Equal("Patrol Cruiser", Garage.instance.CarDealerName.Text);
        Assert.Equal(5000, Account.instance.Money);

        tm = At("Garage", 3, 0);
        Assert.True(tm.T_ExplainUpgrades.IsVisible);
        Assert.True(Garage.instance.UpgradeUI.IsVisible);

        // At tutorial 3, state 1, the gang introduction appears and CurrentCar is reset to 0.
        tm = At("Garage", 3, 1);
        Assert.True(tm.T_GangIntroduction.IsVisible);
        Assert.Equal(0, PlayerPrefs.GetInt("CurrentCar"));

        tm = At("Garage", 4, 0);
        Assert.True(tm.T_ExplainLadderProgression.IsVisible);
        Assert.True(LevelSelect.instance.LevelSelectUI.IsVisible);
    }

    [Fact]
    public void OnlyTheCurrentEventFiresThenTheNextTutorialUntilAllAreDone()
    {
        // At state 2, RaceFinished is not the current event, so it returns false. Close advances
        // the state to 3 once, and a second Close leaves it there.
        TutorialManager tm = At("World", 3, 2);
        Assert.False(tm.CheckTutorial("RaceFinished"));
        tm.Close();
        Assert.Equal(3, tm.Tutorials[3].state);
        tm.Close();
        Assert.Equal(3, tm.Tutorials[3].state);

        // At state 5, RaceFinished opens the difficult-race end screen. Closing it moves on to
        // tutorial 4, and two steps later the ladder progression window is showing.
        tm.Tutorials[3].state = 5;
        tm.CheckTutorial("RaceFinished");
        Engine.Step();
        tm.CloseDifficultRaceEndScreen();
        Assert.Equal(4, tm.tutorialState);
        Assert.Equal(5, tm.Tutorials[3].state);
        Engine.Step(2);
        tm = TutorialManager.instance;
        Assert.True(tm.T_ExplainLadderProgression.IsVisible);
        tm.ExplainLadderProgressionPart2();
        tm.CloseLadderProgressionPart2();
        // Once the last window closes, CheckTutorial returns false and TutorialsCompleted is set.
        Assert.False(tm.CheckTutorial("startGarage"));
        Assert.True(tm.TutorialsCompleted);

        tm = At("Loading", 0, 0);
        tm.Tutorials[0].Events.Clear();
        TextWriter o = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        // A tutorial with no events makes CheckTutorial return false and write its notice to
        // Console. Console.Out is swapped so the notice can be captured.
        Assert.False(tm.CheckTutorial("CheckTutorial"));
        Console.SetOut(o);
        Assert.Contains("This Tutorial has no events!", log.ToString());
    }
}
