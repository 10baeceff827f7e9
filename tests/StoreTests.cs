/*
 * Tests for the timed gem gift, hint refills, the hint and gem stores, rewarded ads and referral
 * credits. Each case seeds PlayerPrefs, the level number or a data folder before the Play harness
 * starts. It then presses controller methods by name and checks the gem and hint counts against
 * the 70-gem starting balance.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StoreTests
{
	/// <summary>
	/// Builds a past time as a DateTime.ToBinary string, the same form that is read back at the
	/// gemTime check with DateTime.FromBinary and long.Parse.
	/// </summary>
	static string Ago (double minutes)
	{
		return DateTime.Now.AddMinutes (-minutes).ToBinary ().ToString ();
	}

	[Fact]
	public void TheGiftShowsOnlyWhenDueAndGivesFiveGems ()
	{
		using (new Play ())
		{
			Assert.False (Play.Find<GemTimer> ().giftGroup.gameObject.activeSelf);
		}
		// With gemTime one minute in the past the gift is due, so the gift group shows; with no
		// seed it stays hidden.
		using (Play play = new Play (before: () => PlayerPrefs.SetString ("gemTime", Ago (1))))
		{
			Assert.True (Play.Find<GemTimer> ().giftGroup.gameObject.activeSelf);
			play.Run ("press GemTimer.GiveGift");
			Assert.False (Play.Find<GemTimer> ().giftGroup.gameObject.activeSelf);
			// 70 starting gems plus the 5-gem gift gives 75.
			Assert.Equal ("75", Play.Text ("gemText"));
			// The next gift time must land 119 to 120 minutes ahead, which allows for the time
			// spent running the test.
			double next = DateTime.FromBinary (long.Parse (PlayerPrefs.GetString ("gemTime"))).Subtract (DateTime.Now).TotalMinutes;
			Assert.InRange (next, 119, 120);
		}
	}

	[Fact]
	public void HintsRefillOnePerHalfHourAtStartAndWhileRunning ()
	{
		// One hint saved 75 minutes ago: two full half-hours add 2 hints for 3, and 15 of the
		// third half-hour remain, hence "15:00".
		using (Play play = new Play ("PlayScene", before: () => { PlayerPrefs.SetInt ("hintAmount", 1); PlayerPrefs.SetString ("hintTime", Ago (75)); }))
		{
			Assert.Equal (3, HintController.GetHintAmount ());
			Assert.Equal ("Free hint in 15:00", Play.Text ("nextHintText"));
			Assert.Equal (3, PlayerPrefs.GetInt ("hintAmount"));
		}
		// Three hints saved 300 minutes ago yields 4, not 3 plus 10, so the refill stops at 4
		// here.
		using (Play play = new Play ("PlayScene", before: () => { PlayerPrefs.SetInt ("hintAmount", 3); PlayerPrefs.SetString ("hintTime", Ago (300)); }))
		{
			Assert.Equal (4, HintController.GetHintAmount ());
			play.Run ("press HintController.UseHint", "press HintController.UseHint");
			Assert.Equal (2, HintController.GetHintAmount ());
			Assert.False (HintController.ShouldGiveHint ());
		}
		using (Play play = new Play ("PlayScene"))
		{
			// With nothing seeded the count starts at 4, and SetHints 1 followed by a short wait
			// leaves it at 4.
			Assert.Equal (4, HintController.GetHintAmount ());
			play.Run ("press HintController.SetHints 1", "wait 0.05");
			Assert.Equal (4, HintController.GetHintAmount ());
		}
	}

	[Fact]
	public void TheHintStoreRefillsForGemsOrOpensTheGemStore ()
	{
		using (Play play = new Play ("PlayScene", before: () => LevelController.currLevelNum = 2))
		{
			HintStoreController store = Play.Find<HintStoreController> ();
			play.Run ("press HintStoreController.ShowHintStore");
			// While hints are full, ShowHintStore leaves the group closed. After two hints are
			// used it opens, offering +2 for 20 gems.
			Assert.False (store.hintGroup.gameObject.activeSelf);
			play.Run ("press HintController.UseHint", "press HintController.UseHint", "press HintStoreController.ShowHintStore");
			Assert.True (store.hintGroup.gameObject.activeSelf);
			Assert.Equal (("+2", "20"), (store.hintAmountText.text, store.gemAmountText.text));
			play.Run ("press HintStoreController.AddHintsButton");
			// Refilling restores 4 hints and spends 20 of 70 gems, leaving 50.
			Assert.Equal ((4, 50), (HintController.GetHintAmount (), Gems.GetInstance ().GetGemAmount ()));
			Assert.Equal ("Your hints have been refilled!", store.hintRefillMessage.text);
			Assert.False (store.hintGroup.gameObject.activeSelf);

			// Spending 45 leaves 5 gems, too few for the refill, so the hint count stays at 3 and
			// the gem store opens instead.
			Gems.GetInstance ().UseGems (45);
			play.Run ("press HintController.UseHint", "press HintStoreController.ShowHintStore", "press HintStoreController.AddHintsButton");
			Assert.Equal ((3, 5), (HintController.GetHintAmount (), Gems.GetInstance ().GetGemAmount ()));
			Assert.True (Play.Find<StoreController> ().storeGroup.gameObject.activeSelf);
		}
	}

	[Fact]
	public void AnAdGivesOneHintThenWaitsFifteenMinutes ()
	{
		using (Play play = new Play ("PlayScene", before: () => LevelController.currLevelNum = 2))
		{
			HintStoreController store = Play.Find<HintStoreController> ();
			Assert.Equal (string.Empty, store.availableText.text);
			// One ad hint takes 2 hints to 3, then the ad button is disabled with a 15-minute
			// countdown.
			play.Run ("press HintController.UseHint", "press HintController.UseHint", "press HintStoreController.WatchAd", "wait 0.05");
			Assert.Equal (3, HintController.GetHintAmount ());
			Assert.Equal ("You have been given 1 hint!", store.hintRefillMessage.text);
			Assert.Equal ("Available in 15:00", store.availableText.text);
			Assert.False (store.adButton.interactable);
		}
	}

	[Fact]
	public void TheGemStoreSellsPacksOnlyWhenPaid ()
	{
		using (Play play = new Play ())
		{
			StoreController store = Play.Find<StoreController> ();
			ServerSettings settings = ServerSettings.GetInstance ();
			Assert.Equal ((settings.GemSmall.ToString (), settings.GemLarge.ToString ()), (store.smallGemsText.text, store.largeGemsText.text));
			Assert.Equal (settings.GemMediumLabel, store.mediumLabel.text);
			Assert.Contains ("storeGroup (0, 0) scale 1 rot 0 group alpha", play.Run ("press StoreController.Show", "show Group"));
			// Without Billing.Paid set, the purchase leaves the balance at 70 and writes no
			// HasPurchased key.
			play.Run ("press StoreController.BuySmall", "wait 0.05");
			Assert.Equal (70, Gems.GetInstance ().GetGemAmount ());
			Assert.False (PlayerPrefs.HasKey ("HasPurchased"));
			// Paid is reset in finally so it does not stay set if the run throws.
			Stores.Billing.Paid = true;
			try
			{
				play.Run ("press StoreController.BuyLarge", "wait 0.05");
			}
			finally
			{
				Stores.Billing.Paid = false;
			}
			Assert.Equal (70 + settings.GemLarge, Gems.GetInstance ().GetGemAmount ());
			Assert.Equal (1, PlayerPrefs.GetInt ("HasPurchased"));
			play.Run ("press StoreController.Hide");
			Assert.False (store.storeGroup.gameObject.activeSelf);
		}
	}

	[Fact]
	public void TheGemStoreAdGivesTenGemsAndAFriendLinkIsShared ()
	{
		using (Play play = new Play ())
		{
			StoreController store = Play.Find<StoreController> ();
			Assert.Equal ("Watch Ad", store.availableText.text);
			play.Run ("press StoreController.WatchAd", "wait 0.05");
			// The gem-store ad adds 10 to the starting 70.
			Assert.Equal (80, Gems.GetInstance ().GetGemAmount ());
			Assert.Equal ("Available in 15:00", store.availableText.text);
			Assert.False (store.adButton.interactable);

			play.Run ("press StoreController.ReferPopup");
			Assert.True (store.refGroup.gameObject.activeSelf);
			// Logged captures the log while the referral is shared; the shared link must carry the
			// invite id.
			string log = Play.Logged (() => play.Run ("press StoreController.ReferFriend", "wait 0.05"));
			Assert.Contains ("https://app.link/invite_id1", log);
			Assert.False (store.refGroup.gameObject.activeSelf);
		}
	}

	[Fact]
	public void ReferralCreditsAreGivenOnce ()
	{
		// One temporary data folder with a 25-credit file is shared by both Play runs below.
		string data = Directory.CreateTempSubdirectory ("play").FullName;
		File.WriteAllText (Path.Combine (data, "branch-credits.txt"), "25");
		using (Play play = new Play (data: data))
		{
			play.Run ("wait 0.05");
			Assert.True (Play.Find<ReferralController> ().giftPanel.activeSelf);
			Assert.Equal ("+25", Play.Text ("amountText"));
			// 70 starting gems plus 25 credits gives 95.
			Assert.Equal (95, Gems.GetInstance ().GetGemAmount ());
			play.Run ("press ReferralController.Hide");
			Assert.False (Play.Find<ReferralController> ().giftPanel.activeSelf);
		}
		// Restarting on the same folder shows no gift panel and keeps 95 gems, so the credits are
		// not paid twice.
		using (Play play = new Play (data: data))
		{
			play.Run ("wait 0.05");
			Assert.False (Play.Find<ReferralController> ().giftPanel.activeSelf);
			Assert.Equal (95, Gems.GetInstance ().GetGemAmount ());
		}
	}
}
