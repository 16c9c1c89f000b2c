/*
 * Drives a Unity main menu built from tk2d sprites, TextMeshPro labels and LeanTween animations:
 * the money display, music and sound toggles, a quit window, an upgrade-info window, settings with
 * a language carousel, instructions, the map, intro and outro screens, tutorial arrows and a
 * rewarded-ad coin effect. Start picks one opening path from PlayerPrefs keys and GameController
 * flags, and each path fades a full-screen black fadeSprite out. The shared uiBlocked flag is set
 * when an animation begins and cleared in its completion callback, and most public handlers return
 * early while it is set, so taps cannot start overlapping transitions. Tutorial progress is read
 * only through PlayerPrefs.HasKey on "tutorialStep1" to "tutorialStep3", so a step counts as
 * reached once its key exists, whatever value it holds.
 */
using UnityEngine;
using TMPro;

public class MenuUIController : MonoBehaviour {

	/// <summary>
	/// Local Y that HideUpdateWindow moves the play and map buttons back to. Set in Start.
	/// </summary>
	float mapPlayBtnShowY;
	/// <summary>
	/// Local Y where the upgrade window comes to rest; the quit window uses 70% of it. Start
	/// derives it from the screen aspect ratio.
	/// </summary>
	float updateWindowShowY;
	[Space(5)]
	public GameObject adButton;
	public Transform[] bezierPathTransforms;
	public GameObject coin;
	public TextMeshPro addPrize;
	
	[Space(5)]
	[Header("Garage UI Elemets")]
	public GameObject playBtn;
	public GameObject mapBtn;
	[Space(5)]
	public GameObject carBody;
	/// <summary>
	/// The two language sprites are stacked. The one with sorting order 15 is visible, and the
	/// carousel slides it away to reveal the other.
	/// </summary>
	tk2dSprite lang1Sprite;
	tk2dSprite lang2Sprite;
	/// <summary>
	/// Copies of the background colors, kept so the alpha tweens can change only .a and assign the
	/// whole color back.
	/// </summary>
	Color settingsBgColor;
	Color instructionBgColor;
	[Space(15)]
	public tk2dUIItem toGameButton;
	[Space(15)]
	[Header("Update Window")]
	public GameObject updateInfoWindow;
	[Space(15)]
	[Header("Quit Window")]
	public GameObject quitWindow;
	public tk2dTiledSprite quitWindowFader;
	[Space(15)]
	[Header("Setting screen")]
	public GameObject settingsScreen;
	public tk2dTiledSprite settingsBackgroundSprite;
	public GameObject settingsWindow;
	public GameObject lang1;
	public GameObject lang2;
	[Space(15)]
	[Header("Instruction screen")]
	public GameObject instructionScreen;
	public tk2dTiledSprite instructionBackgroundSprite;
	public GameObject instructionWindow;
	public tk2dUIScrollableArea instructionTextScrollArea;
	[Space(15)]
	[Header("Map")]
	public GameObject map;
	public MapController mapController;
	public tk2dSprite fadeSprite;
	public TextMeshPro mapStageText;


	[Space(15)]
	[Header("Texts")]
	public TextMeshPro playerMoneyText;
	public TextMeshPro stageText;
	public TextMeshPro playBtnText;
	public TextMeshPro mapBtnText;
	public TextMeshPro garageBtnText;
	public TextMeshPro updateWindowHeaderText;
	public TextMeshPro updateWindowInfoText;
	public TextMeshPro settingsWindowHeaderText;
	public TextMeshPro languageText;
	public TextMeshPro instructionBtnText;
	public TextMeshPro instructionWindowHeaderText;
	public TextMeshPro instructionsText;
	public TextMeshPro quitWindowHeaderText;
	public TextMeshPro quitText;
	public TextMeshPro quitBtnText;
	public TextMeshPro endInfoText;
	public TextMeshPro rateUsText;
	public TextMeshPro rateTheGameText;
	public TextMeshPro likeItText;
	public TextMeshPro giveUs5StartsText;

	[Space(15)]
	[Header("Music Controller")]
	public MenuMusicController menuMusicController;
	public GarageController garageController;
	GameController gameController;
	[Space(15)]
	public tk2dSprite musicBtnBg;
	public GameObject disabledMusicGO;

	public tk2dSprite soundBtnBg;
	public GameObject disabledSoundGO;
	[Space(15)]
	public bool uiBlocked = false;
	[Space(15)]
	public GameObject UiBlockerGarageSettings;
	public GameObject UiBlockerSettingsInstructions;
	
	[Space(15)]
	public GameObject introGO;
	public GameObject introSkipBtnGO;
	public TypeWriterEffect introTypeWriter;
	public TextMeshPro introText;

	public GameObject outroGO;
	public GameObject outroSkipBtnGO;
	public TypeWriterEffect outroTypeWriter;
	public TextMeshPro outroText;

	[Space(15)]
	public GameObject fuelTutorialLeftArrow;
	public GameObject fuelTutorialRightArrow;
	public GameObject buyBtnTutorialLeftArrow;
	public GameObject buyBtnTutorialRightArrow;
	public GameObject playBtnTutorialLeftArrow;
	public GameObject playBtnTutorialRightArrow;

	public GameObject bgGO;
	public GameObject sheetGO;
	public GameObject currentCheckpoint;

	public GameObject moneyTextGO;
	public TextMeshPro moneyText;

	/// <summary>
	/// True while lang2 is drawn above lang1, which decides which sprite slides out next.
	/// </summary>
	bool isLang2OnTop = true;
	LTBezierPath bezierPath;
	/// <summary>
	/// Aspect ratio is width over height. A 1920x1080 screen (1.777…) keeps Y at 2.4. A 2160x1080
	/// screen (2.0) gets 1.34999*2 ≈ 2.7. At 2.0555556 or wider, Y is fixed at 1.8 and the
	/// backgrounds and intro and outro screens are scaled up to 1.2.
	/// </summary>
	void Start() {
		mapPlayBtnShowY = 2.72f;
		updateWindowShowY = 2.4f;
		float scale = (float)Screen.width/(float)Screen.height;
		if( scale > 1.7777778f ){
			updateWindowShowY = (1.34999f)*scale;
		}
		if( scale >= 2.0555556f ){
			updateWindowShowY = 1.8f;
			bgGO.gameObject.transform.localScale = new Vector2(1.2f,1.2f);
			sheetGO.gameObject.transform.localScale = new Vector2(1.2f,1.2f);
			outroGO.gameObject.transform.localScale = new Vector2(1.2f,1.2f);
			introGO.gameObject.transform.localScale = new Vector2(1.2f,1.2f);
		}
	    // Read before any tween runs, because the language and background methods rely on these
	    // cached components and colors.
	    lang1Sprite = lang1.GetComponent<tk2dSprite>();
		lang2Sprite = lang2.GetComponent<tk2dSprite>();
		settingsBgColor = settingsBackgroundSprite.color;
		instructionBgColor = instructionBackgroundSprite.color;

		 gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		 // GameController's texts are initialised before SetText reads localized strings, and the
		 // stored money is loaded before the label shows it.
		 gameController.InitText();
		 SetText();
		 InitLanguageSprite();
		 MoneyController.GetPlayerMoney();
		 UpdatePlayersMoneyText();

		 menuMusicController.InitMusic();

		 SetMusicSoundButtonSprites();
		 // With no "showIntro" key (the first launch) the intro is shown. FadeFromIntroToMap later
		 // stores false.
		 bool showIntro = true;
		 if (PlayerPrefs.HasKey("showIntro")) {
			 showIntro = PlayerPrefsX.GetBool("showIntro");
		 }
		 if (mapController.gameController == null) {
			 mapController.gameController = gameController;
		 }

		 // The first matching case wins. A finished game plays the outro once, because the
		 // "gameFinished" key is written here. A pending map result reopens the map. A skipped
		 // intro with no tutorial progress goes straight to the map. Otherwise the plain menu or
		 // the intro fades in.
		 if ( gameController.gameFinished && !PlayerPrefs.HasKey("gameFinished")) {
			 PlayerPrefsX.SetBool("gameFinished", true);
			 FadeOutMenuFaderForOutro();
		 }
		 else if (gameController.showMap && !PlayerPrefs.HasKey("gameFinished")) {
			 FadeOutMenuFaderOnStart();
			 mapController.MapSectionFinished();
		 }
		 else if (!showIntro && !PlayerPrefs.HasKey("tutorialStep1")) {
			 FadeOutMenuFaderToMapOnStart();
			 menuMusicController.InitMusic();
			 SetMusicSoundButtonSprites();
		 }
		 else if (!showIntro) {
			 FadeOutMenuFaderOnStart();
			 menuMusicController.InitMusic();
			 SetMusicSoundButtonSprites();
		 }
		 else {
			 FadeOutMenuFaderForIntro();
		 }

		 SetAdButton();
	}

	/// <summary>
	/// Shown only when an ad is ready and the third tutorial step key exists. While it is visible,
	/// the money label moves left and right-aligns so the two don't overlap.
	/// </summary>
	public void SetAdButton() {
		if (UnityVideoAds.IsAdReady() && PlayerPrefs.HasKey("tutorialStep3"))
		{
			adButton.SetActive(true);
			playerMoneyText.transform.localPosition = new Vector2(-1.96f, 0);
			playerMoneyText.alignment = TextAlignmentOptions.MidlineRight;
		}
		else
		{
			adButton.SetActive(false);
			playerMoneyText.transform.localPosition = Vector2.zero;
			playerMoneyText.alignment = TextAlignmentOptions.Midline;
		}
	}

	/// <summary>
	/// Unity runs OnEnable before Start on first activation, so the controller lookup is repeated
	/// here to have it on every re-enable.
	/// </summary>
	void OnEnable(){
		gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		playerMoneyText.text = MoneyController.playerMoney.ToString()+" $";
	}

	/// <summary>
	/// The isTweening guard stops repeated taps from stacking scale tweens. One ping-pong loop
	/// grows the label to 1.45x over 0.25s and shrinks it back, tinting it at the start and setting
	/// the other color at the end.
	/// </summary>
	public void NotEnoughtMoneyAnim() {
		if(LeanTween.isTweening(moneyTextGO)) return;
		LeanTween.scale(moneyTextGO, Vector3.one * 1.45f, 0.25f).setRecursive(true).setLoopPingPong(1).
		setOnStart(() => {
			moneyText.color = new Color32(193,31,20,255);
		}).setOnComplete(() => {
			moneyText.color = new Color32(221,188,138,255);
		});
	}

	public void SetCurrentCheckPoint(Vector2 position){
		currentCheckpoint.transform.position = position;
	}

	/// <summary>
	/// Flips the global music setting. The button sprite and the "disabled" overlay follow the same
	/// rule as SetMusicSoundButtonSprites.
	/// </summary>
	public void TurnOnOffMusic()
	{
		menuMusicController.PlayClickSound();
		if (GameProperties.isMusicEnabled)
		{
			GameProperties.TurnOnMusic(false);
			menuMusicController.StopBackgroundMusic();

			musicBtnBg.SetSprite(Utils.settingOffBtn);
			disabledMusicGO.SetActive(true);
		}
		else
		{
			GameProperties.TurnOnMusic(true);
			menuMusicController.PlayBackgroundMusic();
			musicBtnBg.SetSprite(Utils.settingOnBtn);
			disabledMusicGO.SetActive(false);
		}
	}

	public void TurnOnOffSounds()
	{
		menuMusicController.PlayClickSound();
		if (GameProperties.isSoundsEnabled)
		{
			GameProperties.TurnOnSounds(false);
			soundBtnBg.SetSprite(Utils.settingOffBtn);
			disabledSoundGO.SetActive(true);
		}
		else
		{
			GameProperties.TurnOnSounds(true);
			soundBtnBg.SetSprite(Utils.settingOnBtn);
			disabledSoundGO.SetActive(false);
		}
	}

	/// <summary>
	/// Makes both buttons match the stored GameProperties state without changing it. Start calls it
	/// after InitMusic.
	/// </summary>
	public void SetMusicSoundButtonSprites()
	{
		if (GameProperties.isMusicEnabled)
		{
			musicBtnBg.SetSprite(Utils.settingOnBtn);
			disabledMusicGO.SetActive(false);
		}
		else
		{
			musicBtnBg.SetSprite(Utils.settingOffBtn);
			disabledMusicGO.SetActive(true);
		}
		
		if (GameProperties.isSoundsEnabled)
		{
			soundBtnBg.SetSprite(Utils.settingOnBtn);
			disabledSoundGO.SetActive(false);
			
		}
		else
		{
			soundBtnBg.SetSprite(Utils.settingOffBtn);
			disabledSoundGO.SetActive(true);
		}
	}

	/// <summary>
	/// The zero-based index becomes a one-based key: windowID 0 reads "UPG_1" and "UPG_1_DESC".
	/// </summary>
	public void SetUpdateWindowText(int windowID)
	{
		windowID++;

		string strHeader = "UPG_" + windowID;
		updateWindowHeaderText.text = LocalizationManager.instance.GetText(strHeader); 

		string strDesc = "UPG_" + windowID + "_DESC";
		updateWindowInfoText.text = LocalizationManager.instance.GetText(strDesc);
	}

	/// <summary>
	/// For level 2, section 3 this gives the localized stage word followed by "2-3" in the garage,
	/// and "S-2-3" on the map.
	/// </summary>
	public void ResetStageText()
	{
		stageText.text = LocalizationManager.instance.GetText(LString.STAGE) + " " + gameController.actualLevel + "-" + gameController.actualSection;
		mapStageText.text = "S-" + gameController.actualLevel + "-" + gameController.actualSection;
	}

	/// <summary>
	/// Every label is re-read from LocalizationManager, so ChangeLanguage can call this to refresh
	/// the whole menu at once.
	/// </summary>
	public void SetText()
	{
		ResetStageText();
		mapBtnText.text = LocalizationManager.instance.GetText(LString.MAP);
		 playBtnText.text = LocalizationManager.instance.GetText(LString.PLAY1);
		 garageBtnText.text = LocalizationManager.instance.GetText(LString.GARAGE);

		 settingsWindowHeaderText.text = LocalizationManager.instance.GetText(LString.SETTINGS);
		 languageText.text = LocalizationManager.instance.GetText(LString.LANGUAGE);

		 instructionBtnText.text = LocalizationManager.instance.GetText(LString.INSTRUCTIONS);
		 instructionWindowHeaderText.text = LocalizationManager.instance.GetText(LString.INSTRUCTIONS);
		 instructionsText.text = LocalizationManager.instance.GetText(LString.INSTRUCTIONSTEXT) + System.Environment.NewLine
		 + System.Environment.NewLine + LocalizationManager.instance.GetText(LString.CONTROLSTEXT);
		 
		 quitWindowHeaderText.text = LocalizationManager.instance.GetText(LString.QUIT);
		 quitBtnText.text = LocalizationManager.instance.GetText(LString.QUIT);
		 quitText.text = LocalizationManager.instance.GetText(LString.AREYOUSURE);
		 endInfoText.text = LocalizationManager.instance.GetText(LString.ENDGAME);
		 giveUs5StartsText.text = LocalizationManager.instance.GetText(LString.GIVEUS5) + " <sprite=0>";
		 rateTheGameText.text = LocalizationManager.instance.GetText(LString.RATETHEGAME);
		 rateUsText.text = LocalizationManager.instance.GetText(LString.RATEUS);
		 likeItText.text = LocalizationManager.instance.GetText(LString.LIKEIT);

		 // Intro and outro texts are filled only when those screens can still appear.
		 if (!PlayerPrefs.HasKey("showIntro")) {
			 introText.text = LocalizationManager.instance.GetText(LString.INTRO);
		 }
		 if (gameController.gameFinished) {
			 outroText.text = LocalizationManager.instance.GetText(LString.OUTRO);
			 
		 }
	}

	/// <summary>
	/// Both stacked sprites start on the current language, so the one drawn on top shows it.
	/// </summary>
	void InitLanguageSprite(){
		lang1Sprite.SetSprite(Utils.langSpriteNames[Utils.languageIdx]);
	    lang2Sprite.SetSprite(Utils.langSpriteNames[Utils.languageIdx]);
	}

	public void UpdatePlayersMoneyText(){
		playerMoneyText.text = MoneyController.playerMoney.ToString()+" $";
	}
	
	void BlockUI(){
		uiBlocked = true;
	}

	void UnblockUI(){
		uiBlocked = false;
	}

	/// <summary>
	/// Ends the typing effect at once and hides the skip button. The screen itself stays until its
	/// fade-to-map call.
	/// </summary>
	public void SkipIntro(){
		introTypeWriter.SkipWriting();
		introSkipBtnGO.SetActive(false);
	}

	public void SkipOutro() {
		outroTypeWriter.SkipWriting();
		outroSkipBtnGO.SetActive(false);
	}

	/// <summary>
	/// Returns while the second step key is missing, and also after step two but before step three.
	/// The map opens only when both keys exist.
	/// </summary>
	public void ShowMap() {
		if (PlayerPrefs.HasKey("tutorialStep2") && !PlayerPrefs.HasKey("tutorialStep3")) {
			return;
		}
		if (!PlayerPrefs.HasKey("tutorialStep2")) {
			return;
		}
		
		menuMusicController.PlayClickSound();
		// FadeOut reads this flag at the black midpoint to decide whether to activate or
		// deactivate the map.
		showMap = true;
			 mapController.InitMap();
			 mapController.SetCars();
			 mapController.SetUnlockedCars();
			 FadeMap();
	}

	bool showMap = false;
	/// <summary>
	/// No effect while the map shows its rate-us prompt. On the first close, before step one is
	/// recorded, the map's arrows give way to the fuel arrows and the step1 key is created.
	/// </summary>
	public void HideMap() {
		if (mapController.showRateUs) {
			return;
		}
		menuMusicController.PlayClickSound();
		showMap = false;
		if (!PlayerPrefs.HasKey("tutorialStep1")) {
			mapController.SetTutorialArrows(false);
			SetFuelTutorialArrows(true);
			PlayerPrefsX.SetBool("tutorialStep1", false);
		}
		FadeMap();
	}

	/// <summary>
	/// After a 0.5s delay, the black overlay's alpha goes from 1 to 0 over 0.6s. When it starts,
	/// the fuel arrows appear until step two exists, and the play-button arrows appear between
	/// steps two and three.
	/// </summary>
	public void FadeOutMenuFaderOnStart() {
		LeanTween.value(1, 0, 0.6f).setOnUpdate((float a) => {
			Color newC = Color.black;
			newC.a = a;
			fadeSprite.color = newC;
		}).
		setOnStart(() => {
			BlockUI();
			if (!PlayerPrefs.HasKey("tutorialStep2")) {
				SetFuelTutorialArrows(true);
			}
			if (PlayerPrefs.HasKey("tutorialStep2") && !PlayerPrefs.HasKey("tutorialStep3")) {
				SetPlayBtnTutorialArrows(true);
			}
		}).
		setOnComplete(UnblockUI).setEase(LeanTweenType.linear).setDelay(0.5f);
	}

	public void SetPlayBtnTutorialArrows(bool enabled) {
		playBtnTutorialLeftArrow.SetActive(enabled);
		playBtnTutorialRightArrow.SetActive(enabled);
	}

	public void SetBuyBtnTutorialArrows(bool enabled) {
		buyBtnTutorialLeftArrow.SetActive(enabled);
		buyBtnTutorialRightArrow.SetActive(enabled);
	}

	public void SetFuelTutorialArrows(bool enabled) {
		fuelTutorialLeftArrow.SetActive(enabled);
		fuelTutorialRightArrow.SetActive(enabled);
	}

	/// <summary>
	/// Same fade as the plain start, but the map is activated and built behind the overlay, with
	/// its tutorial arrows on.
	/// </summary>
	public void FadeOutMenuFaderToMapOnStart() {
		LeanTween.value(1, 0, 0.6f).setOnUpdate((float a) =>
		{
			Color newC = Color.black;
			newC.a = a;
			fadeSprite.color = newC;
		}).
		setOnStart(() => {
			BlockUI();
			mapController.map.SetActive(true);
			mapController.InitMap();
			mapController.SetCars();
			mapController.SetUnlockedCars();
			mapController.SetTutorialArrows(true);
		}).
		setOnComplete(() =>
		{
			UnblockUI();
		}).setEase(LeanTweenType.linear).setDelay(0.5f);
	}

	/// <summary>
	/// UI stays blocked after this fade. Only FadeFromIntroToMap unblocks it, once the player
	/// leaves the intro.
	/// </summary>
	public void FadeOutMenuFaderForIntro() {
		LeanTween.value(1, 0, 0.6f).setOnUpdate((float a) => {
			Color newC = Color.black;
			newC.a = a;
			fadeSprite.color = newC;
		}).
		setOnStart(() => {
			BlockUI();
			introGO.SetActive(true);
			introSkipBtnGO.SetActive(true);
		}).
		setOnComplete(() => {
			introTypeWriter.StartTyping();
		}).setEase(LeanTweenType.linear).setDelay(0.4f);
	}

	/// <summary>
	/// Two chained fades: to black over 0.6s, then after 0.15s back to clear over 0.6s. The screen
	/// swap in the second tween's onStart happens while the screen is fully black. Writing
	/// "showIntro" here makes later launches skip the intro.
	/// </summary>
	public void FadeFromIntroToMap() {
		LeanTween.value(0, 1, 0.6f).setOnUpdate((float a) => {
			Color newC = Color.black;
			newC.a = a;
			fadeSprite.color = newC;
		}).
		setOnStart(() => {
			BlockUI();
		}).
		setOnComplete(() => {
			LeanTween.value(1, 0, 0.6f).setOnUpdate((float a) => {
				Color newC = Color.black;
				newC.a = a;
				fadeSprite.color = newC;
			}).setDelay(0.15f).
			setOnStart(() => {
				PlayerPrefsX.SetBool("showIntro", false);
				introGO.SetActive(false);
				introSkipBtnGO.SetActive(false);
				mapController.map.SetActive(true);
				mapController.InitMap();
				mapController.SetCars();
				mapController.SetUnlockedCars();
				mapController.SetTutorialArrows(true);
			}).
			setOnComplete(() => {
				UnblockUI();
			}).setEase(LeanTweenType.linear);
		}).setEase(LeanTweenType.linear);
	}

	public void FadeOutMenuFaderForOutro() {
		// Alpha is forced to black now, because the 0.4s delay passes before the tween's first
		// update.
		fadeSprite.color = Color.black;
		LeanTween.value(1, 0, 0.6f).setOnUpdate((float a) => {
			Color newC = Color.black;
			newC.a = a;
			fadeSprite.color = newC;
		}).
		setOnStart(() => {
			BlockUI();
			outroGO.SetActive(true);
			outroSkipBtnGO.SetActive(true);
		}).
		setOnComplete(() => {
			outroTypeWriter.StartTyping();
		}).setEase(LeanTweenType.linear).setDelay(0.4f);
	}

	/// <summary>
	/// Same black-swap as the intro exit, but the map also shows its end info and the "showIntro"
	/// key is not touched.
	/// </summary>
	public void FadeOutFromOutroToMap() {
		LeanTween.value(0, 1, 0.6f).setOnUpdate((float a) => {
			Color newC = Color.black;
			newC.a = a;
			fadeSprite.color = newC;
		}).
		setOnStart(() => {
			BlockUI();
		}).
		setOnComplete(() => {
			LeanTween.value(1, 0, 0.6f).setOnUpdate((float a) => {
				Color newC = Color.black;
				newC.a = a;
				fadeSprite.color = newC;
			}).setDelay(0.15f).
			setOnStart(() => {
				outroGO.SetActive(false);
				outroSkipBtnGO.SetActive(false);
				mapController.map.SetActive(true);
				mapController.InitMap();
				mapController.ShowEndInfo();

				mapController.SetCars();
				mapController.SetUnlockedCars();
			}).
			setOnComplete(() => {
				UnblockUI();
			}).setEase(LeanTweenType.linear);
		}).setEase(LeanTweenType.linear);
	}

	/// <summary>
	/// Returns from the outro to the menu underneath with a shorter 0.25s fade back. Only the outro
	/// object is hidden.
	/// </summary>
	public void FadeFromOutroToMenu()
	{
		LeanTween.value(0, 1, 0.6f).setOnUpdate((float a) =>
		{
			Color newC = Color.black;
			newC.a = a;
			fadeSprite.color = newC;
		}).
		setOnStart(() =>
		{
			BlockUI();
		}).
		setOnComplete(() =>
		{
			LeanTween.value(1, 0, 0.25f).setOnUpdate((float a) =>
			{
				Color newC = Color.black;
				newC.a = a;
				fadeSprite.color = newC;
			}).setDelay(0.15f).
			setOnStart(() =>
			{
				outroGO.SetActive(false);
			}).
			setOnComplete(() =>
			{
				UnblockUI();
			}).setEase(LeanTweenType.linear);
		}).setEase(LeanTweenType.linear);
	}

	/// <summary>
	/// Goes to black over 0.25s with input blocked. FadeOut does the map switch and the fade back.
	/// </summary>
	public void FadeMap() {
		LeanTween.value(0, 1, 0.25f).setOnUpdate((float a) =>
		{
			Color newC = Color.black;
			newC.a = a;
			fadeSprite.color = newC;
		}).
		setOnStart(BlockUI).
		setOnComplete(FadeOut).
		setEase(LeanTweenType.linear);
	}

	/// <summary>
	/// Runs at full black, so the map appears or disappears unseen. Its completion is what clears
	/// uiBlocked after FadeMap.
	/// </summary>
	public void FadeOut() {
		if (showMap) {
			map.SetActive(true);
		}
		else {
			map.SetActive(false);
		}
		LeanTween.value(1, 0, 0.25f).setOnUpdate((float a) =>
		{
			Color newC = Color.black;
			newC.a = a;
			fadeSprite.color = newC;
		}).
		setOnComplete(UnblockUI).
		setEase(LeanTweenType.linear);
	}

	public void Quit() {
		if (uiBlocked) return;
		menuMusicController.PlayClickSound();
		Application.Quit();
	}

	/// <summary>
	/// The fader onStart runs at 0.3s and blocks again; the slide completes at 0.55s and the fade
	/// at 0.7s, each unblocking. The window rests at 70% of updateWindowShowY.
	/// </summary>
	public void ShowQuitWindow() {
		

		if (uiBlocked) return;
		menuMusicController.PlayClickSound();
		BlockUI();
		quitWindow.SetActive(true);
		Color quitBgColor = quitWindowFader.color;
		LeanTween.value(0, 0.65f, 0.4f).setOnUpdate((float a) => {
			quitBgColor.a = a;
			quitWindowFader.color = quitBgColor;
		}).setOnStart(() => {
			BlockUI();
			quitWindowFader.gameObject.SetActive(true);
		}).setOnComplete(UnblockUI).setDelay(0.3f);
		LeanTween.moveLocal(quitWindow, new Vector3(0, updateWindowShowY*0.7f, 0), 0.3f).
		setEase(LeanTweenType.easeOutBack).setDelay(0.25f).setOnComplete(UnblockUI);
	}

	public void HideQuitWindow() {
		if (uiBlocked) return;
		menuMusicController.PlayClickSound();
		BlockUI();
		// Slides the window up to 7.75 while the fader fades out over 0.4s. Both objects are
		// deactivated only when the fade ends.
		LeanTween.moveLocal(quitWindow, new Vector3(0, 7.75f, 0), 0.3f).
		setEase(LeanTweenType.easeInBack);
		playBtn.SetActive(true);
		mapBtn.SetActive(true);
		Color quitBgColor = quitWindowFader.color;
		LeanTween.value(0.65f, 0, 0.4f).setOnUpdate((float a) => {
			quitBgColor.a = a;
			quitWindowFader.color = quitBgColor;
		}).setOnStart(BlockUI).setOnComplete(() => {
			UnblockUI();
			quitWindowFader.gameObject.SetActive(false);
			quitWindow.SetActive(false);
		});
	}
	/// <summary>
	/// The play and map buttons rise to local Y 9 over 0.3s. The window is activated when that
	/// tween starts and drops in after 0.25s, so input returns at 0.55s.
	/// </summary>
	public void ShowUpdateWindow() {
		if (uiBlocked) return;
		BlockUI();
		LeanTween.moveLocalY(playBtn, 9.0f, 0.3f).
		setEase(LeanTweenType.easeInBack).setOnStart(() => {
			updateInfoWindow.SetActive(true);
		});
		LeanTween.moveLocalY(mapBtn, 9.0f, 0.3f).
		setEase(LeanTweenType.easeInBack);

		LeanTween.moveLocal(updateInfoWindow, new Vector3(0, updateWindowShowY, 0), 0.3f).
		setEase(LeanTweenType.easeOutBack).setDelay(0.25f).setOnComplete(UnblockUI);
	}

	/// <summary>
	/// The window leaves over 0.3s and its content changes in the garage only after it is
	/// off-screen. The return tween is delayed 0.4s so it begins after the exit has finished.
	/// </summary>
	public void SwitchUpdate(int buttonIndex) {
		if (uiBlocked) return;
		BlockUI();
		LeanTween.moveLocal(updateInfoWindow, new Vector3(0, 7.75f, 0), 0.3f).
		setEase(LeanTweenType.easeInBack).setOnComplete( () => {
			garageController.SwitchUpdate(buttonIndex);
		});

		LeanTween.moveLocal(updateInfoWindow, new Vector3(0, updateWindowShowY, 0), 0.3f).
		setEase(LeanTweenType.easeOutBack).setDelay(0.4f).setOnComplete(UnblockUI);
	}

	/// <summary>
	/// Input stays blocked until the map button's tween ends at 0.55s. That callback hides the
	/// window, unblocks, and brings back the play arrows while tutorial step three is pending.
	/// </summary>
	public void HideUpdateWindow() {
		if (uiBlocked) return;
		BlockUI();
		LeanTween.moveLocal(updateInfoWindow, new Vector3(0, 7.75f, 0), 0.3f).
		setEase(LeanTweenType.easeInBack);
		playBtn.SetActive(true);
		mapBtn.SetActive(true);

		LeanTween.moveLocalY(playBtn, mapPlayBtnShowY, 0.3f).
		setEase(LeanTweenType.easeOutBack).setDelay(0.25f);
		LeanTween.moveLocalY(mapBtn, mapPlayBtnShowY, 0.3f).
		setEase(LeanTweenType.easeOutBack).setDelay(0.25f).setOnComplete(() => {
			UpdateWindowSetFalse();
			if (PlayerPrefs.HasKey("tutorialStep2") && !PlayerPrefs.HasKey("tutorialStep3")) {
				SetPlayBtnTutorialArrows(true);
			}
		});

	}

	public void UpdateWindowSetFalse() {
		updateInfoWindow.SetActive(false);
		UnblockUI();

	}

	public void MapPlayButtonsSetFalse() {
		playBtn.SetActive(false);
		mapBtn.SetActive(false);
	}

	/// <summary>
	/// The offset is taken from the current Y, so a call made during a running tween starts from
	/// the partly moved position.
	/// </summary>
	public void MoveCarUp(GameObject go){
		
		float moveDistance = go.transform.localPosition.y + 0.15f;
		LeanTween.moveLocalY(go, moveDistance, 0.7f).setEase(LeanTweenType.easeOutElastic);
	}

	public void MoveCarDown(GameObject go){
		if (uiBlocked) return;
		float moveDistance = go.transform.localPosition.y - 0.15f;
		LeanTween.moveLocalY(go, moveDistance, 0.7f).setEase(LeanTweenType.easeOutElastic);
	}

	/// <summary>
	/// After 0.4s the object dips 0.1 units in world space for 0.13s. The captured p is then raised
	/// again, so the second move returns it to its starting height.
	/// </summary>
	public void ShakeCar(GameObject go){
		Vector3 p = go.transform.position;
		p.y -= 0.1f;
		LeanTween.move(go, p, 0.13f).setOnComplete(() => {
			p.y += 0.1f;
			LeanTween.move(go, p, 0.13f);
		}).setDelay(0.4f);
	}

	/// <summary>
	/// While the player is on step three, pressing play clears its arrows and creates the step3
	/// key. Nothing loads until the step2 key exists. timeScale is reset to 1 before the level is
	/// called.
	/// </summary>
	public void LoadGame() {
		if (PlayerPrefs.HasKey("tutorialStep2") && !PlayerPrefs.HasKey("tutorialStep3")) {
			SetPlayBtnTutorialArrows(false);
			PlayerPrefsX.SetBool("tutorialStep3", true);
		}
		if (!PlayerPrefs.HasKey("tutorialStep2")) {
			return;
		}
		
		menuMusicController.PlayClickSound();
		menuMusicController.StopBackgroundMusic();
		Time.timeScale = 1;
		gameController.CallLevel();
	}

	public void ShowInstructions() {
		if (uiBlocked) {
			return;
		} else {
			menuMusicController.PlayClickSound();
			BlockUI();
			UiBlockerSettingsInstructions.SetActive(true);
			instructionScreen.SetActive(true);
			LeanTween.value(0, 0.65f, 0.4f).setOnUpdate((float a) => {
				instructionBgColor.a = a;
				instructionBackgroundSprite.color = instructionBgColor;
			}).setOnStart(() => {
				// Measured when the fade begins, after SetText has filled the localized text, so
				// the scroll range fits the current language.
				instructionTextScrollArea.ContentLength = instructionTextScrollArea.MeasureContentLength();
			}).setOnComplete(UnblockUI);
			LeanTween.moveLocalY(instructionWindow, 0, 0.25f);
		}
	}

	public void HideInstructions() {
		if (uiBlocked) {
			return;
		} else {
			menuMusicController.PlayClickSound();
			BlockUI();
			UiBlockerSettingsInstructions.SetActive(false);
			LeanTween.value(0.65f, 0, 0.4f).setOnUpdate((float a) => {
				instructionBgColor.a = a;
				instructionBackgroundSprite.color = instructionBgColor;
			}).setOnComplete(UnblockUI);
			// Only the window slides away; the instruction screen object is left active with a
			// transparent background.
			LeanTween.moveLocalY(instructionWindow, -3.4f, 0.25f);
		}
	}

	public void ShowSettings() {
		if (uiBlocked) {
			return;
		} else {
			menuMusicController.PlayClickSound();
			BlockUI();
			UiBlockerGarageSettings.SetActive(true);
			settingsScreen.SetActive(true);
			// The settings background fades to 85% alpha, darker than the 65% used by the
			// instruction and quit screens.
			LeanTween.value(0, 0.85f, 0.4f).setOnUpdate((float a) => {
				settingsBgColor.a = a;
				settingsBackgroundSprite.color = settingsBgColor;
			}).setOnComplete(UnblockUI);
			LeanTween.moveLocalY(settingsWindow, 0, 0.25f);
		}
	}

	public void HideSettings() {
		if (uiBlocked) {
			return;
		} else {
			menuMusicController.PlayClickSound();
			BlockUI();
			UiBlockerGarageSettings.SetActive(false);
			LeanTween.value(0.85f, 0, 0.4f).setOnUpdate((float a) => {
				settingsBgColor.a = a;
				settingsBackgroundSprite.color = settingsBgColor;
			}).setOnComplete(UnblockUI);
			LeanTween.moveLocalY(settingsWindow, -4.2f, 0.25f);
		}
	}

	/// <summary>
	/// The hidden sprite gets the new language first, then the top one slides 2 units. On
	/// completion the sorting orders swap, the moved sprite snaps back to 0 underneath, and the
	/// flag flips. GetLanguageIndex updates the index synchronously, so ChangeLanguage below
	/// already uses the new value while the slide is still running.
	/// </summary>
	public void MoveLanguageLeft() {
		if(uiBlocked){return;}
		else{
			menuMusicController.PlayClickSound();
			if(isLang2OnTop){
				lang1Sprite.SetSprite(Utils.langSpriteNames[GetLanguageIndex(true)]);
				LeanTween.moveLocalX( lang2 , -2 , 0.25f).setOnStart(() => {
					BlockUI();
				}).setOnComplete(() => {
						lang1Sprite.SortingOrder = 15;
						lang2Sprite.SortingOrder = 14;
						lang2.transform.localPosition = Vector3.zero;
						isLang2OnTop = false;
						UnblockUI();
				});
			}
			else{
				lang2Sprite.SetSprite(Utils.langSpriteNames[GetLanguageIndex(true)]);
				LeanTween.moveLocalX( lang1, -2 , 0.25f).setOnStart(() => {
					BlockUI();
				}).setOnComplete(() => {
						lang1Sprite.SortingOrder = 14;
						lang2Sprite.SortingOrder = 15;
						lang1.transform.localPosition = Vector3.zero;
						isLang2OnTop = true;
						UnblockUI();
				});
			}
			ChangeLanguage(Utils.languageIdx);
		}
	}
	/// <summary>
	/// Mirror of MoveLanguageLeft. The sprite slides to +2 and the index moves forward.
	/// </summary>
	public void MoveLanguageRight() {
		if(uiBlocked){return;}
		else{
			menuMusicController.PlayClickSound();
			if(isLang2OnTop){
				lang1Sprite.SetSprite(Utils.langSpriteNames[GetLanguageIndex(false)]);
				LeanTween.moveLocalX( lang2 , 2 , 0.25f).setOnStart(() => {
					BlockUI();
				}).setOnComplete(() => {
						lang1Sprite.SortingOrder = 15;
						lang2Sprite.SortingOrder = 14;
						lang2.transform.localPosition = Vector3.zero;
						isLang2OnTop = false;
						UnblockUI();
				});
			}
			else{
				lang2Sprite.SetSprite(Utils.langSpriteNames[GetLanguageIndex(false)]);
				LeanTween.moveLocalX( lang1, 2 , 0.25f).setOnStart(() => {
					BlockUI();
				}).setOnComplete(() => {
						lang1Sprite.SortingOrder = 14;
						lang2Sprite.SortingOrder = 15;
						lang1.transform.localPosition = Vector3.zero;
						isLang2OnTop = true;
						UnblockUI();
				});
			}
			ChangeLanguage(Utils.languageIdx);
		}
	}

	/// <summary>
	/// Changes the shared index in place and wraps it to 0..5: 5 moving right becomes 0, and 0
	/// moving left becomes 5. The result is stored under "languageIdx".
	/// </summary>
	int GetLanguageIndex(bool movingLeft){
		if(movingLeft){
			Utils.languageIdx--;
		}
		else{
			Utils.languageIdx++;
		}

		if(Utils.languageIdx>5){
			Utils.languageIdx = 0;
		}
		else if(Utils.languageIdx<0){
			Utils.languageIdx = 5;
		}

		PlayerPrefs.SetInt("languageIdx", Utils.languageIdx);
		return Utils.languageIdx;
	}

	/// <summary>
	/// Any id outside 0..5 falls back to "English".
	/// </summary>
	string GetLanguageById(int id){
		if(id>=0 && id <=5){
			return Utils.languages[id];
		}
		else{
			return "English";
		}
	}

	public void ChangeLanguage(int id){
		LocalizationManager.i.init(GetLanguageById(id));
		SetText();
	}

	/// <summary>
	/// Points are passed as 0, 2, 1, 3 to fit LeanTween's bezier order of start, second control,
	/// first control, end.
	/// </summary>
	public void AnimationAfterVideoAds() {
		UiBlockerSettingsInstructions.SetActive(true);
		bezierPath = new LTBezierPath(new Vector3[] { bezierPathTransforms[0].position, bezierPathTransforms[2].position, bezierPathTransforms[1].position, bezierPathTransforms[3].position });
		
		// The label counts up to the current balance from 150 below it, so the reward must already
		// be added. With 1000 it shows 850 rising to 1000, rounded up each frame.
		LeanTween.value( MoneyController.playerMoney - 150, MoneyController.playerMoney , 1.3f).setOnUpdate( (float a) => {
			playerMoneyText.text = Mathf.CeilToInt(a) + " $";
		}).setOnStart(() => {
			// The 25 coins start 0.055s apart, so the last one leaves 1.32s after the first. Each
			// fades in over 0.04s, flies 0.42s, fades out from 0.38s to 0.42s and is destroyed. A
			// fresh color per iteration keeps the fades separate.
			for (int i = 0; i < 25; i++) {
				Color c = Color.white;
				GameObject g = Instantiate(coin);
				tk2dSprite sr = g.GetComponent<tk2dSprite>();
				LeanTween.move(g, bezierPath.pts, 0.42f).setDelay(i * 0.055f);
				LeanTween.value(0, 1, 0.04f).setOnUpdate((float a) => {
					c.a = a;
					sr.color = c;
				}).setDelay(i * 0.055f);

				LeanTween.value( 1, 0, 0.04f).setOnUpdate((float a) => {
					c.a = a;
					sr.color = c;
				}).setOnComplete(() => {
					Destroy(sr.gameObject);
				}).setDelay(0.38f+(i * 0.055f));
			}
		}).setDelay(0.5f);

		// The prize label counts from 150 to 0 alongside the balance. It then shrinks, resets to
		// "+150$" and grows back. At the end SetAdButton re-checks ad availability and the input
		// blocker is removed.
		LeanTween.value(150, 0 , 1.3f).setOnUpdate( (float a) => {
			addPrize.text = "+" + Mathf.CeilToInt(a) + "$";
		}).setOnComplete(() => {
			LeanTween.scale(addPrize.gameObject, Vector3.zero, 0.2f).setOnComplete(() => {
				addPrize.text = "+" + 150 + "$";
				LeanTween.scale(addPrize.gameObject, Vector3.one, 0.2f).setOnComplete(() => {
					SetAdButton();
					UiBlockerSettingsInstructions.SetActive(false);
				});
			});
		}).setDelay(0.5f);

	}


}
