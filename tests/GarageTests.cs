/*
 * Drives the garage, level-select, customize, upgrade, camera-orbit and import-message screens,
 * and asserts on the singletons they update. Each test loads a scene into the freshly reset game
 * that GameTest prepares. It then mixes direct writes to Account fields with typed command lines:
 * Type.Method names, "frames N", "key" and "drag". Most steps are followed by "frames 20" or
 * "frames 80" so that transitions and camera moves finish before visibility or positions are read.
 * The helper members give short names to the singletons and to two checks that recur.
 */
using System;
using UnityEngine;
using Xunit;
using GS = Account.GameState;

public class GarageTests : GameTest
{
    /// <summary>
    /// Each string is split on single spaces and passed to Program.Run as one command, so "frames
    /// 20" becomes the words "frames" and "20". An argument that contains a space cannot be written
    /// this way.
    /// </summary>
    static void Run(params string[] lines) { foreach (string l in lines) Program.Run(l.Split(' ')); }
    static Account A { get { return Account.instance; } }
    static Garage G { get { return Garage.instance; } }
    static LevelSelect L { get { return LevelSelect.instance; } }
    static CustomizeMenu C { get { return CustomizeMenu.instance; } }
    static TopBar Bar { get { return A.topBar; } }
    /// <summary>
    /// Reads only the follower's own active flag (activeSelf), not whether its parents are active.
    /// </summary>
    static bool On(dfFollowObject f) { return f.gameObject.activeSelf; }
    /// <summary>
    /// Passes only when the customize camera is within 0.1 units of the target. A camera still
    /// moving fails the check, which is why the tests wait 80 frames before using it.
    /// </summary>
    static bool At(Vector3 p) { return Vector3.Distance(C.thisCamera.position, p) < 0.1f; }

    [Fact]
    public void TopBarShowsFuelCreditsDiamondsAndLevel()
    {
        Load("Garage");
        // Four labels are joined with spaces in the order fuel, credits, diamonds, level. Credits
        // carry a thousands separator, so 2500 shows as "2,500".
        Assert.Equal("5/10 2,500 10 1", string.Join(" ", Bar.FuelBar.Text, Bar.Credits.Text, Bar.Diamonds.Text, Bar.LevelText.Text));
        Assert.Equal(0.4f, Bar.Level.Value);
    }

    [Fact]
    public void LevelProgressAndRaceEarnings()
    {
        Load("World");
        // The fields are written directly, so UpdateTopBar is called to push them to the labels.
        // Level 3 with 150 experience gives a bar value of 0.5, and race earnings of 1500 show as
        // "+ 1,500".
        A.PlayerLevel = 3; A.Experience = 150; A.currentRaceDoekoez = 1500;
        Bar.UpdateTopBar();
        Assert.Equal(0.5f, Bar.Level.Value);
        Assert.Equal("+ 1,500", Bar.currentRaceDoekoez.Text);
    }

    [Fact]
    public void LevelSelectOpensSelectsAModeAndCloses()
    {
        Load("Garage");
        // The 20 frames let the panel transition finish before the mode is chosen. Choosing the
        // mode sets Account.gameState as well as the glows and the mode name.
        Run("LevelSelect.showLevelSelect", "frames 20", "LevelSelect.SelectMarkedMan");
        Assert.True(L.LevelSelectUI.IsVisible && !G.GarageUI.IsVisible && L.MarkedManGlow.IsVisible && !L.CareerGlow.IsVisible
            && L.ModeName.Text == "Marked Man" && A.gameState == GS.MarkedMan);
        Run("LevelSelect.hideLevelSelect", "frames 20");
        Assert.True(!L.LevelSelectUI.IsVisible && G.GarageUI.IsVisible);
    }

    [Fact]
    public void ModeLevelSetsGangsStarsRewardAndRaceKind()
    {
        Load("Garage");
        A.LevelCareer = 9;
        Run("LevelSelect.showLevelSelect", "LevelSelect.SelectCareer");
        // With LevelCareer 9, gangs 0 to 2 are enabled, and only gangs 0 and 1 show their first
        // child control. Each pair is compared as text, for example "True False" for i = 2.
        for (int i = 0; i < 4; i++)
            Assert.Equal((i <= 2) + " " + (i < 2), L.CareerGangs[i].IsEnabled + " " + L.CareerGangs[i].transform.GetChild(0).GetComponent<dfControl>().IsVisible);
        Assert.Equal(GS.GangRace, A.gameState);
        // Raising LevelCareer to 12 and reopening turns the career mode into BossRace. Gang 2
        // stays enabled and gang 3 does not.
        A.LevelCareer = 12;
        Run("LevelSelect.showLevelSelect", "LevelSelect.SelectCareer");
        Assert.True(A.gameState == GS.BossRace && L.CareerGangs[2].IsEnabled && !L.CareerGangs[3].IsEnabled);
        // Star values are rounded to three decimals so that float noise in the partial star cannot
        // fail the test. The expected stars are two full, one at 0.4 and two empty.
        Assert.Equal(new[] { 1, 1, 0.4f, 0, 0 }, L.Stars.ConvertAll(s => (float)Math.Round(s.Value, 3)));
        Assert.Equal("1,700 Gang Challenge: Night Wolves", L.ModeReward.Text + " " + L.ModeName.Text);
        A.LevelTimed = 5;
        Run("LevelSelect.SelectTimedRace");
        Assert.Equal(GS.TakedownRace, A.gameState);
        // Timed level 5 selects TakedownRace, with the first star full, the second empty and a
        // reward of 1,000.
        Assert.Equal("1 0 1,000", L.Stars[0].Value + " " + L.Stars[1].Value + " " + L.ModeReward.Text);
    }

    [Fact]
    public void HeldEscapeClosesTheLevelSelectOncePerSecond()
    {
        Load("Garage");
        // After 60 frames, holding Escape for 20 frames closes the panel. On the reopened panel
        // the same 20-frame hold is not enough and 40 more frames are needed. This checks the
        // repeat limit on a held key, not a single press.
        Run("LevelSelect.showLevelSelect", "frames 60", "key Escape 20");
        Assert.False(L.LevelSelectUI.IsVisible);
        Run("LevelSelect.showLevelSelect", "key Escape 20");
        Assert.True(L.LevelSelectUI.IsVisible);
        Run("key Escape 40");
        Assert.False(L.LevelSelectUI.IsVisible);
    }

    [Fact]
    public void RaceStartSellsBoostsSpendsFuelAndLoadsWorld()
    {
        Load("Garage");
        // With Marked Man selected, PlayRace opens the one-time purchase screen instead of loading
        // the race, and the fourth item is hidden.
        Run("LevelSelect.SelectMarkedMan", "LevelSelect.PlayRace", "frames 20");
        Transform item = L.OneTimePurchaseItems[0].transform;
        Assert.True(L.OneTimePurchaseScreen.IsVisible && !L.OneTimePurchaseItems[3].IsVisible);
        // The name is read from child 1 and the price from child 0's first child. Reordering the
        // children of the item prefab breaks these indexes.
        Assert.Equal("Nitro Boost 1,000", item.GetChild(1).GetComponent<dfLabel>().Text + " " + item.GetChild(0).GetChild(0).GetComponent<dfLabel>().Text);
        Run("LevelSelect.PurchaseOption1");
        // The purchase marks the first Account one-time purchase as bought, disables its button,
        // plays the buy sound and lowers the credits label.
        Assert.True(A.OneTimePurchases[0].Bought && !L.OneTimePurchaseItems[0].IsEnabled && G.buySound.isPlaying && Bar.Credits.Text == "2,000");
        // StartGame shows the loading screen first. The scene switches on the following
        // Engine.Step, after which fuel has dropped from 5 to 4 and the purchase is still marked.
        Run("LevelSelect.StartGame");
        Assert.True(G.LoadingScreen.IsVisible && G.LoadingScreenModeDescription.Text == "Prisoner Transport");
        Engine.Step();
        Assert.True(Engine.loadedScene == "World" && A.Fuel == 4 && A.OneTimePurchases[0].Bought);
    }

    [Fact]
    public void BossTalksFirstShortMoneyOrFuelOpenShops()
    {
        Load("Garage");
        // Career level 4 with 750 money and no fuel makes PlayRace show the boss smack talk and
        // the tutorial container first. The purchase screen appears only after CloseSmackTalk.
        A.LevelCareer = 4; A.Money = 750; A.Fuel = 0;
        Run("LevelSelect.SelectCareer", "LevelSelect.PlayRace", "frames 20");
        Assert.True(L.BossSmackTalk[0].IsVisible && TutorialManager.instance.GarageTutorialContainer.IsVisible && !L.OneTimePurchaseScreen.IsVisible);
        Run("LevelSelect.CloseSmackTalk", "frames 20");
        Assert.True(!L.BossSmackTalk[0].IsVisible && L.OneTimePurchaseScreen.IsVisible);
        // Option 3 cannot be afforded: it opens GoToShop and stays unbought. Option 2 then takes
        // all 750, and StartGame with zero fuel opens the fuel shop without showing the loading
        // screen.
        Run("LevelSelect.PurchaseOption3", "frames 20");
        Assert.True(G.GoToShop.IsVisible && !A.OneTimePurchases[2].Bought);
        Run("LevelSelect.PurchaseOption2", "LevelSelect.StartGame", "frames 20");
        Assert.True(A.Money == 0 && G.FuelShop.IsVisible && !G.LoadingScreen.IsVisible);
    }

    [Fact]
    public void CustomizeInstallsTheTutorialWheel()
    {
        // Tutorial 1 at step 1 is written to PlayerPrefs before Load, so the garage starts in that
        // tutorial step with only the wheel and spoiler buttons active.
        PlayerPrefs.SetInt("tutorialState", 1);
        PlayerPrefs.SetInt("TutorialState1", 1);
        Load("Garage");
        Vector3 home = C.thisCamera.position;
        Assert.True(On(C.WheelButton) && On(C.SpoilerButton) && !On(C.NeonButton));
        // The 80 frames let the camera reach the wheel's CamPosition before At is checked.
        Run("CustomizeMenu.SelectWheel", "frames 80");
        CustomizableCar.CarPart w = C.thisCar.currentWheel;
        Assert.True(At(w.CamPosition.position) && C.WheelArrows.GetComponent<dfControl>().IsVisible);
        // NextWheel previews variation 1 on the car and shows the install button, because it
        // differs from the installed wheel.
        Run("CustomizeMenu.NextWheel");
        Assert.True(C.installButton.IsVisible && w.Variations[1].activeSelf && !w.Variations[0].activeSelf);
        // Install saves "Car0Wheel" = 1, leaves Money at 0 and moves the tutorial on to its next
        // text.
        Run("CustomizeMenu.Install", "frames 1");
        Assert.True(A.Money == 0 && PlayerPrefs.GetInt("Car0Wheel") == 1 && G.buySound.isPlaying && TutorialManager.instance.T_TextB.IsVisible);
        Run("CustomizeMenu.Deselect", "frames 80", "Garage.CloseCustomize", "frames 20");
        Assert.True(At(home) && A.Cars[0].customizeValues.Wheel == 1 && !G.CustomizeUI.IsVisible && G.GarageUI.IsVisible);
        // Moving the tutorial past this step and reloading shows that the garage model picks up
        // the saved wheel: only variation 1 is active.
        PlayerPrefs.SetInt("tutorialState", 5);
        Load("Garage");
        var wheel = A.Cars[0].GarageModel.GetComponent<CustomizableCar>().Wheels[0].Variations;
        Assert.True(wheel[1].activeSelf && !wheel[0].activeSelf && !wheel[2].activeSelf);
    }

    [Fact]
    public void FarPartsHideVariationsWrapDeselectAndShortMoneyKeepThePart()
    {
        Load("Garage");
        Run("Garage.ShowCustomize");
        // Moving the camera far from the car and stepping one frame deactivates the wheel and
        // spoiler buttons.
        C.thisCamera.position = new Vector3(0, 3, -12);
        Engine.Step();
        Assert.False(On(C.WheelButton) || On(C.SpoilerButton));
        // PreviousNeon from the installed variation 0 wraps round to variation 2. NextNeon then
        // wraps back to 0, the installed variation, so the install button hides again.
        Run("CustomizeMenu.SelectNeon", "CustomizeMenu.PreviousNeon");
        CustomizableCar.CarPart n = C.thisCar.currentNeon;
        Assert.True(C.NeonArrows.GetComponent<dfControl>().IsVisible && n.Variations[2].activeSelf && C.installButton.IsVisible);
        Run("CustomizeMenu.NextNeon");
        Assert.True(n.Variations[0].activeSelf && !C.installButton.IsVisible);
        // With 999 money, installing neon variation 1 opens GoToShop and leaves the money
        // unchanged.
        A.Money = 999;
        Run("CustomizeMenu.NextNeon", "CustomizeMenu.Install", "frames 20");
        Assert.True(G.GoToShop.IsVisible && A.Money == 999);
        // Deselect followed by close returns the car to the installed variation 0 and leaves the
        // saved neon value at 0.
        Run("CustomizeMenu.Deselect", "CustomizeMenu.CloseCustomize");
        Assert.True(n.Variations[0].activeSelf && !n.Variations[1].activeSelf && A.Cars[0].customizeValues.Neon == 0);
    }

    [Fact]
    public void UpgradeViewOpensThePartWindow()
    {
        Load("Garage");
        // One frame after ShowUpgrade, all five upgrade part buttons are active.
        Run("Garage.ShowUpgrade", "frames 1");
        Assert.True(On(C.EngineButton) && On(C.IntakeButton) && On(C.BrakeButton) && On(C.NitroButton) && On(C.BodyButton));
        Run("CustomizeMenu.SelectEngine", "frames 80");
        Assert.True(G.UpgradeWindow.IsVisible && At(C.thisCar.currentEngine.CamPosition.position) && G.UpgradeTitle.Text == "Engine");
        // Deselect hides the upgrade window and clears inCustomize, and the camera returns over
        // the same 80 frames.
        Run("CustomizeMenu.Deselect", "frames 80");
        Assert.False(G.UpgradeWindow.IsVisible || C.inCustomize);
        Run("Garage.CloseUpgrade", "frames 20");
        Assert.True(!G.UpgradeUI.IsVisible && G.GarageUI.IsVisible);
    }

    [Fact]
    public void DragTurnsTheCamera()
    {
        Load("Garage");
        // A drag from 480,320 leaves the orbit pivot at pitch 26 and yaw 4. Vector3.ToString
        // rounds to one decimal, so the comparison is made on the rounded text.
        Run("drag 480 320 10 10");
        Assert.Equal("(26.0, 4.0, 0.0)", Find<TouchCameraOrbit>().transform.eulerAngles.ToString());
    }

    [Fact]
    public void OrbitSpinsHoldsPitchIgnoresBarsAndSelectedParts()
    {
        Load("Garage");
        Transform pivot = Find<TouchCameraOrbit>().transform;
        // The same offsets with a fifth argument of 5 give pitch 20. The orbit keeps spinning
        // after release, adding 3 degrees of yaw over the next 60 frames.
        Run("drag 480 320 10 10 5");
        Assert.Equal(20, pivot.eulerAngles.x);
        float y = pivot.eulerAngles.y;
        Engine.Step(60);
        Assert.Equal(y + 3, pivot.eulerAngles.y, 3);
        // A drag to the left reverses the spin, so 60 frames later the yaw has dropped by 3
        // degrees.
        Run("drag 480 320 -4 1");
        y = pivot.eulerAngles.y;
        Engine.Step(60);
        Assert.Equal(y - 3, pivot.eulerAngles.y, 3);
        // A long drag with a large negative vertical offset leaves the pitch at 88.
        Run("drag 480 320 -1 -10 30");
        Assert.Equal(88, pivot.eulerAngles.x);
        Vector3 e = pivot.eulerAngles;
        // Drags that start at y 100 or y 600, and opening customize with a selected wheel, must
        // all leave the pivot angles exactly as they were.
        Run("drag 480 100 9 9 5", "drag 480 600 9 9 5", "Garage.ShowCustomize", "CustomizeMenu.SelectWheel", "frames 30");
        Assert.Equal(e, pivot.eulerAngles);
    }

    [Fact]
    public void ImportMessageCompletesAndOpensTheDealer()
    {
        Load("Garage");
        MessageSystem m = MessageSystem.instance;
        // A fresh garage shows the import message for Interceptor. The timer text must match a
        // minute of 1 or 2 and two digits of seconds between the bracket characters.
        Assert.True(m.Message.IsVisible && m.Timer.IsVisible && m.Name.Text == "Importing \nInterceptor");
        Assert.Matches(@"\][12]:[0-5]\d\[", m.Timer.Text);
        // With boughtDay set to 0, a single frame is enough for the message to switch to its
        // Completed state.
        A.Cars[1].boughtDay = 0;
        // GoToCar opens the dealer with car 1's garage model shown in place of car 0's, and
        // CloseCarDealer swaps them back.
        Run("frames 1", "MessageSystem.GoToCar", "frames 20");
        Assert.True(m.Completed.IsVisible && !m.Timer.IsVisible && G.CarDealerUI.IsVisible && A.Cars[1].GarageModel.activeSelf && !A.Cars[0].GarageModel.activeSelf);
        Assert.Equal("Interceptor 15,000", G.CarDealerName.Text + " " + G.CarDealerPrice.Text);
        Run("Garage.CloseCarDealer", "frames 20");
        Assert.True(!G.CarDealerUI.IsVisible && G.GarageUI.IsVisible && A.Cars[0].GarageModel.activeSelf && !A.Cars[1].GarageModel.activeSelf);
    }

    [Fact]
    public void ImportTimerShowsMinutesSecondsOverTheMenuBar()
    {
        Load("Garage");
        MessageSystem m = MessageSystem.instance;
        Run("LevelSelect.showLevelSelect", "frames 20");
        // The message is re-initialised while the level select is open, and boughtTime is then set
        // 5 seconds ahead of now. The message stays hidden until the level select closes.
        m.InitMessageSystem();
        A.Cars[1].boughtTime = (int)DateTime.Now.TimeOfDay.TotalSeconds + 5;
        Engine.Step();
        Assert.False(m.Message.IsVisible);
        Run("LevelSelect.hideLevelSelect", "frames 20");
        Assert.True(m.Message.IsVisible);
        // Either 2:04 or 2:05 is accepted, because a second boundary may pass between setting
        // boughtTime and the frame.
        Assert.Matches(@"\]2:0[45]\[", m.Timer.Text);
        // Moving boughtTime back by 125 seconds, which is the 2:05 still shown, makes the next
        // frame show Completed.
        A.Cars[1].boughtTime -= 125;
        Engine.Step();
        Assert.True(m.Completed.IsVisible);
    }
}
