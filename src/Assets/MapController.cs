/*
 * Drives the level map shown between races: it lays out and recolours the route checkpoints, draws
 * dotted lines between them, places the position marker, restores each car's visible upgrades and
 * removes car locks. Progress comes from the shared GameController fields actualLevel,
 * actualSection, actualCarIndex and levelUp, plus the "gameFinished" PlayerPrefs key, which forces
 * the full route of four levels times three sections. The route index is (level - 1) * 3 +
 * section, so level 2 section 1 is checkpoint 4, which is array index 3. MapGameFinished builds a
 * static map, while MapSectionFinished builds the map up to the previous checkpoint and then
 * AnimateDots animates the last step. That last step ends with a car unlock and an optional
 * rate-us popup.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;


public class MapController : MonoBehaviour
{
    /// <summary>
    /// Every dotted-line instance is created under this parent, and InitMap destroys all of its
    /// children before redrawing.
    /// </summary>
    [Header("LR Parent")]
    public GameObject lineRenderersParent;

    /// <summary>
    /// Route checkpoints in travel order, three per level, so the full route uses twelve entries.
    /// InitMap moves these sprites, and they are recoloured between redCircleColor and
    /// lockedRedCircleColor.
    /// </summary>
    [Header("Checkpoints")]
    public tk2dSprite[] checkpoints;
    /// <summary>
    /// One middle sprite per level, indexed by level - 1, coloured white or locked white as levels
    /// unlock.
    /// </summary>
    [Space(5)]
    public tk2dSprite[] mainCheckpointsMidles;
    [Space(15)]

    [Header("Actual position marker")]
    public GameObject marker;
    [Space(15)]

    [Header("Colors")]
    public Color redCircleColor;
    public Color whiteCircleColor;
    public Color lockedRedCircleColor;
    public Color lockedWhiteCircleColor;
    [Space(15)]

    [Header("Line Renderer Prefab")]
    public GameObject lineRenderer;
    [Space(15)]

    [Header("Cars")]
    public GameObject dodge;
    public GameObject porsche;
    public GameObject mercedes;
    public GameObject minicooper;
    [Space(15)]

    [Header("Locks and Sheets")]
    public tk2dSprite dodgeLock;
    public tk2dSprite dodgeSheet;
    public tk2dSprite porscheLock;
    public tk2dSprite porscheSheet;
    public tk2dSprite mercedesLock;
    public tk2dSprite mercedesSheet;
    [Space(15)]

    [Header("Rate Us")]
    public GameObject rateUsScreen;
    public GameObject rateUsWindow;
    public tk2dTiledSprite rateUsFader;
    [Space(15)]

    public GameObject map;
    [Space(15)]

    public GameObject leftTutorialArrow;
    public GameObject rightTutrialArrow;
    [Space(15)]

    public MenuUIController uiController;
    [Space(15)]

    public GameObject endInfoGO;

    /// <summary>
    /// Holds the stored "showRateUs" preference as read in MapSectionFinished; true means the popup
    /// may still be offered.
    /// </summary>
    private bool gameRated = true;
    /// <summary>
    /// Can be left empty in the inspector; Start then looks it up by tag.
    /// </summary>
    public GameController gameController;
    private List<GameObject> lineRenderers = new List<GameObject>();

    /// <summary>
    /// Set by MapSectionFinished at the chosen level/section points. The callback at the end of
    /// AnimateDots reads it, and ShowRateUs clears it once the fade-in finishes.
    /// </summary>
    public bool showRateUs;

    /// <summary>
    /// Index of the checkpoint whose colour is being tweened. It is kept in a field because the
    /// LeanTween colour callback only receives the colour.
    /// </summary>
    private int checkpointToUnlockID;
    /// <summary>
    /// Level-middle index being faded to white by UnlockMainCheckpointMiddleColorFade, set just
    /// before that tween starts.
    /// </summary>
    private int mainCheckPointMiddleToUnlockID;

    /// <summary>
    /// Resolves the controller and seeds the rate-us preference before any map method runs, since
    /// every map method dereferences gameController.
    /// </summary>
    void Start()
    {
        // Only searches the scene when no reference was assigned; a missing "GameController" tag
        // would make GetComponent throw here.
        if(gameController == null)
        {
            gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        }

        // The default is written only when the key is absent, so a false saved by RateUs survives
        // restarts.
        if (!PlayerPrefs.HasKey("showRateUs"))
            PlayerPrefsX.SetBool("showRateUs", true);
    }

    /// <summary>
    /// Builds the static map for the current progress and then clears the controller's flags so the
    /// map is not rebuilt again.
    /// </summary>
    public void MapGameFinished()
    {       
        // InitMap runs first because it also refreshes the cars; SetUnlockedCars then hides locks
        // using the current car index, with no delayed animation.
        InitMap();
        SetUnlockedCars();
        gameController.showMap = false;
        gameController.gameFinished = false;
    }

    public void ShowEndInfo()
    {
        endInfoGO.SetActive(true);
    }

    public void HideEndInfo()
    {
        endInfoGO.SetActive(false);
    }

    /// <summary>
    /// Runs after a section ends: it shows the map as it was before this section, then AnimateDots
    /// animates reaching the new checkpoint. Because the order matters, colours and the marker are
    /// set first, then lines, then visibility, and the animation comes last.
    /// </summary>
    public void MapSectionFinished()
    {
        var lvl = gameController.actualLevel;
        var sec = gameController.actualSection;

        // A stored true here means the player has not rated yet; RateUs stores false.
        gameRated = PlayerPrefsX.GetBool("showRateUs");

        // The rate-us popup is only offered after these four progress points: level 1 section 2,
        // and section 1 of levels 2, 3 and 4.
        if (((lvl == 1 && sec == 2) || (lvl == 2 && sec == 1) || (lvl == 3 && sec == 1) || (lvl == 4 && sec == 1)))
        {
            if (gameRated)
                showRateUs = true;
        }

        // Refreshes car upgrades before the map becomes visible so no stale parts are seen.
        SetCars();
        InitMapAfterEndSection();
        DrawDottedLinesEndSection();
        map.SetActive(true);
        // On a level-up the newest car keeps its lock here, because UnlockCar animates it away
        // when the marker arrives.
        if (!gameController.levelUp)
        {
            SetUnlockedCars();
        }
        else
        {
            SetUnlockedCarsAfterEndSection();
        }
        // AnimateDots reads levelUp before resetting it, so it must run after the unlock branch
        // above has used the flag.
        AnimateDots();
        gameController.showMap = false;
        gameController.gameFinished = false;
    }

    /// <summary>
    /// The arrows toggle only until the "tutorialStep1" key exists; after that, calls leave them in
    /// their current state.
    /// </summary>
    public void SetTutorialArrows(bool enabled)
    {
        if(!PlayerPrefs.HasKey("tutorialStep1"))
        {
            leftTutorialArrow.SetActive(enabled);
            rightTutrialArrow.SetActive(enabled);
        }
    }

    /// <summary>
    /// Hides the lock and sheet sprites of every car up to actualCarIndex. Index 0 has no lock, and
    /// locks are only ever hidden here, never shown again.
    /// </summary>
    public void SetUnlockedCars()
    {
        // With the game finished, all three locked cars are opened whatever the car index.
        if (PlayerPrefs.HasKey("gameFinished"))
        {
            dodgeLock.gameObject.SetActive(false);
            dodgeSheet.gameObject.SetActive(false);
            porscheLock.gameObject.SetActive(false);
            porscheSheet.gameObject.SetActive(false);
            mercedesLock.gameObject.SetActive(false);
            mercedesSheet.gameObject.SetActive(false);
        }
        else
        {
            // Thresholds are cumulative: for example index 2 opens both dodgeLock/dodgeSheet
            // (index 1) and porscheLock/porscheSheet (index 2).
            if (gameController.actualCarIndex >= 1)
            {
                dodgeLock.gameObject.SetActive(false);
                dodgeSheet.gameObject.SetActive(false);
            }
            if (gameController.actualCarIndex >= 2)
            {
                porscheLock.gameObject.SetActive(false);
                porscheSheet.gameObject.SetActive(false);
            }
            if (gameController.actualCarIndex >= 3)
            {
                mercedesLock.gameObject.SetActive(false);
                mercedesSheet.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same as SetUnlockedCars but one car behind, so the newest car's lock stays visible for
    /// UnlockCar to animate.
    /// </summary>
    private void SetUnlockedCarsAfterEndSection()
    {
        if (PlayerPrefs.HasKey("gameFinished"))
        {
            dodgeLock.gameObject.SetActive(false);
            dodgeSheet.gameObject.SetActive(false);
            porscheLock.gameObject.SetActive(false);
            porscheSheet.gameObject.SetActive(false);
            mercedesLock.gameObject.SetActive(false);
            mercedesSheet.gameObject.SetActive(false);
        }
        else
        {
            // Example: actualCarIndex 2 gives 1, so only the index-1 lock is hidden now and the
            // index-2 lock waits for UnlockCar(2).
            if ((gameController.actualCarIndex - 1) >= 1)
            {
                dodgeLock.gameObject.SetActive(false);
                dodgeSheet.gameObject.SetActive(false);
            }
            if ((gameController.actualCarIndex - 1) >= 2)
            {
                porscheLock.gameObject.SetActive(false);
                porscheSheet.gameObject.SetActive(false);
            }
            if ((gameController.actualCarIndex - 1) >= 3)
            {
                mercedesLock.gameObject.SetActive(false);
                mercedesSheet.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Animates the removal of one car's lock. The sheet fades out over 0.7 s while the lock rises
    /// 1.5 units and fades over 0.4 s after a 0.2 s delay. Ids other than 1, 2 and 3 do nothing.
    /// </summary>
    private void UnlockCar(int carId)
    {
        // A finished game has already had every lock hidden by SetUnlockedCars, so there is
        // nothing to animate.
        if (PlayerPrefs.HasKey("gameFinished"))
            return;

        if (carId == 1)
        {
            // Each fade writes a fresh white colour with the tweened alpha, so any tint on the
            // sprite is replaced by white.
            LeanTween.value(1.0f, 0.0f, 0.7f).setOnUpdate((float a) =>
            {
                Color c = Color.white;
                c.a = a;
                dodgeSheet.color = c;
            });
            // The target is computed from the lock's current local height, so calling this again
            // for the same car raises the lock a further 1.5 units.
            LeanTween.moveLocalY(dodgeLock.gameObject, dodgeLock.transform.localPosition.y + 1.5f, 0.7f);

            LeanTween.value(1.0f, 0.0f, 0.4f).setOnUpdate((float a) =>
            {
                Color c = Color.white;
                c.a = a;
                dodgeLock.color = c;
            }).setDelay(0.2f);
        } 
        else if (carId == 2)
        {
            LeanTween.value(1.0f, 0.0f, 0.7f).setOnUpdate((float a) =>
            {
                Color c = Color.white;
                c.a = a;
                porscheSheet.color = c;
            });
            LeanTween.moveLocalY(porscheLock.gameObject, porscheLock.transform.localPosition.y + 1.5f, 0.7f);

            LeanTween.value(1.0f, 0.0f, 0.4f).setOnUpdate((float a) =>
            {
                Color c = Color.white;
                c.a = a;
                porscheLock.color = c;
            }).setDelay(0.2f);
        }
        else if (carId == 3)
        {
            LeanTween.value(1.0f, 0.0f, 0.7f).setOnUpdate((float a) =>
            {
                Color c = Color.white;
                c.a = a;
                mercedesSheet.color = c;
            });
            LeanTween.moveLocalY(mercedesLock.gameObject, mercedesLock.transform.localPosition.y + 1.5f, 0.7f);

            LeanTween.value(1.0f, 0.0f, 0.4f).setOnUpdate((float a) =>
            {
                Color c = Color.white;
                c.a = a;
                mercedesLock.color = c;
            }).setDelay(0.2f);
        }
    }
    
    // Needed when main.scene started (car are instantiated from prefabs so need to be udpated)
    public void SetCars()
    {
        // Each car's children are looked up by position: 0 holds the upgrade parts, 1 the tyre
        // sprite and 2 the wheel sprite, and the mercedes object has a second tyre sprite at child
        // 3. unlockedUpdatesLevel is indexed by car index 0 to 3 and then by upgrade id.
        GameObject updates;
        tk2dSprite tires0, tires1, wheels;

        // Show unlock buttons or not
        if (PlayerPrefs.HasKey("gameFinished"))
        {
            // SetCars Minicooper
            updates = minicooper.transform.GetChild(0).gameObject;
            tires0 = minicooper.transform.GetChild(1).GetComponent<tk2dSprite>();
            wheels = minicooper.transform.GetChild(2).GetComponent<tk2dSprite>();

            // Parts are matched by child name. They are only ever activated, never deactivated, so
            // a lower stored level does not hide parts that are already shown.
            foreach (Transform update in updates.transform)
            {
                // The armour level is cumulative: for example level 2 shows update1 and update2
                // but not update3.
                if (update.name == "update1" && GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.ARMOR_ID] >= 1)
                    update.gameObject.SetActive(true);
                if (update.name == "update2" && GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.ARMOR_ID] >= 2)
                    update.gameObject.SetActive(true);
                if (update.name == "update3" && GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.ARMOR_ID] >= 3)
                    update.gameObject.SetActive(true);
                // Turbo and weapon are on/off: any non-zero level shows the part.
                if (update.name == "turbo" && GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.TURBO_ID] != 0)
                    update.gameObject.SetActive(true);
                if (update.name == "weapon" && GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.WEAPON_ID] != 0)
                    update.gameObject.SetActive(true);
            }

            // Wheel levels 0 to 3 map to Utils.tier1 to tier4 for both wheel and tyre sprites; any
            // other value leaves the sprites as they were.
            if (GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.WHEEL_ID] == 0)
            {
                wheels.SetSprite(Utils.tier1);
                tires0.SetSprite(Utils.tier1);
            }
            if (GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.WHEEL_ID] == 1)
            {
                wheels.SetSprite(Utils.tier2);
                tires0.SetSprite(Utils.tier2);
            }
            if (GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.WHEEL_ID] == 2)
            {
                wheels.SetSprite(Utils.tier3);
                tires0.SetSprite(Utils.tier3);
            }
            if (GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.WHEEL_ID] == 3)
            {
                wheels.SetSprite(Utils.tier4);
                tires0.SetSprite(Utils.tier4);
            }

            // SetCars Dodge
            updates = dodge.transform.GetChild(0).gameObject;
            tires0 = dodge.transform.GetChild(1).GetComponent<tk2dSprite>();
            wheels = dodge.transform.GetChild(2).GetComponent<tk2dSprite>();

            foreach (Transform update in updates.transform)
            {
                if (update.name == "update1" && GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.ARMOR_ID] >= 1)
                    update.gameObject.SetActive(true);
                if (update.name == "update2" && GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.ARMOR_ID] >= 2)
                    update.gameObject.SetActive(true);
                if (update.name == "update3" && GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.ARMOR_ID] >= 3)
                    update.gameObject.SetActive(true);
                if (update.name == "turbo" && GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.TURBO_ID] != 0)
                    update.gameObject.SetActive(true);
                if (update.name == "weapon" && GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.WEAPON_ID] != 0)
                    update.gameObject.SetActive(true);
            }

            if (GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.WHEEL_ID] == 0)
            {
                wheels.SetSprite(Utils.tier1);
                tires0.SetSprite(Utils.tier1);
            }
            if (GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.WHEEL_ID] == 1)
            {
                wheels.SetSprite(Utils.tier2);
                tires0.SetSprite(Utils.tier2);

            }
            if (GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.WHEEL_ID] == 2)
            {
                wheels.SetSprite(Utils.tier3);
                tires0.SetSprite(Utils.tier3);
            }
            if (GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.WHEEL_ID] == 3)
            {
                wheels.SetSprite(Utils.tier4);
                tires0.SetSprite(Utils.tier4);
            }

            // SetCars Porsche
            updates = porsche.transform.GetChild(0).gameObject;
            tires0 = porsche.transform.GetChild(1).GetComponent<tk2dSprite>();
            wheels = porsche.transform.GetChild(2).GetComponent<tk2dSprite>();

            foreach (Transform update in updates.transform)
            {
                if (update.name == "update1" && GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.ARMOR_ID] >= 1)
                    update.gameObject.SetActive(true);
                if (update.name == "update2" && GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.ARMOR_ID] >= 2)
                    update.gameObject.SetActive(true);
                if (update.name == "update3" && GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.ARMOR_ID] >= 3)
                    update.gameObject.SetActive(true);
                if (update.name == "turbo" && GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.TURBO_ID] != 0)
                    update.gameObject.SetActive(true);
                if (update.name == "weapon" && GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.WEAPON_ID] != 0)
                    update.gameObject.SetActive(true);
            }

            if (GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.WHEEL_ID] == 0)
            {
                wheels.SetSprite(Utils.tier1);
                tires0.SetSprite(Utils.tier1);
            }
            if (GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.WHEEL_ID] == 1)
            {
                wheels.SetSprite(Utils.tier2);
                tires0.SetSprite(Utils.tier2);

            }
            if (GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.WHEEL_ID] == 2)
            {
                wheels.SetSprite(Utils.tier3);
                tires0.SetSprite(Utils.tier3);
            }
            if (GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.WHEEL_ID] == 3)
            {
                wheels.SetSprite(Utils.tier4);
                tires0.SetSprite(Utils.tier4);
            }

            // SetCars Mercedes
            updates = mercedes.transform.GetChild(0).gameObject;
            tires0 = mercedes.transform.GetChild(1).GetComponent<tk2dSprite>();
            wheels = mercedes.transform.GetChild(2).GetComponent<tk2dSprite>();
            // Only this car has the extra tyre sprite, and it gets the same tier as the others.
            tires1 = mercedes.transform.GetChild(3).GetComponent<tk2dSprite>();

            foreach (Transform update in updates.transform)
            {
                if (update.name == "update1" && GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.ARMOR_ID] >= 1)
                    update.gameObject.SetActive(true);
                if (update.name == "update2" && GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.ARMOR_ID] >= 2)
                    update.gameObject.SetActive(true);
                if (update.name == "update3" && GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.ARMOR_ID] >= 3)
                    update.gameObject.SetActive(true);
                if (update.name == "turbo" && GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.TURBO_ID] != 0)
                    update.gameObject.SetActive(true);
                if (update.name == "weapon" && GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.WEAPON_ID] != 0)
                    update.gameObject.SetActive(true);
            }

            if (GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.WHEEL_ID] == 0)
            {
                wheels.SetSprite(Utils.tier1);
                tires0.SetSprite(Utils.tier1);
                tires1.SetSprite(Utils.tier1);
            }
            if (GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.WHEEL_ID] == 1)
            {
                wheels.SetSprite(Utils.tier2);
                tires0.SetSprite(Utils.tier2);
                tires1.SetSprite(Utils.tier2);
            }
            if (GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.WHEEL_ID] == 2)
            {
                wheels.SetSprite(Utils.tier3);
                tires0.SetSprite(Utils.tier3);
                tires1.SetSprite(Utils.tier3);
            }
            if (GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.WHEEL_ID] == 3)
            {
                wheels.SetSprite(Utils.tier4);
                tires0.SetSprite(Utils.tier4);
                tires1.SetSprite(Utils.tier4);
            }
        }
        else
        {
            // Before the game is finished, only cars up to actualCarIndex are refreshed, and the
            // blocks are cumulative in the same way as the lock thresholds.
            if (gameController.actualCarIndex >= 0)
            {
                // SetCars Minicooper
                updates = minicooper.transform.GetChild(0).gameObject;
                tires0 = minicooper.transform.GetChild(1).GetComponent<tk2dSprite>();
                wheels = minicooper.transform.GetChild(2).GetComponent<tk2dSprite>();

                foreach (Transform update in updates.transform)
                {
                    if (update.name == "update1" && GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.ARMOR_ID] >= 1)
                        update.gameObject.SetActive(true);
                    if (update.name == "update2" && GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.ARMOR_ID] >= 2)
                        update.gameObject.SetActive(true);
                    if (update.name == "update3" && GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.ARMOR_ID] >= 3)
                        update.gameObject.SetActive(true);
                    if (update.name == "turbo" && GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.TURBO_ID] != 0)
                        update.gameObject.SetActive(true);
                    if (update.name == "weapon" && GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.WEAPON_ID] != 0)
                        update.gameObject.SetActive(true);
                }

                if (GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.WHEEL_ID] == 0)
                {
                    wheels.SetSprite(Utils.tier1);
                    tires0.SetSprite(Utils.tier1);
                }
                if (GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.WHEEL_ID] == 1)
                {
                    wheels.SetSprite(Utils.tier2);
                    tires0.SetSprite(Utils.tier2);
                }
                if (GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.WHEEL_ID] == 2)
                {
                    wheels.SetSprite(Utils.tier3);
                    tires0.SetSprite(Utils.tier3);
                }
                if (GameProperties.Instance.unlockedUpdatesLevel[0][GameProperties.WHEEL_ID] == 3)
                {
                    wheels.SetSprite(Utils.tier4);
                    tires0.SetSprite(Utils.tier4);
                }
            }

            if (gameController.actualCarIndex >= 1)
            {
                // SetCars Dodge
                updates = dodge.transform.GetChild(0).gameObject;
                tires0 = dodge.transform.GetChild(1).GetComponent<tk2dSprite>();
                wheels = dodge.transform.GetChild(2).GetComponent<tk2dSprite>();

                foreach (Transform update in updates.transform)
                {
                    if (update.name == "update1" && GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.ARMOR_ID] >= 1)
                        update.gameObject.SetActive(true);
                    if (update.name == "update2" && GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.ARMOR_ID] >= 2)
                        update.gameObject.SetActive(true);
                    if (update.name == "update3" && GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.ARMOR_ID] >= 3)
                        update.gameObject.SetActive(true);
                    if (update.name == "turbo" && GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.TURBO_ID] != 0)
                        update.gameObject.SetActive(true);
                    if (update.name == "weapon" && GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.WEAPON_ID] != 0)
                        update.gameObject.SetActive(true);
                }

                if (GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.WHEEL_ID] == 0)
                {
                    wheels.SetSprite(Utils.tier1);
                    tires0.SetSprite(Utils.tier1);
                }
                if (GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.WHEEL_ID] == 1)
                {
                    wheels.SetSprite(Utils.tier2);
                    tires0.SetSprite(Utils.tier2);

                }
                if (GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.WHEEL_ID] == 2)
                {
                    wheels.SetSprite(Utils.tier3);
                    tires0.SetSprite(Utils.tier3);
                }
                if (GameProperties.Instance.unlockedUpdatesLevel[1][GameProperties.WHEEL_ID] == 3)
                {
                    wheels.SetSprite(Utils.tier4);
                    tires0.SetSprite(Utils.tier4);
                }
            }
            if (gameController.actualCarIndex >= 2)
            {
                // SetCars Porsche
                updates = porsche.transform.GetChild(0).gameObject;
                tires0 = porsche.transform.GetChild(1).GetComponent<tk2dSprite>();
                wheels = porsche.transform.GetChild(2).GetComponent<tk2dSprite>();

                foreach (Transform update in updates.transform)
                {
                    if (update.name == "update1" && GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.ARMOR_ID] >= 1)
                        update.gameObject.SetActive(true);
                    if (update.name == "update2" && GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.ARMOR_ID] >= 2)
                        update.gameObject.SetActive(true);
                    if (update.name == "update3" && GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.ARMOR_ID] >= 3)
                        update.gameObject.SetActive(true);
                    if (update.name == "turbo" && GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.TURBO_ID] != 0)
                        update.gameObject.SetActive(true);
                    if (update.name == "weapon" && GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.WEAPON_ID] != 0)
                        update.gameObject.SetActive(true);
                }

                if (GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.WHEEL_ID] == 0)
                {
                    wheels.SetSprite(Utils.tier1);
                    tires0.SetSprite(Utils.tier1);
                }
                if (GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.WHEEL_ID] == 1)
                {
                    wheels.SetSprite(Utils.tier2);
                    tires0.SetSprite(Utils.tier2);

                }
                if (GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.WHEEL_ID] == 2)
                {
                    wheels.SetSprite(Utils.tier3);
                    tires0.SetSprite(Utils.tier3);
                }
                if (GameProperties.Instance.unlockedUpdatesLevel[2][GameProperties.WHEEL_ID] == 3)
                {
                    wheels.SetSprite(Utils.tier4);
                    tires0.SetSprite(Utils.tier4);
                }
            }
            if (gameController.actualCarIndex >= 3)
            {
                // SetCars Mercedes
                updates = mercedes.transform.GetChild(0).gameObject;
                tires0 = mercedes.transform.GetChild(1).GetComponent<tk2dSprite>();
                wheels = mercedes.transform.GetChild(2).GetComponent<tk2dSprite>();
                tires1 = mercedes.transform.GetChild(3).GetComponent<tk2dSprite>();

                foreach (Transform update in updates.transform)
                {
                    if (update.name == "update1" && GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.ARMOR_ID] >= 1)
                        update.gameObject.SetActive(true);
                    if (update.name == "update2" && GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.ARMOR_ID] >= 2)
                        update.gameObject.SetActive(true);
                    if (update.name == "update3" && GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.ARMOR_ID] >= 3)
                        update.gameObject.SetActive(true);
                    if (update.name == "turbo" && GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.TURBO_ID] != 0)
                        update.gameObject.SetActive(true);
                    if (update.name == "weapon" && GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.WEAPON_ID] != 0)
                        update.gameObject.SetActive(true);
                }

                if (GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.WHEEL_ID] == 0)
                {
                    wheels.SetSprite(Utils.tier1);
                    tires0.SetSprite(Utils.tier1);
                    tires1.SetSprite(Utils.tier1);
                }
                if (GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.WHEEL_ID] == 1)
                {
                    wheels.SetSprite(Utils.tier2);
                    tires0.SetSprite(Utils.tier2);
                    tires1.SetSprite(Utils.tier2);

                }
                if (GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.WHEEL_ID] == 2)
                {
                    wheels.SetSprite(Utils.tier3);
                    tires0.SetSprite(Utils.tier3);
                    tires1.SetSprite(Utils.tier3);
                }
                if (GameProperties.Instance.unlockedUpdatesLevel[3][GameProperties.WHEEL_ID] == 3)
                {
                    wheels.SetSprite(Utils.tier4);
                    tires0.SetSprite(Utils.tier4);
                    tires1.SetSprite(Utils.tier4);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the map from scratch: it removes old lines, colours reached checkpoints and level
    /// middles, spaces the checkpoints evenly, refreshes the cars, draws lines up to the current
    /// checkpoint and places the marker there.
    /// </summary>
    public void InitMap()
    {
        // The child count is captured once and children are addressed by index; Destroy takes
        // effect after the frame, so the indices stay valid while the loop runs.
        for (int i = lineRenderersParent.transform.childCount, j = 0; j < i; j++)
        {
            Destroy(lineRenderersParent.transform.GetChild(j).gameObject);
        }

        // These copies are overridden to level 4 section 3, the twelfth checkpoint, once the game
        // is finished; actLevelCheckpoints below still uses the controller values.
        var lvl = gameController.actualLevel;
        var sec = gameController.actualSection;

        if (PlayerPrefs.HasKey("gameFinished"))
        {
            lvl = 4;
            sec = 3;
        }

        // Number of reached checkpoints, for example level 3 section 2 gives 8, so indices 0 to 7
        // turn red.
        int actLevelCheckpoints = (gameController.actualLevel - 1) * 3 + gameController.actualSection;

        if (PlayerPrefs.HasKey("gameFinished"))
        {
            int checkpointsCnt = (lvl - 1) * 3 + sec;

            for (int i = 0; i < checkpointsCnt; i++)
            {
                checkpoints[i].color = redCircleColor;

            }

            for (int i = 0; i < lvl; i++)
            {
                mainCheckpointsMidles[i].color = whiteCircleColor;

            }
        }
        else
        {
            for (int i = 0; i < actLevelCheckpoints; i++)
            {
                checkpoints[i].color = redCircleColor;

            }

            for (int i = 0; i < lvl; i++)
            {
                mainCheckpointsMidles[i].color = whiteCircleColor;
            }
        }

        // This instance is only used to read the prefab's line width, which scales the checkpoint
        // spacing below. It is created after the cleanup loop, so it stays under the parent.
        GameObject lineObject = Instantiate(lineRenderer, Vector3.zero, Quaternion.identity, lineRenderersParent.transform);
        LineRenderRepeat dottedLine = lineObject.GetComponent<LineRenderRepeat>();
        var l_scale = dottedLine.line.widthMultiplier;
        // The group size of three matches the three sections per level.
        float offset = 3.0f;


        // Each checkpoint after the first is moved along the direction from the previous, already
        // moved, checkpoint to a fixed distance of 9 or 8 times the line width. Repeat calls with
        // the same width therefore leave the points where they are.
        for (int i = 0; i < checkpoints.Length - 1; i++)
        {
            // The step is 9 widths when i or i + 1 is a multiple of 3, otherwise 8. Indices 0, 2,
            // 3, 5, 6, 8, 9 use 9 and indices 1, 4, 7, 10 use 8, which gives the gaps around group
            // borders the longer step.
            if (((i % offset == 0) || ((i + 1) % offset == 0)))
            {
                Vector3 step = 9f * l_scale * (checkpoints[i + 1].transform.position - checkpoints[i].transform.position).normalized + checkpoints[i].transform.position;
                checkpoints[i + 1].transform.position = step;
            }
            else
            {
                Vector3 step = 8f * l_scale * (checkpoints[i + 1].transform.position - checkpoints[i].transform.position).normalized + checkpoints[i].transform.position;
                checkpoints[i + 1].transform.position = step;
            }
        }

        // The cars are refreshed here and lines are drawn only after the checkpoints have been
        // moved, so the lines meet their final positions.
        SetCars();
        DrawDottedLines();
        SetActualCheckpointPosition();
    }

    /// <summary>
    /// Colours the map as it was before the section just finished: the new checkpoint and, on a
    /// level-up, the new level middle stay locked so AnimateDots can fade them in. It does not
    /// reposition checkpoints or remove old lines.
    /// </summary>
    private void InitMapAfterEndSection()
    {
        var lvl = gameController.actualLevel;
        var sec = gameController.actualSection;

        if (PlayerPrefs.HasKey("gameFinished"))
        {
            lvl = 4;
            sec = 3;
        }

        // Example: level 2 section 1 gives 4, so indices 0 to 2 turn red and index 3 onward stays
        // locked until AnimateDots fades index 3.
        int actLevelCheckpoints = (gameController.actualLevel - 1) * 3 + gameController.actualSection;

        if (PlayerPrefs.HasKey("gameFinished"))
        {
            for (int i = 0; i < checkpoints.Length; i++)
            {
                checkpoints[i].color = redCircleColor;
            }
        }
        else
        {
            for (int i = 0; i < checkpoints.Length; i++)
            {                
                if (i < (actLevelCheckpoints - 1))
                {
                    checkpoints[i].color = redCircleColor;
                } else
                {
                    checkpoints[i].color = lockedRedCircleColor;
                }                
            }
        }

        // A finished game always paints four level middles; with levelUp set, the fourth uses the
        // locked colour.
        if (PlayerPrefs.HasKey("gameFinished"))
        {
            for (int i = 0; i < 4; i++)
            {
                if (gameController.levelUp)
                {
                    if (i < 3)
                    {
                        mainCheckpointsMidles[i].color = whiteCircleColor;
                    }
                    else
                    {
                        mainCheckpointsMidles[i].color = lockedWhiteCircleColor;
                    }
                }
                else
                {
                    if (i < 4)
                    {
                        mainCheckpointsMidles[i].color = whiteCircleColor;
                    }
                    else
                    {
                        mainCheckpointsMidles[i].color = lockedWhiteCircleColor;
                    }
                }                                
            }
        }
        else
        {
            // Middles at or beyond the current level are not touched by this loop and keep
            // whatever colour they already had.
            for (int i = 0; i < lvl; i++)
            {
                // On a level-up the current level's middle, index lvl - 1, starts locked so
                // AnimateDots can fade it to white.
                if (gameController.levelUp)
                {
                    if (i < lvl - 1)
                    {
                        mainCheckpointsMidles[i].color = whiteCircleColor;
                    }
                    else
                    {
                        mainCheckpointsMidles[i].color = lockedWhiteCircleColor;
                    }
                }
                else
                {
                    if (i < lvl)
                    {
                        mainCheckpointsMidles[i].color = whiteCircleColor;
                    }
                    else
                    {
                        mainCheckpointsMidles[i].color = lockedWhiteCircleColor;
                    }
                }
            }
        }

        SetActualCheckpointPositionAfterEndSection();
    }

    /// <summary>
    /// Draws one static dotted segment between each pair of reached checkpoints. Example: level 2
    /// section 2 reaches 5 checkpoints and draws 4 segments; a finished game draws 11.
    /// </summary>
    public void DrawDottedLines()
    {
        int actLevel = gameController.actualLevel;
        int actSection = gameController.actualSection;

        if (PlayerPrefs.HasKey("gameFinished"))
        {
            actLevel = 4;
            actSection = 3;
        }

        // A count of 1 (level 1 section 1) draws no segment, because the loop needs at least two
        // points.
        int checkpointCount = (actLevel - 1) * 3 + actSection;
        for (int i = 0; i < checkpointCount - 1; i++)
        {
            GameObject lineObject = Instantiate(lineRenderer, Vector3.zero, Quaternion.identity, lineRenderersParent.transform);
            LineRenderRepeat dottedLine = lineObject.GetComponent<LineRenderRepeat>();
            
            dottedLine.startPos = checkpoints[i].transform.position;
            dottedLine.endPos = checkpoints[i + 1].transform.position;
            dottedLine.animate = false;
            dottedLine.Draw();
        }
    }

    /// <summary>
    /// Places the marker on the checkpoint reached before this section and draws static segments up
    /// to it. The segment to the new checkpoint is left for AnimateDots.
    /// </summary>
    public void DrawDottedLinesEndSection()
    {
        int actLevel = gameController.actualLevel;
        int actSection = gameController.actualSection;

        // Previous checkpoint count, for example level 2 section 1 gives 3, so the marker goes to
        // index 2 and segments 0-1 and 1-2 are drawn. Level 1 section 1 gives 0, and the index of
        // -1 below would throw.
        int checkpointCount = (actLevel - 1) * 3 + actSection - 1;

        // The marker is placed from the controller's level and section before the finished-game
        // override, so it is not moved to the route end.
        marker.transform.position = checkpoints[checkpointCount - 1].transform.position;

        if (PlayerPrefs.HasKey("gameFinished"))
        {
            // Twelve checkpoints is the full route of four levels with three sections each, which
            // gives 11 segments.
            checkpointCount = 12;

            for (int i = 0; i < checkpointCount - 1; i++)
            {
                GameObject lineObject = Instantiate(lineRenderer, Vector3.zero, Quaternion.identity, lineRenderersParent.transform);
                LineRenderRepeat dottedLine = lineObject.GetComponent<LineRenderRepeat>();

                dottedLine.startPos = checkpoints[i].transform.position;
                dottedLine.endPos = checkpoints[i + 1].transform.position;
                dottedLine.animate = false;
                dottedLine.Draw();
            }
        }
        else
        {
            for (int i = 0; i < checkpointCount - 1; i++)
            {
                GameObject lineObject = Instantiate(lineRenderer, Vector3.zero, Quaternion.identity, lineRenderersParent.transform);
                LineRenderRepeat dottedLine = lineObject.GetComponent<LineRenderRepeat>();

                dottedLine.startPos = checkpoints[i].transform.position;
                dottedLine.endPos = checkpoints[i + 1].transform.position;
                dottedLine.animate = false;
                dottedLine.Draw();
            }
        }       
    }

    /// <summary>
    /// Plays the arrival animation: an animated segment to the new checkpoint, colour fades for the
    /// new checkpoint and level middle after 2 s, then the marker moves there. The marker tween's
    /// completion opens the car lock and may show the rate-us popup.
    /// </summary>
    public void AnimateDots()
    {
        // A finished game shows a static full map, so no arrival is animated.
        if (PlayerPrefs.HasKey("gameFinished")) return;

        int actLevel = gameController.actualLevel;
        int actSection = gameController.actualSection;
        // Index of the newly reached checkpoint, for example level 2 section 1 gives 3, with the
        // segment drawn from index 2 to index 3.
        int checkpointCount = (actLevel - 1) * 3 + actSection - 1;

        // Slow point to point line randerer animation
        GameObject lineObject = Instantiate(lineRenderer, Vector3.zero, Quaternion.identity, lineRenderersParent.transform);
        LineRenderRepeat dottedLine = lineObject.GetComponent<LineRenderRepeat>();      
        dottedLine.startPos = checkpoints[checkpointCount - 1].transform.position;
        dottedLine.endPos = checkpoints[checkpointCount].transform.position;
        dottedLine.animationTime = 1f;
        dottedLine.animate = true;
        dottedLine.Draw();

        // The field must be set before the tween starts because UnlockCheckpointColorFade reads it
        // on every update.
        checkpointToUnlockID = checkpointCount;
        // The delay of 2 s lets the animated segment, with an animationTime of 1 s, run before the
        // checkpoint turns red.
        LeanTween.value(checkpoints[checkpointToUnlockID].gameObject, UnlockCheckpointColorFade, lockedRedCircleColor, redCircleColor, 0.4f).setDelay(2.0f);

        // Only a level-up fades a level middle, index actLevel - 1. Clearing levelUp here stops a
        // later map build from repeating it.
        if (gameController.levelUp)
        {
            mainCheckPointMiddleToUnlockID = actLevel - 1;
            LeanTween.value(mainCheckpointsMidles[mainCheckPointMiddleToUnlockID].gameObject, UnlockMainCheckpointMiddleColorFade, lockedWhiteCircleColor, whiteCircleColor, 0.4f).setDelay(2.0f);
            gameController.levelUp = false;
        }

        // Marker moving to new position of last checkpoint
        LeanTween.move(marker, checkpoints[checkpointCount].transform.position, 0.4f).setDelay(2.7f).setOnComplete(() =>
        {
            // Runs after the marker arrives at 2.7 + 0.4 s. UnlockCar ignores car indices that
            // have no lock sprites, such as 0.
            UnlockCar(gameController.actualCarIndex);

            if (showRateUs)
                ShowRateUs(0.15f);
        });  
    }

    /// <summary>
    /// Shows the popup by fading the backdrop alpha to 0.85 and sliding the window to local zero,
    /// both over 0.45 s after the given delay.
    /// </summary>
    private void ShowRateUs(float delay)
    {
        rateUsScreen.SetActive(true);

        // The fader's current colour is captured once, so only its alpha changes during the tween.
        Color c = rateUsFader.color;
        LeanTween.value(0, 0.85f, 0.45f).setOnUpdate((float a) =>
        {
            c.a = a;
            rateUsFader.color = c;
        }).setDelay(delay).setOnComplete(() => 
        {
            // Clearing the flag once the fade-in completes means a later arrival does not reopen
            // the popup unless MapSectionFinished sets it again.
            showRateUs = false;
        });

        LeanTween.moveLocal(rateUsWindow, Vector3.zero, 0.45f).setDelay(delay);
    }

    /// <summary>
    /// Reverses ShowRateUs: it fades the backdrop from 0.85 to 0 and slides the window to y -15.
    /// The screen object is deactivated only after the fade completes.
    /// </summary>
    public void HideRateUs()
    {
        Color c = rateUsFader.color;
        LeanTween.value(0.85f, 0f, 0.45f).setOnUpdate((float a) =>
        {
            c.a = a;
            rateUsFader.color = c;
        }).setOnComplete(() =>
        {
            rateUsScreen.SetActive(false);
        });

        LeanTween.moveLocal(rateUsWindow, new Vector3(0, -15, 0), 0.45f);
    }

    /// <summary>
    /// Opens the store page and saves false under "showRateUs", so MapSectionFinished no longer
    /// sets showRateUs in later sessions.
    /// </summary>
    public void RateUs()
    {
        Application.OpenURL("market://details?id=com.example.racinggame");
        PlayerPrefsX.SetBool("showRateUs", false);
        HideRateUs();
    }

    /// <summary>
    /// LeanTween passes in each interpolated colour; it is applied to the checkpoint chosen in
    /// AnimateDots.
    /// </summary>
    private void UnlockCheckpointColorFade(Color color)
    {
        checkpoints[checkpointToUnlockID].color = color;
    }

    private void UnlockMainCheckpointMiddleColorFade(Color color)
    {
        mainCheckpointsMidles[mainCheckPointMiddleToUnlockID].color = color;
    }

    /// <summary>
    /// Moves the marker to the last reached checkpoint, index (level - 1) * 3 + section - 1. It
    /// uses the controller values even when the game is finished.
    /// </summary>
    public void SetActualCheckpointPosition()
    {
        int actLevel = gameController.actualLevel;
        int actSection = gameController.actualSection;

        int checkpointCount = (actLevel - 1) * 3 + actSection;

        marker.transform.position = checkpoints[checkpointCount - 1].transform.position;
    }

    /// <summary>
    /// Same as SetActualCheckpointPosition but one checkpoint earlier, matching the map state
    /// before AnimateDots runs.
    /// </summary>
    public void SetActualCheckpointPositionAfterEndSection()
    {
        int actLevel = gameController.actualLevel;
        int actSection = gameController.actualSection;

        // Example: level 3 section 1 gives 6, so the marker sits on index 5; level 1 section 1
        // would index -1.
        int checkpointCount = (actLevel - 1) * 3 + actSection - 1;
        marker.transform.position = checkpoints[checkpointCount - 1].transform.position;
    }
}
