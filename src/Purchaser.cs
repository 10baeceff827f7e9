/*
 * Buys the three gem packs through the store. A paid purchase adds the pack's gem amount from the
 * server settings and marks the player as a buyer, which turns off the interstitial ads.
 */
using UnityEngine;
using Stores;

public class Purchaser : MonoBehaviour {

	public const string SmallGemPack = "gems_small";
	public const string MediumGemPack = "gems_medium";
	public const string LargeGemPack = "gems_large";

	public void BuySmallGemPack()
	{
		Buy(SmallGemPack, ServerSettings.GetInstance().GemSmall);
	}

	public void BuyMediumGemPack()
	{
		Buy(MediumGemPack, ServerSettings.GetInstance().GemMedium);
	}

	public void BuyLargeGemPack()
	{
		Buy(LargeGemPack, ServerSettings.GetInstance().GemLarge);
	}

	void Buy(string productId, int gems)
	{
		Billing.Buy(productId, (bool paid) => {
			Debug.Log("purchase " + productId + " paid: " + paid);
			if (paid) {
				Gems.GetInstance().AddGems(gems);
				PlayerPrefs.SetInt("HasPurchased", 1);
			}
		});
	}
}
