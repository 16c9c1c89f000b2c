using System;
using UnityEngine;
using System.IO;
using UnityEngine.Profiling;

//Game sound, music, car and other updates properties
//Contains update prices, update property values
public class GameProperties
{
    //TURBO
    public static int TURBO_ACC_UPID = 0;
    /// <summary>
    /// Each UPID picks a row of carUpdateValues[car], and the entry used is the bought level of the
    /// matching upgrade. So a row is one longer than that upgrade's maxUpdatesCount, and armor has
    /// no row. The level tests show this: turbo level 2 on car 0 gives acceleration 19, max speed
    /// 29 and max turbo 1.9.
    /// </summary>
    public static int TURBO_MAX_SPD_UPID = 1;
    public static int TURBO_MAX_VALUE_UPID = 2;

    //WHEEL
    public static int WHEEL_SLOPE_COEF_UPID = 3;

    //ARMOR

    //WEAPON
    public static int AMMUNATION_UPID = 4;

    //FUEL
    public static int MAX_FUEL_UPID = 5;

    //WEIGHT
    public static int WEIGHT_UPID = 6;

    //ENGINE
    public static int ACCELERATION_UPID = 7;
    public static int FUEL_BURN_RATE_UPID = 8;

    //TRANSMISSION
    public static int TRANSMISSION_UPID = 9;

    //ID'ler
    public static int TURBO_ID = 0;
    /// <summary>
    /// The _ID values index updateNames, maxUpdatesCount, the rows of UpdatePrices and the columns
    /// of unlockedUpdatesLevel, all in this one order of eight.
    /// </summary>
    public static int WHEEL_ID = 1;
    public static int ARMOR_ID = 2;
    public static int WEAPON_ID = 3;
    public static int FUEL_ID = 4;
    public static int WEIGHT_ID = 5;
    public static int ENGINE_ID = 6;
    public static int TRANSMISSION_ID = 7;

    /// <summary>
    /// Starts with "/" because it is appended directly to Application.persistentDataPath.
    /// </summary>
    public string unlockedUpdatesLevelFileName = "/unlockedUpdates.data";
    public static bool isMusicEnabled = true;
    public static bool isSoundsEnabled = true;

    //Updata names for showing in upgrade ui
    public static string[] updateNames = new[]
    {
        "TURBO",
        "WHEEL",
        "ARMOR",
        "WEAPON",
        "FUEL",
        "WEIGHT",
        "ENGINE",
        "TRANSMISSION"
    };

    //Maximum update level for each upgrade
    public static int[] maxUpdatesCount = new[] {8, 3, 3, 10, 8, 3, 6, 6};

    //Car special values
    public static float[][][] carUpdateValues = new[]
    {
        new float[][]
        {
            new float[] {0, 18, 19, 20, 21, 22, 23, 24, 25},
            new float[] {0, 28, 29, 30, 31, 32, 33, 34, 35},
            new[] {0, 1.8f, 1.9f, 2.0f, 2.1f, 2.2f, 2.3f, 2.4f, 2.5f},
            new float[] {5, 15, 25, 35},
            new float[] {0, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24},
            new float[] {7, 8, 9, 10, 11, 12, 13, 14, 15},
            new[] {0.8f, 0.85f, 0.9f, 0.95f},
            new[] {10, 10.25f, 10.5f, 10.75f, 11f, 11.25f, 11.5f},
            new[] {0.45f, 0.43f, 0.41f, 0.39f, 0.37f, 0.35f, 0.33f},
            new[] {11f, 14f, 17f, 20f, 23f, 26f, 29f}
        },
        new float[][]
        {
            new float[] {0, 18, 19, 20, 21, 22, 23, 24, 25},
            new float[] {0, 28, 29, 30, 31, 32, 33, 34, 35},
            new[] {0, 1.8f, 1.9f, 2.0f, 2.1f, 2.2f, 2.3f, 2.4f, 2.5f},
            new float[] {10, 15, 25, 35},
            new float[] {0, 6, 8, 10,12, 14, 16, 18, 20, 22, 24},
            new float[] {10, 11, 12, 13, 14, 15, 16, 17, 18},
            new[] {0.8f, 0.85f, 0.9f, 0.95f},
            new[] {12, 12.25f, 12.5f, 12.75f, 13f, 13.25f, 13.5f},
            new[] {0.45f, 0.43f, 0.41f, 0.39f, 0.37f, 0.35f, 0.33f},
            new[] {13f, 16f, 19f, 22f, 25f, 28f, 31f}
        },
        new float[][]
        {
            new float[] {0, 18, 19, 20, 21, 22, 23, 24, 25},
            new float[] {0, 28, 29, 30, 31, 32, 33, 34, 35},
            new[] {0, 1.8f, 1.9f, 2.0f, 2.1f, 2.2f, 2.3f, 2.4f, 2.5f},
            new float[] {10, 20, 30, 40},
            new float[] {0, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24},
            new float[] {8, 9, 10, 11, 12, 13, 14, 15, 16},
            new[] {0.85f, 0.9f, 0.95f, 1},
            new[] {13f, 13.25f, 13.5f, 13.75f, 14f, 14.25f, 14.5f},
            new[] {0.45f, 0.43f, 0.41f, 0.39f, 0.37f, 0.35f, 0.33f},
            new[] {15f, 18f, 21f, 24f, 27f, 30f, 33f}
        },
        new float[][]
        {
            new float[] {0, 18, 19, 20, 21, 22, 23, 24, 25},
            new float[] {0, 28, 29, 30, 31, 32, 33, 34, 35},
            new[] {0, 1.8f, 1.9f, 2.0f, 2.1f, 2.2f, 2.3f, 2.4f, 2.5f},
            new float[] {25, 35, 45, 55},
            new float[] {0, 6, 8, 10, 12, 14, 16, 18, 20, 22, 24},
            new float[] {10, 11, 12, 13, 14, 15, 16, 17, 18},
            new[] {0.85f, 0.9f, 0.95f, 1},
            new[] {12, 12.25f, 12.5f, 12.75f, 13f, 13.25f, 13.5f},
            new[] {0.45f, 0.43f, 0.41f, 0.39f, 0.37f, 0.35f, 0.33f},
            new[] {17f, 20f, 23f, 26f, 29f, 30f, 33f}
        }
    };

    //Car update prices
    public static int[][][] UpdatePrices = new[]
    {
        new int[][]
        {
            new[] {112, 75, 93, 121, 149, 177, 205, 233}, // turbo
            new[] {107, 156, 295}, //wheel
            new[] {137, 187, 328}, //armor
            new[] {163, 95, 110, 125, 140, 155, 170, 195, 210, 225}, //weapon
            new[] {50, 98, 116, 130, 148, 176, 241, 312}, //fuelTank
            new[] {128, 167, 280}, //weight
            new[] {74, 141, 161, 181, 274, 335}, //engine
            new[] {89, 133, 147, 170, 213, 240} // transmission
        },
        new int[][]
        {
            new[] {146, 102, 116, 151, 186, 221, 256, 291}, // turbo
            new[] {156, 217, 279}, //wheel
            new[] {183, 234, 346}, //armor
            new[] {206, 119, 138, 156, 175, 194, 213, 244, 263, 281}, //weapon
            new[] {113, 124, 148, 184, 214, 270, 342, 371}, //fuelTank
            new[] {161, 225, 287}, //weight
            new[] {120, 196, 247, 317, 342, 361}, //engine
            new[] {134, 163, 184, 230, 271, 317} // transmission
        },
        new int[][]
        {
            new[] {171, 125, 140, 182, 224, 266, 308, 350}, // turbo
            new[] {163, 245, 339}, //wheel
            new[] {206, 278, 356}, //armor
            new[] {245, 143, 165, 188, 210, 233, 255, 293, 315, 338}, //weapon
            new[] {120, 147, 192, 232, 284, 326, 379, 422}, //fuelTank
            new[] {188, 271, 343}, //weight
            new[] {133, 226, 269, 309, 348, 403}, //engine
            new[] {142, 197, 219, 250, 291, 339} // transmission
        },
        new int[][]
        {
            new[] {180, 142, 163, 212, 261, 310, 359, 408}, // turbo
            new[] {199, 297, 389}, //wheel
            new[] {238, 327, 418}, //armor
            new[] {285, 166, 193, 219, 245, 271, 298, 341, 368, 394}, //weapon
            new[] {135, 158, 215, 262, 310, 348, 378, 435}, //fuelTank
            new[] {207, 313, 400}, //weight
            new[] {147, 244, 321, 337, 396, 422}, //engine
            new[] {152, 233, 259, 292, 333, 354} // transmission
        }
    };

    /// <summary>
    /// Built the first time the class is touched, and that first touch reads the save file or
    /// creates it.
    /// </summary>
    private static GameProperties _instance = new GameProperties();

    #region UnityInspector

    /// <summary>
    /// Instance field initializers run before this body, so unlockedUpdatesLevel and the file name
    /// already exist when the file is loaded.
    /// </summary>
    private GameProperties()
    {
        InitCarProperties();
    }

    public static GameProperties Instance
    {
        get { return _instance; }
    }

    #endregion

    #region fileProperties

    /// <summary>
    /// A missing file is created from the current levels, all zeros on a fresh start. JSON that
    /// FromJson rejects is overwritten the same way, so the saved levels are lost.
    /// </summary>
    public void LoadUnlockedUpdatesLevel(string fileName)
    {
        if (File.Exists(Application.persistentDataPath + fileName))
        {
            UnlockedUpdateLevels data = new UnlockedUpdateLevels();
            try
            {
                data = JsonUtility.FromJson<UnlockedUpdateLevels>(File.ReadAllText(Application.persistentDataPath + fileName));
            }
            catch (ArgumentException)
            {
                SaveUnlockedUpdatesLevel(fileName);
                return;
            }

            // Car index order is 0 miniCooper, 1 porshce, 2 mercedes, 3 dodge.
            // SaveUnlockedUpdatesLevel uses the same mapping, and the two must stay in step.
            for (int i = 0; i < data.miniCooper.Length; i++)
            {
                unlockedUpdatesLevel[1][i] = data.porshce[i];
                unlockedUpdatesLevel[0][i] = data.miniCooper[i];
                unlockedUpdatesLevel[3][i] = data.dodge[i];
                unlockedUpdatesLevel[2][i] = data.mercedes[i];
            }
        }
        else
        {
            SaveUnlockedUpdatesLevel(fileName);
        }
    }

    /// <summary>
    /// PlayerPrefs.DeleteAll removes every key, not only upgrade data; the music and sound flags
    /// below go too. The save file is then rewritten with zeros.
    /// </summary>
    public void ClearUnlockedUpdatesLevel()
    {
        PlayerPrefs.DeleteAll();
        for (int i = 0; i < unlockedUpdatesLevel[0].Length; i++)
        {
            unlockedUpdatesLevel[0][i] = 0;
            unlockedUpdatesLevel[1][i] = 0;
            unlockedUpdatesLevel[2][i] = 0;
            unlockedUpdatesLevel[3][i] = 0;
        }

        SaveUnlockedUpdatesLevel(unlockedUpdatesLevelFileName);
    }

    /// <summary>
    /// Rewrites the whole file on every call; File.WriteAllText replaces any earlier content.
    /// </summary>
    public void SaveUnlockedUpdatesLevel(string fileName)
    {
        UnlockedUpdateLevels data = new UnlockedUpdateLevels();

        for (int i = 0; i < unlockedUpdatesLevel[0].Length; i++)
        {
            data.porshce[i] = unlockedUpdatesLevel[1][i];
            data.miniCooper[i] = unlockedUpdatesLevel[0][i];
            data.dodge[i] = unlockedUpdatesLevel[3][i];
            data.mercedes[i] = unlockedUpdatesLevel[2][i];
        }

        File.WriteAllText(Application.persistentDataPath + fileName, JsonUtility.ToJson(data));
    }


    //player level unlocked updates
    public int[][] unlockedUpdatesLevel = new[]
    {
        new[] {0, 0, 0, 0, 0, 0, 0, 0},
        new[] {0, 0, 0, 0, 0, 0, 0, 0},
        new[] {0, 0, 0, 0, 0, 0, 0, 0},
        new[] {0, 0, 0, 0, 0, 0, 0, 0},
    };

    #endregion

    #region Methods - sound - music

    /// <summary>
    /// Updates the in-memory flag and the stored one together, so InitSoundMusicProperties restores
    /// the same value next launch.
    /// </summary>
    public static void TurnOnMusic(bool turnOn)
    {
        isMusicEnabled = turnOn;
        PlayerPrefsX.SetBool("isMusicEnabled", turnOn);
    }

    public static void TurnOnSounds(bool turnOn)
    {
        isSoundsEnabled = turnOn;
        PlayerPrefsX.SetBool("isSoundsEnabled", turnOn);
    }

    /// <summary>
    /// On first run neither key exists, so music and sounds stay enabled.
    /// </summary>
    public static void InitSoundMusicProperties()
    {
        if (PlayerPrefs.HasKey("isMusicEnabled"))
        {
            isMusicEnabled = PlayerPrefsX.GetBool("isMusicEnabled");
        }

        if (PlayerPrefs.HasKey("isSoundsEnabled"))
        {
            isSoundsEnabled = PlayerPrefsX.GetBool("isSoundsEnabled");
        }
    }

    #endregion

    #region MaterialProperties

    //load car properties
    public void InitCarProperties()
    {
        LoadUnlockedUpdatesLevel(unlockedUpdatesLevelFileName);
    }
    #endregion
}

//car unlocked updates sample, for saving to file
[Serializable]
public class UnlockedUpdateLevels
{
    /// <summary>
    /// JsonUtility uses these field names as keys in the save file, so renaming one drops that
    /// car's saved levels. Each array has eight entries, one per upgrade _ID.
    /// </summary>
    public int[] miniCooper = new int[8];
    public int[] porshce = new int[8];
    public int[] mercedes = new int[8];
    public int[] dodge = new int[8];
    
    public UnlockedUpdateLevels()
    {
        miniCooper = new int[8];
        porshce = new int[8];
        mercedes = new int[8];
        dodge = new int[8];
    }
}
