/*
 * Schedules a free five-gem gift, keeping the due time in the static nextGiftTime and saving it
 * under "gemTime" as a DateTime binary value written as a string. Start loads or creates that time
 * and shows the gift panel only if it is already due. Claiming the gift adds gems and pushes the
 * next one 120 minutes out.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class GemTimer : MonoBehaviour
{

    public CanvasGroup giftGroup;
    private static int waitTime = 120;
    public static DateTime nextGiftTime;


    void Start()
    {
        if(PlayerPrefs.HasKey("gemTime"))
        {
            nextGiftTime = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("gemTime")));
        }
        else
        {
            nextGiftTime = DateTime.Now.AddMinutes(2);
            PlayerPrefs.SetString("gemTime", nextGiftTime.ToBinary().ToString());
        }

        if(ShouldGiveGift())
        {
            giftGroup.gameObject.SetActive(true);
        } else
        {
            giftGroup.gameObject.SetActive(false);
        }
    }

    public void GiveGift()
    {
        Gems.GetInstance().AddGems(5);
        ResetTimer();
        giftGroup.gameObject.SetActive(false);
    }

    public static bool ShouldGiveGift()
    {
        // Until Start has run, nextGiftTime is DateTime.MinValue, so this reports a gift as due.
        return nextGiftTime.Subtract(DateTime.Now).TotalMinutes <= 0;
    }

    public static void ResetTimer()
    {
        nextGiftTime = DateTime.Now.AddMinutes(waitTime);
        PlayerPrefs.SetString("gemTime", nextGiftTime.ToBinary().ToString());

    }
}
