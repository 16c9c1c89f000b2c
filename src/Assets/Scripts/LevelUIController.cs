/*
 * Runs the in-level HUD and its overlay screens. It passes touch-button presses to the car
 * controller, shows short status messages in three reusable text slots, places markers on a
 * progress line that spans the level's sections, and runs the pause, instruction and result
 * screens. SetText must run before the status messages are used, and SetupDistanceLine must run
 * before SetCarMarkerPosition, because each fills fields the other methods read. The first gas
 * press starts the section timer that ShowResultScreen later uses for average speed. The result
 * screen computes the reward into totalPriceValue, which BackToGarage pays out and the rewarded-ad
 * animation zeroes after showing it doubled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;

public class LevelUIController : MonoBehaviour
{
	/// <summary>
	/// Screen state used by OnApplicationPause to decide whether losing focus should open the pause
	/// menu.
	/// </summary>
	public enum ActualScreen
	{
		GAME,
		PAUSESCREEN,
		RESULTSCREEN,
	}

	/// <summary>
	/// World units per level-distance unit along the progress line, set by SetupDistanceLine;
	/// multiplying a distance by it gives an x offset on the line.
	/// </summary>
	private float unit;

	/// <summary>
	/// Left end of the drawn progress line, inset one fifth of the anchor span from pointA and
	/// raised near the top of the screen.
	/// </summary>
	private Vector3 pointALine;

	/// <summary>
	/// X of the car marker at the start of the current section; SetCarMarkerPosition measures the
	/// car's progress from here.
	/// </summary>
	private float carMarkerX;

	/// <summary>
	/// Time scale saved by ShowPause and restored by HidePause.
	/// </summary>
	private float timeScaleBeforePause = 1f;

	/// <summary>
	/// True until the first gas press; while it is set, turbo and rotation are ignored, and the
	/// first AddGas records sectionStartTime.
	/// </summary>
	[Space(5f)]
	public bool startTime = true;

	public CarControll carController;

	public TextMeshPro ammunationText;

	public GameController gameController;

	/// <summary>
	/// When set, gas, turbo, rotation and their key-up handlers do nothing, but the first gas press
	/// still starts the section timer.
	/// </summary>
	public bool controlsBlocked;

	[Space(15f)]
	public GameObject ammunationCounter;

	public GameObject turboButton;

	[Space(15f)]
	public LineRenderer lineRenderer;

	public LineRenderer redLineRenderer;

	[Space(15f)]
	public Camera uiCamera;

	[Space(15f)]
	public Transform pointA;

	public Transform pointB;

	[Space(15f)]
	public GameObject checkpoint1;

	public GameObject checkpoint2;

	public GameObject checkpoint3;

	[Space(15f)]
	public GameObject bestDistanceMarker;

	public GameObject carPositonMarker;

	public GameObject skullIcon;

	[Space(15f)]
	public LevelMusicController levelMusicController;

	[Header("Result screen")]
	public GameObject glare;

	[Space(5f)]
	public GameObject resultScreen;

	[Space(5f)]
	public GameObject resultScreenWindow;

	[Space(5f)]
	public tk2dSprite resultScreenBgSprite;

	private Color resultScreenBgColor;

	[Space(15f)]
	public TextMeshPro distanceText;

	public TextMeshPro distanceValue;

	public TextMeshPro distancePriceText;

	[Space(5f)]
	public TextMeshPro zombiesHitText;

	public TextMeshPro zombiesHitValue;

	public TextMeshPro zombiesHitPriceText;

	[Space(5f)]
	public TextMeshPro avgSpeedText;

	public TextMeshPro avgSpeedValue;

	public TextMeshPro avgSpeedPriceText;

	[Space(5f)]
	public TextMeshPro totalPriceText;

	public TextMeshPro totalPrice;

	public TextMeshPro addPrice;

	/// <summary>
	/// Money earned on the result screen; stays 0 until ShowResultScreen runs, and
	/// AnimationAfterVideoAds sets it back to 0.
	/// </summary>
	public float totalPriceValue;

	[Space(5f)]
	public tk2dClippedSprite progressBar;

	[Space(5f)]
	public GameObject maxDistanceMarkerOnProgressBar;

	[Space(5f)]
	public GameObject addButton;

	[Space(5f)]
	public Transform[] bezierPathTransforms;

	public GameObject coin;

	/// <summary>
	/// Set on the first gas press; ShowResultScreen subtracts it from the end time to get the
	/// section duration for average speed.
	/// </summary>
	public DateTime sectionStartTime;

	private DateTime sectionEndTime;

	[Space(15f)]
	[Header("Pause Menu")]
	public GameObject pauseScreen;

	public tk2dTiledSprite pauseBackgroundSprite;

	public GameObject pauseWindow;

	private Color pauseBgColor;

	[Space(5f)]
	public tk2dSprite musicBtnBg;

	public GameObject disabledMusicGO;

	public tk2dSprite soundBtnBg;

	public GameObject disabledSoundGO;

	[Space(15f)]
	[Header("Instruction screen")]
	public GameObject instructionScreen;

	public tk2dTiledSprite instructionBackgroundSprite;

	public GameObject instructionWindow;

	private Color instructionBgColor;

	[Space(15f)]
	[Header("Turbo tut. window")]
	public GameObject turboTutGO;

	[Space(15f)]
	public GameObject UiBlockerGamePause;

	public GameObject UiBlockerPauseInstructions;

	[Space(15f)]
	[Header("Texts")]
	public TextMeshPro resultScreenStageText;

	public TextMeshPro resultScreenDistanceText;

	public TextMeshPro resultScreenZombiesHitText;

	public TextMeshPro resultScreenAvarageSpeedText;

	public TextMeshPro resultScreenTotalCashText;

	public TextMeshPro resultScreenGarageBtnText;

	public TextMeshPro resultScreenAdText;

	[Space(5f)]
	public TextMeshPro pauseWindowHeaderText;

	public TextMeshPro pauseResumeBtnText;

	public TextMeshPro pauseInstructionBtnText;

	public TextMeshPro pauseGarageBtnText;

	[Space(5f)]
	public TextMeshPro instructionWindowHeaderText;

	public TextMeshPro instructionText;

	public tk2dUIScrollableArea instructionTextScrollArea;

	[Space(5f)]
	public TextMeshPro text1;

	public TextMeshPro text2;

	public TextMeshPro text3;

	private string outOfFuelText;

	private string outOfTurboText;

	private string tooSlowText;

	/// <summary>
	/// Which text slot (1 to 3) currently holds the too-slow message; 0 until ShowTooSlowText first
	/// runs, and then HideTooSlowText hides nothing.
	/// </summary>
	private int tooSlowTextGOId;

	[Space(5f)]
	public TextMeshPro turboTut1Text;

	public TextMeshPro turboTut2Text;

	public TextMeshPro turboTut3Text;

	/// <summary>
	/// isGasDown and isTurboDown make gas and turbo mutually exclusive: each press is ignored while
	/// the other key is held.
	/// </summary>
	private bool isGasDown;

	private bool isTurboDown;

	private ActualScreen actualScreen;

	/// <summary>
	/// Blocks BackToGarage while the result-screen counters are still animating; ShowResultScreen
	/// sets it and a tween's completion clears it.
	/// </summary>
	private bool garageBtnBlocked;

	public bool adsBtnBlocked;

	private LTBezierPath bezierPath;

	private Vector2 rewardBtnGlareStartPos;

	private void Start()
	{
		actualScreen = ActualScreen.GAME;
	}

	public void SetActualScreen(ActualScreen actualScreen)
	{
		this.actualScreen = actualScreen;
	}

	/// <summary>
	/// Opens the pause menu only during gameplay, so losing focus on the result or pause screen
	/// does not stack another pause over it.
	/// </summary>
	private void OnApplicationPause()
	{
		if (actualScreen == ActualScreen.GAME)
		{
			print("on pause");
			ShowPause();
		}
	}

	public void HideTurboTutWindow()
	{
		turboTutGO.SetActive(false);
	}

	public void ShowTurboTutWindow()
	{
		turboTutGO.SetActive(true);
	}

	/// <summary>
	/// Fills every label from the localization manager and caches the three failure messages that
	/// the Show...Text methods compare against and write into the slots. The stage label reads like
	/// "STAGE 2-3" from the level and section numbers.
	/// </summary>
	public void SetText()
	{
		resultScreenStageText.text = LocalizationManager.instance.GetText(LString.STAGE) + " " + gameController.actualLevel + "-" + gameController.actualSection;
		resultScreenDistanceText.text = LocalizationManager.instance.GetText(LString.RESULT_1);
		resultScreenZombiesHitText.text = LocalizationManager.instance.GetText(LString.RESULT_2);
		resultScreenAvarageSpeedText.text = LocalizationManager.instance.GetText(LString.RESULT_3);
		resultScreenTotalCashText.text = LocalizationManager.instance.GetText(LString.RESULT_4);
		resultScreenGarageBtnText.text = LocalizationManager.instance.GetText(LString.GARAGE);
		resultScreenAdText.text = LocalizationManager.instance.GetText(LString.VIEWADTORECEIVEREWARD);
		pauseWindowHeaderText.text = LocalizationManager.instance.GetText(LString.PAUSE);
		pauseResumeBtnText.text = LocalizationManager.instance.GetText(LString.RESUME);
		pauseInstructionBtnText.text = LocalizationManager.instance.GetText(LString.INSTRUCTIONS);
		pauseGarageBtnText.text = LocalizationManager.instance.GetText(LString.GARAGE);
		instructionWindowHeaderText.text = LocalizationManager.instance.GetText(LString.INSTRUCTIONS);
		// The instructions and controls texts are joined with one blank line between them.
		instructionText.text = LocalizationManager.instance.GetText(LString.INSTRUCTIONSTEXT) + Environment.NewLine + Environment.NewLine + LocalizationManager.instance.GetText(LString.CONTROLSTEXT);
		outOfFuelText = LocalizationManager.instance.GetText(LString.FAIL_1);
		outOfTurboText = LocalizationManager.instance.GetText(LString.FAIL_2);
		tooSlowText = LocalizationManager.instance.GetText(LString.FAIL_3);
		turboTut1Text.text = LocalizationManager.instance.GetText(LString.TURBO_INSTR_1);
		turboTut2Text.text = LocalizationManager.instance.GetText(LString.TURBO_INSTR_2);
		turboTut3Text.text = LocalizationManager.instance.GetText(LString.TURBO_INSTR_3);
	}

	/// <summary>
	/// Shows the message only if no slot already holds it. It uses the first inactive slot and
	/// otherwise overwrites slot 3, and the coroutine hides it again after two seconds.
	/// </summary>
	public void ShowOutOfFuelText()
	{
		if (text1.text == outOfFuelText || text2.text == outOfFuelText || text3.text == outOfFuelText)
		{
			return;
		}
		// Slot choice: if slot 1 is showing something, slot 2 is tried; with both busy, slot 3 is
		// reused even when it is already visible.
		if (!text1.gameObject.activeInHierarchy)
		{
			text1.text = outOfFuelText;
			StartCoroutine(OnScreenTextCourutine(text1));
		}
		else if (!text2.gameObject.activeInHierarchy)
		{
			text2.text = outOfFuelText;
			StartCoroutine(OnScreenTextCourutine(text2));
		}
		else
		{
			text3.text = outOfFuelText;
			StartCoroutine(OnScreenTextCourutine(text3));
		}
	}

	/// <summary>
	/// Same slot rules as ShowOutOfFuelText, with the out-of-turbo message.
	/// </summary>
	public void ShowOutOfTurboText()
	{
		if (text1.text == outOfTurboText || text2.text == outOfTurboText || text3.text == outOfTurboText)
		{
			return;
		}
		if (!text1.gameObject.activeInHierarchy)
		{
			text1.text = outOfTurboText;
			StartCoroutine(OnScreenTextCourutine(text1));
		}
		else if (!text2.gameObject.activeInHierarchy)
		{
			text2.text = outOfTurboText;
			StartCoroutine(OnScreenTextCourutine(text2));
		}
		else
		{
			text3.text = outOfTurboText;
			StartCoroutine(OnScreenTextCourutine(text3));
		}
	}

	/// <summary>
	/// Unlike the other messages, this one has no timer: it stays visible until HideTooSlowText, so
	/// the chosen slot is remembered in tooSlowTextGOId.
	/// </summary>
	public void ShowTooSlowText()
	{
		if (text1.text == tooSlowText || text2.text == tooSlowText || text3.text == tooSlowText)
		{
			return;
		}
		if (!text1.gameObject.activeInHierarchy)
		{
			text1.text = tooSlowText;
			text1.gameObject.SetActive(true);
			tooSlowTextGOId = 1;
		}
		else if (!text2.gameObject.activeInHierarchy)
		{
			text2.text = tooSlowText;
			text2.gameObject.SetActive(true);
			tooSlowTextGOId = 2;
		}
		else
		{
			text3.text = tooSlowText;
			text3.gameObject.SetActive(true);
			tooSlowTextGOId = 3;
		}
	}

	/// <summary>
	/// Hides and empties the slot recorded by ShowTooSlowText. Emptying the text matters because
	/// the Show...Text methods use the text, not visibility, to detect duplicates.
	/// </summary>
	public void HideTooSlowText()
	{
		if (tooSlowTextGOId == 1)
		{
			text1.gameObject.SetActive(false);
			text1.text = string.Empty;
		}
		else if (tooSlowTextGOId == 2)
		{
			text2.gameObject.SetActive(false);
			text2.text = string.Empty;
		}
		else if (tooSlowTextGOId == 3)
		{
			text3.gameObject.SetActive(false);
			text3.text = string.Empty;
		}
	}

	/// <summary>
	/// Waits two seconds of scaled game time, so the countdown stops while Time.timeScale is 0
	/// during pause. Clearing the text afterwards frees the slot for the duplicate check.
	/// </summary>
	public IEnumerator OnScreenTextCourutine(TextMeshPro text)
	{
		text.gameObject.SetActive(true);
		yield return new WaitForSeconds(2f);
		text.gameObject.SetActive(false);
		text.text = string.Empty;
	}

	public void InitAmmunationText(int ammunationCnt)
	{
		ammunationText.text = ammunationCnt.ToString();
	}

	public void UpdateAmmunationText(int ammunationCnt)
	{
		ammunationText.text = ammunationCnt.ToString();
	}

	public void ShowAmmunationCounter(bool show)
	{
		ammunationCounter.SetActive(show);
	}

	public void ShowTurboButton(bool show)
	{
		turboButton.SetActive(show);
	}

	/// <summary>
	/// The start-time branch runs before the controlsBlocked check, so the first press records the
	/// start time and unlocks the brakes even while controls are blocked.
	/// </summary>
	public void AddGas()
	{
		if (!isTurboDown)
		{
			if (startTime)
			{
				sectionStartTime = DateTime.UtcNow;
				startTime = false;
				carController.UnlockBrakes();
			}
			if (!controlsBlocked)
			{
				isGasDown = true;
				carController.MoveForward();
			}
		}
	}

	/// <summary>
	/// Requires that gas has been pressed at least once (startTime false) and that gas is not
	/// currently held.
	/// </summary>
	public void UseTurbo()
	{
		if (!isGasDown)
		{
			if (!controlsBlocked && !startTime)
			{
				isTurboDown = true;
				carController.TurboPressed();
			}
		}
	}

	public void RotateBack()
	{
		if (!controlsBlocked && !startTime)
		{
			carController.RotateBackward();
		}
	}

	public void RotateFront()
	{
		if (!controlsBlocked && !startTime)
		{
			carController.RotateForward();
		}
	}

	/// <summary>
	/// Key-up handlers clear the held flag only when controls are not blocked.
	/// </summary>
	public void GasUp()
	{
		if (!controlsBlocked)
		{
			isGasDown = false;
			carController.OnGasKeyUp();
		}
	}

	public void TurboUp()
	{
		if (!controlsBlocked)
		{
			isTurboDown = false;
			carController.OnTurboKeyUp();
		}
	}

	public void RotateKeysUp()
	{
		if (!controlsBlocked)
		{
			carController.OnTorqueKeyUp();
		}
	}

	/// <summary>
	/// Ignored while the result counters animate. totalPriceValue is truncated to int, but
	/// ShowResultScreen builds it from ceiled parts, so it is already whole. Before any result
	/// screen, as from the pause menu, it is 0 and no money is added.
	/// </summary>
	public void BackToGarage()
	{
		if (!garageBtnBlocked)
		{
			MoneyController.AddMoney((int)totalPriceValue);
			// Cancels all running tweens, including the repeating reward-button glare, before the
			// scene changes.
			LeanTween.cancelAll();
			levelMusicController.PlayClickSound();
			ScreensFader.LoadScene("Menu");
		}
	}

	/// <summary>
	/// Saves the current time scale before freezing it so that HidePause can restore it. Existing
	/// tweens are paused before the fade and slide tweens for the pause window are created.
	/// </summary>
	public void ShowPause()
	{
		actualScreen = ActualScreen.PAUSESCREEN;
		LeanTween.pauseAll();
		timeScaleBeforePause = Time.timeScale;
		levelMusicController.PlayClickSound();
		Time.timeScale = 0f;
		UiBlockerGamePause.SetActive(true);
		pauseScreen.SetActive(true);
		LeanTween.value(0f, 0.7f, 0.4f).setOnUpdate(delegate(float a)
		{
			pauseBgColor.a = a;
			pauseBackgroundSprite.color = pauseBgColor;
		});
		LeanTween.moveLocalY(pauseWindow, 0f, 0.25f);
	}

	/// <summary>
	/// The blocker, the pause screen, the time scale and the paused tweens are restored only when
	/// the 0.4 s fade finishes. actualScreen returns to GAME at once, while the fade is still
	/// running.
	/// </summary>
	public void HidePause()
	{
		levelMusicController.PlayClickSound();
		LeanTween.value(0.7f, 0f, 0.4f).setOnUpdate(delegate(float a)
		{
			pauseBgColor.a = a;
			pauseBackgroundSprite.color = pauseBgColor;
		}).setOnComplete(() =>
		{
			UiBlockerGamePause.SetActive(false);
			pauseScreen.SetActive(false);
			Time.timeScale = timeScaleBeforePause;
			// A saved scale below 0.05, for example 0 when pause was opened while time was already
			// frozen, is replaced by 1 so the game does not stay stopped.
			if (Time.timeScale < 0.05f)
			{
				Time.timeScale = 1f;
			}
			LeanTween.resumeAll();
		});
		// Slides the window back to its hidden local y of -3.4, where ShowPause had moved it up to
		// 0.
		LeanTween.moveLocalY(pauseWindow, -3.4f, 0.25f);
		actualScreen = ActualScreen.GAME;
	}

	/// <summary>
	/// Opens over the pause menu with its own blocker. The dimming goes to alpha 0.45 instead of
	/// the pause screen's 0.7.
	/// </summary>
	public void ShowInstructions()
	{
		levelMusicController.PlayClickSound();
		UiBlockerPauseInstructions.SetActive(true);
		instructionScreen.SetActive(true);
		// The scroll range is measured right after the screen is activated, from the localized
		// instruction text.
		instructionTextScrollArea.ContentLength = instructionTextScrollArea.MeasureContentLength();
		LeanTween.value(0f, 0.45f, 0.4f).setOnUpdate(delegate(float a)
		{
			instructionBgColor.a = a;
			instructionBackgroundSprite.color = instructionBgColor;
		});
		LeanTween.moveLocalY(instructionWindow, 0f, 0.25f);
	}

	public void HideInstructions()
	{
		levelMusicController.PlayClickSound();
		LeanTween.value(0.45f, 0f, 0.4f).setOnUpdate(delegate(float a)
		{
			instructionBgColor.a = a;
			instructionBackgroundSprite.color = instructionBgColor;
		}).setOnComplete(() =>
		{
			UiBlockerPauseInstructions.SetActive(false);
			instructionScreen.SetActive(false);
		});
		LeanTween.moveLocalY(instructionWindow, -3.4f, 0.25f);
	}

	/// <summary>
	/// Flips the stored music setting, starts or stops the background music to match, and swaps the
	/// button sprite and the disabled overlay.
	/// </summary>
	public void TurnOnOffMusic()
	{
		levelMusicController.PlayClickSound();
		if (GameProperties.isMusicEnabled)
		{
			GameProperties.TurnOnMusic(false);
			levelMusicController.StopBackgroundMusic();
			musicBtnBg.SetSprite(Utils.settingOffBtn);
			disabledMusicGO.SetActive(true);
		}
		else
		{
			GameProperties.TurnOnMusic(true);
			levelMusicController.PlayBackgroundMusic();
			musicBtnBg.SetSprite(Utils.settingOnBtn);
			disabledMusicGO.SetActive(false);
		}
	}

	/// <summary>
	/// Only flips the stored sound setting and the button look; unlike the music toggle, it does
	/// not call the music controller.
	/// </summary>
	public void TurnOnOffSounds()
	{
		levelMusicController.PlayClickSound();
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
	/// Makes both buttons match the stored settings without changing them.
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
	/// Builds the result screen. Each row is a pair of tweens with matching delay and length: one
	/// counts up the value, the other counts up the difference from the best record, and the second
	/// writes both parts, coloured red or green, into the row's text. The rows start at 0.5 s, 1.3
	/// s and 2.0 s, and the total starts at 2.7 s and runs for 1.5 s. Only after that are the
	/// garage and ad buttons unblocked. New records are saved at the end.
	/// </summary>
	public void ShowResultScreen(float distance)
	{
		// With no ad ready, the reward button is hidden; otherwise its glare animation starts.
		if (!UnityVideoAds.IsAdReady())
		{
			addButton.SetActive(false);
		}
		else
		{
			StartRewardBtnAnimation();
		}
		garageBtnBlocked = true;
		adsBtnBlocked = true;
		totalPriceValue = 0f;
		actualScreen = ActualScreen.RESULTSCREEN;
		carController.StopSlowCoroutine();
		sectionEndTime = DateTime.UtcNow;
		// The background colour is captured from the sprite so that the fade changes only its
		// alpha.
		resultScreenBgColor = resultScreenBgSprite.color;
		resultScreen.SetActive(true);
		LeanTween.value(0f, 0.85f, 0.3f).setOnUpdate(delegate(float a)
		{
			resultScreenBgColor.a = a;
			resultScreenBgSprite.color = resultScreenBgColor;
		});
		LeanTween.moveLocalY(resultScreenWindow, -0.35f, 0.25f);
		// The difference is measured against the record from before this run, because maxDistance
		// is updated only at the end of the method.
		float distanceDiff = distance - gameController.maxDistance;
		string firstTextDis = string.Empty;
		string secondTextDis = string.Empty;
		distanceDiff *= Utils.unitToMeterConst;
		float distanceMeters = distance * Utils.unitToMeterConst;
		distanceMeters = Mathf.CeilToInt(distanceMeters);
		// Both values are rounded up after the meter conversion. For a negative difference this
		// moves toward zero, so -12.6 m becomes -12 and shows in red as " -12 M".
		distanceDiff = Mathf.CeilToInt(distanceDiff);
		if (distanceDiff < 0f)
		{
			LeanTween.value(0f, distanceMeters, 0.5f).setOnUpdate(delegate(float a)
			{
				secondTextDis = Mathf.CeilToInt(a) + " M";
			}).setDelay(0.5f);
			LeanTween.value(0f, distanceDiff, 0.5f).setOnUpdate(delegate(float a)
			{
				firstTextDis = " " + Mathf.CeilToInt(a) + " M";
				distanceValue.text = Utils.GetResultScreenText(Utils.fontName, Utils.redFontMaterial, secondTextDis, firstTextDis);
			}).setDelay(0.5f);
		}
		else
		{
			LeanTween.value(0f, distanceMeters, 0.5f).setOnUpdate(delegate(float a)
			{
				secondTextDis = Mathf.CeilToInt(a) + " M";
			}).setDelay(0.5f);
			LeanTween.value(0f, distanceDiff, 0.5f).setOnUpdate(delegate(float a)
			{
				firstTextDis = " +" + Mathf.CeilToInt(a) + " M";
				distanceValue.text = Utils.GetResultScreenText(Utils.fontName, Utils.greenFontMaterial, secondTextDis, firstTextDis);
			}).setDelay(0.5f);
		}
		// The price is rounded up, and the row shows it as a whole number of dollars.
		float distancePrice = distanceMeters * Utils.distanceUnitPrice;
		distancePrice = Mathf.CeilToInt(distancePrice);
		LeanTween.value(0f, distancePrice, 0.5f).setOnUpdate(delegate(float a)
		{
			distancePriceText.text = Mathf.CeilToInt(a) + " $";
		}).setDelay(0.5f);
		// Kills count both ramming hits and gun hits.
		int zombiesKilled = carController.zombiesHit + carController.zombiesGunHit;
		int zombiesDiff = zombiesKilled - gameController.maxZombiesKill;
		string firstTextZom = string.Empty;
		string secondTextZom = string.Empty;
		if (zombiesDiff < 0)
		{
			LeanTween.value(0f, zombiesKilled, 0.5f).setOnUpdate(delegate(float a)
			{
				firstTextZom = Mathf.CeilToInt(a).ToString();
			}).setDelay(1.3f);
			LeanTween.value(0f, zombiesDiff, 0.5f).setOnUpdate(delegate(float a)
			{
				secondTextZom = " " + Mathf.CeilToInt(a);
				zombiesHitValue.text = Utils.GetResultScreenText(Utils.fontName, Utils.redFontMaterial, firstTextZom, secondTextZom);
			}).setDelay(1.3f);
		}
		else
		{
			LeanTween.value(0f, zombiesKilled, 0.5f).setOnUpdate(delegate(float a)
			{
				firstTextZom = Mathf.CeilToInt(a).ToString();
			}).setDelay(1.3f);
			LeanTween.value(0f, zombiesDiff, 0.5f).setOnUpdate(delegate(float a)
			{
				secondTextZom = " +" + Mathf.CeilToInt(a);
				zombiesHitValue.text = Utils.GetResultScreenText(Utils.fontName, Utils.greenFontMaterial, firstTextZom, secondTextZom);
			}).setDelay(1.3f);
		}
		float zombiesPrice = zombiesKilled * Utils.zombiesUnitPrice;
		zombiesPrice = Mathf.CeilToInt(zombiesPrice);
		LeanTween.value(0f, zombiesPrice, 0.5f).setOnUpdate(delegate(float a)
		{
			zombiesHitPriceText.text = Mathf.CeilToInt(a) + " $";
		}).setDelay(1.3f);
		TimeSpan sectionTime = sectionEndTime - sectionStartTime;
		float distanceInMeters = distance * Utils.unitToMeterConst;
		// Average speed is meters divided by seconds from the first gas press to now. It is then
		// scaled by msToKmhConst and divided by 1.8 before being shown with the Mph label.
		float speed = distanceInMeters / (float)sectionTime.TotalSeconds;
		float avgSpeed = speed * Utils.msToKmhConst / 1.8f;
		float avgSpeedDiff = avgSpeed - gameController.maxAvgSpeed;
		string firstTextAvgSpd = string.Empty;
		string secondTextAvgSpd = string.Empty;
		// avgSpeed is rounded up here, so the price and the record comparison below both use the
		// rounded value.
		avgSpeed = Mathf.CeilToInt(avgSpeed);
		avgSpeedDiff = Mathf.CeilToInt(avgSpeedDiff);
		if (avgSpeedDiff < 0f)
		{
			LeanTween.value(0f, avgSpeed, 0.5f).setOnUpdate(delegate(float a)
			{
				firstTextAvgSpd = Mathf.CeilToInt(a).ToString();
			}).setDelay(2f);
			LeanTween.value(0f, avgSpeedDiff, 0.5f).setOnUpdate(delegate(float a)
			{
				secondTextAvgSpd = " " + Mathf.CeilToInt(a) + " Mph";
				avgSpeedValue.text = Utils.GetResultScreenText(Utils.fontName, Utils.redFontMaterial, firstTextAvgSpd, secondTextAvgSpd);
			}).setDelay(2f);
		}
		else
		{
			LeanTween.value(0f, avgSpeed, 0.5f).setOnUpdate(delegate(float a)
			{
				firstTextAvgSpd = Mathf.CeilToInt(a).ToString();
			}).setDelay(2f);
			LeanTween.value(0f, avgSpeedDiff, 0.5f).setOnUpdate(delegate(float a)
			{
				secondTextAvgSpd = " +" + Mathf.CeilToInt(a) + " Mph";
				avgSpeedValue.text = Utils.GetResultScreenText(Utils.fontName, Utils.greenFontMaterial, firstTextAvgSpd, secondTextAvgSpd);
			}).setDelay(2f);
		}
		float avgSpeedPrice = avgSpeed * Utils.avgSpeedUnitPrice;
		avgSpeedPrice = Mathf.CeilToInt(avgSpeedPrice);
		LeanTween.value(0f, avgSpeedPrice, 0.5f).setOnUpdate(delegate(float a)
		{
			avgSpeedPriceText.text = Mathf.CeilToInt(a) + " $";
		}).setDelay(2f);
		// The three rounded prices are summed, so the total is a whole number.
		totalPriceValue = distancePrice + zombiesPrice + avgSpeedPrice;
		// Ticks the total and the ad reward label up together. When the count finishes, both
		// buttons become usable, roughly 4.2 s after the screen opens.
		LeanTween.value(0f, totalPriceValue, 1.5f).setOnUpdate(delegate(float a)
		{
			totalPrice.text = Mathf.CeilToInt(a) + " $";
			addPrice.text = "+" + Mathf.CeilToInt(a) + " $";
		}).setOnComplete(() =>
		{
			garageBtnBlocked = false;
			adsBtnBlocked = false;
		})
			.setDelay(2.7f);
		// Fill fraction of the section, clamped to 0..1. With a section of 500 units and a
		// distance of 200, the bar clips at 0.4.
		float progress = Mathf.Clamp(distance / Utils.GetSectionDistance(gameController.actualLevel, gameController.actualSection), 0f, 1f);
		LeanTween.value(0f, progress, 0.5f).setOnUpdate(delegate(float a)
		{
			progressBar.clipTopRight = new Vector2(a, 1f);
		}).setDelay(0.5f);
		float progressBarWidth = progressBar.GetComponent<tk2dClippedSprite>().GetBounds().size.x;
		// The best-distance marker is moved from its current x by minus half the bar width plus
		// the old record's share of the width. It must therefore start centred on the bar, and
		// each call shifts it again from where it is.
		float maxDistanceOffset = gameController.maxDistance / Utils.GetSectionDistance(gameController.actualLevel, gameController.actualSection) * progressBarWidth;
		float markerX = maxDistanceMarkerOnProgressBar.transform.position.x - progressBarWidth / 2f + maxDistanceOffset;
		maxDistanceMarkerOnProgressBar.transform.position = new Vector3(markerX, maxDistanceMarkerOnProgressBar.transform.position.y);
		// PlayerPrefs.GetInt and GetFloat return 0 when a key is missing. After the event is sent,
		// the upgrade keys are reset to -1 and the current distance is stored, so the next result
		// reports only the change since this one.
		int lastUpgradeLevel = PlayerPrefs.GetInt("lastUpgratedUpgradeLevel");
		int lastUpgrade = PlayerPrefs.GetInt("lastUpgratedUpgrade");
		float lastDistance = PlayerPrefs.GetFloat("lastDistance");
		float distanceDiffSinceLast = distanceMeters - lastDistance;
		AnalyticsEvent.Custom("resultEvent", new Dictionary<string, object>
		{
			{
				"sectionNumber",
				gameController.actualSection
			},
			{
				"levelNumber",
				gameController.actualLevel
			},
			{
				"distanceDiff",
				distanceDiffSinceLast
			},
			{
				"lastUpgratedUpgrade",
				lastUpgrade
			},
			{
				"lastUpgratedUpgradeLevel",
				lastUpgradeLevel
			}
		});
		PlayerPrefs.SetInt("lastUpgratedUpgradeLevel", -1);
		PlayerPrefs.SetInt("lastUpgratedUpgrade", -1);
		PlayerPrefs.SetFloat("lastDistance", distanceMeters);
		// Each improved record triggers its own save, so up to three saves can happen.
		if (gameController.maxDistance < distance)
		{
			gameController.maxDistance = distance;
			gameController.SaveResultScreenData();
		}
		if (gameController.maxZombiesKill < zombiesKilled)
		{
			gameController.maxZombiesKill = zombiesKilled;
			gameController.SaveResultScreenData();
		}
		if (gameController.maxAvgSpeed < avgSpeed)
		{
			gameController.maxAvgSpeed = avgSpeed;
			gameController.SaveResultScreenData();
		}
	}

	/// <summary>
	/// Plays the doubling animation after a rewarded ad. The reward button's glare is stopped
	/// first.
	/// </summary>
	public void AnimationAfterVideoAds()
	{
		if (LeanTween.isTweening(glare))
		{
			StopRewardBtnAnimation();
		}
		// The four path transforms are passed in the order 0, 2, 1, 3 to build the path the coins
		// fly along.
		bezierPath = new LTBezierPath(new Vector3[4]
		{
			bezierPathTransforms[0].position,
			bezierPathTransforms[2].position,
			bezierPathTransforms[1].position,
			bezierPathTransforms[3].position
		});
		// The ad button stays blocked afterwards, since only the garage button is released when
		// the count finishes, so the doubling cannot be triggered twice.
		adsBtnBlocked = true;
		garageBtnBlocked = true;
		LeanTween.value(totalPriceValue, totalPriceValue * 2f, 1f).setOnUpdate(delegate(float a)
		{
			totalPrice.text = Mathf.CeilToInt(a) + " $";
		}).setOnComplete(() =>
		{
			garageBtnBlocked = false;
		})
			.setOnStart(() =>
			{
				// 25 coins start 0.048 s apart, so the last one leaves about 1.15 s after the
				// first. Each flies for 0.42 s, fading in over the first 0.04 s and out from 0.38
				// s, so it is invisible when it arrives.
				for (int i = 0; i < 25; i++)
				{
					Color coinColor = Color.white;
					GameObject coinObject = Instantiate(coin);
					tk2dSprite coinSprite = coinObject.GetComponent<tk2dSprite>();
					LeanTween.move(coinObject, bezierPath.pts, 0.42f).setDelay(i * 0.048f);
					LeanTween.value(0f, 1f, 0.04f).setOnUpdate(delegate(float a)
					{
						coinColor.a = a;
						coinSprite.color = coinColor;
					}).setDelay(i * 0.048f);
					LeanTween.value(1f, 0f, 0.04f).setOnUpdate(delegate(float a)
					{
						coinColor.a = a;
						coinSprite.color = coinColor;
					}).setDelay(0.38f + i * 0.048f);
				}
				// The total label pulses to 1.15 scale and back while the coins fly.
				LeanTween.scale(totalPrice.gameObject, Vector3.one * 1.15f, 0.13f).setLoopPingPong(5);
			})
			.setDelay(0.5f);
		// The ad reward label counts down to 0 while the total counts up to double.
		LeanTween.value(totalPriceValue, 0f, 1f).setOnUpdate(delegate(float a)
		{
			addPrice.text = Mathf.CeilToInt(a) + " $";
		}).setDelay(0.5f);
		// The tweens above were given the value when they were created, so zeroing it here does
		// not affect them. It does mean a later BackToGarage adds nothing.
		totalPriceValue = 0f;
	}

	/// <summary>
	/// Lays out the progress line for the whole level. The span between pointA and pointB is inset
	/// one fifth on each side, so a 10-unit span leaves a 6-unit line from A+2 to B-2. unit is then
	/// that length divided by the level distance.
	/// </summary>
	public void SetupDistanceLine()
	{
		float lineLength = Vector3.Distance(pointA.position, pointB.position);
		pointALine = pointA.position;
		pointALine.x += lineLength / 5f;
		// Height of 5% below the top of the screen. Screen.height is an int, so 1080 gives 1080 -
		// 54 = 1026 pixels before conversion to world space.
		pointALine.y = uiCamera.ScreenToWorldPoint(new Vector3(0f, Screen.height - Screen.height / 20f, 0f)).y;
		Vector3 pointBLine = pointB.position;
		pointBLine.x -= lineLength / 5f;
		pointBLine.y = uiCamera.ScreenToWorldPoint(new Vector3(0f, Screen.height - Screen.height / 20f, 0f)).y;
		lineRenderer.SetPositions(new Vector3[2] { pointALine, pointBLine });
		float usableLength = lineLength - 2f * lineLength / 5f;
		unit = usableLength / Utils.GetLevelDistance(gameController.actualLevel - 1);
		int actualSection = gameController.actualSection;
		int actualLevel = gameController.actualLevel;
		// Checkpoint 1 sits at the end of section 1, and checkpoint 2 at the end of sections 1 and
		// 2 combined.
		float checkpointX = pointALine.x + unit * Utils.GetSectionDistance(actualLevel, 1);
		Vector3 checkpointPos = checkpoint1.transform.position;
		checkpointPos.x = checkpointX;
		checkpointPos.y = pointBLine.y;
		checkpoint1.transform.position = checkpointPos;
		checkpointX = pointALine.x + unit * (Utils.GetSectionDistance(actualLevel, 1) + Utils.GetSectionDistance(actualLevel, 2));
		checkpointPos = checkpoint2.transform.position;
		checkpointPos.x = checkpointX;
		checkpointPos.y = pointBLine.y;
		checkpoint2.transform.position = checkpointPos;
		// Puts the car marker and both ends of the red line at the start of the current section.
		// Any section other than 1 to 3 leaves the marker and carMarkerX as they were.
		switch (actualSection)
		{
		case 3:
		{
			Vector3 markerPos = pointALine;
			markerPos.x += unit * (Utils.GetSectionDistance(actualLevel, actualSection - 1) + Utils.GetSectionDistance(actualLevel, actualSection - 2));
			markerPos.y = pointBLine.y;
			carPositonMarker.transform.position = markerPos;
			carMarkerX = carPositonMarker.transform.position.x;
			redLineRenderer.SetPositions(new Vector3[2] { markerPos, markerPos });
			break;
		}
		case 2:
		{
			Vector3 markerPos = pointALine;
			markerPos.x += unit * Utils.GetSectionDistance(actualLevel, actualSection - 1);
			markerPos.y = pointBLine.y;
			carPositonMarker.transform.position = markerPos;
			carMarkerX = carPositonMarker.transform.position.x;
			redLineRenderer.SetPositions(new Vector3[2] { markerPos, markerPos });
			break;
		}
		case 1:
		{
			Vector3 markerPos = pointALine;
			markerPos.y = pointBLine.y;
			carPositonMarker.transform.position = markerPos;
			carMarkerX = carPositonMarker.transform.position.x;
			redLineRenderer.SetPositions(new Vector3[2] { markerPos, markerPos });
			break;
		}
		}
		Vector3 pos = default(Vector3);
		// The best-distance marker is placed the stored record's distance past the section start
		// and 0.2 above the car marker.
		pos.x = carMarkerX + gameController.maxDistance * unit;
		pos.y = carPositonMarker.transform.position.y + 0.2f;
		bestDistanceMarker.transform.position = pos;
		Vector3 skullPos = pointBLine;
		// The skull sits past the line's end by 1.3 times its half-width.
		skullPos.x += skullIcon.GetComponent<tk2dSprite>().GetBounds().extents.x * 1.3f;
		skullIcon.transform.position = skullPos;
	}

	/// <summary>
	/// positionX is the car's distance into the section in level-distance units. With unit 0.02, a
	/// position of 150 puts the marker 3 units right of carMarkerX. Only the red line's end moves;
	/// its start stays at the section start.
	/// </summary>
	public void SetCarMarkerPosition(float positionX)
	{
		Vector3 markerPos = carPositonMarker.transform.position;
		markerPos.x = positionX * unit + carMarkerX;
		carPositonMarker.transform.position = markerPos;
		redLineRenderer.SetPosition(1, markerPos);
	}

	/// <summary>
	/// Sweeps the glare from its start position to the mirrored local position over 1.2 s and snaps
	/// it back. A delayed call bound to the same object repeats the sweep every 2.1 s with no end.
	/// </summary>
	public void StartRewardBtnAnimation()
	{
		glare.gameObject.SetActive(true);
		rewardBtnGlareStartPos = glare.transform.localPosition;
		LeanTween.moveLocal(glare, -rewardBtnGlareStartPos, 1.2f).setOnComplete(() =>
		{
			glare.transform.localPosition = rewardBtnGlareStartPos;
		});
		LeanTween.delayedCall(glare.gameObject, 2.1f, () =>
		{
			LeanTween.moveLocal(glare, -rewardBtnGlareStartPos, 1.2f).setOnComplete(() =>
			{
				glare.transform.localPosition = rewardBtnGlareStartPos;
			});
		}).setRepeat(-1);
	}

	/// <summary>
	/// Cancelling the tweens on the glare object stops the repeating call as well as any sweep in
	/// progress. The glare is then returned to its start position and hidden.
	/// </summary>
	public void StopRewardBtnAnimation()
	{
		LeanTween.cancel(glare.gameObject);
		glare.transform.localPosition = rewardBtnGlareStartPos;
		glare.gameObject.SetActive(false);
	}
}
