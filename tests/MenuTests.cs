/*
 * Drives the menu scene from program start. Tests prepare prefs and saved upgrades with
 * Play.NewInstall or Play.Returning, then call MenuUIController, GarageController and
 * MapController methods as button presses would. Play.Run advances time before assertions on
 * visible objects, texts, money and saved prefs. The tests cover the intro, the tutorial gates,
 * garage prices and purchases, the map and stage picking, settings, quitting, rewarded ads and
 * loading a level.
 */
using System;
using System.IO;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

// The menu, as a player uses it from the program's start.
public class MenuTests
{
    /// <summary>
    /// Expression-bodied, so every use runs Play.Get again.
    /// </summary>
    static MenuUIController Menu => Play.Get<MenuUIController>();
    static GarageController Garage => Play.Get<GarageController>();
    static GameController Game => Play.Get<GameController>();

    /// <summary>
    /// Hands the tk2dUIItem named UpdateWindowN to UpdateWindowPressed, then lets one second pass
    /// before any check. Window N shows saved slot N − 1, so window 5 raises the fifth slot, the
    /// fuel level.
    /// </summary>
    static void PressWindow(int number)
    {
        Garage.UpdateWindowPressed(Play.Find<tk2dUIItem>("UpdateWindow" + number));
        Play.Run(1);
    }

    [Fact]
    public void FirstStart_TypesTheIntro_SkipShowsItWhole_AndItLeadsToTheMapWithTutorialArrows()
    {
        // After 1.5 seconds the intro is only partly typed: at least one character, at most one
        // short of the full text, and a prefix of it.
        Play.NewInstall();
        Play.Run(1.5f);
        string intro = LocalizationManager.i.GetText(LString.INTRO);
        Assert.True(Menu.introGO.activeSelf);
        Assert.InRange(Menu.introText.text.Length, 1, intro.Length - 1);
        Assert.StartsWith(Menu.introText.text, intro);

        // SkipIntro fills in the whole text at once.
        Menu.SkipIntro();
        Assert.Equal(intro, Menu.introText.text);
        Menu.FadeFromIntroToMap();
        Play.Run(2);
        // The showIntro key is now saved, and a later start with showIntro false goes straight to
        // the map.
        Assert.True(PlayerPrefs.HasKey("showIntro"));
        Assert.False(Menu.introGO.activeSelf);
        Assert.True(Menu.map.activeInHierarchy);
        Assert.True(Menu.mapController.leftTutorialArrow.activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void LaterStart_ShowsSavedLanguageMoneyAndMusicSetting_OnTheMapBeforeTutorialStep1()
    {
        // These prefs are set before Play.Start: language index 1, which gives German texts such
        // as "Etappe 1-1", money 120, and music off.
        Play.NewInstall();
        PlayerPrefsX.SetBool("showIntro", false);
        PlayerPrefs.SetInt("languageIdx", 1);
        PlayerPrefs.SetInt("playerMoney", 120);
        GameProperties.TurnOnMusic(false);
        Play.Start();
        Play.Run(1.5f);

        Assert.Equal("Etappe 1-1", Menu.stageText.text);
        Assert.Equal("120 $", Menu.playerMoneyText.text);
        Assert.False(Menu.menuMusicController.musicSource.isPlaying);
        Assert.True(Menu.disabledMusicGO.activeSelf);
        Assert.False(Menu.introGO.activeSelf);
        Assert.True(Menu.map.activeInHierarchy);
        Assert.Equal(0f, Menu.fadeSprite.color.a);
        Play.NoErrors();
    }

    [Fact]
    public void Tutorial_MapThenFuelThenPlay_RefusingWhatComesLater()
    {
        Play.NewInstall();
        PlayerPrefsX.SetBool("showIntro", false);
        PlayerPrefs.SetInt("playerMoney", 120);
        Play.Start();
        Play.Run(1.5f);

        // Hiding the map completes tutorial step 1 and points the arrow at fuel.
        Menu.HideMap();
        Play.Run(1);
        Assert.True(PlayerPrefs.HasKey("tutorialStep1"));
        Assert.True(Menu.fuelTutorialLeftArrow.activeSelf);
        Assert.False(Menu.map.activeSelf);

        // Before the fuel purchase, showing the map and playing are both refused, and window 1
        // does not open.
        Menu.ShowMap();
        Menu.LoadGame();
        PressWindow(1);
        Play.Run(0.5f);
        Assert.False(Menu.map.activeSelf);
        Assert.Equal("Menu", Engine.sceneName);
        Assert.False(Menu.updateInfoWindow.activeSelf);

        PressWindow(5);
        Assert.True(Menu.updateInfoWindow.activeSelf);
        Assert.True(Menu.buyBtnTutorialLeftArrow.activeSelf);
        // Buying fuel with 120 leaves 70, so level-0 fuel costs 50 here. The purchase completes
        // step 2 and points the arrow at Play.
        Garage.BuyUpdate();
        Play.Run(1);
        Assert.True(PlayerPrefs.HasKey("tutorialStep2"));
        Assert.True(Menu.playBtnTutorialLeftArrow.activeSelf);
        Assert.Equal(1, GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.FUEL_ID]);
        Assert.Equal(70, MoneyController.playerMoney);

        // The map is still refused after step 2. Play now saves step 3 and loads lvl_1_1.
        Menu.ShowMap();
        Play.Run(1);
        Assert.False(Menu.map.activeSelf);
        Menu.LoadGame();
        Play.Run(0.1f);
        Assert.True(PlayerPrefs.HasKey("tutorialStep3"));
        Assert.Equal("lvl_1_1", Engine.sceneName);
        Play.NoErrors();
    }

    [Fact]
    public void Garage_ShowsPricesBarsMaxBoughtPartsAndCarHeight()
    {
        // Money 120, turbo at level 1 and wheels at level 3 are saved before Play.Start, so the
        // garage builds from them.
        Play.Returning(120);
        int[] levels = GameProperties.Instance.unlockedUpdatesLevel[0];
        levels[GameProperties.WHEEL_ID] = 3;
        levels[GameProperties.TURBO_ID] = 1;
        GameProperties.Instance.SaveUnlockedUpdatesLevel(GameProperties.Instance.unlockedUpdatesLevelFileName);
        Play.Start();
        Play.Run(1);

        // Window 2 shows MAX with wheels at level 3.
        Assert.Equal("MAX", Play.Find("UpdateWindow2").GetComponentsInChildren<TextMeshPro>()[0].text);
        TextMeshPro turboPrice = Play.Find("UpdateWindow1").GetComponentsInChildren<TextMeshPro>()[0];
        // A price of 75 is within 120, so it shows the can-buy colour. A price of 137 is above 120
        // and shows the can't-buy colour.
        Assert.Equal("75 $", turboPrice.text);
        Assert.Equal(Garage.canBuyUpgradeColor, turboPrice.color);
        TextMeshPro armorPrice = Play.Find("UpdateWindow3").GetComponentsInChildren<TextMeshPro>()[0];
        Assert.Equal("137 $", armorPrice.text);
        Assert.Equal(Garage.cantBuyUpgradeColor, armorPrice.color);

        // Skips the first sprite, then expects 8 bars: 1 on for turbo level 1 and 7 off.
        string[] turboBars = Play.Find("UpdateWindow1").GetComponentsInChildren<tk2dSprite>().Skip(1).Select(s => s.spriteName).ToArray();
        Assert.Equal(new[] { "progreson" }.Concat(Enumerable.Repeat("progresoff", 7)), turboBars);

        // Child 3 of the car graphics is active for the bought turbo and child 4 is inactive.
        // Wheel level 3 shows sprite tire4, and the body sits at local y 0.15.
        Transform graphics = Play.Find("GarageCar1").transform.GetChild(0);
        Assert.True(graphics.GetChild(3).gameObject.activeSelf);
        Assert.False(graphics.GetChild(4).gameObject.activeSelf);
        Assert.Equal("tire4", Play.Find("GarageCar1").transform.GetChild(1).GetComponent<tk2dSprite>().spriteName);
        Assert.Equal(0.15f, graphics.localPosition.y, 3);
        Play.NoErrors();
    }

    [Fact]
    public void UpgradeWindow_OpensWithItsTexts_SwitchesToAnother_AndClosesOnTheSameOrClose()
    {
        Play.Returning(500);
        // With 500 money, the turbo window shows 112 $ and the ctabutton sprite, and previews the
        // turbo part at alpha 0.5.
        PressWindow(1);
        Assert.True(Menu.updateInfoWindow.activeSelf);
        Assert.Equal("Turbo", Menu.updateWindowHeaderText.text);
        Assert.Equal("112 $", Garage.infoWindowPrice.text);
        Assert.Equal("ctabutton", Garage.buyButtonSprite.spriteName);
        Transform turbo = Play.Find("GarageCar1").transform.GetChild(0).GetChild(3);
        Assert.True(turbo.gameObject.activeSelf);
        Assert.Equal(0.5f, turbo.GetComponent<tk2dSprite>().color.a);

        // Another window switches the header and hides the preview. Pressing the same window again
        // closes it.
        PressWindow(6);
        Assert.Equal("Weight", Menu.updateWindowHeaderText.text);
        Assert.False(turbo.gameObject.activeSelf);
        PressWindow(6);
        Assert.False(Menu.updateInfoWindow.activeSelf);

        PressWindow(8);
        Assert.Equal("Transmission", Menu.updateWindowHeaderText.text);
        Garage.CloseUpdateWindow();
        Play.Run(1);
        Assert.False(Menu.updateInfoWindow.activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void BuyUpgrade_SpendsMoneyRaisesAndSavesTheLevel_OnlyWithEnoughMoney()
    {
        // The first fuel purchase leaves 60 − 50 = 10. The level goes into the fifth slot of
        // unlockedUpdates.data, the first bar turns on, and the next price is 98 $.
        Play.Returning(60);
        PressWindow(5);
        Garage.BuyUpdate();
        Play.Run(1);
        Assert.Equal(10, MoneyController.playerMoney);
        Assert.Equal("10 $", Menu.playerMoneyText.text);
        Assert.Equal(1, GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.FUEL_ID]);
        Assert.Contains("\"miniCooper\":[0,0,0,0,1,0,0,0]", File.ReadAllText(Application.persistentDataPath + "/unlockedUpdates.data"));
        Assert.Equal("progreson", Play.Find("UpdateWindow5").GetComponentsInChildren<tk2dSprite>()[1].spriteName);
        Assert.Equal("98 $", Play.Find("UpdateWindow5").GetComponentsInChildren<TextMeshPro>()[0].text);
        // The purchase records a buy_event analytics entry, plays the drill sound and closes the
        // window.
        Assert.Contains(AnalyticsEvent.events, e => e.name == "buy_event");
        Assert.Contains(Menu.menuMusicController.soundSource.played, c => c == Menu.menuMusicController.drillSound);
        Assert.False(Menu.updateInfoWindow.activeSelf);

        // With 10 left, the 98 $ upgrade is refused. Money and level stay the same, and the buy
        // button shows map_button.
        PressWindow(5);
        Garage.BuyUpdate();
        Play.Run(1);
        Assert.Equal(10, MoneyController.playerMoney);
        Assert.Equal(1, GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.FUEL_ID]);
        Assert.Equal("map_button", Garage.buyButtonSprite.spriteName);
        Play.NoErrors();
    }

    [Fact]
    public void Map_ColoursTheStagesDone_AnimatesAFinishedSection_AndAsksForARating()
    {
        Play.Returning();
        Menu.ShowMap();
        Play.Run(1);
        MapController map = Menu.mapController;
        Assert.True(map.map.activeSelf);
        // Before any section is finished, checkpoint 0 is red and the marker sits on it, while
        // checkpoint 1 is not red.
        Assert.Equal(map.redCircleColor, map.checkpoints[0].color);
        Assert.NotEqual(map.redCircleColor, map.checkpoints[1].color);
        Assert.Equal(map.checkpoints[0].transform.position, map.marker.transform.position);
        Assert.True(map.dodgeLock.gameObject.activeSelf);
        Menu.HideMap();
        Play.Run(1);
        Assert.False(map.map.activeSelf);

        // Finishing a section and reloading the menu opens the map by itself. Checkpoint 1 starts
        // in the locked colour and turns red within 2 more seconds, and the marker moves to it.
        Game.FinishSection();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        Play.Run(2);
        map = Menu.mapController;
        Assert.True(map.map.activeSelf);
        Assert.Equal(map.lockedRedCircleColor, map.checkpoints[1].color);
        Play.Run(2);
        Assert.Equal(map.redCircleColor, map.checkpoints[1].color);
        Assert.Equal(map.checkpoints[1].transform.position, map.marker.transform.position);
        Assert.True(map.rateUsScreen.activeSelf);

        // Console output is captured around RateUs to check the link it opens. Standard output is
        // then restored with AutoFlush so later writes still appear.
        var output = new StringWriter();
        Console.SetOut(output);
        map.RateUs();
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        Play.Run(1);
        Assert.Contains("open market://details?id=com.example.racinggame", output.ToString());
        // Rating clears showRateUs and closes the rate screen.
        Assert.False(PlayerPrefsX.GetBool("showRateUs"));
        Assert.False(map.rateUsScreen.activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void GameFinished_ShowsTheOutro_ThenTheMapWithEveryCar_WhereAnyStageCanBePicked()
    {
        Play.Returning();
        // Level 4 section 3 with car 3 is the final stage, so FinishSection sets gameFinished and
        // the reloaded menu shows the outro.
        Game.SetLevelCaR(4, 3, 3);
        Game.FinishSection();
        Assert.True(Game.gameFinished);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
        Play.Run(1.5f);
        Assert.True(Menu.outroGO.activeSelf);
        Menu.SkipOutro();
        Assert.Equal(LocalizationManager.i.GetText(LString.OUTRO), Menu.outroText.text);

        Menu.FadeOutFromOutroToMap();
        Play.Run(2);
        MapController map = Menu.mapController;
        Assert.False(Menu.outroGO.activeSelf);
        Assert.True(map.endInfoGO.activeSelf);
        Assert.False(map.mercedesLock.gameObject.activeSelf);
        // After the outro, every checkpoint is red and any of them can be picked.
        Assert.All(map.checkpoints, c => Assert.Equal(map.redCircleColor, c.color));

        // Checkpoint5 is stage 2-2, since (2 − 1) × 3 + 2 − 1 = 4. Picking it sets car index 1,
        // shows the second garage car and moves the current checkpoint to checkpoints[4].
        Play.Find<StageCheckpoint>("Checkpoint5").OnClick();
        Assert.Equal((2, 2, 1), (Game.actualLevel, Game.actualSection, Game.actualCarIndex));
        Assert.Equal(2, PlayerPrefs.GetInt("actualLevel"));
        Assert.Equal("Stage 2-2", Menu.stageText.text);
        Assert.True(Play.Find("GarageCar2").activeSelf);
        Assert.Equal(map.checkpoints[4].transform.position, Menu.currentCheckpoint.transform.position);

        // Leaving the outro for the menu unblocks the UI.
        Menu.FadeFromOutroToMenu();
        Play.Run(1.5f);
        Assert.False(Menu.uiBlocked);
        Play.NoErrors();
    }

    [Fact]
    public void Settings_ToggleMusicAndSounds_AndTurnTheLanguageBothWays()
    {
        Play.Returning();
        Menu.ShowSettings();
        Play.Run(1);
        Assert.True(Menu.settingsScreen.activeSelf);

        // Toggling music and sounds saves false for isMusicEnabled and isSoundsEnabled.
        Menu.TurnOnOffMusic();
        Assert.False(Menu.menuMusicController.musicSource.isPlaying);
        Assert.False(PlayerPrefsX.GetBool("isMusicEnabled"));
        Menu.TurnOnOffSounds();
        Assert.False(PlayerPrefsX.GetBool("isSoundsEnabled"));
        // With sounds off, turning the language plays no click, so the played list keeps its
        // count.
        int clicks = Menu.menuMusicController.soundSource.played.Count;
        Menu.MoveLanguageRight();
        Assert.Equal(clicks, Menu.menuMusicController.soundSource.played.Count);
        Play.Run(1);
        Assert.Equal("Karte", Menu.mapBtnText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("languageIdx"));

        // Language indices wrap around. Left from 1 gives 0, then 5, and right from 5 gives 0, so
        // the valid range is 0 to 5.
        Menu.MoveLanguageLeft();
        Play.Run(1);
        Menu.MoveLanguageLeft();
        Play.Run(1);
        Assert.Equal(5, PlayerPrefs.GetInt("languageIdx"));
        Assert.Equal("Mappa", Menu.mapBtnText.text);
        Assert.Equal("flags/4", Menu.lang1.GetComponent<tk2dSprite>().spriteName);
        Menu.MoveLanguageRight();
        Play.Run(1);
        Assert.Equal(0, PlayerPrefs.GetInt("languageIdx"));

        // ChangeLanguage by name updates the same texts that the arrows do.
        Play.Get<TextManager>().ChangeLanguage("German");
        Assert.Equal("Karte", Menu.mapBtnText.text);
        Assert.Equal("Etappe 1-1", Menu.stageText.text);

        Menu.HideSettings();
        Play.Run(1);
        // Once hidden, the settings window rests at local y −4.2.
        Assert.Equal(-4.2f, Menu.settingsWindow.transform.localPosition.y, 3);
        Play.NoErrors();
    }

    [Fact]
    public void Instructions_OpenAndCloseInTheMenu()
    {
        Play.Returning();
        Menu.ShowInstructions();
        Play.Run(1);
        Assert.True(Menu.instructionScreen.activeSelf);
        // While shown, the background is at alpha 0.65. Once hidden, it is at alpha 0 and the
        // window rests at local y −3.4.
        Assert.Equal(0.65f, Menu.instructionBackgroundSprite.color.a, 3);
        Assert.StartsWith(LocalizationManager.i.GetText(LString.INSTRUCTIONSTEXT), Menu.instructionsText.text);
        Menu.HideInstructions();
        Play.Run(1);
        Assert.Equal(0f, Menu.instructionBackgroundSprite.color.a, 3);
        Assert.Equal(-3.4f, Menu.instructionWindow.transform.localPosition.y, 3);
        Play.NoErrors();
    }

    [Fact]
    public void QuitWindow_OpensCloses_QuitEndsTheProgram_ButNotWhileTheUiIsBlocked()
    {
        Play.Returning();
        // Quit pressed before the window's opening second has passed does nothing. Once the window
        // is shown, Quit sets Engine.quit.
        Menu.ShowQuitWindow();
        Menu.Quit();
        Assert.False(Engine.quit);
        Play.Run(1);
        Assert.True(Menu.quitWindow.activeSelf);
        Menu.HideQuitWindow();
        Play.Run(1);
        Assert.False(Menu.quitWindow.activeSelf);

        Menu.ShowQuitWindow();
        Play.Run(1);
        Menu.Quit();
        Assert.True(Engine.quit);
        Play.NoErrors();
    }

    [Theory]
    [InlineData(ShowResult.Finished)]
    [InlineData(ShowResult.Skipped)]
    [InlineData(ShowResult.Failed)]
    public void RewardedAdInMenu_OnlyWhenReady_FinishedPays150(ShowResult result)
    {
        Play.Returning();
        // The ad button stays hidden while no ad is ready.
        Assert.False(Menu.adButton.activeSelf);

        Advertisement.MakeReadyForTest(result);
        Menu.SetAdButton();
        Assert.True(Menu.adButton.activeSelf);
        // Show hands the prepared result to the callback once. Finished adds 150 to the starting
        // 50, making 200, which also makes the 112 $ turbo affordable. The button hides after any
        // result.
        Play.Get<UnityVideoAds>().ShowRewardedAd();
        Play.Run(3);
        bool finished = result == ShowResult.Finished;
        Assert.Equal(finished ? 200 : 50, MoneyController.playerMoney);
        Assert.Equal(finished ? "200 $" : "50 $", Menu.playerMoneyText.text);
        TextMeshPro turboPrice = Play.Find("UpdateWindow1").GetComponentsInChildren<TextMeshPro>()[0];
        Assert.Equal(finished ? Garage.canBuyUpgradeColor : Garage.cantBuyUpgradeColor, turboPrice.color);
        Assert.False(Menu.adButton.activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void Play_LoadsTheLevelSceneOfTheCurrentStage()
    {
        Play.Returning();
        // The level scene is named lvl_level_section, so level 2 section 3 loads lvl_2_3, and car
        // index 1 selects the second car's controller.
        Game.SetLevelCaR(2, 3, 1);
        Menu.LoadGame();
        Play.Run(0.1f);
        Assert.Equal("lvl_2_3", Engine.sceneName);
        Assert.Equal("Dodge", Play.Get<LevelController>().carController.name);
        Play.NoErrors();
    }
}
