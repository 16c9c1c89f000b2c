/*
 * Holds the player's progress through levels, sections and cars, the distance, kill and
 * average-speed records for the current section, and collision layer IDs that other code reads
 * through static fields. Start downscales the screen on LOW quality devices using
 * DeviceGraphicsController.quality, caches the layer IDs and resets the upgrade keys, while
 * OnApplicationFocus reapplies a landscape resolution. FinishSection and SetLevelCaR change
 * progress and write it to PlayerPrefs, LoadAll reads it back, and CallLevel loads the scene for
 * the current level and section.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

public class GameController : Singleton<GameController>
{
    //Prefabs
    [Header("Car prefabs")] public GameObject miniCoopperPrefab;
    public GameObject dodgePrefab;
    public GameObject porschePrefab;
    public GameObject mercedesPrefab;

    //Levels and sections actual numbers
    [Space(15, order = 0)]
    public int actualLevel = 1;
    public int actualSection = 1;
    [Space(15, order = 0)]
    public int actualCarIndex;

    [Space(15, order = 0)]
    public float maxDistance;
    public int maxZombiesKill;
    public float maxAvgSpeed;

    [Space(15, order = 0)]
    public bool showMap;
    public bool levelUp;
    public bool gameFinished;

    public DeviceGraphicsController.QualityMode qualityMode = DeviceGraphicsController.QualityMode.LOW;

    //Layer masks

    [Space(15, order = 0)]
    public static int groundLayerID;
    public static int carAndCarPartsLayerID;
    public static int fragACZombieLayerID;
    public static int ragdollLayerID;
    public static int destObjLayerID;
    public static int zombieLayerID;
    public static int barelLayerID;

    #region UnityInspector

    public GameController()
    {
    }

    #endregion

    #region UnityMethods

    private void OnApplicationFocus()
    {
        // Orders the screen size so that width is the longer side, giving landscape dimensions. On
        // LOW quality, while the resolutionChanged flag is false, both sides are scaled down
        // before SetResolution in full screen. Once Start has stored the flag as true, the
        // unscaled landscape size is passed instead.
        int width = 0;
        int height = 0;
        if (Screen.height > Screen.width)
        {
            width = Screen.height;
            height = Screen.width;
        }
        else
        {
            width = Screen.width;
            height = Screen.height;
        }

        if (DeviceGraphicsController.quality == DeviceGraphicsController.QualityMode.LOW &&
            !PlayerPrefsX.GetBool("resolutionChanged"))
        {
            if (width <= 800) //350 470
            {
                // Division happens before multiplication, so a width of 725 becomes 72 * 9 = 648.
                // Screens up to 800 wide keep 90 percent, and wider ones keep 80 percent.
                width = width / 10 * 9;
                height = height / 10 * 9;
            }
            else if (width <= 1280) //xperia
            {
                width = width / 10 * 8;
                height = height / 10 * 8;
            }
            else if (width <= 1980)
            {
                width = width / 10 * 8;
                height = height / 10 * 8;
            }
            else //buraya cihaz geldi, yani daha yuksek cozunurluklu telefonlar yani
            {
                width = width / 10 * 8;
                height = height / 10 * 8;
            }
        }

        Screen.SetResolution(width, height, true);
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
    }


    public void Start()
    {
        // The flag is cleared and rewritten as false on every start, so quality alone decides the
        // check below. Setting it to true after scaling stops OnApplicationFocus from scaling
        // again.
        PlayerPrefs.DeleteKey("resolutionChanged");
        PlayerPrefsX.SetBool("resolutionChanged", false);
        int width = Screen.width;
        int height = Screen.height;
        if (DeviceGraphicsController.quality == DeviceGraphicsController.QualityMode.LOW &&
            !PlayerPrefsX.GetBool("resolutionChanged"))
        {
            if (width <= 800) //350 470
            {
                width = width / 10 * 9;
                height = height / 10 * 9;
            }
            else if (width <= 1280) //xperia
            {
                width = width / 10 * 8;
                height = height / 10 * 8;
            }
            else if (width <= 1980)
            {
                width = width / 10 * 8;
                height = height / 10 * 8;
            }
            else //buraya cihaz geldi, yani daha yuksek cozunurluklu telefonlar yani
            {
                width = width / 10 * 8;
                height = height / 10 * 8;
            }

            // Unlike OnApplicationFocus, this path does not reorder the size to landscape before
            // scaling.
            Screen.SetResolution(width, height, true);
            PlayerPrefsX.SetBool("resolutionChanged", true);
        }


        // NameToLayer returns -1 for a name missing from the project's layer settings, so a
        // renamed layer leaves its static ID at -1.
        groundLayerID = LayerMask.NameToLayer("Ground");
        carAndCarPartsLayerID = LayerMask.NameToLayer("CarAndCarParts");
        fragACZombieLayerID = LayerMask.NameToLayer("Fragments_AC_Zombies");
        ragdollLayerID = LayerMask.NameToLayer("Ragdoll");
        destObjLayerID = LayerMask.NameToLayer("Dest_Obj");
        zombieLayerID = LayerMask.NameToLayer("Zombie");
        barelLayerID = LayerMask.NameToLayer("Barel");
        
        // Both upgrade keys are reset to -1 every time Start runs.
        PlayerPrefs.SetInt("lastUpgratedUpgradeLevel", -1);
        PlayerPrefs.SetInt("lastUpgratedUpgrade", -1);
    }

    #endregion

    #region Methods

    public void InitText()
    {
        //Set text language
        if (PlayerPrefs.HasKey("languageIdx"))
        {
            Utils.languageIdx = PlayerPrefs.GetInt("languageIdx");
            LocalizationManager.i.init(Utils.languages[Utils.languageIdx]);
        }
        else
        {
            LocalizationManager.i.init(LocalizationManager.GetApplicationSystemLanguage().ToString());
            Utils.languageIdx = Utils.GetLanguageIndex(LocalizationManager.GetApplicationSystemLanguage().ToString());
        }
    }

    public void CallLevel()
    {
        // Level 2, section 3 loads the scene named lvl_2_3.
        string level = "lvl_" + actualLevel + "_" + actualSection;
        LoadingScreenManager.LoadScene(level);
    }

    public void SaveResultScreenData()
    {
        PlayerPrefs.SetFloat("maxDistance", maxDistance);
        PlayerPrefs.SetInt("maxXombiesKill", maxZombiesKill);
        PlayerPrefs.SetFloat("maxAvgSpeed", maxAvgSpeed);
    }

    public void FinishSection()
    {
        // The section records are zeroed before SaveResultScreenData runs, so the stored maxima
        // become zero. Each level has three sections: finishing section 3 rolls over to section 1
        // of the next level, moves to the next car and sets levelUp. Finishing level 4, section 3
        // would reach level 5, so gameFinished is set and progress is held at level 4, section 3,
        // car 3. The resulting progress is then written to PlayerPrefs.
        PlayerPrefs.SetFloat("lastDistance", 0);
        actualSection++;
        maxDistance = 0;
        maxZombiesKill = 0;
        maxAvgSpeed = 0;
        showMap = true;

        SaveResultScreenData();

        if (actualSection >= 4)
        {
            print("section finished");
            actualSection = 1;
            actualLevel++;
            actualCarIndex++;
            levelUp = true;

            if (actualLevel >= 5)
            {
                gameFinished = true;
                print("game finished");
                actualSection = 3;
                actualLevel = 4;
                actualCarIndex = 3;
            }
        }

        PlayerPrefs.SetInt("actualLevel", actualLevel);
        PlayerPrefs.SetInt("actualSection", actualSection);
        PlayerPrefs.SetInt("actualCarIndex", actualCarIndex);
    }

    public void SetLevelCaR(int level, int section, int carIndex)
    {
        // Jumps progress to the given level, section and car and saves them. It then zeroes the
        // three records both in memory and in PlayerPrefs.
        actualLevel = level;
        actualSection = section;
        actualCarIndex = carIndex;
        PlayerPrefs.SetInt("actualLevel", actualLevel);
        PlayerPrefs.SetInt("actualSection", actualSection);
        PlayerPrefs.SetInt("actualCarIndex", actualCarIndex);

        maxDistance = 0;
        maxZombiesKill = 0;
        maxAvgSpeed = 0;

        PlayerPrefs.SetFloat("maxDistance", maxDistance);
        PlayerPrefs.SetFloat("maxXombiesKill", maxZombiesKill);
        PlayerPrefs.SetFloat("maxAvgSpeed", maxAvgSpeed);
    }

    public void LoadAll()
    {
        // Each value is loaded only if its key exists, so a missing key keeps the current field
        // value, such as the default of level 1, section 1.
        if (PlayerPrefs.HasKey("actualLevel"))
        {
            actualLevel = PlayerPrefs.GetInt("actualLevel");
        }

        if (PlayerPrefs.HasKey("actualSection"))
        {
            actualSection = PlayerPrefs.GetInt("actualSection");
        }

        if (PlayerPrefs.HasKey("actualCarIndex"))
        {
            actualCarIndex = PlayerPrefs.GetInt("actualCarIndex");
        }

        if (PlayerPrefs.HasKey("maxDistance"))
        {
            maxDistance = PlayerPrefs.GetFloat("maxDistance");
        }

        if (PlayerPrefs.HasKey("maxXombiesKill"))
        {
            maxZombiesKill = PlayerPrefs.GetInt("maxXombiesKill");
        }

        if (PlayerPrefs.HasKey("maxAvgSpeed"))
        {
            maxAvgSpeed = PlayerPrefs.GetFloat("maxAvgSpeed");
        }
    }

    #endregion
}
