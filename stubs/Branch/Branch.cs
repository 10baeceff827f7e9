/*
 * Stands in for the Branch Metrics Unity SDK: referral credits are the number in
 * branch-credits.txt in STUBS_DATA (0 when absent); loadRewards reads them, getCredits answers
 * what was last loaded, redeemRewards takes some away, and shareLink logs the share and answers
 * a link made from the object's canonical identifier.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Stubs;

public delegate void BranchCallbackWithStatus(bool changed, string error);

public delegate void BranchCallbackWithParams(Dictionary<string, object> parameters, string error);

public class BranchUniversalObject
{
    public string canonicalIdentifier;
    public string title;
    public string contentDescription;
    public string imageUrl;
}

public class BranchLinkProperties
{
}

public class Branch
{
    static int credits;

    static string CreditsFile
    {
        get { return StubData.PathOf("branch-credits.txt"); }
    }

    public static void loadRewards(BranchCallbackWithStatus callback)
    {
        int stored = File.Exists(CreditsFile) ? int.Parse(File.ReadAllText(CreditsFile)) : 0;
        bool changed = stored != credits;
        credits = stored;
        EngineHost.Post(() => callback(changed, null));
    }

    public static int getCredits()
    {
        return credits;
    }

    public static void redeemRewards(int count)
    {
        credits = Math.Max(0, (File.Exists(CreditsFile) ? int.Parse(File.ReadAllText(CreditsFile)) : 0) - count);
        File.WriteAllText(CreditsFile, credits.ToString());
    }

    public static void shareLink(BranchUniversalObject universalObject, BranchLinkProperties linkProperties, string message, BranchCallbackWithParams callback)
    {
        string link = "https://app.link/" + Uri.EscapeDataString(universalObject.canonicalIdentifier);
        Console.Error.WriteLine("branch: share \"" + message + "\" " + link);
        EngineHost.Post(() => callback(new Dictionary<string, object> { { "sharedLink", link }, { "sharedChannel", "share sheet" } }, null));
    }
}
