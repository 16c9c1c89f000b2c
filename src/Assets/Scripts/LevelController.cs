/*
 * Sets up a level section around the car the player chose. Awake finds the persistent
 * GameController by tag and clones the chosen car template at the start point. It then applies the
 * bought upgrade levels to the car and its gun and hands the car to the UI, gun and dashboard.
 * Start fills the UI from that state, so the upgrades must already be applied. Each frame moves
 * the UI's car marker by the distance driven, and the remaining methods let other scripts lock the
 * controls or open the result screen.
 */
using UnityEngine;

//Starts a level section: spawns the actual car with its bought upgrades and sets up the level UI
public class LevelController : MonoBehaviour
{
    [Header("Controllers")]
    [Space(15)]
    public LevelUIController levelUIController;
    public DashboardController dashboardController;
    public LevelMusicController levelMusicController;

    [Space(15)]
    public Transform startPoint;

    [Header("Car")]
    [Space(15)]
    public CarControll carController;
    public Gun gun;

    GameController gameController;

    void Awake()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        // This order must match the actualCarIndex numbering.
        GameObject[] carPrefabs = { gameController.miniCoopperPrefab, gameController.dodgePrefab, gameController.porschePrefab, gameController.mercedesPrefab };
        GameObject car = Instantiate(carPrefabs[gameController.actualCarIndex], startPoint.position, Quaternion.identity);
        carController = car.GetComponent<CarControll>();
        carController.levelController = this;
        // Takes the first Gun under the car; a car without one throws here.
        gun = car.GetComponentsInChildren<Gun>()[0];
        ApplyUpdates();

        levelUIController.gameController = gameController;
        levelUIController.carController = carController;
        gun.levelUIController = levelUIController;
        gun.carController = carController;
        dashboardController.car = car;
        dashboardController.SetUpDashboard();
    }

    void ApplyUpdates()
    {
        // Each value row is indexed by bought level: turbo level 2 reads
        // values[TURBO_ACC_UPID][2], and turbo level 0 leaves isEnoughTurbo false.
        int[] levels = GameProperties.Instance.unlockedUpdatesLevel[gameController.actualCarIndex];
        float[][] values = GameProperties.carUpdateValues[gameController.actualCarIndex];

        int turbo = levels[GameProperties.TURBO_ID];
        carController.turboAccelaration = values[GameProperties.TURBO_ACC_UPID][turbo];
        carController.turboMaxSpeed = values[GameProperties.TURBO_MAX_SPD_UPID][turbo];
        carController.maxTurbo = values[GameProperties.TURBO_MAX_VALUE_UPID][turbo];
        carController.isEnoughTurbo = turbo > 0;
        carController.slopeHelperCoef = values[GameProperties.WHEEL_SLOPE_COEF_UPID][levels[GameProperties.WHEEL_ID]];
        gun.ammunation = (int)values[GameProperties.AMMUNATION_UPID][levels[GameProperties.WEAPON_ID]];
        carController.maxFuel = values[GameProperties.MAX_FUEL_UPID][levels[GameProperties.FUEL_ID]];
        carController.slowCoef = values[GameProperties.WEIGHT_UPID][levels[GameProperties.WEIGHT_ID]];
        // The engine level sets both acceleration and fuel burn rate.
        carController.accelerationRate = values[GameProperties.ACCELERATION_UPID][levels[GameProperties.ENGINE_ID]];
        carController.fuelBurnRate = values[GameProperties.FUEL_BURN_RATE_UPID][levels[GameProperties.ENGINE_ID]];
        carController.maxSpeed = values[GameProperties.TRANSMISSION_UPID][levels[GameProperties.TRANSMISSION_ID]];
    }

    void Start()
    {
        int[] levels = GameProperties.Instance.unlockedUpdatesLevel[gameController.actualCarIndex];
        bool hasTurbo = levels[GameProperties.TURBO_ID] > 0;

        levelUIController.SetText();
        levelUIController.SetMusicSoundButtonSprites();
        levelUIController.SetupDistanceLine();
        levelUIController.InitAmmunationText(gun.ammunation);
        levelUIController.ShowAmmunationCounter(levels[GameProperties.WEAPON_ID] > 0);
        levelUIController.ShowTurboButton(hasTurbo);

        // Only the key's presence is checked, so the tutorial shows once, in the first section
        // with turbo, and not again while the stored key exists.
        if (hasTurbo && !PlayerPrefs.HasKey("turboTutShown"))
        {
            PlayerPrefsX.SetBool("turboTutShown", true);
            levelUIController.ShowTurboTutWindow();
        }

        levelMusicController.InitMusic();
    }

    void Update()
    {
        levelUIController.SetCarMarkerPosition(GetDistance());
    }

    float GetDistance()
    {
        // Negative when the car is behind the start point.
        return carController.transform.position.x - startPoint.position.x;
    }

    public void LockControlls()
    {
        // Releasing each input as if its key went up stops any gas, turbo or torque still held.
        levelUIController.controlsBlocked = true;
        carController.OnGasKeyUp();
        carController.OnTurboKeyUp();
        carController.OnTorqueKeyUp();
    }

    public void CallResultScreen()
    {
        levelUIController.ShowResultScreen(GetDistance());
    }

    public void CallResultScreenFromSectionEnd(float distance)
    {
        // Uses the caller's distance instead of the car's current position.
        levelUIController.ShowResultScreen(distance);
    }
}
