/*
 * Checks the store flow by calling Bridge's transaction, consumption and product callbacks
 * directly after a fresh Game.Start. The assertions cover unlocks, selections, coin and buck
 * balances, dialogs and save-me handling. Errors are passed as billing response strings; an empty
 * one means success. Some grants, such as consumables and save-me revivals, appear only after a
 * frame is played.
 */
using System;
using AlleTro;
using Purchases;
using UnityEngine;
using Xunit;

public class StoreTests
{
	private static PurchasesManager Shop { get { return PurchasesManager.Instance; } }

	/// <summary>
	/// The success flag is derived from the error text: an empty string gives true.
	/// </summary>
	private static void Buy(string productId, string error = "") {
		Bridge.OnTransactionComplete("", productId, error, error == "");
	}

	[Fact]
	public void CompletedPurchasesUnlockSelectGrantAndConsume() {
		Game.Start();
		bool? finished = null;
		AppEventHandler.Instance.OnTransactionFinished += ok => finished = ok;
		// Set beforehand so the tests can see a finished transaction clear it.
		ShopCharacter.instance.buying = true;

		Buy(Shop.Vehicles[2].ProductId);
		Assert.True(GameData.LoadUnlockCar(2));
		Assert.Equal(2, GameData.LoadSelectedCar());
		Assert.False(ShopCharacter.instance.buying);
		Assert.True(finished);
		Buy(Shop.Characters[2].ProductId);
		Assert.Equal(2, GameData.LoadSelectedSkin());

		// The shop banner offers the starter pack until it is bought, then the skins pack.
		Assert.Equal(AppEventHandler.PackStarterId, GUIController.instance.bannerPack.Id);
		Buy(AppEventHandler.PackStarterId);
		Assert.True(GameData.IsPackUnlocked("StarterOffer") && GameData.LoadUnlockCar(1));
		Assert.Equal(10000, GameData.LoadCoins());
		Assert.Equal(AppEventHandler.PackSkinsId, GUIController.instance.bannerPack.Id);

		// These purchases stay in Bridge.Purchased until consumed. Coins stay at 10000 until a
		// frame is played, then reach 25000 (15000 added between the two), and the purchase set is
		// emptied.
		Bridge.Purchased.Add(AppEventHandler.PackBoostId);
		Bridge.Purchased.Add(Shop.CoinPacks[0].Id);
		Buy(AppEventHandler.PackBoostId);
		Buy(Shop.CoinPacks[0].Id);
		Assert.Equal(10000, GameData.LoadCoins());
		Game.Play(0.1f);
		Assert.Equal(25000, GameData.LoadCoins());
		Assert.Empty(Bridge.Purchased);

		Buy(AppEventHandler.DoubleCoinsId);
		Buy(AppEventHandler.NoAdsId);
		Assert.True(GameData.LoadCoinsx2() && GameData.LoadNoAds() && GameController.Instance.noAds);
	}

	[Fact]
	public void FailedPurchasesShowTheirDialogAndEndTheSaveMe() {
		Game.Start();
		bool? finished = null;
		AppEventHandler.Instance.OnTransactionFinished += ok => finished = ok;
		ShopCharacter.instance.buying = true;
		// An already-owned error still clears the buying flag and reports the transaction as not
		// finished.
		Buy(AppEventHandler.NoAdsId, "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED");
		Assert.False(ShopCharacter.instance.buying);
		Assert.False(finished);
		Buy(AppEventHandler.NoAdsId, "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR");
		Assert.Equal(1, Game.Count("Dialog: Already owned - You already own this item."));
		Assert.Equal(1, Game.Count("Dialog: Purchase failed"));
		// Two dialogs are open; each click closes the one found first, so the second lookup finds
		// the other.
		UnityEngine.Object.FindObjectOfType<Dialog>().OnClickButton(true);
		UnityEngine.Object.FindObjectOfType<Dialog>().OnClickButton(true);

		Game.InRun(GUIController.Panel.SaveMe);
		GameData.SaveBuyingNutsFromSaveMe(true);
		// With the store unavailable during save-me, the run goes on until the dialog is closed.
		Buy(Shop.BuckPacks[0].Id, "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE");
		Dialog dialog = UnityEngine.Object.FindObjectOfType<Dialog>();
		Assert.Equal("Store unavailable", dialog.title);
		Assert.True(GameController.Instance.IsPlaying());
		dialog.OnClickButton(true);
		Assert.False(GameController.Instance.IsPlaying());

		Game.InRun(GUIController.Panel.SaveMe);
		GameData.SaveBuyingNutsFromSaveMe(true);
		// A user cancellation shows no dialog but ends the run at once, returns to the start panel
		// and clears the save-me flag.
		Buy(Shop.BuckPacks[0].Id, "BILLINGHELPERR_USER_CANCELLED");
		Assert.False(GameController.Instance.IsPlaying());
		Assert.True(GUIController.instance.IsPanelIni());
		Assert.False(GameData.LoadBuyingNutsFromSaveMe());
	}

	[Fact]
	public void BucksConsumedFromSaveMeReviveThePlayer() {
		Game.Start();
		Game.InRun(GUIController.Panel.SaveMe);
		GameAttribute.gameAttribute.life = 0;
		GameData.SaveBuyingNutsFromSaveMe(true);
		// The consumed buck pack gives 20 bucks at once. The save-me price is taken and the player
		// revived within the next two frames.
		Bridge.OnProductConsumed(true, Shop.BuckPacks[0].Id, "");
		Assert.Equal(20, GameData.LoadBucks());
		Game.Play(0.2f);
		Assert.Equal(20 - ShopCharacter.instance.saveMePrice, GameData.LoadBucks());
		Assert.Equal(1, GameAttribute.gameAttribute.life);
		Assert.True(GameController.Instance.gameplay);

		// A failed consumption shows the purchase-failed dialog and grants no coins.
		Bridge.OnProductConsumed(false, Shop.CoinPacks[0].Id, "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED");
		Assert.Equal("Purchase failed", UnityEngine.Object.FindObjectOfType<Dialog>().title);
		Assert.Equal(0, GameData.LoadCoins());
	}

	[Fact]
	public void SaveMeWithoutBucksDoesNothing() {
		Game.Start();
		Game.InRun(GUIController.Panel.SaveMe);
		GameAttribute.gameAttribute.life = 0;
		// Invoke starts a coroutine that yields WaitForSeconds(0). The stub steps it at once and
		// sets it to resume on the next frame, so the single frame played next runs DoSaveMe with
		// no bucks.
		ShopCharacter.instance.Invoke("DoSaveMe", 0f);
		Game.Play(0.1f);
		Assert.Equal(0, GameAttribute.gameAttribute.life);
		Assert.True(GUIController.instance.IsPanelSaveMe());
	}

	[Fact]
	public void StoreConnectedRestoresPurchasesAndLocksRefundedItems() {
		Game.Start(() => {
			// The store reports no-ads, character 2 and two packs as owned. Locally, double coins,
			// car 2, skin 1 and pack "Starter" are unlocked. After restore, only what the store
			// reports stays unlocked, and coins end at 5000.
			Bridge.Purchased.UnionWith(new[] { AppEventHandler.NoAdsId, Shop.Characters[2].ProductId, AppEventHandler.PackStarterId, AppEventHandler.PackIniId });
			GameData.SaveCoinsx2(true);
			GameData.SaveUnlockCar(2, true);
			GameData.SaveUnlockSkin(1, true);
			GameData.SavePackUnlocked("Starter", true);
		});
		Game.Play(0.3f);
		Assert.True(GameData.LoadNoAds());
		Assert.False(GameData.LoadCoinsx2());
		Assert.True(GameData.LoadUnlockSkin(2));
		Assert.False(GameData.LoadUnlockCar(2));
		Assert.True(GameData.IsPackUnlocked("StarterOffer") && GameData.LoadUnlockCar(1));
		Assert.False(GameData.IsPackUnlocked("Starter") || GameData.LoadUnlockSkin(1));
		Assert.Equal(5000, GameData.LoadCoins());
	}

	[Fact]
	public void RefundCheckLeavesItemsUnlockedByAPack() {
		Game.Start(() => {
			Bridge.Purchased.Add(AppEventHandler.PackCarsId);
			// Pack 3 is bought locally and is also in the store's purchases, so the refund check
			// leaves its car 2 unlocked.
			Shop.Packs[3].OnPackBought(false);
		});
		Game.Play(0.3f);
		Assert.True(GameData.LoadUnlockCar(2));
	}

	[Fact]
	public void FailedProductDetailsShowADialog() {
		Game.Start();
		Bridge.OnRetrieveProductFinished(false);
		Assert.Equal("Store error", UnityEngine.Object.FindObjectOfType<Dialog>().title);
	}

	[Fact]
	public void PackIsGrantedRestoredAndRefunded() {
		Game.Start();
		Pack pack = Shop.Packs[1];
		// Buying grants 10000 coins, 20 bucks, car 1 and its box. A refund locks the car and pack;
		// restoring unlocks them again but leaves coins at 10000.
		pack.OnPackBought(false);
		Assert.Equal(new[] { 10000, 20 }, new[] { GameData.LoadCoins(), GameData.LoadBucks() });
		Assert.True(GameData.LoadUnlockCar(1) && GameData.LoadUnlockCarBox(1) && GameData.IsPackUnlocked(pack.GameDataId));
		pack.OnRefund();
		Assert.False(GameData.LoadUnlockCar(1) || GameData.IsPackUnlocked(pack.GameDataId));
		pack.OnPackRestored();
		Assert.True(GameData.LoadUnlockCar(1) && GameData.IsPackUnlocked(pack.GameDataId));
		Assert.Equal(10000, GameData.LoadCoins());
	}

	[Fact]
	public void FreeBoxesComeEveryFewHoursUpToTheMaximumUntilTheReset() {
		Game.Start();
		ShopCharacter shop = ShopCharacter.instance;
		Assert.True(shop.IsFreeBoxAvailable());
		shop.UseFreeBox();
		Assert.False(shop.IsFreeBoxAvailable());
		Assert.Equal(shop.freeBoxCoins, GameData.LoadCoins());
		// Setting the next box time to now makes a box available at once. After three boxes the
		// maximum is reached until the reset time passes. The first box after the reset counts as
		// 1, and the next reset is more than 23 h away.
		GameData.SaveNextFreeBoxTime(DateTime.UtcNow);
		Assert.True(shop.IsFreeBoxAvailable());
		shop.UseFreeBox();
		shop.UseFreeBox();
		GameData.SaveNextFreeBoxTime(DateTime.UtcNow);
		Assert.True(shop.MaxFreeBoxes());
		Assert.False(shop.IsFreeBoxAvailable());
		GameData.SaveFreeBoxResetTime(DateTime.UtcNow);
		Assert.True(shop.IsFreeBoxAvailable());
		shop.UseFreeBox();
		Assert.Equal(1, GameData.LoadFreeBoxes());
		Assert.True(shop.GetNextFreeBoxResetTime() > DateTime.UtcNow.AddHours(23));
	}
}
