/*
 * Tests the localized texts, the saved progress and the game rules. The progress tests make
 * changes, restart with Play.Start on the same data folder, and check what comes back. Play.Start
 * resets every static field first, so any value asserted after it has to come from saved data. The
 * physics and level tests start from a returning player's garage, enter the level scene, move
 * objects by hand, run frames, and read positions, velocities and active flags.
 */
using System.Globalization;
using System.IO;

// The localized texts and the progress kept, then the rules and branches the game rests on.
public class RulesTests
{
    /// <summary>
    /// An expression-bodied property, so it is evaluated on each access and uses the GameProperties
    /// instance that Play.Start creates anew.
    /// </summary>
    static string UpdatesFile => Application.persistentDataPath + GameProperties.Instance.unlockedUpdatesLevelFileName;

    [Fact]
    public void Localization_SixLanguages_UnknownIdEmpty_SystemLanguageWhenNoneIsSaved()
    {
        // The culture is restored in a finally block so that a failed startup cannot leave later
        // tests running under French.
        CultureInfo culture = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
        try
        {
            Play.NewInstall();
            Play.Run(1.5f);
        }
        finally { CultureInfo.CurrentUICulture = culture; }
        // No language is saved in a new install, so the system culture decides. Index 2 is the
        // third entry, and maps[2] is "Carte".
        Assert.Equal("Carte", Play.Get<MenuUIController>().mapBtnText.text);
        Assert.Equal(2, Utils.languageIdx);

        string[] maps = { "Map", "Karte", "Carte", "Mapa", "Mapa", "Mappa" };
        for (int i = 0; i < 6; i++)
        {
            // The expected texts in maps follow the order of Utils.languages.
            LocalizationManager.i.init(Utils.languages[i]);
            Assert.Equal(maps[i], LocalizationManager.i.GetText(LString.MAP));
        }
        // The two-argument overload names its language directly. Here German is read while
        // Italian, from the last loop pass, is still the current language.
        Assert.Equal("Etappe", LocalizationManager.i.GetText("de", LString.STAGE));
        Assert.Equal(string.Empty, LocalizationManager.i.GetText("NO_SUCH_ID"));
        // An unknown language name gives the same text as index 0.
        LocalizationManager.i.init("Klingon");
        Assert.Equal("Map", LocalizationManager.i.GetText(LString.MAP));
    }

    [Fact]
    public void TextFile_HoldsEveryIdInEveryLanguage()
    {
        Play.NewInstall();
        Play.Run(0.1f);
        // Every public field of LString is read as a string id, and the ids of upgrades 1 to 8 are
        // added with their _DESC ids. An unknown id returns an empty string, so NotEmpty catches
        // any id that is missing from a language.
        string[] ids = typeof(LString).GetFields().Select(f => (string)f.GetValue(null))
            .Concat(Enumerable.Range(1, 8).SelectMany(i => new[] { "UPG_" + i, "UPG_" + i + "_DESC" })).ToArray();
        foreach (string language in new[] { "en", "de", "fr", "es", "pt", "it" })
            Assert.All(ids, id => Assert.NotEmpty(LocalizationManager.i.GetText(language, id)));
    }

    [Fact]
    public void ProgressKept_MoneyStageCarRecordsUpgradesAndSettingsSurviveARestart()
    {
        Play.Returning(300);
        GarageController garage = Play.Get<GarageController>();
        // Each press is followed by Run so that the window animation ends first; while an
        // animation plays, the menu refuses input.
        garage.UpdateWindowPressed(Play.Find<tk2dUIItem>("UpdateWindow7"));
        Play.Run(1);
        garage.BuyUpdate();
        Play.Run(1);
        Play.Get<MenuUIController>().TurnOnOffSounds();
        Play.Get<MenuUIController>().MoveLanguageRight();
        GameController game = Play.Get<GameController>();
        // FinishSection sets maxDistance back to 0, so the distance is set afterwards.
        game.FinishSection();
        game.maxDistance = 42;
        game.SaveResultScreenData();

        // Play.Start loads new scene objects, so the GameController is fetched again.
        Play.Start();
        Play.Run(1.5f);
        game = Play.Get<GameController>();
        // 300 - 226 = 74, the price of the upgrade bought through window 7. The assert on the
        // next-but-one line ties that window to the engine of car 0.
        Assert.Equal(226, MoneyController.playerMoney);
        Assert.Equal((1, 2, 0, 42f), (game.actualLevel, game.actualSection, game.actualCarIndex, game.maxDistance));
        Assert.Equal(1, GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.ENGINE_ID]);
        Assert.False(GameProperties.isSoundsEnabled);
        Assert.Equal("Karte", Play.Get<MenuUIController>().mapBtnText.text);
        Assert.Equal("Etappe 1-2", Play.Get<MenuUIController>().stageText.text);
    }

    [Fact]
    public void UpgradesFile_MissingIsWritten_BrokenIsRewritten_EachCarKeepsItsLevels_ClearResetsAll()
    {
        Play.NewInstall();
        Assert.True(File.Exists(UpdatesFile));
        int[][] levels = GameProperties.Instance.unlockedUpdatesLevel;
        // Car c gets level c + 1 on upgrade c only, so each car's row is different: car 0 is
        // [1,0,...], car 1 is [0,2,0,...], and so on.
        for (int car = 0; car < 4; car++) levels[car][car] = car + 1;
        GameProperties.Instance.SaveUnlockedUpdatesLevel(GameProperties.Instance.unlockedUpdatesLevelFileName);
        Play.Start();
        for (int car = 0; car < 4; car++)
            Assert.Equal(Enumerable.Range(0, 8).Select(i => i == car ? car + 1 : 0), GameProperties.Instance.unlockedUpdatesLevel[car]);

        // An unreadable file is replaced at startup by one that holds eight zeros for each car.
        File.WriteAllText(UpdatesFile, "{ not json");
        Play.Start();
        Assert.Contains("\"miniCooper\":[0,0,0,0,0,0,0,0]", File.ReadAllText(UpdatesFile));
        Assert.Equal(0, GameProperties.Instance.unlockedUpdatesLevel[0][0]);

        PlayerPrefs.SetInt("playerMoney", 999);
        GameProperties.Instance.unlockedUpdatesLevel[2][5] = 2;
        GameProperties.Instance.ClearUnlockedUpdatesLevel();
        Assert.False(PlayerPrefs.HasKey("playerMoney"));
        Assert.All(GameProperties.Instance.unlockedUpdatesLevel, car => Assert.All(car, level => Assert.Equal(0, level)));
        // A coarse check: the level 2 set just before the clear must not appear in the file.
        Assert.DoesNotContain("2", File.ReadAllText(UpdatesFile));
    }

    [Fact]
    public void Money_ZeroIsIgnored_NotEnoughBuysNothing_AndAddingIsSavedOnlyOnceAKeyExists()
    {
        Play.NewInstall();
        // With the key deleted, AddMoney changes only the static value until something writes the
        // key.
        PlayerPrefs.DeleteKey("playerMoney");
        MoneyController.playerMoney = 50;
        MoneyController.AddMoney(30);
        Assert.Equal(80, MoneyController.playerMoney);
        Assert.False(PlayerPrefs.HasKey("playerMoney"));
        MoneyController.AddMoney(0);
        MoneyController.BuySomething(0);
        Assert.False(PlayerPrefs.HasKey("playerMoney"));

        // A purchase of 81 with 80 in hand is refused, yet afterwards the saved value reads 80, so
        // the key exists from here on.
        MoneyController.BuySomething(81);
        Assert.Equal(80, MoneyController.playerMoney);
        Assert.Equal(80, PlayerPrefs.GetInt("playerMoney"));
        // The check includes the boundary: exactly 80 is enough for a price of 80.
        Assert.True(MoneyController.EnoughMoney(80));
        MoneyController.BuySomething(80);
        Assert.Equal(0, PlayerPrefs.GetInt("playerMoney"));
        MoneyController.AddMoney(5);
        Assert.Equal(5, PlayerPrefs.GetInt("playerMoney"));
        // GetPlayerMoney reloads the static value from PlayerPrefs, which confirms that 5 was
        // saved.
        MoneyController.GetPlayerMoney();
        Assert.Equal(5, MoneyController.playerMoney);
    }

    [Fact]
    public void FinishSection_NextSection_LevelUpAfterTheThird_GameFinishedHeldAt4_3_AndLoadAllReadsItBack()
    {
        Play.NewInstall();
        GameController game = Play.Get<GameController>();
        game.maxDistance = 12;
        game.FinishSection();
        // Going from 1-1 to 1-2 keeps the car and sets maxDistance back to 0.
        Assert.Equal((1, 2, 0, false, 0f), (game.actualLevel, game.actualSection, game.actualCarIndex, game.levelUp, game.maxDistance));
        Assert.True(game.showMap);
        game.actualSection = 3;
        game.FinishSection();
        // After section 3 the level goes up, the section returns to 1 and the car index becomes 1.
        Assert.Equal((2, 1, 1, true, false), (game.actualLevel, game.actualSection, game.actualCarIndex, game.levelUp, game.gameFinished));

        // At 4-3 on the last car, FinishSection leaves the values where they are and only sets
        // gameFinished.
        game.SetLevelCaR(4, 3, 3);
        game.FinishSection();
        Assert.Equal((4, 3, 3, true), (game.actualLevel, game.actualSection, game.actualCarIndex, game.gameFinished));

        game.actualLevel = 1;
        // The in-memory level is changed to 1 first, so the 4 that comes back must be read from
        // saved data.
        game.LoadAll();
        Assert.Equal((4, 3, 3), (game.actualLevel, game.actualSection, game.actualCarIndex));
    }

    [Theory]
    [InlineData("Adreno (TM) 306", DeviceGraphicsController.QualityMode.LOW)]
    [InlineData("Adreno (TM) 640", DeviceGraphicsController.QualityMode.HIGH)]
    [InlineData("Mali-T624", DeviceGraphicsController.QualityMode.LOW)]
    [InlineData("Mali-400 MP4", DeviceGraphicsController.QualityMode.HIGH)]
    [InlineData("Mali-G76", DeviceGraphicsController.QualityMode.HIGH)]
    [InlineData("PowerVR Rogue GE8320", DeviceGraphicsController.QualityMode.LOW)]
    [InlineData("NVIDIA Tegra X1", DeviceGraphicsController.QualityMode.LOW)]
    public void GpuTable_GivesTheQualityOfEachKindOfGpu(string gpu, DeviceGraphicsController.QualityMode quality)
    {
        // The GPU name reaches startup through the UNITY_GRAPHICS_DEVICE_NAME variable that
        // NewInstall sets. Adreno and Mali each appear with both results, so the choice depends on
        // the model and not only on the vendor.
        Play.NewInstall(gpu);
        Assert.Equal(quality, DeviceGraphicsController.quality);
        Assert.Equal(quality, Play.Get<GameController>().qualityMode);
    }

    [Fact]
    public void Utils_SectionAndLevelDistances_AndLanguageIndexes()
    {
        Assert.Equal(750.21f, Utils.GetSectionDistance(2, 3));
        Assert.Equal(348.53f, Utils.GetSectionDistance(1, 1));
        // The level distance is the sum of that level's three section distances, compared to 3
        // decimals.
        Assert.Equal(483.51f + 680.11f + 815.21f, Utils.GetLevelDistance(3), 3);
        Assert.Equal(5, Utils.GetLanguageIndex("Italian"));
        // An unknown language name falls back to index 0.
        Assert.Equal(0, Utils.GetLanguageIndex("Unknown"));
    }

    [Fact]
    public void Level_WithoutTurboOrWeapon_HidesTheirButtons_AndTheTurboTutorialShowsOnlyOnce()
    {
        // The default money is 50 and no upgrades are bought, so the level starts without turbo or
        // weapon.
        Play.Returning();
        Play.Level();
        LevelUIController ui = Play.Get<LevelUIController>();
        Assert.False(ui.ammunationCounter.activeSelf);
        Assert.False(ui.turboButton.activeSelf);
        Assert.False(ui.turboTutGO.activeSelf);

        GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.TURBO_ID] = 1;
        // The level scene is loaded directly, skipping the garage, with a turbo level now set for
        // car 0.
        UnityEngine.SceneManagement.SceneManager.LoadScene("lvl_1_1");
        Play.Run(0.1f);
        Assert.True(Play.Get<LevelUIController>().turboTutGO.activeSelf);
        // On a second load the tutorial stays hidden, so having seen it is remembered between
        // loads.
        UnityEngine.SceneManagement.SceneManager.LoadScene("lvl_1_1");
        Play.Run(0.1f);
        Assert.False(Play.Get<LevelUIController>().turboTutGO.activeSelf);
    }

    [Fact]
    public void Car_IsGroundedOnADestructibleBox_ButGetsNoGasInTheAir()
    {
        Play.Returning();
        CarControll car = Play.Level();
        // At y = 10 the car is in the air, and gas gives it no horizontal speed.
        car.transform.position = new Vector3(0, 10, 0);
        Play.Drive(0.5f);
        Assert.Equal(0f, car._rigidbody2D.velocity.x);

        // The box and the car fall together from rest, the box under the wheels.
        car._rigidbody2D.velocity = Vector2.zero;
        // The box is built one unit under the car. Both start from rest, so they fall together and
        // the wheels touch the box.
        DestructableBase box = Scenes.BuildBox("Floor", null, 0, car.transform.position.y - 1);
        Play.Run(0.5f);
        Assert.True(car._rigidbody2D.velocity.x > 3);
        Play.NoErrors();
    }

    [Fact]
    public void Gravity_BodiesFallBackAndRestOnTheGround_AndTheCarIsGroundedAgain()
    {
        Play.Returning();
        CarControll car = Play.Level();
        DestructableBase box = Scenes.BuildBox("Falling", null, -5, 4);
        car.transform.position = new Vector3(0, 3, 0);
        // The car starts at y = 3 and is still falling when gas is pressed.
        Play.Drive(0.3f);
        Assert.Equal(0f, car._rigidbody2D.velocity.x);

        // Drive presses gas once and never releases it, so gas is still held when the car lands.
        Play.Run(1.5f);
        Assert.Equal(-0.41f, box.transform.position.y, 3);
        Assert.Equal(Vector2.zero, box._rigidbody2D.velocity);
        Assert.Equal(0.09f, car.transform.position.y, 3);
        Assert.True(car._rigidbody2D.velocity.x > 3);
        Play.NoErrors();
    }

    [Fact]
    public void DestructibleBox_BreaksOnAHardLanding_SleepsOffScreenAndWakesOnScreen()
    {
        Play.Returning();
        CarControll car = Play.Level();
        DestructableBase box = Play.Find<DestructableBase>("Box1");
        Play.Run(0.1f);
        // Every move is followed by a run of frames so that the on-screen check can put the body
        // to sleep or wake it.
        box.transform.position = new Vector3(5, 0, 0);
        Play.Run(0.1f);
        box.transform.position = new Vector3(100, 0, 0);
        Play.Run(0.1f);
        Assert.True(box._rigidbody2D.IsSleeping());
        box.transform.position = new Vector3(5, 0, 0);
        Play.Run(0.1f);
        Assert.False(box._rigidbody2D.IsSleeping());

        box.transform.position = new Vector3(5, 2, 0);
        // A fall at 20 units per second over a short drop counts as a hard landing: the mesh is
        // hidden and the fragments are shown.
        box._rigidbody2D.velocity = new Vector2(0, -20);
        Play.Run(0.2f);
        Assert.False(box._meshRenderer.enabled);
        Assert.True(box.fragments[0].activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void Checkpoint_AndObstaclePooller_IgnoreWhatIsNotTheCar()
    {
        Play.Returning();
        Play.Level();
        Zombie zombie = Play.Find<Zombie>("Zombie1");
        // The zombie is moved into each trigger in turn. The asserts read what would change if
        // either trigger reacted to it.
        zombie.transform.position = Play.Get<Checkpoint>().transform.position;
        Play.Run(0.1f);
        zombie.transform.position = Play.Get<ObstaclePooller>().transform.position;
        Play.Run(0.1f);
        Assert.False(Play.Get<LevelUIController>().controlsBlocked);
        Assert.True(Play.Get<ObstaclePooller>().boxCollider.enabled);
    }

    [Fact]
    public void MenuButtons_AreRefusedWhileAnAnimationBlocksTheUi()
    {
        Play.Returning();
        MenuUIController menu = Play.Get<MenuUIController>();
        // ShowSettings starts an animation, so every later button in the same frame is refused.
        // Only the settings screen opens, and the language stays at 0.
        menu.ShowSettings();
        menu.ShowInstructions();
        menu.ShowQuitWindow();
        menu.MoveLanguageRight();
        Play.Get<GarageController>().UpdateWindowPressed(Play.Find<tk2dUIItem>("UpdateWindow1"));
        Play.Run(1);
        Assert.True(menu.settingsScreen.activeSelf);
        Assert.False(menu.instructionScreen.activeSelf);
        Assert.False(menu.quitWindow.activeSelf);
        Assert.Equal(0, Utils.languageIdx);
        Assert.False(menu.updateInfoWindow.activeSelf);
    }
}
