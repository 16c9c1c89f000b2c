/*
 * Shows the Unity Ads rewardedVideo placement and pays out when the video finishes. The inMenu
 * flag decides which UI handles the result. In the menu the player gets a fixed 150 coins and the
 * garage UI is refreshed. In a level the player gets twice the level's totalPriceValue and the
 * level UI is updated. Each finished ad also sends a custom analytics event, using progress read
 * from the GameController found in OnEnable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

public class UnityVideoAds : MonoBehaviour
{
    public LevelUIController levelUIController;
    public MenuUIController menuUIController;
    private GameController gameController;
    public bool inMenu = false;

    public void OnEnable()
    {
        // Looks up the object tagged GameController each time this component is enabled. That
        // object needs a GameController component for the menu analytics event to read level and
        // section.
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
    }

    public static bool IsAdReady()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            return true;
        }
        return false;
    }

    public void ShowRewardedAd()
    {
        // Only in a level does adsBtnBlocked stop the ad, and in the menu levelUIController is not
        // read. If the placement is not ready, nothing is shown and HandleShowResult is not
        // called.
        if (inMenu == false)
        {
            if (levelUIController.adsBtnBlocked == true)
            {
                return;
            }
        }

        if (Advertisement.IsReady("rewardedVideo"))
        {
            ShowOptions options = new ShowOptions
            {
                resultCallback = HandleShowResult
            };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    //Shows prize for the player if watch the ad "fully, completely"
    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                if (inMenu)
                {
                    // Logs the coin balance from before the reward, then adds 150 coins, refreshes
                    // the garage prices and plays the menu animation.
                    var dictionary = new Dictionary<string, object>();
                    dictionary.Add("coinsBeforeAd", MoneyController.playerMoney);
                    dictionary.Add("levelnumber", gameController.actualLevel);
                    dictionary.Add("sectionnumber", gameController.actualSection);
                    AnalyticsEvent.Custom("garage_ad", dictionary); 
                    
                    MoneyController.AddMoney(150);
                    menuUIController.garageController.SetUpdatePrices();
                    menuUIController.AnimationAfterVideoAds();
                }
                else //fini bittikten sonra
                {
                    var dictionary = new Dictionary<string, object>();
                    dictionary.Add("coinsAfterAd", levelUIController.totalPriceValue * 2);
                    AnalyticsEvent.Custom("coinsAfterAd", dictionary); 
                    
                    // The cast applies to totalPriceValue before the doubling, so a total of 40
                    // adds 80 coins. AddMoney writes to PlayerPrefs only when the playerMoney key
                    // already exists.
                    MoneyController.AddMoney((int)levelUIController.totalPriceValue * 2);
                    levelUIController.addButton.SetActive(true);
                    levelUIController.AnimationAfterVideoAds();
                }

                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                // Skipped and Failed give no reward. The menu resets its ad button, and in a level
                // addButton is hidden.
                if (inMenu)
                {
                    menuUIController.SetAdButton();
                }
                else
                {
                    levelUIController.addButton.SetActive(false);
                }

                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                if (inMenu)
                {
                    menuUIController.SetAdButton();
                }
                else
                {
                    levelUIController.addButton.SetActive(false);
                }

                break;
        }
    }
}
