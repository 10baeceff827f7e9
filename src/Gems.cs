/*
 * Lazily created singleton holding the gem balance. It is loaded from PlayerPrefs "gems" on the
 * first GetInstance and written back after every change, and a first-ever run starts with 70 gems.
 */
using UnityEngine;

public class Gems
{
    private Gems() { }
    static Gems instance = null;


    private int amount;


    public static Gems GetInstance()
    {
        if (instance == null)
        {
            instance = new Gems();
            instance.LoadData();
        }
        return instance;
    }


    void LoadData()
    {
        if (!PlayerPrefs.HasKey("gems"))
        {
            amount = 70;
            SaveData();
        }
        else
        {
            amount = PlayerPrefs.GetInt("gems");
        }
    }

    void SaveData()
    {
        PlayerPrefs.SetInt("gems", amount);
    }

    public void AddGems(int amt)
    {
        amount += amt;
        SaveData();
    }

    public int GetGemAmount()
    {
        return amount;
    }

    /// <summary>
    /// Spends only when the balance covers amt; otherwise it returns false and leaves the balance
    /// unchanged.
    /// </summary>
    public bool UseGems(int amt)
    {
        if(amt <= amount)
        {
            amount -= amt;
            SaveData();
            return true;
        } else
        {
            return false;
        }
    }
}
