using UnityEngine;

public class MoneyController : MonoBehaviour
{
    [Header("Player money")]
    [Space(15)]
    public static int playerMoney = 50;

    /// <summary>
    /// On first run this writes the default balance so the key exists.
    /// </summary>
    public static void GetPlayerMoney() //from playerpfs.
    {
        if (PlayerPrefs.HasKey("playerMoney")) //is there a previous money data
        {
            playerMoney = PlayerPrefs.GetInt("playerMoney");
        }
        else
        {
            PlayerPrefs.SetInt("playerMoney", playerMoney);
        }
    }

    /// <summary>
    /// Adds money to player.
    /// </summary>
    /// <param name="amount">Amount of money to be added</param>
    public static void AddMoney(int amount) //When player wants to get paid.
    {
        if (amount == 0)
        {
            return;
        }

        playerMoney += amount;

        // Persists only if the key already exists, so GetPlayerMoney must run first.
        if (PlayerPrefs.HasKey("playerMoney"))
        {
            PlayerPrefs.SetInt("playerMoney", playerMoney);
        }
    }

    public static bool EnoughMoney(int amount)
    {
        if (playerMoney >= amount)
        {
            return true;
        }

        return false;
    }

    public static void BuySomething(int amount) //bir seyler satin almak icin
    {
        if (amount == 0)
        {
            return;
        }

        // If funds are short, the balance is unchanged and the caller gets no signal, yet it is
        // still written.
        if (EnoughMoney(amount))
        {
            playerMoney -= amount;
        }

        PlayerPrefs.SetInt("playerMoney", playerMoney); //degisimler kaydedlildi.
    }
}
