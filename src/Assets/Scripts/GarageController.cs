/*
 * Runs the garage screen where the player views the selected car and buys upgrades for it. Upgrade
 * levels are stored per car in GameProperties.unlockedUpdatesLevel and drive everything shown: the
 * progress bars, the price labels, the parts drawn on the car and the car's height. OnEnable
 * caches the window sprites, bars and price labels first, then picks the car and its parts; every
 * later refresh depends on those caches. Opening a window through UpdateWindowPressed shows a
 * half-transparent preview of the next level. BuyUpdate charges the price, raises the level, saves
 * it and closes the window, and CloseUpdateWindow puts the car back to its bought state.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using System.Linq;
using System;

/// <summary>
/// Expects carsGO to have four car children (indexes 0–3) and updateWindows to hold eight windows,
/// because several loops below index them directly.
/// </summary>
public class GarageController : MonoBehaviour {

    /// <summary>
    /// Eight upgrade windows, in the same order as the upgrade indexes used in
    /// unlockedUpdatesLevel; the price, bar and background caches share these indexes.
    /// </summary>
    public GameObject[] updateWindows;
    [Space(15)]
    public Color canBuyUpgradeColor;
    public Color cantBuyUpgradeColor;
    /// <summary>
    /// Buy-button text color when the player cannot afford the open upgrade.
    /// </summary>
    public Color disabledBuyBtnColor;
    [Space(15)]
    public GameObject infoWindow;
    public TextMeshPro infoWindowPrice;
    [Space(15)]
    public GameObject carsGO;
    [Space(15)]    
    public GameController gameController;
    public MenuUIController menuUIController;
    [Space(15)]
    public tk2dSlicedSprite buyButtonSprite;
    public tk2dUITweenItem buyButtonTween;
    public TextMeshPro buyButtonText;

    /// <summary>
    /// Price label of each window, filled by GetPriceTexts and indexed like updateWindows.
    /// </summary>
    TextMeshPro[] priceTexts;
    /// <summary>
    /// Bar sprites per window, one inner array per window, sized to that window's number of
    /// "updateBar" children.
    /// </summary>
    tk2dSprite[][] updateBars;

    /// <summary>
    /// Background sprite of each window, switched between the on and off sprites as windows open
    /// and close.
    /// </summary>
    tk2dSprite[] updateWindowsBackground;
    GameProperties gameProperties;
    /// <summary>
    /// Index of the window that is open or was opened last; BuyUpdate and CloseUpdateWindow act on
    /// this index.
    /// </summary>
    int clickedButtonIndex;
    /// <summary>
    /// Body object of the shown car (child 0 of the car); its local Y is moved to lift the car for
    /// bigger wheels.
    /// </summary>
    GameObject carInGarageGraphics;
    /// <summary>
    /// Car object currently active under carsGO.
    /// </summary>
    GameObject actualCar;

    /// <summary>
    /// Upgrade part objects and their sprites, found by name under the body of the current car by
    /// GetCarParts.
    /// </summary>
    GameObject turbo;
    GameObject update1;
    GameObject update2;
    GameObject update3;
    GameObject weapon;
    tk2dSprite turboSprite;
    tk2dSprite update1Sprite;
    tk2dSprite update2Sprite;
    tk2dSprite update3Sprite;
    tk2dSprite weaponSprite;
    tk2dSprite frontWheelSprite;
    tk2dSprite backWheelSprite;
    tk2dSprite middleWheelSprite;

    /// <summary>
    /// Half-transparent white, used to preview a level that is not bought yet.
    /// </summary>
    Color showColor;
    /// <summary>
    /// Opaque white, used for parts that are already bought.
    /// </summary>
    Color boughtColor;
    float carOriginalPositionY;
    /// <summary>
    /// Price of the next level of the open upgrade, or 0 when that upgrade is at its maximum.
    /// </summary>
    int updateToBuyPrice;
    /// <summary>
    /// Base local Y of the car body, read before any wheel lift is added; SetCarHeight adds its
    /// offset to this value.
    /// </summary>
    float carPosY;
    /// <summary>
    /// Set by BuyUpdate so CloseUpdateWindow shakes the car and plays the drill sound, and skips
    /// moving the car down; cleared on every close.
    /// </summary>
    bool isFromBuy;

    private void OnEnable()
    {
        // Screens near 4:3 get a larger, offset car. With the 0.05 margin, 1024x768 gives 1.333 -
        // 0.05 = 1.283, which passes, and 1920x1080 gives 1.728, which does not; any ratio up to
        // about 1.383 passes.
        float phoneProportion = 4f / 3f;
        if ((float)Screen.width / Screen.height- 0.05f <= phoneProportion)
        {
            carsGO.transform.localScale = new Vector3(1.4f, 1.4f, 1f);
            tk2dCameraAnchor camAnchor = carsGO.GetComponent<tk2dCameraAnchor>();
            camAnchor.AnchorOffsetPixels = new Vector2(0, 700);
        }
        // Order matters: the bars, prices and backgrounds must be cached before the car is chosen,
        // and GetCarParts must run before SetActiveUpgrades and before carPosY is read from the
        // body.
        gameProperties = GameProperties.Instance;
        GameProperties.InitSoundMusicProperties();
        showColor = new Color(1f, 1f, 1f, .5f);
        boughtColor = new Color(1f, 1f, 1f, 1f);
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        // Loads saved data through the game controller before any upgrade level is read below.
        gameController.LoadAll();
        GetUpdateBars();
        SetUpdateBars();
        GetPriceTexts();
        SetUpdatePrices();
        GetUpdateWindowsBackgrounds();
        SetActualCar();
        GetCarParts();
        SetActiveUpgrades();
        // The base height is read here, before SetCarHeight adds any lift, so the lift is never
        // counted twice.
        carPosY = carInGarageGraphics.transform.localPosition.y;
        SetCarHeight();
    }

    /// <summary>
    /// Switches the garage to another level, section and car. Does nothing until the "gameFinished"
    /// key exists in PlayerPrefs.
    /// </summary>
    public void SetGarageLevelsAndCar(int level, int section, int car, Vector2 position)
    {

        if (!PlayerPrefs.HasKey("gameFinished"))
        {
            return;
        }

        // Puts the current car body back to its base height before switching. Without this, a
        // lifted car would keep its lift, and the next time it is shown that raised Y would be
        // read as its base and lifted again.
        carInGarageGraphics.transform.localPosition = new Vector3(carInGarageGraphics.transform.localPosition.x, carPosY, 0);
        gameController.SetLevelCaR(level, section, car);
        menuUIController.ResetStageText();
        SetUpdateBars();
        SetUpdatePrices();
        SetActualCar();
        GetCarParts();
        SetActiveUpgrades();
        carPosY = carInGarageGraphics.transform.localPosition.y;
        SetCarHeight();

        // The position is passed to the menu controller once the new car and its upgrades are
        // drawn.
        menuUIController.SetCurrentCheckPoint(position);
    }

    /// <summary>
    /// Lifts the car body for bigger wheels. Wheel level 0 or 1 keeps the base height. From level 2
    /// on, cars 1 and 3 rise by 0.1 and the others by 0.15; for example car 0 at wheel level 3 sits
    /// at carPosY + 0.15.
    /// </summary>
    void SetCarHeight()
    {
        if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.WHEEL_ID] <= 1)
        {
            carInGarageGraphics.transform.localPosition = new Vector3(carInGarageGraphics.transform.localPosition.x, carPosY, 0);
        }
        else if (gameController.actualCarIndex == 1 || gameController.actualCarIndex == 3)
        {
            carInGarageGraphics.transform.localPosition = new Vector3(carInGarageGraphics.transform.localPosition.x, carPosY + .1f, 0);
        }
        else
        {
            carInGarageGraphics.transform.localPosition = new Vector3(carInGarageGraphics.transform.localPosition.x, carPosY + .15f, 0);
        }        
    }

    /// <summary>
    /// Hides all four cars, then shows only the one at actualCarIndex; the index must be 0–3.
    /// </summary>
    void SetActualCar()
    {
        carsGO.transform.GetChild(0).gameObject.SetActive(false);
        carsGO.transform.GetChild(1).gameObject.SetActive(false);
        carsGO.transform.GetChild(2).gameObject.SetActive(false);
        carsGO.transform.GetChild(3).gameObject.SetActive(false);

        actualCar = carsGO.transform.GetChild(gameController.actualCarIndex).gameObject;
        actualCar.SetActive(true);
    }

    /// <summary>
    /// Finds the parts of the current car. Child 0 is the body, children 1 and 2 are wheels, and
    /// only car 3 has a middle wheel at child 3. Upgrade parts are matched by exact name among the
    /// direct children of the body only. A name that is missing leaves the field pointing to
    /// whatever an earlier call found.
    /// </summary>
    void GetCarParts()
    {
        carInGarageGraphics = carsGO.transform.GetChild(gameController.actualCarIndex).GetChild(0).gameObject;
        frontWheelSprite = carsGO.transform.GetChild(gameController.actualCarIndex).GetChild(1).GetComponent<tk2dSprite>();
        backWheelSprite = carsGO.transform.GetChild(gameController.actualCarIndex).GetChild(2).GetComponent<tk2dSprite>();
        if (gameController.actualCarIndex == 3)
        {
            middleWheelSprite = carsGO.transform.GetChild(gameController.actualCarIndex).GetChild(3).GetComponent<tk2dSprite>();
        }
        foreach (Transform item in carInGarageGraphics.transform)
        {
            if (item.name == "update1")
            {
                update1 = item.gameObject;
                update1Sprite = update1.GetComponent<tk2dSprite>();
            }
            else if (item.name == "update2")
            {
                update2 = item.gameObject;
                update2Sprite = update2.GetComponent<tk2dSprite>();
            }
            else if (item.name == "update3")
            {
                update3 = item.gameObject;
                update3Sprite = update3.GetComponent<tk2dSprite>();
            }
            else if (item.name == "turbo")
            {
                turbo = item.gameObject;
                turboSprite = turbo.GetComponent<tk2dSprite>();
            }
            else if (item.name == "weapon")
            {
                weapon = item.gameObject;
                weaponSprite = weapon.GetComponent<tk2dSprite>();
            }
        }
    }

    /// <summary>
    /// Sets every part to match the bought levels, in opaque color, which undoes any preview. Turbo
    /// and weapon show for any level above 0. Wheel level 0–3 picks tier1–tier4 sprites, and any
    /// other level leaves the wheels as they are. Armor shows one more piece per level: level 2
    /// shows update1 and update2 and hides update3.
    /// </summary>
    void SetActiveUpgrades()
    {
        //turbo
        if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.TURBO_ID] == 0)
        {
            turbo.SetActive(false);
        }
        else
        {
            turboSprite.color = boughtColor;
            turbo.SetActive(true);
        }
        //wheel
        if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.WHEEL_ID] == 0)
        {            
            backWheelSprite.SetSprite(Utils.tier1);
            frontWheelSprite.SetSprite(Utils.tier1);
            if (gameController.actualCarIndex == 3)
            {
                // On car 3, tiers 1 and 2 use a scale of 2.2 and tiers 3 and 4 use 1.69, so the
                // wheels keep a similar size on screen.
                SetMercedesWheelsScale(new Vector3(2.2f, 2.2f, 1));
                middleWheelSprite.SetSprite(Utils.tier1);
            }            
        }
        if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.WHEEL_ID] == 1)
        {
            backWheelSprite.SetSprite(Utils.tier2);
            frontWheelSprite.SetSprite(Utils.tier2);
            if (gameController.actualCarIndex == 3)
            {
                SetMercedesWheelsScale(new Vector3(2.2f, 2.2f, 1));
                middleWheelSprite.SetSprite(Utils.tier2);
            }
        }
        else if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.WHEEL_ID] == 2)
        {
            backWheelSprite.SetSprite(Utils.tier3);
            frontWheelSprite.SetSprite(Utils.tier3);
            if (gameController.actualCarIndex == 3)
            {
                SetMercedesWheelsScale(new Vector3(1.69f, 1.69f, 1));
                middleWheelSprite.SetSprite(Utils.tier3);
            }
        }
        else if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.WHEEL_ID] == 3)
        {
            backWheelSprite.SetSprite(Utils.tier4);
            frontWheelSprite.SetSprite(Utils.tier4);
            if (gameController.actualCarIndex == 3)
            {
                SetMercedesWheelsScale(new Vector3(1.69f, 1.69f, 1));
                middleWheelSprite.SetSprite(Utils.tier4);
            }
        }

        //armor
        if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.ARMOR_ID] < 1)
        {
            update1.SetActive(false);
        }
        else
        {
            update1Sprite.color = boughtColor;
            update1.SetActive(true);
        }
        if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.ARMOR_ID] < 2)
        {
            update2.SetActive(false);
        }
        else
        {
            update2Sprite.color = boughtColor;
            update2.SetActive(true);
        }
        if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.ARMOR_ID] < 3)
        {
            update3.SetActive(false);
        }
        else
        {
            update3Sprite.color = boughtColor;
            update3.SetActive(true);
        }

        //weapon
        if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.WEAPON_ID] != 0)
        {
            weaponSprite.color = boughtColor;
            weapon.SetActive(true);
        }
        else
        {
            weapon.SetActive(false);
        }
    }

    /// <summary>
    /// Reads child 0 of each of the first eight windows; updateWindows needs at least eight entries
    /// here.
    /// </summary>
    void GetUpdateWindowsBackgrounds()
    {
        updateWindowsBackground = new tk2dSprite[8];
        for (int i = 0; i < updateWindowsBackground.Length; i++)
        {
            updateWindowsBackground[i] = updateWindows[i].transform.GetChild(0).GetComponent<tk2dSprite>();
        }
    }

    /// <summary>
    /// Looks through all active descendants of each window and keeps the last one named "price". A
    /// window without one leaves a null slot, which SetUpdatePrices would then fail on.
    /// </summary>
    void GetPriceTexts()
    {
        priceTexts = new TextMeshPro[8];
        for (int i = 0; i < updateWindows.Length; i++)
        {
            Transform[] transforms = updateWindows[i].GetComponentsInChildren<Transform>();
            foreach (Transform tr in transforms)
            {
                if (tr.name == "price")
                {
                    priceTexts[i] = tr.GetComponent<TextMeshPro>();
                }
            }
        }
    }

    /// <summary>
    /// The price shown is for the next level: the current level is used as the index into
    /// UpdatePrices, so level 1 shows UpdatePrices[car][i][1]. Once the level reaches
    /// maxUpdatesCount the label reads "MAX" and keeps its last color.
    /// </summary>
    public void SetUpdatePrices()
    {
        for (int i = 0; i < priceTexts.Length; i++)
        {
            if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][i] < GameProperties.maxUpdatesCount[i])
            {
                int price = GameProperties.UpdatePrices[gameController.actualCarIndex][i][gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][i]];
                priceTexts[i].text = price + " $";
                MoneyController.GetPlayerMoney();
                if (MoneyController.EnoughMoney(price))
                {
                    priceTexts[i].color = canBuyUpgradeColor;
                }
                else
                {
                    priceTexts[i].color = cantBuyUpgradeColor;
                }
            }
            else
            {
                priceTexts[i].text = "MAX";
            }
        }
    }

    /// <summary>
    /// Two passes over the same transform list: the first counts the "updateBar" objects so the
    /// array can be sized, and the second fills it in the same order. GetComponentsInChildren skips
    /// inactive objects by default, so hidden bars are not collected. The sprite is taken from each
    /// bar's first child.
    /// </summary>
    void GetUpdateBars()
    {
        updateBars = new tk2dSprite[8][];
        for (int i = 0; i < updateWindows.Length; i++)
        {
            Transform[] transforms = updateWindows[i].GetComponentsInChildren<Transform>();

            int counter = 0;
            foreach (Transform tr in transforms)
            {
                if (tr.name == "updateBar")
                {
                    counter++;
                }
            }

            updateBars[i] = new tk2dSprite[counter];
            int counter2 = 0;
            foreach (Transform tr in transforms)
            {
                if (tr.name == "updateBar")
                {
                    updateBars[i][counter2] = tr.GetChild(0).GetComponent<tk2dSprite>();
                    counter2++;
                }
            }
        }
    }

    /// <summary>
    /// Lights the first N bars of each window, where N is that upgrade's level. With level 2 and
    /// four bars, bars 0 and 1 show as unlocked and bars 2 and 3 as closed.
    /// </summary>
    void SetUpdateBars()
    {
        for (int iBtn = 0; iBtn < updateBars.Length; iBtn++)
        {
            for (int i = 0; i < updateBars[iBtn].Length; i++)
            {
                if (i < gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][iBtn])
                {
                    updateBars[iBtn][i].SetSprite(Utils.unlockedUpdateBarSpriteName);
                }
                else
                {
                    updateBars[iBtn][i].SetSprite(Utils.closedUpdateBarSpriteName);
                }
            }
        }
    }

    /// <summary>
    /// Ignored while the menu UI is blocked or before the "tutorialStep2" key exists, so the first
    /// tutorial window can only be left by buying.
    /// </summary>
    public void CloseUpdateWindow()
    {
        if (menuUIController.uiBlocked)
        {
            return;
        }
        if (!PlayerPrefs.HasKey("tutorialStep2"))
        {
            return;
        }

        menuUIController.menuMusicController.PlayClickSound();
        updateWindowsBackground[clickedButtonIndex].SetSprite(Utils.updateBackgroundOff);
        // Restores the bought look of all parts, which removes the preview set when the window
        // opened.
        SetActiveUpgrades();
        if (isFromBuy)
        {
            menuUIController.ShakeCar(carInGarageGraphics);
            menuUIController.menuMusicController.PlayDrillSound();
        }

        // The condition holds when the wheel level is 1. Opening the wheel window at that level
        // previews tier 3 and lifts the car, so closing it without buying lowers the car again.
        // After a purchase the level is 2, and SetCarHeight keeps the lift.
        if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.WHEEL_ID] + 1 == 2 && clickedButtonIndex == GameProperties.WHEEL_ID && !isFromBuy)
        {
            print("down");
            menuUIController.MoveCarDown(carInGarageGraphics);
        }        
        isFromBuy = false;
        menuUIController.HideUpdateWindow();
    }

    /// <summary>
    /// Opens the view of one upgrade: it marks the window as on, sets the price and buy button, and
    /// previews the next level on the car.
    /// </summary>
    public void SwitchUpdate(int buttonIndex)
    {
        menuUIController.menuMusicController.PlaySwooshSound();
        clickedButtonIndex = buttonIndex;                
        updateWindowsBackground[clickedButtonIndex].SetSprite(Utils.updateBackgroundOn);
        menuUIController.SetUpdateWindowText(buttonIndex);

        // Below the maximum, the buy button looks active or disabled depending on money, and its
        // tween stays on in both cases. At the maximum, the price reads "MAX" and updateToBuyPrice
        // becomes 0, so BuyUpdate makes no purchase.
        if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][clickedButtonIndex] < GameProperties.maxUpdatesCount[clickedButtonIndex])
        {
            updateToBuyPrice = GameProperties.UpdatePrices[gameController.actualCarIndex][clickedButtonIndex][gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][clickedButtonIndex]];
            infoWindowPrice.text = updateToBuyPrice + " $";

            if (MoneyController.EnoughMoney(updateToBuyPrice))
            {
                buyButtonSprite.SetSprite(Utils.activeButton);
                buyButtonText.color = Color.white;
                buyButtonTween.enabled = true;
            }
            else
            {
                buyButtonSprite.SetSprite(Utils.disabledButton);
                buyButtonText.color = disabledBuyBtnColor;
                buyButtonTween.enabled = true;
            }
        }
        else
        {
            buyButtonSprite.SetSprite(Utils.disabledButton);
            buyButtonTween.enabled = false;
            buyButtonText.color = Color.white;
            infoWindowPrice.text = "MAX";
            updateToBuyPrice = 0;
        }
        //turbo
        if (buttonIndex == GameProperties.TURBO_ID)
        {
            // Previews only what the next level adds: turbo and weapon appear half-transparent
            // only at level 0.
            if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.TURBO_ID] == 0)
            {
                turboSprite.color = showColor;
                turbo.SetActive(true);
            }
        }

        //wheel
        if (buttonIndex == GameProperties.WHEEL_ID)
        {
            // Wheel preview shows the next tier: level 0 shows tier2, level 1 shows tier3, level 2
            // shows tier4. Level 3 shows nothing new.
            if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.WHEEL_ID] == 0)
            {
                backWheelSprite.SetSprite(Utils.tier2);
                frontWheelSprite.SetSprite(Utils.tier2);
                if (gameController.actualCarIndex == 3)
                {
                    SetMercedesWheelsScale(new Vector3(2.2f, 2.2f, 1));
                    middleWheelSprite.SetSprite(Utils.tier2);
                }                
            }
            if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.WHEEL_ID] == 1)
            {
                backWheelSprite.SetSprite(Utils.tier3);
                frontWheelSprite.SetSprite(Utils.tier3);
                if (gameController.actualCarIndex == 3)
                {
                    SetMercedesWheelsScale(new Vector3(1.69f, 1.69f, 1));
                    middleWheelSprite.SetSprite(Utils.tier3);
                }
                
                // Tier 3 is the first tier that SetCarHeight lifts for, so the preview raises the
                // car too. CloseUpdateWindow lowers it again if nothing is bought.
                menuUIController.MoveCarUp(carInGarageGraphics);
            }
            else if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.WHEEL_ID] == 2)
            {
                backWheelSprite.SetSprite(Utils.tier4);
                frontWheelSprite.SetSprite(Utils.tier4);
                if (gameController.actualCarIndex == 3)
                {
                    SetMercedesWheelsScale(new Vector3(1.69f, 1.69f, 1));
                    middleWheelSprite.SetSprite(Utils.tier4);
                }                
            }
        }

        //armor
        if (clickedButtonIndex == GameProperties.ARMOR_ID)
        {
            // Shows the armor piece that the next level adds, half-transparent: level 0 previews
            // update1, level 1 update2 and level 2 update3.
            if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.ARMOR_ID] == 0)
            {
                update1Sprite.color = showColor;
                update1.SetActive(true);
            }
            if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.ARMOR_ID] == 1)
            {
                update2Sprite.color = showColor;
                update2.SetActive(true);
            }
            if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.ARMOR_ID] == 2)
            {
                update3Sprite.color = showColor;
                update3.SetActive(true);
            }
        }

        //weapon
        if (clickedButtonIndex == GameProperties.WEAPON_ID)
        {
            if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.WEAPON_ID] == 0)
            {
                weaponSprite.color = showColor;
                weapon.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Handles a tap on an upgrade window. The window's index comes from the digits in its name,
    /// minus one.
    /// </summary>
    public void UpdateWindowPressed(tk2dUIItem window)
    {
        if (menuUIController.uiBlocked)
        {
            return;
        }

        string name = window.name;        
        // Every digit in the name is joined in order: "window3" gives 2, and "a1b2" gives 11. A
        // name with no digits gives an empty string, and Int32.Parse then throws a
        // FormatException.
        string result = new string(name.Where(char.IsDigit).ToArray());
        int num = Int32.Parse(result) - 1;        

        // Tutorial gate: while "tutorialStep2" is missing, only the fuel window can open; once it
        // exists but "tutorialStep3" does not, every window tap is ignored.
        if (PlayerPrefs.HasKey("tutorialStep2") && !PlayerPrefs.HasKey("tutorialStep3"))
        {
            return;
        }
        if (!PlayerPrefs.HasKey("tutorialStep2") && num != GameProperties.FUEL_ID)
        {
            return;
        }

        // First tutorial window: opens the fuel upgrade without a preview on the car and moves the
        // tutorial arrows from the fuel window to the buy button.
        if (!PlayerPrefs.HasKey("tutorialStep2") && num == GameProperties.FUEL_ID)
        {
            menuUIController.menuMusicController.PlaySwooshSound();
            clickedButtonIndex = num;
            updateWindowsBackground[clickedButtonIndex].SetSprite(Utils.updateBackgroundOn);
            menuUIController.SetUpdateWindowText(num);

            if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][clickedButtonIndex] < GameProperties.maxUpdatesCount[clickedButtonIndex])
            {
                updateToBuyPrice = GameProperties.UpdatePrices[gameController.actualCarIndex][clickedButtonIndex][gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][clickedButtonIndex]];
                infoWindowPrice.text = updateToBuyPrice + " $";

                if (MoneyController.EnoughMoney(updateToBuyPrice))
                {
                    buyButtonSprite.SetSprite(Utils.activeButton);
                    buyButtonText.color = Color.white;
                    buyButtonTween.enabled = true;
                }
                else
                {
                    buyButtonSprite.SetSprite(Utils.disabledButton);
                    buyButtonText.color = disabledBuyBtnColor;
                    buyButtonTween.enabled = true;
                }
            }
            else
            {
                buyButtonSprite.SetSprite(Utils.disabledButton);
                buyButtonText.color = Color.white;
                buyButtonTween.enabled = false;
                infoWindowPrice.text = "MAX";
                updateToBuyPrice = 0;
            }
            menuUIController.SetFuelTutorialArrows(false);
            menuUIController.SetBuyBtnTutorialArrows(true);        
            menuUIController.ShowUpdateWindow();
            return;
        }

        // Three cases: tapping the open window closes it, tapping another window while one is open
        // switches to it, and tapping while none is open opens it.
        if (clickedButtonIndex == num && infoWindow.activeInHierarchy)
        {
            CloseUpdateWindow();
        }
        else if (infoWindow.activeInHierarchy)
        {
            // Before switching, the previous window's background and the car's parts are restored.
            // A pending wheel lift is undone here the same way as in CloseUpdateWindow.
            updateWindowsBackground[clickedButtonIndex].SetSprite(Utils.updateBackgroundOff);
            SetActiveUpgrades();
            menuUIController.menuMusicController.PlayClickSound();
            if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.WHEEL_ID] + 1 == 2 && clickedButtonIndex == GameProperties.WHEEL_ID)
            {
                print("down 1");
                menuUIController.MoveCarDown(carInGarageGraphics);
            }            
            // The switch itself is passed to the menu controller with the new index.
            menuUIController.SwitchUpdate(num);            
        }
        else if(!infoWindow.activeInHierarchy)
        {
            // Same preview steps as SwitchUpdate, followed by showing the window.
            menuUIController.menuMusicController.PlaySwooshSound();
            clickedButtonIndex = num;
            updateWindowsBackground[clickedButtonIndex].SetSprite(Utils.updateBackgroundOn);
            menuUIController.SetUpdateWindowText(num);

            if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][clickedButtonIndex] < GameProperties.maxUpdatesCount[clickedButtonIndex])
            {
                updateToBuyPrice = GameProperties.UpdatePrices[gameController.actualCarIndex][clickedButtonIndex][gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][clickedButtonIndex]];
                infoWindowPrice.text = updateToBuyPrice + " $";

                if (MoneyController.EnoughMoney(updateToBuyPrice))
                {
                    buyButtonSprite.SetSprite(Utils.activeButton);
                    buyButtonText.color = Color.white;
                    buyButtonTween.enabled = true;
                }
                else
                {
                    buyButtonSprite.SetSprite(Utils.disabledButton);
                    buyButtonText.color = disabledBuyBtnColor;
                    buyButtonTween.enabled = true;
                }
            }
            else
            {
                buyButtonSprite.SetSprite(Utils.disabledButton);
                buyButtonText.color = Color.white;
                buyButtonTween.enabled = false;
                infoWindowPrice.text = "MAX";
                updateToBuyPrice = 0;
            }
            //turbo
            if (clickedButtonIndex == GameProperties.TURBO_ID)
            {
                if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.TURBO_ID] == 0)
                {
                    turboSprite.color = showColor;
                    turbo.SetActive(true);
                }
            }

            //wheel
            if (clickedButtonIndex == GameProperties.WHEEL_ID)
            {
                if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.WHEEL_ID] == 0)
                {
                    backWheelSprite.SetSprite(Utils.tier2);
                    frontWheelSprite.SetSprite(Utils.tier2);
                    if (gameController.actualCarIndex == 3)
                    {
                        SetMercedesWheelsScale(new Vector3(2.2f, 2.2f, 1));
                        middleWheelSprite.SetSprite(Utils.tier2);
                    }
                }
                if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.WHEEL_ID] == 1)
                {
                    backWheelSprite.SetSprite(Utils.tier3);
                    frontWheelSprite.SetSprite(Utils.tier3);
                    if (gameController.actualCarIndex == 3)
                    {
                        SetMercedesWheelsScale(new Vector3(1.69f, 1.69f, 1));
                        middleWheelSprite.SetSprite(Utils.tier3);
                    }

                    menuUIController.MoveCarUp(carInGarageGraphics);
                }
                else if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.WHEEL_ID] == 2)
                {
                    backWheelSprite.SetSprite(Utils.tier4);
                    frontWheelSprite.SetSprite(Utils.tier4);
                    if (gameController.actualCarIndex == 3)
                    {
                        SetMercedesWheelsScale(new Vector3(1.69f, 1.69f, 1));
                        middleWheelSprite.SetSprite(Utils.tier4);
                    }
                }
            }

            //armor
            if (clickedButtonIndex == GameProperties.ARMOR_ID)
            {
                if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.ARMOR_ID] == 0)
                {
                    update1Sprite.color = showColor;
                    update1.SetActive(true);
                }
                if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.ARMOR_ID] == 1)
                {
                    update2Sprite.color = showColor;
                    update2.SetActive(true);
                }
                if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.ARMOR_ID] == 2)
                {
                    update3Sprite.color = showColor;
                    update3.SetActive(true);
                }
            }

            //weapon
            if (clickedButtonIndex == GameProperties.WEAPON_ID)
            {
                if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.WEAPON_ID] == 0)
                {
                    weaponSprite.color = showColor;
                    weapon.SetActive(true);
                }
            }

            menuUIController.ShowUpdateWindow();
        }
    }

    /// <summary>
    /// Applies one scale to all three wheels. It uses middleWheelSprite, which is only set for car
    /// 3, so the calls in this class are made only when actualCarIndex is 3.
    /// </summary>
    public void SetMercedesWheelsScale(Vector3 scale)
    {
        backWheelSprite.scale = scale;
        frontWheelSprite.scale = scale;
        middleWheelSprite.scale = scale;
    }

    /// <summary>
    /// Buys the next level of the upgrade in clickedButtonIndex if the player has enough money for
    /// updateToBuyPrice.
    /// </summary>
    public void BuyUpdate()
    {
        if (MoneyController.EnoughMoney(updateToBuyPrice))
        { 
            // First purchase in the tutorial. The key is set before CloseUpdateWindow, because
            // that method returns early until "tutorialStep2" exists. Execution then continues
            // into the normal purchase below.
            if(!PlayerPrefs.HasKey("tutorialStep2"))
            {
                PlayerPrefsX.SetBool("tutorialStep2", true);
                menuUIController.SetFuelTutorialArrows(false);
                menuUIController.SetBuyBtnTutorialArrows(false);
                CloseUpdateWindow();                
                menuUIController.UpdatePlayersMoneyText();
                isFromBuy = true;
            }
            // At the maximum level nothing is charged. updateToBuyPrice is 0 in that case, so the
            // money check alone would not stop the purchase.
            if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][clickedButtonIndex] < GameProperties.maxUpdatesCount[clickedButtonIndex])
            {

                // custom analytics
                Dictionary<string, object> buyEvent_params = new Dictionary<string, object>();
                // The coins value is read before BuySomething, so the event records the balance
                // before this purchase.
                buyEvent_params.Add("buy_event_coins", MoneyController.playerMoney);
                buyEvent_params.Add("buy_event_upgradenumber", clickedButtonIndex);
                buyEvent_params.Add("buy_event_levelnumber", gameController.actualLevel);
                buyEvent_params.Add("buy_event_sectionnumber", gameController.actualSection);
                AnalyticsEvent.Custom("buy_event", buyEvent_params);
                print(clickedButtonIndex);

                MoneyController.BuySomething(updateToBuyPrice);
                menuUIController.UpdatePlayersMoneyText();
                gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][clickedButtonIndex]++;

                // Stores the new level and a 1-based upgrade number: buying at index 2 stores 3.
                PlayerPrefs.SetInt("lastUpgratedUpgradeLevel", gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][clickedButtonIndex]);
                PlayerPrefs.SetInt("lastUpgratedUpgrade", clickedButtonIndex + 1);

                // The levels are saved and then loaded back, so the bars, prices and parts below
                // are redrawn from the stored data.
                gameProperties.SaveUnlockedUpdatesLevel(gameProperties.unlockedUpdatesLevelFileName);
                gameProperties.LoadUnlockedUpdatesLevel(gameProperties.unlockedUpdatesLevelFileName);
                SetUpdateBars();
                SetUpdatePrices();
                SetActiveUpgrades();
                // Set before closing, so CloseUpdateWindow shakes the car and plays the drill
                // sound instead of lowering it.
                isFromBuy = true;
                CloseUpdateWindow();

                if (clickedButtonIndex == GameProperties.TURBO_ID)
                {
                    if (gameProperties.unlockedUpdatesLevel[gameController.actualCarIndex][GameProperties.TURBO_ID] == 0)
                    {
                        turboSprite.color = showColor;
                        turbo.SetActive(true);
                    }
                }

            }
        }
    }
    
}
