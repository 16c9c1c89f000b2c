/*
 * Drives level sections end to end through the Play and Engine harness. Each test starts from a
 * saved game with Play.Returning or Play.NewInstall and seeds upgrades, prefs or an ad result. It
 * then loads the level with Play.Level, advances simulated time with Play.Drive and Play.Run, and
 * asserts on the car, the level UI, saved prefs and recorded analytics events. Most tests end with
 * Play.NoErrors.
 */
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

// A level section, as a player drives it from the garage's Play button.
public class LevelTests
{
    /// <summary>
    /// Expression-bodied, so every use runs Play.Get again rather than holding one instance.
    /// </summary>
    static LevelUIController UI => Play.Get<LevelUIController>();
    static GameController Game => Play.Get<GameController>();

    /// <summary>
    /// Writes the level into row 0 of the unlocked upgrade levels and saves that table to its file.
    /// Tests call it before Play.Level so the level starts with those levels.
    /// </summary>
    static void Buy(int update, int level)
    {
        GameProperties.Instance.unlockedUpdatesLevel[0][update] = level;
        GameProperties.Instance.SaveUnlockedUpdatesLevel(GameProperties.Instance.unlockedUpdatesLevelFileName);
    }

    /// <summary>
    /// Moves the object along x only, keeping the car's y and z. With ahead 4 and the car at x 0,
    /// the object lands at x 4.
    /// </summary>
    static void Place(GameObject go, CarControll car, float ahead) =>
        go.transform.position = car.transform.position + new Vector3(ahead, 0, 0);

    [Fact]
    public void LevelStart_SpawnsTheCarWithItsBoughtUpgrades_AndSetsUpTheUi()
    {
        // Each bought level appears in the spawned car's stats checked below. For example, fuel
        // level 4 gives maxFuel 11 and a starting tank of 11.
        Play.Returning();
        Buy(GameProperties.TURBO_ID, 2);
        Buy(GameProperties.WEAPON_ID, 3);
        Buy(GameProperties.FUEL_ID, 4);
        Buy(GameProperties.ENGINE_ID, 1);
        Buy(GameProperties.TRANSMISSION_ID, 2);
        // A stored best distance of 100 is why the best-distance marker starts ahead of the car
        // marker.
        Game.maxDistance = 100;
        CarControll car = Play.Level();

        Assert.Equal("MiniCooper", car.name);
        Assert.Equal(0f, car.transform.position.x);
        Assert.Equal((19f, 29f, 1.9f, true), (car.turboAccelaration, car.turboMaxSpeed, car.maxTurbo, car.isEnoughTurbo));
        Assert.Equal((11f, 10.25f, 0.43f, 17f), (car.maxFuel, car.accelerationRate, car.fuelBurnRate, car.maxSpeed));
        Assert.Equal(11f, car.curentFuel);
        Assert.Equal("10", UI.ammunationText.text);
        Assert.True(UI.ammunationCounter.activeSelf);
        Assert.True(UI.turboButton.activeSelf);
        Assert.True(UI.turboTutGO.activeSelf);
        Assert.Equal("Stage 1-1", UI.resultScreenStageText.text);
        Assert.True(UI.levelMusicController.musicSource.isPlaying);
        // eulerAngles.z lies in [0, 360), so a needle at -66 degrees reads about 294 and is
        // shifted back by 360 before comparing at two decimals.
        Assert.Equal(-66f, Play.Get<DashboardController>().fuelHand.transform.rotation.eulerAngles.z - 360, 2);
        Vector3[] line = UI.lineRenderer.positions;
        // The progress line's first point lies before checkpoint 1 and its second point beyond
        // checkpoint 2, so it spans both.
        Assert.True(line[0].x < UI.checkpoint1.transform.position.x && UI.checkpoint2.transform.position.x < line[1].x);
        Assert.True(UI.bestDistanceMarker.transform.position.x > UI.carPositonMarker.transform.position.x);
        Play.NoErrors();
    }

    [Fact]
    public void Drive_GasAcceleratesToMaxSpeedBurningFuel_MovesTheMarkerAndNeedles_AndFuelRunsOut()
    {
        Play.Returning();
        CarControll car = Play.Level();
        float marker = UI.carPositonMarker.transform.position.x;
        Play.Drive(3);
        // A non-default start time shows the section timer began once gas was applied.
        Assert.NotEqual(default, UI.sectionStartTime);
        // After 3 seconds of gas, the car's x velocity must sit between 10.5 and 11.5.
        Assert.InRange(car._rigidbody2D.velocity.x, 10.5f, 11.5f);
        // Expected fuel is 7 − 3 × 0.45 = 5.65, with both values rounded to one decimal place.
        Assert.Equal(7 - 3 * 0.45f, car.curentFuel, 1);
        Assert.True(UI.carPositonMarker.transform.position.x > marker);
        Assert.True(UI.carPositonMarker.transform.position.x < UI.checkpoint1.transform.position.x);
        // The speed needle's angle must differ from 79 degrees at one-decimal precision.
        Assert.NotEqual(79f, Play.Get<DashboardController>().speedHand.transform.rotation.eulerAngles.z, 1);

        // At 15 seconds in total, the fuel icon is under a LeanTween animation. By 16.5 seconds
        // the tank is empty and the first failure text is shown.
        Play.Run(12);
        Assert.True(LeanTween.isTweening(Play.Get<DashboardController>().fuelIcon.gameObject));
        Play.Run(1.5f);
        Assert.Equal(0f, car.curentFuel);
        Assert.Equal(LocalizationManager.i.GetText(LString.FAIL_1), UI.text1.text);
        Assert.True(UI.text1.gameObject.activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void Turbo_BurnsTurboAndPushesTheCar_UntilOutOfTurbo()
    {
        Play.Returning();
        Buy(GameProperties.TURBO_ID, 1);
        CarControll car = Play.Level();
        // Turbo pressed before any gas leaves the car at rest, so its velocity is still exactly
        // zero half a second later.
        UI.UseTurbo();
        Play.Run(0.5f);
        Assert.Equal(Vector2.zero, car._rigidbody2D.velocity);
        // Gas is pressed and released at once, then turbo is held, so the speed above 10 after one
        // second comes from the turbo.
        UI.AddGas();
        UI.GasUp();
        UI.UseTurbo();
        Play.Run(1);
        Assert.True(car.thrusterPS.isPlaying);
        Assert.True(car._rigidbody2D.velocity.x > 10);
        // Level 1 turbo keeps 0.7 to 0.9 after one second of burn. Another 1.5 seconds empties it,
        // clears isEnoughTurbo and shows the second failure text.
        Assert.InRange(car.curentTurbo, 0.7f, 0.9f);
        Play.Run(1.5f);
        Assert.False(car.isEnoughTurbo);
        Assert.Equal(LocalizationManager.i.GetText(LString.FAIL_2), UI.text1.text);
        // Releasing turbo stops the thruster particles.
        UI.TurboUp();
        Assert.False(car.thrusterPS.isPlaying);
        Play.NoErrors();
    }

    [Fact]
    public void TooSlow_TwoSecondsUnderSpeedTwo_ShowsTheTextThenTheResultScreenWithBrakes()
    {
        Play.Returning();
        CarControll car = Play.Level();
        // A 0.15-second tap leaves the car too slow. After 2.5 seconds the third failure text is
        // up but the result screen is not; the screen appears within 2 more seconds, with the back
        // wheel motor engaged.
        Play.Drive(0.15f);
        UI.GasUp();
        Play.Run(2.5f);
        Assert.Equal(LocalizationManager.i.GetText(LString.FAIL_3), UI.text1.text);
        Assert.False(UI.resultScreen.activeSelf);
        Play.Run(2);
        Assert.True(UI.resultScreen.activeSelf);
        Assert.True(car.backWheelJoint2D.useMotor);
        Play.NoErrors();
    }

    [Fact]
    public void SectionEnd_LocksTheControls_ShowsTheSectionDistance_AndAdvancesTheLevelAndCar()
    {
        Play.Returning();
        // Level 1 section 3 is the last section of level 1, so finishing it moves to level 2
        // section 1 and car index 1.
        Game.SetLevelCaR(1, 3, 0);
        CarControll car = Play.Level();
        // Starting 15 units short of the section end, 3 seconds of driving reach it. Controls are
        // then blocked and dir is zeroed.
        car.transform.position = new Vector3(Utils.GetSectionDistance(1, 3) - 15, 0, 0);
        Play.Drive(3);
        Assert.True(UI.controlsBlocked);
        Assert.Equal(0f, car.dir);
        Play.Run(3);
        Assert.True(UI.resultScreen.activeSelf);
        // The shown distance is the whole section length converted to meters and rounded up.
        Assert.StartsWith(Mathf.CeilToInt(Utils.GetSectionDistance(1, 3) * Utils.unitToMeterConst) + " M", UI.distanceValue.text);
        Assert.Equal((2, 1, 1, true), (Game.actualLevel, Game.actualSection, Game.actualCarIndex, Game.levelUp));
        Assert.Equal(2, PlayerPrefs.GetInt("actualLevel"));
        Assert.Equal(1, PlayerPrefs.GetInt("actualCarIndex"));

        Play.Run(5);
        UI.BackToGarage();
        Play.Run(4);
        // Across these tests, stage level-section sits at checkpoints[(level − 1) × 3 + section −
        // 1]. Stage 2-1 therefore gives (2 − 1) × 3 + 0 = 3.
        MapController map = Play.Get<MenuUIController>().mapController;
        Assert.Equal("Menu", Engine.sceneName);
        Assert.Equal(map.whiteCircleColor, map.mainCheckpointsMidles[1].color);
        Assert.Equal(map.checkpoints[3].transform.position, map.marker.transform.position);
        Assert.Equal(0f, map.dodgeSheet.color.a);
        Assert.Equal(0f, map.dodgeLock.color.a);
        // The second garage car is shown for the new car index 1.
        Assert.True(Play.Find("GarageCar2").activeSelf);
        Play.NoErrors();
    }

    [Fact]
    public void ResultScreen_CountsDistanceZombiesSpeedAndCash_SavesRecords_AndBackToGaragePaysAfterCounting()
    {
        Play.Returning();
        CarControll car = Play.Level();
        // Two car hits are seeded so the zombie payout and the saved record can be checked.
        car.zombiesHit = 2;
        Play.Drive(2);
        UI.GasUp();
        Play.Run(6);
        // The saved best distance equals the car's final x, rounded to whole units.
        float distance = PlayerPrefs.GetFloat("maxDistance");
        Assert.Equal(car.transform.position.x, distance, 0);
        Assert.True(UI.resultScreen.activeSelf);
        // Pressing back while the result screen is still counting keeps the level scene loaded.
        UI.BackToGarage();
        Play.Run(0.1f);
        Assert.Equal("lvl_1_1", Engine.sceneName);
        Play.Run(4.5f);

        // Meters are distance × unitToMeterConst, rounded up. The payout rounds meters ×
        // distanceUnitPrice up; with 41 meters and a price of 0.3, that would be ceil(12.3) = 13
        // $.
        int meters = Mathf.CeilToInt(distance * Utils.unitToMeterConst);
        Assert.StartsWith(meters + " M", UI.distanceValue.text);
        // The first run's distance text contains Green; the shorter second run below shows Red.
        Assert.Contains("Green", UI.distanceValue.text);
        Assert.Equal(Mathf.CeilToInt(meters * Utils.distanceUnitPrice) + " $", UI.distancePriceText.text);
        Assert.Equal("2 $", UI.zombiesHitPriceText.text);
        // Parses the number before the first space of each payout text, then checks that the total
        // text is their sum.
        int[] cash = new[] { UI.distancePriceText, UI.zombiesHitPriceText, UI.avgSpeedPriceText }.Select(t => int.Parse(t.text.Split(' ')[0])).ToArray();
        Assert.Equal(cash.Sum() + " $", UI.totalPrice.text);
        // The progress bar's clip width is distance divided by section length, compared at three
        // decimals.
        Assert.Equal(distance / Utils.GetSectionDistance(1, 1), UI.progressBar.clipTopRight.x, 3);
        Assert.Equal(2, PlayerPrefs.GetInt("maxXombiesKill"));
        Assert.Contains(AnalyticsEvent.events, e => e.name == "resultEvent");

        // The second press, after counting has ended, loads the menu and adds the payouts to the
        // starting 50, both in memory and in prefs.
        UI.BackToGarage();
        Play.Run(0.5f);
        Assert.Equal("Menu", Engine.sceneName);
        Assert.Equal(50 + cash.Sum(), MoneyController.playerMoney);
        Assert.Equal(50 + cash.Sum(), PlayerPrefs.GetInt("playerMoney"));

        Play.Level();
        Play.Drive(1);
        UI.GasUp();
        Play.Run(6);
        Assert.Contains("Red", UI.distanceValue.text);
        Play.NoErrors();
    }

    [Theory]
    [InlineData(ShowResult.Finished)]
    [InlineData(ShowResult.Skipped)]
    [InlineData(ShowResult.Failed)]
    public void RewardedAdAtTheResultScreen_FinishedDoublesTheCash(ShowResult result)
    {
        Play.Returning();
        Play.Level();
        // Readiness is set before driving. Advertisement.Show later hands this result to the
        // callback once and clears readiness.
        Advertisement.MakeReadyForTest(result);
        Play.Drive(1);
        UI.GasUp();
        Play.Run(6);
        Assert.True(UI.addButton.activeSelf);
        Assert.True(UI.glare.activeSelf);
        Play.Run(4.5f);
        // The total is read after counting ends and before the ad is shown.
        int total = (int)UI.totalPriceValue;
        Play.Get<UnityVideoAds>().ShowRewardedAd();
        Play.Run(2);
        // Finished pays twice the total at once, and back to garage adds nothing. Skipped or
        // Failed pays nothing now and the plain total on leaving. With a total of 30, that is 110
        // then 110, or 50 then 80.
        bool finished = result == ShowResult.Finished;
        Assert.Equal(finished, UI.addButton.activeSelf);
        Assert.Equal(50 + (finished ? 2 * total : 0), MoneyController.playerMoney);
        if (finished) Assert.Equal(2 * total + " $", UI.totalPrice.text);
        UI.BackToGarage();
        Play.Run(0.5f);
        Assert.Equal(50 + (finished ? 2 * total : total), MoneyController.playerMoney);
        Play.NoErrors();
    }

    [Fact]
    public void Pause_StopsTimeUntilHidden_WithMusicSoundAndInstructions()
    {
        Play.Returning();
        CarControll car = Play.Level();
        Play.Drive(1);
        // Pause arrives as Unity's OnApplicationPause(true) message. With timeScale at 0, the
        // car's x stays fixed for a full second.
        Engine.SendToAll("OnApplicationPause", true);
        float x = car.transform.position.x;
        Play.Run(1);
        Assert.True(UI.pauseScreen.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(x, car.transform.position.x);

        // Music, sound and the instructions screen still respond while timeScale is 0.
        UI.TurnOnOffMusic();
        Assert.False(UI.levelMusicController.musicSource.isPlaying);
        UI.TurnOnOffSounds();
        Assert.False(GameProperties.isSoundsEnabled);
        UI.ShowInstructions();
        Play.Run(1);
        Assert.True(UI.instructionScreen.activeSelf);
        UI.HideInstructions();
        Play.Run(1);
        Assert.False(UI.instructionScreen.activeSelf);

        // HidePause restores timeScale to 1, and the car's x grows again.
        UI.HidePause();
        Play.Run(1);
        Assert.False(UI.pauseScreen.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(car.transform.position.x > x);
        Play.NoErrors();
    }

    [Fact]
    public void Gun_ShootsZombiesInRangeWhileAmmunitionLasts()
    {
        Play.Returning();
        Buy(GameProperties.WEAPON_ID, 1);
        CarControll car = Play.Level();
        Zombie zombie = Play.Find<Zombie>("Zombie1");
        // A zombie 4 units ahead is hit within 0.02 seconds. The ammo reads 5, the zombie moves to
        // the ragdoll layer, stops being a goal and moves, and the gun hit count is 1.
        Place(zombie.gameObject, car, 4);
        Play.Run(0.02f);
        Assert.Equal("5", UI.ammunationText.text);
        Assert.Equal(GameController.ragdollLayerID, zombie.gameObject.layer);
        Assert.False(zombie.isGoal);
        Assert.True(zombie._rigidbody2D.velocity.magnitude > 0);
        Assert.Equal(1, car.zombiesGunHit);
        Transform firePoint = car.GetComponentsInChildren<Gun>()[0].firePoint;
        // The fire point holds one child after the shot and none 0.1 seconds later.
        Assert.Equal(1, firePoint.childCount);
        Play.Run(0.1f);
        Assert.Equal(0, firePoint.childCount);

        Place(Play.Find("BigZombie"), car, 4);
        Play.Run(0.05f);
        // BigZombie adds 3 to the gun hit count, giving 1 + 3 = 4.
        Assert.Equal(1 + 3, car.zombiesGunHit);
        Assert.Equal(GameController.ragdollLayerID, Play.Find("BigZombie").layer);
        Play.NoErrors();
    }

    [Fact]
    public void ZombieHitByTheCar_CountsOnceAndGoesLimp()
    {
        Play.Returning();
        CarControll car = Play.Level();
        Zombie zombie = Play.Find<Zombie>("Zombie1");
        Place(zombie.gameObject, car, 8);
        Play.Drive(1.5f);
        Assert.Equal(1, car.zombiesHit);
        Assert.Equal(GameController.ragdollLayerID, zombie.gameObject.layer);
        // Putting the already limp zombie back in front of the car adds no second hit.
        Place(zombie.gameObject, car, 0.5f);
        Play.Run(0.1f);
        Assert.Equal(1, car.zombiesHit);

        Place(Play.Find("BigZombie"), car, 0.5f);
        Play.Run(0.05f);
        // BigZombie adds 3 car hits, taking the count from 1 to 4.
        Assert.Equal(4, car.zombiesHit);
        Play.NoErrors();
    }

    [Fact]
    public void DestructibleBox_BrokenByAFastCar_SlowsIt_AndIsRestoredOnceItsFragmentsLeftTheScreen()
    {
        Play.Returning();
        CarControll car = Play.Level();
        DestructableBase box = Play.Find<DestructableBase>("Box1");
        Place(box.gameObject, car, 10);
        // After this drive, single frames are stepped until the box breaks or the car passes it,
        // so the checks run at the break rather than after a fixed delay.
        Play.Drive(1.2f);
        while (box._meshRenderer.enabled && car.transform.position.x < box.transform.position.x) Play.Run(Engine.frameTime);
        Assert.False(box._meshRenderer.enabled);
        // Just after the break, the car's x velocity is between 9 and 10.3.
        Assert.InRange(car._rigidbody2D.velocity.x, 9f, 10.3f);
        Assert.True(box.fragments.All(f => f.activeSelf));
        Assert.True(box.fragmentRigidBodies.All(f => f.velocity.x > 5));
        // The box's own body turns static while every fragment flies on at more than 5 units per
        // second in x.
        Assert.Equal(RigidbodyType2D.Static, box._rigidbody2D.bodyType);
        Play.Get<LevelUIController>().GasUp();
        Play.Run(4);
        // Four seconds after gas is released, the box is deactivated with its mesh renderer
        // enabled again, so a second break can be checked.
        Assert.False(box.gameObject.activeSelf);
        Assert.True(box._meshRenderer.enabled);

        // reused, as a pool hands it out again: broken and restored once more
        box.gameObject.SetActive(true);
        Place(box.gameObject, car, 10);
        Play.Drive(1.2f);
        while (box._meshRenderer.enabled && car.transform.position.x < box.transform.position.x) Play.Run(Engine.frameTime);
        Assert.False(box._meshRenderer.enabled);
        Play.Get<LevelUIController>().GasUp();
        Play.Run(4);
        Assert.False(box.gameObject.activeSelf);
        Assert.True(box._meshRenderer.enabled);
        Play.NoErrors();
    }

    [Fact]
    public void ExplosiveBarrel_HardHitBreaksObjectsInRange_RagdollsZombies_AndPushesBodies()
    {
        Play.Returning();
        CarControll car = Play.Level();
        GameObject barrel = Play.Find("Barrel");
        // The barrel sits 8 ahead, with a box 2 units and a zombie 3 units beyond it. One hard hit
        // must hide the barrel graphics, break the box, ragdoll the zombie and push it toward +x,
        // and play the explosion particles.
        Place(barrel, car, 8);
        DestructableBase box = Play.Find<DestructableBase>("Box2");
        box.transform.position = barrel.transform.position + new Vector3(2, 0, 0);
        Zombie zombie = Play.Find<Zombie>("Zombie2");
        zombie.transform.position = barrel.transform.position + new Vector3(3, 0, 0);
        Play.Drive(1.5f);
        Assert.False(barrel.GetComponent<ExplosionForce>().barelGraphics.activeSelf);
        Assert.False(box._meshRenderer.enabled);
        Assert.Equal(GameController.ragdollLayerID, zombie.gameObject.layer);
        Assert.True(zombie._rigidbody2D.velocity.x > 0);
        Assert.True(barrel.GetComponent<ExplosionForce>().explosionParticles.isPlaying);
        Play.NoErrors();
    }

    [Fact]
    public void ObstaclePooling_TheCarEnteringTheTriggerSwapsTheObstaclesForPooledOnes_Once()
    {
        // With this GPU name, a new install runs in high quality, as the graphics theory below
        // asserts, so pooled copies come from the _high templates.
        Play.NewInstall("Adreno (TM) 540");
        PlayerPrefsX.SetBool("tutorialStep2", true);
        Play.Start();
        CarControll car = Play.Level();
        ObstaclePooller pooller = Play.Get<ObstaclePooller>();
        Place(pooller.gameObject, car, 3);
        Play.Drive(0.5f);
        // Once the car enters, the trigger's box collider is disabled so the swap cannot run
        // twice, and every original in objectIDs is deactivated.
        Assert.False(pooller.boxCollider.enabled);
        Assert.All(pooller.objectIDs, o => Assert.False(o.gameObject.activeSelf));
        // Collects every object under Obstacles whose name starts with box or equals WoodPlank.
        // Exactly two must exist, one of them a WoodPlank at the position of objectIDs[1].
        GameObject[] pooled = Play.Find("Obstacles").GetComponentsInChildren<Transform>().Select(t => t.gameObject)
            .Where(o => o.name.StartsWith("box") || o.name == "WoodPlank").ToArray();
        Assert.Equal(2, pooled.Length);
        Assert.Contains(pooled, o => o.name == "WoodPlank" && o.transform.position.Equals(pooller.objectIDs[1].transform.position));
        Assert.Contains(pooled, o => o.name.EndsWith("_high"));
        Play.NoErrors();
    }

    [Fact]
    public void CircularSaw_Turns()
    {
        Play.Returning();
        Play.Level();
        Transform saw = Play.Get<CircularSaw>().transform;
        float angle = saw.rotation.eulerAngles.z;
        Play.Run(1);
        // One second adds 90 degrees of z rotation, compared at whole degrees.
        Assert.Equal(angle + 90f, saw.rotation.eulerAngles.z, 0);
    }

    [Theory]
    [InlineData("Adreno (TM) 540", DeviceGraphicsController.QualityMode.HIGH, 1280)]
    [InlineData("Mali-400 MP", DeviceGraphicsController.QualityMode.LOW, 1024)]
    public void GraphicsQuality_FromTheGpuName_ScalesLowResolutionsAndPicksThePoolTemplates(string gpu, DeviceGraphicsController.QualityMode quality, int width)
    {
        // The GPU name alone decides the quality mode and the screen width: 1280 for high, 1024
        // for low.
        Play.NewInstall(gpu);
        Play.Run(0.1f);
        Assert.Equal(quality, Game.qualityMode);
        Assert.Equal(width, Screen.width);
        // A focus message must leave the width unchanged.
        Engine.SendToAll("OnApplicationFocus", true);
        Assert.Equal(width, Screen.width);
        PlayerPrefsX.SetBool("tutorialStep2", true);
        Play.Level();
        string suffix = quality == DeviceGraphicsController.QualityMode.HIGH ? "_high" : "_low";
        // The pool template's name carries the suffix of the chosen quality.
        Assert.EndsWith(suffix, Play.Get<ObjectPooller>().op_box2_c1_f.Template.name);
        Play.NoErrors();
    }

    [Fact]
    public void FpsCounter_LabelsTheFrameTime()
    {
        Play.Returning();
        Play.Level();
        Play.Run(1);
        // Searches the labels drawn through GUI for one ending in "ms (60 fps)".
        Assert.Contains(GUI.labels, l => l.EndsWith("ms (60 fps)"));
    }
}
