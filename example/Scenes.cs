/*
 * Builds every scene the program loads from the game's own components, wired through their public
 * fields. Register ties the name Menu and the twelve names lvl_1_1 to lvl_4_3 to builder
 * functions. Both builders first call Prefabs, which creates the four car templates once and keeps
 * them across loads under an inactive root. Obj, Add, Layer, Fill and Inactive are helpers that
 * every builder uses. Fill creates placeholder objects for the fields a builder leaves unwired, so
 * the targeted Fill calls must come before each catch-all one.
 */
using System;
using System.Linq;
using System.Reflection;
using EZObjectPools;
using TMPro;
using UnityEngine;
using UnityStandardAssets.Utility;

// The host's part: builds the scenes "Menu" and "lvl_L_S" from the game's real components, wired as the scenes would be.
public static class Scenes
{

    public static void Register()
    {
        Engine.RegisterScene("Menu", BuildMenu);
        for (int level = 1; level <= 4; level++)
            for (int section = 1; section <= 3; section++)
            {
                // The copies give each lambda its own level and section; capturing the for
                // variables directly would give every scene the variables' values after the loops
                // end.
                int l = level, s = section;
                Engine.RegisterScene("lvl_" + l + "_" + s, () => BuildLevel(l, s));
            }
    }

    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component =>
        Obj(name, parent, x, y).AddComponent<T>();

    static GameObject Layer(GameObject go, string layer)
    {
        go.layer = LayerMask.NameToLayer(layer);
        return go;
    }

    // Fills a component's unwired public fields (or only those named) with fresh objects of the field's type.
    static void Fill(Component c, GameObject parent = null, params string[] only)
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            // A field is skipped when a name list is given without it, or when it already holds a
            // live object. Unity's bool test on UnityEngine.Object treats destroyed objects as
            // empty, so such fields get filled again.
            if ((only.Length > 0 && !only.Contains(f.Name)) || f.GetValue(c) is UnityEngine.Object o && o) continue;
            Type t = f.FieldType;
            // New objects go under parent when one is given, else under the component's own
            // object. Each takes the field's name, which lets Get and Press reach it by that name.
            Transform under = (parent ?? c.gameObject).transform;
            if (t == typeof(GameObject)) f.SetValue(c, Obj(f.Name, under));
            else if (t == typeof(Transform)) f.SetValue(c, Obj(f.Name, under).transform);
            else if (t == typeof(AudioClip)) f.SetValue(c, new AudioClip { name = f.Name });
            else if (typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(GameObject).Assembly) f.SetValue(c, Obj(f.Name, under).AddComponent(t));
        }
    }

    static void Inactive(params UnityEngine.Object[] objects)
    {
        // Accepts GameObjects or components; any other object fails the cast.
        foreach (UnityEngine.Object o in objects) ((o as GameObject) ?? ((Component)o).gameObject).SetActive(false);
    }

    static void Prefabs()
    {
        // The MiniCooper slot is filled by the first BuildCar call, so later scenes return here at
        // once and reuse the same templates.
        if (carPrefabsBuilt[0]) return;
        // The inactive root keeps the templates from running, and DontDestroyOnLoad keeps them
        // through scene loads. Index 3, the Mercedes, gets three wheels.
        GameObject prefabs = Obj("Prefabs", null, 0, 0, false);
        UnityEngine.Object.DontDestroyOnLoad(prefabs);
        string[] names = { "MiniCooper", "Dodge", "Porsche", "Mercedes" };
        for (int i = 0; i < 4; i++) BuildCar(names[i], i == 3, prefabs.transform);
    }

    // The parts the garage and the map walk: graphics with its updates at child 0, wheel sprites at 1, 2 (and 3).
    static GameObject CarGraphics(string name, Transform parent, bool threeWheels, bool partsActive)
    {
        GameObject car = Obj(name, parent);
        GameObject graphics = Obj("graphics", car.transform);
        foreach (string part in new[] { "update1", "update2", "update3", "turbo", "weapon" })
            Obj(part, graphics.transform, 0, 0, partsActive).AddComponent<tk2dSprite>();
        Add<tk2dSprite>("frontWheel", car.transform, 0.8f, -0.5f);
        Add<tk2dSprite>("backWheel", car.transform, -0.8f, -0.5f);
        if (threeWheels) Add<tk2dSprite>("midWheel", car.transform, 0, -0.5f);
        return car;
    }

    static void BuildCar(string name, bool threeWheels, Transform prefabs)
    {
        GameObject car = Layer(CarGraphics(name, prefabs, threeWheels, true), "CarAndCarParts");
        car.tag = "Car";
        Rigidbody2D body = car.AddComponent<Rigidbody2D>();
        body.drag = 0.3f;
        car.AddComponent<BoxCollider2D>().size = new Vector2(2, 1);
        CarControll control = car.AddComponent<CarControll>();
        // This must run before the helper children below are added. Skip(1) drops graphics, and at
        // this point the remaining children are only the wheels, in the order front, back, mid.
        GameObject[] wheels = car.transform.Cast<Transform>().Skip(1).Select(t => Layer(t.gameObject, "CarAndCarParts")).ToArray();
        foreach (GameObject wheel in wheels) wheel.AddComponent<CircleCollider2D>();
        control.frontWheel = wheels[0];
        control.backWheel = wheels[1];
        control.midWheel = threeWheels ? wheels[2] : null;
        // Both joints sit on the car body, back joint first; only these field assignments tell
        // them apart.
        control.backWheelJoint2D = car.AddComponent<WheelJoint2D>();
        control.frontWheelJoint2D = car.AddComponent<WheelJoint2D>();
        control.centerOfMass = Obj("centerOfMass", car.transform).transform;
        control.torqueOnTopCircle = Obj("torqueOnTopCircle", car.transform, 0, 0.8f);
        control.torqueOnTopCircleSize = 0.3f;
        control.thruster = Obj("thruster", car.transform, -1.2f, 0);
        control.thrusterCircle = Obj("thrusterCircle", car.transform, -1.2f, 0);
        control.thrusterCircleSize = 0.3f;
        control._rigidbody2D = body;
        // Fill creates only these five; the other control fields are wired above.
        Fill(control, null, "dustParticlesBack", "dustParticleFront", "thrusterPS", "motorAudioSource", "turboAudioSource");
        Add<Camera>("MainCamera", car.transform);

        // The weapon part lives under graphics, child 0. The Find extension below searches direct
        // children only.
        GameObject weapon = Layer(car.transform.GetChild(0).Find("weapon"), "CarAndCarParts");
        Gun gun = weapon.AddComponent<Gun>();
        weapon.GetComponent<BoxCollider2D>().size = new Vector2(8, 3);
        gun.firePoint = Obj("firePoint", weapon.transform, 0.5f, 0).transform;
        // The muzzle flash template sits under the inactive prefab root, not under the car.
        gun.muzzleFlashPrefab = Obj("muzzleFlash", prefabs).transform;
        gun.gunAudioSource = weapon.AddComponent<AudioSource>();
        gun.gunFireAudio = new AudioClip { name = "gunFire" };
        // Stores the car at its name's position in the list Prefabs uses. A name missing from that
        // list gives index -1 and throws.
        carPrefabsBuilt[Array.IndexOf(new[] { "MiniCooper", "Dodge", "Porsche", "Mercedes" }, name)] = car;
    }

    /// <summary>
    /// Slot order MiniCooper, Dodge, Porsche, Mercedes matches GameController's four prefab fields.
    /// Slot 0 also serves as the built flag in Prefabs.
    /// </summary>
    static GameObject[] carPrefabsBuilt = new GameObject[4];

    /// <summary>
    /// Searches direct children only and throws when no child has that name.
    /// </summary>
    static GameObject Find(this Transform t, string name) =>
        t.Cast<Transform>().First(c => c.name == name).gameObject;

    static void BuildMenu()
    {
        Prefabs();
        // Inactive holder for template objects such as the coin and the dotted line.
        GameObject scenePrefabs = Obj("ScenePrefabs", null, 0, 0, false);

        GameObject gcObject = Obj("GameController");
        gcObject.tag = "GameController";
        GameController gameController = gcObject.AddComponent<GameController>();
        gameController.isPersistant = true;
        gameController.miniCoopperPrefab = carPrefabsBuilt[0];
        gameController.dodgePrefab = carPrefabsBuilt[1];
        gameController.porschePrefab = carPrefabsBuilt[2];
        gameController.mercedesPrefab = carPrefabsBuilt[3];
        gcObject.AddComponent<DeviceGraphicsController>().gameController = gameController;

        GameObject ui = Obj("MenuUI");
        MenuUIController menu = ui.AddComponent<MenuUIController>();
        GarageController garage = Add<GarageController>("Garage");
        MapController map = Add<MapController>("MapController");
        MenuMusicController music = Add<MenuMusicController>("MenuMusic");
        UnityVideoAds ads = Add<UnityVideoAds>("UnityVideoAds");
        ads.inMenu = true;
        ads.menuUIController = menu;
        Add<TextManager>("TextManager").menuUIController = menu;
        Fill(music);

        // Update windows: background at child 0, a "price" text and one "updateBar" per level, each holding a sprite.
        garage.updateWindows = new GameObject[8];
        // Window i gets one updateBar child for each of GameProperties.maxUpdatesCount[i] levels.
        for (int i = 0; i < 8; i++)
        {
            GameObject window = Obj("UpdateWindow" + (i + 1), garage.transform, i, 0);
            window.AddComponent<tk2dUIItem>();
            Add<tk2dSprite>("background", window.transform);
            Add<TextMeshPro>("price", window.transform);
            for (int b = 0; b < GameProperties.maxUpdatesCount[i]; b++)
                Add<tk2dSprite>("sprite", Obj("updateBar", window.transform).transform);
            garage.updateWindows[i] = window;
        }
        garage.canBuyUpgradeColor = new Color(0.2f, 0.8f, 0.2f);
        garage.cantBuyUpgradeColor = new Color(0.76f, 0.12f, 0.08f);
        garage.disabledBuyBtnColor = new Color(0.5f, 0.5f, 0.5f);
        garage.menuUIController = menu;
        garage.carsGO = Obj("Cars", garage.transform);
        garage.carsGO.AddComponent<tk2dCameraAnchor>();
        // Same layout as the prefab cars, but with parts hidden. The fourth again has three
        // wheels.
        for (int i = 0; i < 4; i++) CarGraphics("GarageCar" + (i + 1), garage.carsGO.transform, i == 3, false);
        GameObject updateWindow = Obj("UpdateInfoWindow", ui.transform, 0, 7.75f, false);
        // The garage and the menu share one info window, and the two Fill calls below put their
        // texts inside it.
        garage.infoWindow = menu.updateInfoWindow = updateWindow;
        Fill(garage, updateWindow, "infoWindowPrice", "buyButtonSprite", "buyButtonTween", "buyButtonText");
        Fill(menu, updateWindow, "updateWindowHeaderText", "updateWindowInfoText");

        // Map: 12 stage checkpoints, 4 middles, the cars with their parts, locks and sheets, the dotted line prefab.
        GameObject mapGO = Obj("Map", map.transform, 0, 0, false);
        map.map = menu.map = mapGO;
        map.uiController = menu;
        menu.mapController = map;
        map.checkpoints = new tk2dSprite[12];
        for (int i = 0; i < 12; i++)
        {
            GameObject checkpoint = Obj("Checkpoint" + (i + 1), mapGO.transform, i * 1.5f, i % 2);
            checkpoint.AddComponent<tk2dUIItem>();
            StageCheckpoint stage = checkpoint.AddComponent<StageCheckpoint>();
            // Checkpoints come three per level: i = 7 gives level 3, section 2 and car 2, which
            // matches the scene lvl_3_2.
            stage.level = i / 3 + 1;
            stage.section = i % 3 + 1;
            stage.car = i / 3;
            stage.garageController = garage;
            map.checkpoints[i] = checkpoint.AddComponent<tk2dSprite>();
        }
        // Middle k sits at x = 4.5k + 1.5. That is the second of group k's checkpoints, which
        // stand at 4.5k, 4.5k + 1.5 and 4.5k + 3.
        map.mainCheckpointsMidles = Enumerable.Range(0, 4).Select(i => Add<tk2dSprite>("Middle" + (i + 1), mapGO.transform, i * 4.5f + 1.5f, 2)).ToArray();
        map.redCircleColor = new Color(0.8f, 0.1f, 0.1f);
        map.whiteCircleColor = Color.white;
        map.lockedRedCircleColor = new Color(0.4f, 0.2f, 0.2f);
        map.lockedWhiteCircleColor = new Color(0.5f, 0.5f, 0.5f);
        GameObject line = Obj("DottedLine", scenePrefabs.transform);
        line.AddComponent<LineRenderRepeat>().line = line.AddComponent<LineRenderer>();
        map.lineRenderer = line;
        map.minicooper = CarGraphics("MapMiniCooper", mapGO.transform, false, false);
        map.dodge = CarGraphics("MapDodge", mapGO.transform, false, false);
        map.porsche = CarGraphics("MapPorsche", mapGO.transform, false, false);
        map.mercedes = CarGraphics("MapMercedes", mapGO.transform, true, false);
        // Fill creates the map's remaining fields under mapGO. The Inactive call and the two menu
        // Fill calls after it use those objects, so they must follow.
        Fill(map, mapGO);
        Inactive(map.rateUsScreen, map.endInfoGO, map.leftTutorialArrow, map.rightTutrialArrow);
        Fill(menu, map.endInfoGO, "endInfoText");
        Fill(menu, map.rateUsScreen, "rateUsText", "rateTheGameText", "likeItText", "giveUs5StartsText");

        // Intro and outro: typed texts inside their screens.
        menu.introGO = Obj("Intro", ui.transform, 0, 0, false);
        menu.introText = Add<TextMeshPro>("introText", menu.introGO.transform);
        menu.introTypeWriter = menu.introText.gameObject.AddComponent<TypeWriterEffect>();
        menu.outroGO = Obj("Outro", ui.transform, 0, 0, false);
        menu.outroText = Add<TextMeshPro>("outroText", menu.outroGO.transform);
        menu.outroTypeWriter = menu.outroText.gameObject.AddComponent<TypeWriterEffect>();

        menu.quitWindow = Obj("QuitWindow", ui.transform, 0, 7.75f, false);
        Fill(menu, menu.quitWindow, "quitWindowHeaderText", "quitText", "quitBtnText");
        menu.settingsScreen = Obj("SettingsScreen", ui.transform, 0, 0, false);
        Fill(menu, menu.settingsScreen, "settingsWindowHeaderText", "languageText", "settingsWindow");
        menu.instructionScreen = Obj("InstructionScreen", ui.transform, 0, 0, false);
        Fill(menu, menu.instructionScreen, "instructionWindowHeaderText", "instructionsText", "instructionWindow", "instructionTextScrollArea");
        // settingsWindow exists only after the Fill call above, so these lines must stay after it.
        menu.lang1 = Obj("lang1", menu.settingsWindow.transform);
        menu.lang1.AddComponent<tk2dSprite>();
        menu.lang2 = Obj("lang2", menu.settingsWindow.transform);
        menu.lang2.AddComponent<tk2dSprite>();
        menu.bezierPathTransforms = Enumerable.Range(0, 4).Select(i => Obj("bezier" + i, ui.transform, i, i % 2).transform).ToArray();
        menu.coin = Obj("coin", scenePrefabs.transform);
        menu.coin.AddComponent<tk2dSprite>();
        menu.menuMusicController = music;
        menu.garageController = garage;
        // Fields that are already wired, or were created under their screens, are skipped, so this
        // catch-all fills only the rest, under the menu's own object. The Inactive call uses
        // objects it creates.
        Fill(menu);
        Inactive(menu.introSkipBtnGO, menu.outroSkipBtnGO, menu.fuelTutorialLeftArrow, menu.fuelTutorialRightArrow,
            menu.buyBtnTutorialLeftArrow, menu.buyBtnTutorialRightArrow, menu.playBtnTutorialLeftArrow, menu.playBtnTutorialRightArrow);
    }

    static void BuildLevel(int level, int section)
    {
        // Does nothing after the first scene, because the car templates persist.
        Prefabs();
        GameObject scenePrefabs = Obj("ScenePrefabs", null, 0, 0, false);
        float length = Utils.GetSectionDistance(level, section);

        GameObject lcObject = Obj("LevelController");
        // Zombie and BigZombie find this object by this tag in their Start.
        lcObject.tag = "LevelController";
        LevelController levelController = lcObject.AddComponent<LevelController>();
        levelController.startPoint = Obj("StartPoint", lcObject.transform).transform;

        // The UI lies around its own camera, far from the road.
        GameObject ui = Obj("LevelUI", null, 0, 1000);
        LevelUIController levelUI = ui.AddComponent<LevelUIController>();
        levelUI.uiCamera = Add<Camera>("UICamera", ui.transform);
        levelUI.pointA = Obj("pointA", ui.transform, -8, 4).transform;
        levelUI.pointB = Obj("pointB", ui.transform, 8, 4).transform;
        levelUI.skullIcon = Obj("skullIcon", ui.transform);
        levelUI.skullIcon.AddComponent<tk2dSprite>();
        levelUI.coin = Obj("coin", scenePrefabs.transform);
        levelUI.coin.AddComponent<tk2dSprite>();
        levelUI.bezierPathTransforms = Enumerable.Range(0, 4).Select(i => Obj("bezier" + i, ui.transform, i, i % 2).transform).ToArray();
        levelUI.resultScreen = Obj("ResultScreen", ui.transform, 0, 0, false);
        Fill(levelUI, levelUI.resultScreen, "resultScreenWindow", "resultScreenBgSprite", "distanceText", "distanceValue", "distancePriceText",
            "zombiesHitText", "zombiesHitValue", "zombiesHitPriceText", "avgSpeedText", "avgSpeedValue", "avgSpeedPriceText", "totalPriceText",
            "totalPrice", "addPrice", "progressBar", "maxDistanceMarkerOnProgressBar", "addButton", "glare", "resultScreenStageText",
            "resultScreenDistanceText", "resultScreenZombiesHitText", "resultScreenAvarageSpeedText", "resultScreenTotalCashText",
            "resultScreenGarageBtnText", "resultScreenAdText");
        levelUI.pauseScreen = Obj("PauseScreen", ui.transform, 0, 0, false);
        Fill(levelUI, levelUI.pauseScreen, "pauseBackgroundSprite", "pauseWindow", "musicBtnBg", "disabledMusicGO", "soundBtnBg",
            "disabledSoundGO", "pauseWindowHeaderText", "pauseResumeBtnText", "pauseInstructionBtnText", "pauseGarageBtnText");
        levelUI.instructionScreen = Obj("InstructionScreen", ui.transform, 0, 0, false);
        Fill(levelUI, levelUI.instructionScreen, "instructionBackgroundSprite", "instructionWindow", "instructionWindowHeaderText",
            "instructionText", "instructionTextScrollArea");
        levelUI.turboTutGO = Obj("TurboTutorial", ui.transform, 0, 0, false);
        Fill(levelUI, levelUI.turboTutGO, "turboTut1Text", "turboTut2Text", "turboTut3Text");
        LevelMusicController music = Add<LevelMusicController>("LevelMusic");
        Fill(music);
        levelUI.levelMusicController = music;
        levelUI.ammunationCounter = Obj("ammunationCounter", ui.transform);
        Fill(levelUI, levelUI.ammunationCounter, "ammunationText");
        // Runs after the screen-specific calls, so their fields are already wired and skipped.
        Fill(levelUI);
        Inactive(levelUI.glare, levelUI.text1, levelUI.text2, levelUI.text3, levelUI.UiBlockerGamePause, levelUI.UiBlockerPauseInstructions);

        DashboardController dashboard = Add<DashboardController>("Dashboard", ui.transform);
        Fill(dashboard);
        levelController.levelUIController = levelUI;
        levelController.dashboardController = dashboard;
        levelController.levelMusicController = music;
        Add<UnityVideoAds>("UnityVideoAds").levelUIController = levelUI;
        Add<FPSCounter>("FPSCounter");

        // The road: ground along the section and the checkpoint at its end.
        Layer(Obj("Ground", null, length / 2, -1.4f), "Ground").AddComponent<BoxCollider2D>().size = new Vector2(length + 200, 1);
        // The ground above is centred at length / 2 and is 200 wider than the section, so it
        // reaches 100 past both the start and this end trigger, which stands 10 tall at x =
        // length.
        GameObject end = Obj("Checkpoint", null, length, 0);
        BoxCollider2D endTrigger = end.AddComponent<BoxCollider2D>();
        endTrigger.size = new Vector2(1, 10);
        endTrigger.isTrigger = true;
        end.AddComponent<Checkpoint>().levelController = levelController;

        // Placements scale with the length. For a length of 200: boxes at 40, 80 and 120, barrel
        // at 140, zombies at 60, 110 and 160, big zombie at 110, the obstacle group at 90 and the
        // saw at 130.
        for (int i = 1; i <= 3; i++) BuildBox("Box" + i, null, length * i / 5, 0);
        BuildBarrel(length * 0.7f);
        for (int i = 1; i <= 3; i++) BuildZombie<Zombie>("Zombie" + i, length * i / 4 + 10, 1);
        BuildZombie<BigZombie>("BigZombie", length * 0.55f, 1.5f);
        BuildPools(scenePrefabs, length * 0.45f);
        Add<CircularSaw>("CircularSaw", null, length * 0.65f, 1).rotationSpeed = 90;
    }

    // A destructible box on layer Dest_Obj with three fragments that fly off when it breaks.
    public static DestructableBase BuildBox(string name, Transform parent, float x, float y)
    {
        // Each fragment and its Rigidbody2D sit at the same index in the two arrays, and each
        // fragment's Indestructible points back to this box.
        GameObject box = Layer(Obj(name, parent, x, y), "Dest_Obj");
        DestructableBase destructable = box.AddComponent<DestructableBase>();
        destructable._rigidbody2D = box.AddComponent<Rigidbody2D>();
        destructable._boxCollider2D = box.AddComponent<BoxCollider2D>();
        destructable._meshRenderer = box.AddComponent<MeshRenderer>();
        destructable.audioSource = box.AddComponent<AudioSource>();
        destructable.audioClip = new AudioClip { name = "boxBreak" };
        destructable.destructionImpulse = 5f;
        destructable.fragments = new GameObject[3];
        destructable.fragmentRigidBodies = new Rigidbody2D[3];
        for (int i = 0; i < 3; i++)
        {
            // Fragments start inactive, spread at x = -0.3, 0 and 0.3 around the box centre.
            GameObject fragment = Layer(Obj("Fragment" + (i + 1), box.transform, (i - 1) * 0.3f, 0, false), "Fragments_AC_Zombies");
            Indestructible indestructible = fragment.AddComponent<Indestructible>();
            indestructible.destructableBase = destructable;
            indestructible._rigidbody2D = destructable.fragmentRigidBodies[i] = fragment.AddComponent<Rigidbody2D>();
            fragment.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
            fragment.AddComponent<MeshRenderer>();
            destructable.fragments[i] = fragment;
        }
        return destructable;
    }

    static void BuildBarrel(float x)
    {
        GameObject barrel = Layer(Obj("Barrel", null, x, 0), "Barel");
        barrel.AddComponent<Rigidbody2D>();
        ExplosionForce explosion = barrel.AddComponent<ExplosionForce>();
        explosion.bx2D = barrel.AddComponent<BoxCollider2D>();
        explosion.barelGraphics = Obj("barelGraphics", barrel.transform);
        Fill(explosion);
    }

    static void BuildZombie<T>(string name, float x, float height) where T : Component
    {
        GameObject zombie = Layer(Obj(name, null, x, 0), "Zombie");
        Rigidbody2D body = zombie.AddComponent<Rigidbody2D>();
        body.drag = 1;
        zombie.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, height);
        // T must have a public field named _rigidbody2D, as Zombie and BigZombie do. For any other
        // T, GetField returns null and this call throws.
        typeof(T).GetField("_rigidbody2D").SetValue(zombie.AddComponent<T>(), body);
    }

    // An ObstaclePooller whose trigger swaps its obstacles for pooled boxes or planks of the quality's templates.
    static void BuildPools(GameObject scenePrefabs, float x)
    {
        GameObject poolsGO = Obj("ObjectPooller");
        poolsGO.tag = "ObjectPooller";
        ObjectPooller pooller = poolsGO.AddComponent<ObjectPooller>();
        // Each public GameObject field gets its own template under the inactive holder before Fill
        // runs, so Fill skips them.
        foreach (FieldInfo f in typeof(ObjectPooller).GetFields().Where(f => f.FieldType == typeof(GameObject)))
            f.SetValue(pooller, Obj(f.Name, scenePrefabs.transform));
        Fill(pooller);
        // Each plank pool gets its own WoodPlank template and fills itself on start.
        foreach (EZObjectPool plankPool in new[] { pooller.op_WoodPlank_1, pooller.op_WoodPlank_2, pooller.op_WoodPlank_3 })
        {
            plankPool.Template = Obj("WoodPlank", scenePrefabs.transform);
            plankPool.InstantiateOnStart = true;
        }

        GameObject obstacles = Obj("Obstacles", null, x, 0);
        // The trigger sits 15 units before the obstacle group, so the car crosses it first.
        ObstaclePooller obstaclePooller = Obj("ObstaclePooller", obstacles.transform, -15, 0).AddComponent<ObstaclePooller>();
        obstaclePooller.boxCollider = obstaclePooller.gameObject.AddComponent<BoxCollider2D>();
        obstaclePooller.boxCollider.size = new Vector2(1, 10);
        obstaclePooller.boxCollider.isTrigger = true;
        obstaclePooller.objectIDs = new ObjectToPoolID[2];
        for (int i = 0; i < 2; i++)
        {
            // Obstacles sit at x offsets 0 and 2, three units up, with IDs 1 and 2.
            obstaclePooller.objectIDs[i] = Obj("Obstacle" + (i + 1), obstacles.transform, i * 2, 3).AddComponent<ObjectToPoolID>();
            obstaclePooller.objectIDs[i].ID = i + 1;
        }
    }
}
