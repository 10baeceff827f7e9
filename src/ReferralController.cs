/*
 * Shows the gift for friends who joined through the player's referral link: the gems are added
 * at once and the referral credits are redeemed so they are given only once. Hide closes the gift.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReferralController : MonoBehaviour {

	public GameObject giftPanel;
	public Text amountText;

	void Start () {
		giftPanel.SetActive(false);
	}

	public void Show(int amount)
	{
		giftPanel.SetActive(true);
		amountText.text = "+" + amount.ToString();
		Gems.GetInstance().AddGems(amount);
		Branch.redeemRewards(amount);
	}

	public void Hide()
	{
		UISoundManager.GetInstance().playClick();
		giftPanel.SetActive(false);
	}
}
