//Text ids of localized_texts/text.xml
public class LString
{
    //Menu
    public const string STAGE = "STAGE";
    /// <summary>
    /// Each value equals its constant's name and serves as a text id. Constant strings are copied
    /// into the code that uses them at compile time, so any assembly that reads them must be
    /// rebuilt after a value changes.
    /// </summary>
    public const string MAP = "MAP";
    public const string PLAY1 = "PLAY1";
    public const string GARAGE = "GARAGE";
    public const string SETTINGS = "SETTINGS";
    public const string LANGUAGE = "LANGUAGE";
    public const string INSTRUCTIONS = "INSTRUCTIONS";
    public const string INSTRUCTIONSTEXT = "INSTRUCTIONSTEXT";
    public const string CONTROLSTEXT = "CONTROLSTEXT";
    public const string QUIT = "QUIT";
    public const string AREYOUSURE = "AREYOUSURE";
    public const string ENDGAME = "ENDGAME";
    public const string GIVEUS5 = "GIVEUS5";
    public const string RATETHEGAME = "RATETHEGAME";
    public const string RATEUS = "RATEUS";
    public const string LIKEIT = "LIKEIT";
    public const string INTRO = "INTRO";
    public const string OUTRO = "OUTRO";

    //Level
    public const string RESULT_1 = "RESULT_1";
    /// <summary>
    /// The level ids come in numbered sets: RESULT_1 to RESULT_4, FAIL_1 to FAIL_3 and
    /// TURBO_INSTR_1 to TURBO_INSTR_3.
    /// </summary>
    public const string RESULT_2 = "RESULT_2";
    public const string RESULT_3 = "RESULT_3";
    public const string RESULT_4 = "RESULT_4";
    public const string VIEWADTORECEIVEREWARD = "VIEWADTORECEIVEREWARD";
    public const string PAUSE = "PAUSE";
    public const string RESUME = "RESUME";
    public const string FAIL_1 = "FAIL_1";
    public const string FAIL_2 = "FAIL_2";
    public const string FAIL_3 = "FAIL_3";
    public const string TURBO_INSTR_1 = "TURBO_INSTR_1";
    public const string TURBO_INSTR_2 = "TURBO_INSTR_2";
    public const string TURBO_INSTR_3 = "TURBO_INSTR_3";
}
