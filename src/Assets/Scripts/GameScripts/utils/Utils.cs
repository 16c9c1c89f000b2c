/*
 * Holds static data shared across the game: sprite and font names, language tables, conversion
 * factors, per-level section distances, and a helper that builds rich-text result lines.
 * Everything is static, so it is read without an instance, and a change to a mutable field such as
 * languageIdx is seen by every reader.
 */
using UnityEngine;

public class Utils : MonoBehaviour {

    #region button sprites

    public static string activeButton = "ctabutton";
    public static string disabledButton = "map_button";

    #endregion

    #region bar sprites

    public static string closedUpdateBarSpriteName = "progresoff";
    public static string unlockedUpdateBarSpriteName = "progreson";
    public static string updateBackgroundOff = "upgradecard";
    public static string updateBackgroundOn = "upgradecard_active";


    #endregion



    public static string settingOffBtn = "disabled-bar";
    public static string settingOnBtn = "settings_button";

    /// <summary>
    /// Current language as an index into languages; GetLanguageIndex returns values in that same
    /// order.
    /// </summary>
    public static int languageIdx = 0;
    public static string[] languages = new string[] { "English", "German", "French", "Spanish", "Portuguese", "Italian" };
    public static string[] langSpriteNames = new string[] { "flags/0", "flags/1", "flags/5", "flags/2", "flags/3", "flags/4" };

    public static string tier1 = "tire1";
    public static string tier2 = "tire2";
    public static string tier3 = "tire3";
    public static string tier4 = "tire4";

    public static float unitToMeterConst = 1.57f;
    public static float kmhToMph = 0.6213712f;
    public static float msToKmhConst = 3.6f;
    public static float distanceUnitPrice = 0.25f;
    public static float zombiesUnitPrice = 1;
    public static float avgSpeedUnitPrice = 1;

    /// <summary>
    /// Maps a language name to its position in languages using exact, case-sensitive comparison.
    /// English and any unrecognised or null name give 0, e.g. "french" returns 0 while "French"
    /// returns 2.
    /// </summary>
    public static int GetLanguageIndex(string language)
    {
        int idx = 0;

        if (language == "German")
        {
            idx = 1;
        }

        else if (language == "French")
        {
            idx = 2;
        }
        else if (language == "Spanish")
        {
            idx = 3;
        }
        else if (language == "Portuguese")
        {
            idx = 4;
        }
        else if (language == "Italian")
        {
            idx = 5;
        }

        return idx;
    }

    /// <summary>
    /// One row per level, each with three section lengths.
    /// </summary>
    public static float[][] sectionDistances = new float[][]{
        new float[]{348.53f, 476.9431f, 664.81f},
        new float[]{375.21f, 546.11f, 750.21f},
        new float[]{415.11f, 577.91f, 773.2297f},
        new float[]{483.51f, 680.11f, 815.21f}
    };


    /// <summary>
    /// Takes a 1-based level and section and decrements both, e.g. level 2, section 3 reads
    /// sectionDistances[1][2] = 750.21. Values outside 1..4 or 1..3 throw IndexOutOfRangeException.
    /// </summary>
    public static float GetSectionDistance(int level, int section)
    {
        section--;
        level--;
        return sectionDistances[level][section];
    }

    /// <summary>
    /// Sums every section in the row indexed by level as given, with no 1-based shift, e.g. level 0
    /// gives about 1490.28 (348.53 + 476.9431 + 664.81).
    /// </summary>
    public static float GetLevelDistance(int level)
    {
        float levelDistance = 0f;

        for (int i = 0; i < sectionDistances[level].Length; i++)
        {
            levelDistance += sectionDistances[level][i];
        }

        return levelDistance;
    }


    /// <summary>
    /// Each value carries its own double quotes, so it forms a quoted attribute inside the font
    /// tag.
    /// </summary>
    public static string fontName = "\"IMPACTED SDF\"";
    public static string greenFontMaterial = "\"IMPACTED SDF Green\"";
    public static string redFontMaterial = "\"IMPACTED SDF Red\"";

    /// <summary>
    /// Puts secondValue after firstValue in the given font and material, at 90% size and raised by
    /// 0.04em. For example, "10" and "km" with fontName and greenFontMaterial yield
    /// 10&lt;font="IMPACTED SDF" material="IMPACTED SDF
    /// Green"&gt;&lt;size=90%&gt;&lt;voffset=0.04em&gt;km&lt;/voffset&gt;&lt;/font&gt;.
    /// </summary>
    public static string GetResultScreenText(string fontName, string materialName, string firstValue, string secondValue)
    {
        return  string.Empty + firstValue + "<font=" + fontName + " material=" + materialName + "><size=90%><voffset=0.04em>" + secondValue + "</voffset></font>";
    }
}
