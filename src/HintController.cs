/*
 * Keeps a static hint count of up to four that refills one hint per 30 minutes counted from
 * lastHintTime, with both values saved under "hintAmount" and "hintTime". Start credits hints
 * earned while the app was closed, and Update keeps crediting while it runs. UseHint spends one,
 * and RefillHints buys the missing ones with gems.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;


public class HintController : MonoBehaviour
{
    static int maxHints = 4;
    static int waitTime = 30;
    static int hintCost = 10;
    static int currHints;
    static DateTime lastHintTime;


    void Start()
    {
        currHints = PlayerPrefs.GetInt("hintAmount");

        if(PlayerPrefs.HasKey("hintTime"))
        {
            lastHintTime = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("hintTime")));
            // Credits whole elapsed periods and moves lastHintTime forward by exactly those
            // periods, so partial progress carries over: 75 minutes elapsed gives 75/30 = 2 hints
            // (capped at four) and a 60-minute shift, leaving 15 minutes toward the next.
            currHints = Mathf.Min(currHints + (int)(DateTime.Now.Subtract(lastHintTime).TotalMinutes/waitTime), maxHints);
            int offsetMinutes = ((int)DateTime.Now.Subtract(lastHintTime).TotalMinutes / waitTime) * waitTime;
            TimeSpan offset = new TimeSpan(0, offsetMinutes, 0);
            lastHintTime = lastHintTime.Add(offset);
            SaveData();
        } else
        {
            // With no saved time, lastHintTime stays DateTime.MinValue, and Update adds nothing
            // because the stock is full.
            currHints = maxHints;
        }
    }

    public static string GetFormattedTimeLeft()
    {
        // For 12 min 20 s elapsed this gives 30 - 1 - 12 = 17 and 60 - 20 = 40, shown as "17:40".
        int waitingMins = waitTime - 1 - (int) DateTime.Now.Subtract(lastHintTime).TotalMinutes;
        int waitingSecs = 60 - DateTime.Now.Subtract(lastHintTime).Seconds;
        if(waitingSecs == 60)
        {
            waitingMins++;
            waitingSecs = 0;
        }

        string secStr;
        if(waitingSecs < 10)
        {
            secStr = "0" + waitingSecs.ToString();
        } else
        {
            secStr = waitingSecs.ToString();
        }

        return waitingMins.ToString() + ":" + secStr;
    }

    public static bool UseHint()
    {
        if (currHints > 0)
        {
            // The refill clock starts only when a hint is spent from a full stock; while below
            // full it keeps running from its earlier start.
            if(currHints == maxHints)
            {
                lastHintTime = DateTime.Now;
            }
            currHints --;
            SaveData();
            return true;
        } else 
        {
            return false;
        }
    }

    public static void SetHints(int x)
    {
        currHints = Mathf.Clamp(x, 0, maxHints);
    }

    public static void SaveData()
    {
        PlayerPrefs.SetString("hintTime", lastHintTime.ToBinary().ToString());
        PlayerPrefs.SetInt("hintAmount", currHints);
    }

    public static int GetHintAmount()
    {
        return currHints;
    }

    public static int GetMaxHints()
    {
        return maxHints;
    }

    public static void AddHint()
    {
        currHints = Mathf.Min(currHints + 1, maxHints);
        SaveData();
    }

    public static bool IsFull()
    {
        return (currHints >= maxHints);
    }

    public static int GetRefillCost()
    {
        return hintCost * (maxHints - currHints);
    }

    public static bool RefillHints()
    {
        // The cost is checked before spending, so the later UseGems call cannot fail; it is 10
        // gems per missing hint, e.g. 30 with one hint left.
        if (Gems.GetInstance().GetGemAmount() < GetRefillCost())
        {
            print("refill failed");
            return false;
        }


        String name = "RefillHints";
        Dictionary<string, object> evt = new Dictionary<string, object>();

        evt.Add("GemAmount", Gems.GetInstance().GetGemAmount());
        evt.Add("RefillCost", GetRefillCost());
        evt.Add("CurrHints", currHints);


        Analytics.CustomEvent(name, evt);

        Gems.GetInstance().UseGems(GetRefillCost());
        currHints = maxHints;
        SaveData();
        return true;
    }

    public static bool ShouldGiveHint()
    {
        return DateTime.Now.Subtract(lastHintTime).TotalMinutes >= waitTime;
    }

	// Update is called once per frame
	void Update ()
    {
        if(ShouldGiveHint() && !IsFull())
        {
            print("added hint");
            currHints = Mathf.Min(currHints + (int)(DateTime.Now.Subtract(lastHintTime).TotalMinutes / waitTime), maxHints);
            int offsetMinutes = ((int) DateTime.Now.Subtract(lastHintTime).TotalMinutes / waitTime) * waitTime;
            TimeSpan offset = new TimeSpan(0, offsetMinutes, 0);
            lastHintTime = lastHintTime.Add(offset);
            SaveData();
        }
	}
}
