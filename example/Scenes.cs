// The game's three scenes ("Loading", "Garage", "World"), built in code with the components of src/
// and their scene data, as the Unity editor's scene files would hold them.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The three names registered here must match the strings passed to Engine.LoadScene and
/// Application.LoadLevelAsync elsewhere ("Loading", "Garage", "World"), since a scene is only
/// reachable by the name it was registered under.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene("Loading", BuildLoading);
        Engine.RegisterScene("Garage", BuildGarage);
        Engine.RegisterScene("World", BuildWorld);
    }

    /// <summary>
    /// Creates a named object under the given parent, or at the root when parent is null, and
    /// places it at x, y, z; every coordinate defaults to zero.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    /// <summary>
    /// Each control gets its own GameObject from Obj, parented to the parent control's transform.
    /// Passing visible as false builds it hidden, so only a later IsVisible change or a Garage fade
    /// shows it.
    /// </summary>
    static T Ctl<T>(string name, dfControl parent = null, bool visible = true) where T : dfControl, new()
    {
        T control = Obj(name, parent == null ? null : parent.transform).AddComponent<T>();
        control.IsVisible = visible;
        return control;
    }

    static dfLabel Label(string name, dfControl parent, string text = "")
    {
        dfLabel label = Ctl<dfLabel>(name, parent);
        label.Text = text;
        return label;
    }

    /// <summary>
    /// Only buttons can start hidden through this helper; labels built by Label always start
    /// visible and are hidden afterwards where needed.
    /// </summary>
    static dfButton Button(string name, dfControl parent, string text, bool visible = true)
    {
        dfButton button = Ctl<dfButton>(name, parent, visible);
        button.Text = text;
        return button;
    }

    /// <summary>
    /// Returns the dfFollowObject added beside the button, not the button itself, because
    /// CustomizeMenu's button fields take the follower component.
    /// </summary>
    static dfFollowObject Follow(string name, dfControl parent, string text)
    {
        return Button(name, parent, text).gameObject.AddComponent<dfFollowObject>();
    }

    /// <summary>
    /// These are the scene's starting values for a fresh player. Account's Awake then loads any
    /// saved values over them. With garage true, each car also gets a garage model.
    /// </summary>
    static Account BuildAccount(TopBar topBar, bool garage)
    {
        Account account = Obj("Account").AddComponent<Account>();
        // Fuel counts toward a full tank of 10, so starting with 5 makes GetFuelPrice return (10 -
        // 5) * 100 = 500.
        account.Fuel = 5;
        account.Money = 2500;
        account.Diamonds = 10;
        account.Experience = 40;
        account.baseReward = 500;
        account.RewardPerLevel = 100;
        account.topBar = topBar;
        account.publicationCodes = new Account.PublicationCodes { houseAd = "garage-banner", fullscreenHouseAd = "garage-fullscreen", PackageName = "com.example.policechase" };
        // LevelSelect builds one gang button and one smack-talk window per entry, in this order.
        foreach (string gang in new[] { "Street Kings", "Red Dragons", "Night Wolves", "Iron Fists", "Black Vipers", "Ghost Riders", "The Cartel" })
            account.Career.Add(new Account.Gang { Name = gang });
        // One-time purchases are saved by their position in this list (keys "OneTimePurchase0",
        // "OneTimePurchase1", ...), so the order has to stay the same.
        account.OneTimePurchases.Add(new Account.OneTimePurchase { Name = "Nitro Boost", Cost = 500 });
        account.OneTimePurchases.Add(new Account.OneTimePurchase { Name = "Armor Plating", Cost = 750 });
        account.OneTimePurchases.Add(new Account.OneTimePurchase { Name = "Double Reward", Cost = 1000 });
        // boughtTime is seconds since midnight and boughtDay is the day of the year; a purchase at
        // 14:30:00 gives boughtTime 52200.
        DateTime now = DateTime.Now;
        // Cars are also saved by index (keys such as "Car1inImport"), so this list's order decides
        // which saved values each car receives.
        account.Cars.Add(new Account.Car { Name = "Patrol Cruiser", Price = 5000 });
        // Bought just now: its two-minute import runs while the garage is open.
        account.Cars.Add(new Account.Car { Name = "Interceptor", Price = 15000, ImportTime = 120, inImport = true, boughtTime = (int)now.TimeOfDay.TotalSeconds, boughtDay = now.DayOfYear });
        account.Cars.Add(new Account.Car { Name = "Pursuit GT", Price = 40000 });
        // Garage.ShowCar calls SetActive on every car's GarageModel, so the garage scene needs a
        // model for each car. The other scenes leave GarageModel null.
        if (garage)
            foreach (Account.Car car in account.Cars) car.GarageModel = CarModel(car.Name);
        return account;
    }

    /// <summary>
    /// Each car model carries a CustomizableCar whose part lists are filled by Part; every wheel is
    /// a separate part in the same list.
    /// </summary>
    static GameObject CarModel(string name)
    {
        GameObject model = Obj(name);
        CustomizableCar car = model.AddComponent<CustomizableCar>();
        // Wheels, spoiler and neon get three variations each, so customize indices 0 to 2 pick one
        // of them. Engine, intake, brake, nitro and body get a single variation.
        car.Wheels.Add(Part("WheelFL", model, 3, -1, 0.4f, 1.4f));
        car.Wheels.Add(Part("WheelFR", model, 3, 1, 0.4f, 1.4f));
        car.Wheels.Add(Part("WheelRL", model, 3, -1, 0.4f, -1.4f));
        car.Wheels.Add(Part("WheelRR", model, 3, 1, 0.4f, -1.4f));
        car.Spoilers.Add(Part("Spoiler", model, 3, 0, 1.2f, -2.1f));
        car.Neon.Add(Part("Neon", model, 3, 0, 0.1f, 0));
        car.Engine.Add(Part("Engine", model, 1, 0, 0.9f, 1.6f));
        car.Intake.Add(Part("Intake", model, 1, 0, 1.2f, 0.8f));
        car.Brake.Add(Part("Brake", model, 1, 1, 0.4f, 1.4f));
        car.Nitro.Add(Part("Nitro", model, 1, 0, 0.5f, -2.2f));
        car.Body.Add(Part("Body", model, 1, 0, 1, 0));
        car.currentNeon = car.Neon[0];
        return model;
    }

    /// <summary>
    /// Builds the part's object under the model at x, y, z, a camera spot above and outward from
    /// it, and the requested number of variation objects at the same spot.
    /// </summary>
    static CustomizableCar.CarPart Part(string name, GameObject model, int variations, float x, float y, float z)
    {
        GameObject item = Obj(name, model.transform, x, y, z);
        // The camera spot doubles the part's x and z and sits 1.5 higher. For WheelFL at (-1, 0.4,
        // 1.4) it lands at (-2, 1.9, 2.8).
        CustomizableCar.CarPart part = new CustomizableCar.CarPart { Item = item, CamPosition = Obj(name + "Cam", item.transform, x * 2, y + 1.5f, z * 2).transform };
        // Yaw is chosen so the camera faces back toward the car. A part on the left (x < 0) gets
        // 90; one on the right gets 270. A centred part gets 180 when it is in front (z > 0) and 0
        // otherwise. For example, Engine at z 1.6 gets 180 and Spoiler at z -2.1 gets 0.
        part.CamPosition.eulerAngles = new Vector3(25, x > 0 ? 270 : x < 0 ? 90 : z > 0 ? 180 : 0, 0);
        for (int i = 0; i < variations; i++)
        {
            part.Variations.Add(Obj(name + "Variation" + i, item.transform, x, y, z));
            // Only variation 0 starts active, so a model shows its first wheel, spoiler and neon
            // until SetCar applies the saved choice.
            part.Variations[i].SetActive(i == 0);
        }
        return part;
    }

    /// <summary>
    /// Only the race scene passes race as true. That adds the RaceEarnings label that fills
    /// currentRaceDoekoez.
    /// </summary>
    static TopBar BuildTopBar(bool race)
    {
        dfSprite panel = Ctl<dfSprite>("TopBar");
        TopBar bar = panel.gameObject.AddComponent<TopBar>();
        bar.FuelBar = Label("Fuel", panel);
        bar.LevelText = Label("LevelText", panel);
        bar.Level = Ctl<dfProgressBar>("LevelProgress", panel);
        bar.Credits = Label("Credits", panel);
        bar.Diamonds = Label("Diamonds", panel);
        if (race) bar.currentRaceDoekoez = Label("RaceEarnings", panel);
        return bar;
    }

    /// <summary>Progress is saved by position in this list, so every scene has the same list.</summary>
    static TutorialManager BuildTutorialManager(string windows, dfSprite container, bool garage)
    {
        TutorialManager manager = Obj("TutorialManager").AddComponent<TutorialManager>();
        if (garage) manager.GarageTutorialContainer = container;
        else manager.GameTutorialContainer = container;
        // The windows string has the form "Field:Text|Field:Text". Split with a limit of 2 keeps
        // any further colons inside the text. Each field name must be a public field of
        // TutorialManager, because GetField returns null for any other name.
        foreach (string window in windows.Split('|'))
        {
            string[] nameText = window.Split(':', 2);
            // Every window starts hidden. T_TextA is always placed at the root rather than in the
            // container; in the Loading scene the container is null anyway.
            dfSprite sprite = Ctl<dfSprite>(nameText[0], nameText[0] == "T_TextA" ? null : container, false);
            // The window's TutorialText points at a child "Text" label that holds the window's
            // message.
            sprite.gameObject.AddComponent<TutorialText>().TextToShow = Label("Text", sprite, nameText[1]);
            typeof(TutorialManager).GetField(nameText[0]).SetValue(manager, sprite);
        }
        // Each entry has the form "Name|Trigger>Target|...". For example,
        // "TutorialC|startGarage>ExplainCarDealer" yields one event that fires ExplainCarDealer
        // when "startGarage" is checked. Triggers match the names passed to CheckTutorial: Garage
        // sends "startGarage" and GameManager sends "CheckTutorial".
        string[] tutorials =
        {
            "TutorialA|CheckTutorial>ShowTutorialTextA",
            "TutorialA1|CheckTutorial>ExplainControls|Install>ShowTutorialTextB|RaceFinished>PrisonerRewardScreen",
            "TutorialC|startGarage>ExplainCarDealer",
            "TutorialD|startGarage>ExplainUpgrades|startGarage>GangIntroduction|CheckTutorial>ExplainGangRaces|RaceFinished>GangRewardScreen|CheckTutorial>SetDifficultEnemies|RaceFinished>DifficultRaceEndScreen",
            "TutorialE|startGarage>ExplainLadderProgression",
        };
        foreach (string line in tutorials)
        {
            string[] parts = line.Split('|');
            TutorialManager.Tutorial tutorial = new TutorialManager.Tutorial { Name = parts[0] };
            for (int i = 1; i < parts.Length; i++)
                tutorial.Events.Add(new TutorialManager.Tutorial.Event { TriggerMethod = parts[i].Split('>')[0], TargetMethod = parts[i].Split('>')[1] });
            manager.Tutorials.Add(tutorial);
        }
        return manager;
    }

    /// <summary>
    /// This is the first window in every scene's list, so all three scenes share T_TextA.
    /// </summary>
    const string TextA = "T_TextA:Welcome to the force, rookie. A criminal is on the run. Catch him!";

    /// <summary>
    /// Each of the 16 packs gets a PackItem in the UnibillManager and a shop sprite. The sprite's
    /// UnibillPack index ties it to PurchasableItems[i].
    /// </summary>
    static void BuildShop(dfControl shop)
    {
        UnibillManager unibill = Obj("UnibillManager").AddComponent<UnibillManager>();
        int[] amounts = { 1000, 2500, 6000, 15000, 40000, 100000, 10, 25, 60, 150, 400, 1000, 2500, 50000, 120000, 5000 };
        float[] prices = { 0.99f, 1.99f, 4.99f, 9.99f, 19.99f, 49.99f, 0.99f, 1.99f, 4.99f, 9.99f, 19.99f, 49.99f, 99.99f, 14.99f, 29.99f, 24.99f };
        for (int i = 0; i < amounts.Length; i++)
        {
            // Positions 6 to 12 and 15 are diamond packs; all others are money packs. For example,
            // i = 6 sells 10 diamonds for 0.99, i = 13 sells 50000 money for 14.99, and i = 15
            // sells 5000 diamonds for 24.99. Pack names count from 1, so i = 0 gives "21_p1".
            bool diamonds = i >= 6 && i <= 12 || i == 15;
            unibill.PurchasableItems.Add(new UnibillManager.PackItem { Name = "21_p" + (i + 1), packType = diamonds ? UnibillManager.PackType.Diamonds : UnibillManager.PackType.Money, Amount = amounts[i], Price = prices[i] });
            dfSprite pack = Ctl<dfSprite>("Pack" + (i + 1), shop);
            pack.gameObject.AddComponent<UnibillPack>().index = i;
            Label("Reward", pack);
            Label("Price", pack);
        }
    }

    /// <summary>
    /// The Loading scene has no top bar, so its Account's topBar stays null, and it builds no car
    /// models.
    /// </summary>
    static void BuildLoading()
    {
        BuildAccount(null, false);
        BuildTutorialManager(TextA, null, true);
        LoadGarage loadGarage = Obj("LoadGarage").AddComponent<LoadGarage>();
        loadGarage.Play = Button("Play", null, "PLAY");
        // The spinner starts hidden.
        loadGarage.Loading = Ctl<dfSprite>("LoadingSpinner", null, false);
        loadGarage.Loading.gameObject.AddComponent<LoadingRotate>();
        loadGarage.Button = Obj("ButtonSound").AddComponent<AudioSource>();
    }

    /// <summary>
    /// The top bar is built before the Account so that account.topBar can refer to it.
    /// </summary>
    static void BuildGarage()
    {
        TopBar topBar = BuildTopBar(false);
        Account account = BuildAccount(topBar, true);
        Garage garage = Obj("Garage").AddComponent<Garage>();
        garage.buySound = Obj("BuySound").AddComponent<AudioSource>();
        // GarageUI and MenuBar are the same sprite.
        garage.GarageUI = garage.MenuBar = Ctl<dfSprite>("GarageUI");
        BuildShop(Ctl<dfSprite>("Shop", garage.GarageUI));
        // The pivot is pitched 30 degrees on x. The main camera is later added as its child at (0,
        // 3, -4.5), so orbiting the pivot moves the camera around the car.
        GameObject pivot = Obj("CameraPivot");
        pivot.transform.eulerAngles = new Vector3(30, 0, 0);
        pivot.AddComponent<TouchCameraOrbit>();

        LevelSelect levelSelect = garage.levelSelect = Obj("LevelSelect").AddComponent<LevelSelect>();
        dfSprite ui = levelSelect.LevelSelectUI = Ctl<dfSprite>("LevelSelectUI");
        levelSelect.ModeDescription = Ctl<dfSprite>("ModeDescription", ui);
        levelSelect.ModeName = Label("ModeName", levelSelect.ModeDescription);
        levelSelect.ModeExplanation = Label("ModeExplanation", levelSelect.ModeDescription);
        levelSelect.ModeStats = Ctl<dfSprite>("ModeStats", ui);
        levelSelect.ModeRank = Label("ModeRank", levelSelect.ModeStats);
        levelSelect.ModeProgression = Ctl<dfProgressBar>("ModeProgression", levelSelect.ModeStats);
        levelSelect.ModeReward = Label("ModeReward", levelSelect.ModeStats);
        levelSelect.ModeCost = Label("ModeCost", levelSelect.ModeStats, "1 Fuel");
        for (int i = 0; i < 5; i++) levelSelect.Stars.Add(Ctl<dfProgressBar>("Star" + (i + 1), levelSelect.ModeStats));
        levelSelect.CareerGlow = Ctl<dfSprite>("CareerGlow", ui);
        levelSelect.TimedRaceGlow = Ctl<dfSprite>("TimedRaceGlow", ui);
        levelSelect.MarkedManGlow = Ctl<dfSprite>("MarkedManGlow", ui);
        // The container is made before the gang loop, so the smack-talk windows and the tutorial
        // windows added later share it.
        dfSprite container = Ctl<dfSprite>("GarageTutorialContainer");
        foreach (Account.Gang gang in account.Career)
        {
            // Each gang button has a "Beaten" child sprite. Its hidden smack-talk window is stored
            // at the same index as the button.
            dfButton button = Button(gang.Name, ui, gang.Name);
            Ctl<dfSprite>("Beaten", button);
            levelSelect.CareerGangs.Add(button);
            dfSprite smackTalk = Ctl<dfSprite>("SmackTalk " + gang.Name, container, false);
            Label("Text", smackTalk, "You think you can take down " + gang.Name + "? Come and try, cop.");
            levelSelect.BossSmackTalk.Add(smackTalk);
        }
        dfSprite purchases = levelSelect.OneTimePurchaseScreen = Ctl<dfSprite>("OneTimePurchaseScreen");
        // Builds four item buttons, each with a Buy button that holds a Price label, and a Reward
        // label.
        for (int i = 0; i < 4; i++)
        {
            dfButton item = Button("Item" + (i + 1), purchases, "");
            Label("Price", Button("Buy", item, "BUY"));
            Label("Reward", item);
            levelSelect.OneTimePurchaseItems.Add(item);
        }

        BuildTutorialManager(TextA + "|T_ItemCustomization:Spend your bonus on new wheels. Pick a wheel and install it."
            + "|T_TextB:Nice ride! Next job: escort a prisoner to the station.|T_ExplainCarDealer:The car dealer sells faster cars. Buy the Patrol Cruiser."
            + "|T_GangIntroduction:The gangs rule this city.|T_GangIntroductionPart2:Beat their racers, then their boss."
            + "|T_ExplainUpgrades:Upgrades make your car faster. Tap a part to see its upgrades.|T_GangRace:Time for your first gang race."
            + "|T_ExplainLadderProgression:Every gang has four races.|T_ExplainLadderProgressionPart2:The fourth is against the boss.", container, true);

        // The loading screen starts hidden, with labels for the mode and its description.
        dfSprite loading = Ctl<dfSprite>("LoadingScreen", null, false);
        garage.LoadingScreen = loading;
        garage.LoadingScreenModeDescription = Label("LoadingMode", loading);
        garage.LoadingScreenDescription = Label("LoadingDescription", loading);

        CustomizeMenu menu = garage.customizeMenu = Obj("CustomizeMenu").AddComponent<CustomizeMenu>();
        // The customize and upgrade menus, the upgrade window and the car dealer all start hidden.
        // Garage fades them in from GarageUI.
        dfSprite customize = Ctl<dfSprite>("CustomizeUI", null, false);
        garage.CustomizeUI = customize;
        menu.WheelButton = Follow("WheelButton", customize, "WHEELS");
        menu.SpoilerButton = Follow("SpoilerButton", customize, "SPOILER");
        menu.NeonButton = Follow("NeonButton", customize, "NEON");
        menu.WheelArrows = Follow("WheelArrows", customize, "< >");
        menu.SpoilerArrows = Follow("SpoilerArrows", customize, "< >");
        menu.NeonArrows = Follow("NeonArrows", customize, "< >");
        menu.installButton = Button("InstallButton", customize, "INSTALL", false);
        dfSprite upgrade = Ctl<dfSprite>("UpgradeUI", null, false);
        garage.UpgradeUI = upgrade;
        menu.EngineButton = Follow("EngineButton", upgrade, "ENGINE");
        menu.IntakeButton = Follow("IntakeButton", upgrade, "INTAKE");
        menu.BrakeButton = Follow("BrakeButton", upgrade, "BRAKES");
        menu.NitroButton = Follow("NitroButton", upgrade, "NITRO");
        menu.BodyButton = Follow("BodyButton", upgrade, "BODY");
        menu.thisCamera = Obj("MainCamera", pivot.transform, 0, 3, -4.5f).transform;
        garage.UpgradeWindow = Ctl<dfSprite>("UpgradeWindow", null, false);
        garage.UpgradeTitle = Label("UpgradeTitle", garage.UpgradeWindow);
        garage.CarDealerUI = Ctl<dfSprite>("CarDealerUI", null, false);
        garage.CarDealerName = Label("CarName", garage.CarDealerUI);
        garage.CarDealerPrice = Label("CarPrice", garage.CarDealerUI);
        garage.GoToShop = Label("GoToShop", null, "Not enough money. Visit the shop?");
        garage.FuelShop = Label("FuelShop", null, "Out of fuel. Refuel?");
        // Both dialogs start hidden. Garage's OpenGoToShop and OpenGoToShopForFuel fade them in
        // from opacity 0.
        garage.GoToShop.IsVisible = garage.FuelShop.IsVisible = false;

        MessageSystem messages = garage.messageSystem = Obj("MessageSystem").AddComponent<MessageSystem>();
        // The import message is a button inside GarageUI, with labels for the car name, the timer
        // and the completion text.
        messages.Message = Button("ImportMessage", garage.GarageUI, "");
        messages.Name = Label("ImportName", messages.Message);
        messages.Timer = Label("ImportTimer", messages.Message);
        messages.Completed = Label("ImportCompleted", messages.Message, "Import completed!");

        Ctl<dfWebSprite>("HouseAd").gameObject.AddComponent<HouseAdDaikon>();
        // The fullscreen ad sprite starts hidden. The banner web sprite is visible from the start.
        Obj("FullscreenHouseAd").AddComponent<FullscreenHouseAdDaikon>().thisSprite = Ctl<dfWebSprite>("FullscreenAd", null, false);
    }

    /// <summary>
    /// The race scene's Account has the top bar but no car models.
    /// </summary>
    static void BuildWorld()
    {
        TopBar topBar = BuildTopBar(true);
        BuildAccount(topBar, false);
        InterfaceManager ui = Obj("InterfaceManager").AddComponent<InterfaceManager>();
        ui.topBar = topBar;
        ui.TrackProgress = Ctl<dfProgressBar>("TrackProgress");
        // The shop starts hidden and gets the same 16 packs as the garage shop.
        ui.Shop = Ctl<dfSprite>("Shop", null, false);
        ui.GoToShop = Label("GoToShop", null, "Not enough money. Visit the shop?");
        ui.GoToShop.IsVisible = false;
        BuildShop(ui.Shop);

        GameManager game = Obj("GameManager").AddComponent<GameManager>();
        game.audioListener = Obj("Camera").AddComponent<AudioListener>();
        BuildTutorialManager(TextA + "|T_ExplainControls:Tilt to steer. Tap the right side to boost.|T_ExplainCatchTheCriminal:Ram the criminal's car to take him down."
            + "|T_CriminalRewardScreen:Criminal caught! Here is your reward.|T_PrisonerTransportRewardScreen:The prisoner is safe behind bars."
            + "|T_ExplainGangRaces:Finish first to beat the gang.|T_GangRewardScreen:You won the race!|T_GangRewardScreenPart2:The gang wants a rematch."
            + "|T_DifficultRaceEndScreen:They were too fast. Upgrade your car!|T_GangReward:The gang is beaten.", Ctl<dfSprite>("GameTutorialContainer"), false);

        RaceManager raceManager = Obj("RaceManager").AddComponent<RaceManager>();
        // Three AI racers share a torque of 300, with max speeds of 100, 110 and 120.
        for (int i = 0; i < 3; i++) raceManager.raceAIs.Add(new RaceManager.RaceAI { maxspeed = 100 + 10 * i, engineTorque = 300 });
        Obj("PrefabPoolManager").AddComponent<PrefabPoolManager>();

        Race race = game.race = Obj("Race").AddComponent<Race>();
        // Builds eight blocks spaced 100 apart along z (0 to 700), each holding two NPCs. A
        // block's index equals its position in Blocks, which is what Program's "block N" command
        // relies on.
        for (int i = 0; i < 8; i++)
        {
            GameObject block = Obj("Block" + i, null, 0, 0, 100 * i);
            BlockObject blockObject = block.AddComponent<BlockObject>();
            blockObject.thisBlock = new Race.Block { index = i };
            for (int n = 0; n < 2; n++) blockObject.thisBlock.NPCs.Add(Obj("NPC" + i + "." + n, block.transform).AddComponent<NPC>());
            race.Blocks.Add(blockObject);
        }
        // The last block, index 7, is the finish.
        race.finishBlockIndex = 7;
    }
}
