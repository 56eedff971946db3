/*
 * Covers purchases through PaymentManager: gift offers, coin packages, result codes from each
 * payment back-end, and the coin balance. Boot sets the SDK name and SMS flag before Game.Boot.
 * Tests then buy through UI windows or PaymentManager calls, run engine time, and read the message
 * box, local user, DB keys and Device.Calls. Some tests use reflection to swap the private
 * back-end or to set an init state directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using StandIn;
using UnityEngine;
using Xunit;

public class PaymentTests
{
	static PaymentManager Pm => PaymentManager.GetInstance();

	/// <summary>
	/// Only a non-null SDK sets the Android platform. Boot(null) boots with an empty SDK name,
	/// which the gate test expects to give PaymentNotReady.
	/// </summary>
	static void Boot(string sdk, bool sms = false)
	{
		if (sdk != null)
			Application.platform = RuntimePlatform.Android;
		Device.SdkName = sdk ?? "";
		Device.UseSms = sms;
		Game.Boot();
	}

	/// <summary>
	/// Null means no message box is visible, which tests tell apart from an empty message.
	/// </summary>
	static string Message() => UIWindowManager.Singleton.IsVisible<UIMessageBox>() ? UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().GetChildComponent<UILabel>("MessageLabel").text : null;

	/// <summary>
	/// Pops the VIP gift bag, presses its OK and runs one second so the purchase request goes out.
	/// </summary>
	static void BuyOffer()
	{
		UIGift.PopVipGiftBag();
		UIHost.Click("OKBtn");
		EngineHost.Run(1f);
	}

	[Fact] public void GiftOfferPaysThroughBackEnd() => Sandbox.Run(nameof(GiftOfferPaysThroughBackEnd_Body));
	static void GiftOfferPaysThroughBackEnd_Body()
	{
		// The VIP offer shows a price of 30 and its reward rows. OK sends a Pay call with the
		// item, price and product id. Without BillingPaid the purchase ends in PurchaseFailed.
		Boot("ysdk");
		UIGift.PopVipGiftBag();
		UIVIPAd offer = UIWindowManager.Singleton.GetUIWindow<UIVIPAd>();
		Assert.Equal("30元", offer.GetChildComponent<UILabel>("OKText").text);
		Transform first = offer.GetChildComponent<Transform>("RewardItem1"), third = offer.GetChildComponent<Transform>("RewardItem3");
		Assert.Equal("ItemCoin x1000", first.FindChild<UISprite>("RewardIcon").spriteName + " " + first.FindChild<UILabel>("Num").text);
		Assert.Equal("Shuffle x3", third.FindChild<UISprite>("RewardIcon").spriteName + " " + third.FindChild<UILabel>("Num").text);
		UIHost.Click("OKBtn");
		EngineHost.Run(1f);
		Assert.Contains("Pay GiftVip 30 gift_vip", Device.Calls);
		Assert.Equal(Localization.Get("PurchaseFailed"), Message());
	}

	[Fact] public void PaidPurchaseIsCredited() => Sandbox.Run(nameof(PaidPurchaseIsCredited_Body));
	static void PaidPurchaseIsCredited_Body()
	{
		Boot("ysdk");
		// With BillingPaid and analytics on, the 6-priced limit bag credits 200 coins and one
		// hammer and marks gift bag 1 bought. It records 6 as the max and total purchase and sets
		// HasBuyRemoveAds. GA gets 600, the price times 100, and TD gets the order id.
		GameEnviroment.Instance.EnableGA = GameEnviroment.Instance.EnableTD = true;
		Device.BillingPaid = true;
		UIGift.PopLimitGiftBag();
		UIVIPAd offer = UIWindowManager.Singleton.GetUIWindow<UIVIPAd>();
		Assert.False(offer.GetChildComponent<Transform>("RewardItem3").gameObject.activeSelf);
		Assert.False(GlobalVars.Ads.HasBuyRemoveAds);
		UIHost.Click("OKBtn");
		EngineHost.Run(1f);
		Assert.False(offer.Visible);
		Assert.Equal(200, (int)LocalUser.Current.Coins);
		Assert.Equal(1, DB.GetIntArray("UserItems")[(int)PurchasedItem.Hammer]);
		Assert.Equal(1, DB.GetIntArray("HasBuyGiftBags")[1]);
		Assert.True(LocalUser.Current.GameStatistics.HasPayment);
		Assert.Equal(6f, LocalUser.Current.GameStatistics.MaxPurchase);
		Assert.Equal(6f, DB.GetFloat("PurchaseInTotal"));
		Assert.True(GlobalVars.Ads.HasBuyRemoveAds);
		Assert.Contains("GA.NewBusinessEvent CNY 600 GiftBag GiftLimit ", Device.Calls);
		Assert.Contains("TD.OnChargeSuccess " + Pm.CurPurchasingOrder, Device.Calls);
		// Package 1 then adds 60, taking coins from 200 to 260, and the success message carries
		// 60.
		Pm.BuyCoins(1);
		EngineHost.Run(1f);
		Assert.Equal(260, (int)LocalUser.Current.Coins);
		Assert.Equal(string.Format(Localization.Get("PurchaseSucceed"), 60), Message());
	}

	[Theory]
	[InlineData(null, 0, "PaymentNotReady")]
	[InlineData("ysdk", 1, "StoreHided")]
	public void PurchaseGates(string sdk, int hideStore, string key) => Sandbox.Run(nameof(PurchaseGates_Body), sdk, hideStore, key);
	static void PurchaseGates_Body(string sdk, int hideStore, string key)
	{
		// With no SDK, payment is not ready. With an SDK but HideStore 1, the store is hidden.
		// Neither case sends any Pay call.
		Boot(sdk);
		GameEnviroment.Instance.HideStore = hideStore;
		BuyOffer();
		Assert.Equal(Localization.Get(key), Message());
		Assert.DoesNotContain(Device.Calls, c => c.StartsWith("Pay"));
	}

	// No back-end reports InitFailue or Initing, so the test sets WeChat's state.
	[Theory]
	[InlineData(PayImplementState.InitFailue, false)]
	[InlineData(PayImplementState.Initing, false)]
	[InlineData(PayImplementState.NotInitCode, true)]
	public void PayWaitsForInit(PayImplementState state, bool pays) => Sandbox.Run(nameof(PayWaitsForInit_Body), (int)state, pays);
	static void PayWaitsForInit_Body(int state, bool pays)
	{
		Boot("wechat");
		// Writes the private init state on the WeChat binding, then clears the log so only this
		// purchase's calls count. NotInitCode pays, Initing and InitFailue do not, and only
		// InitFailue calls WGPlatform.Init again.
		typeof(WeChatBinding).GetField("m_paymentInitState", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(MBSingleton<WeChatBinding>.Instance, (PayImplementState)state);
		Device.Calls.Clear();
		Pm.BuyCoins(1);
		EngineHost.Run(1f);
		Assert.Equal(pays, Device.Calls.Contains("PayGoods coins_60 60 Coins60"));
		Assert.Equal(state == (int)PayImplementState.InitFailue, Device.Calls.Contains("WGPlatform.Init"));
	}

	[Theory]
	[InlineData("ysdk", true, "PaySms Half 0.5 half")]
	[InlineData("wechat", false, "PayGoods half 5 Half")]
	public void BackEndCallsItsSdk(string sdk, bool sms, string call) => Sandbox.Run(nameof(BackEndCallsItsSdk_Body), sdk, sms, call);
	static void BackEndCallsItsSdk_Body(string sdk, bool sms, string call)
	{
		Boot(sdk, sms);
		// The same item 99 goes out as PaySms with 0.5 under ysdk with SMS, and as PayGoods with 5
		// under wechat. Neither is paid, so both end in PurchaseFailed.
		Pm.AddPaymentItem(99, "Half", "half", "0.5", 0.5f, 5);
		Pm.BuyCoins(99);
		EngineHost.Run(1f);
		Assert.Contains(call, Device.Calls);
		Assert.Equal(Localization.Get("PurchaseFailed"), Message());
	}

	[Fact] public void HostBackEnds() => Sandbox.Run(nameof(HostBackEnds_Body));
	static void HostBackEnds_Body()
	{
		Boot("ysdk");
		// Swaps m_payImplement for a WP_MGBinding whose pay hook answers at once, and Reconnect
		// makes PayingMethod WP_MG. Success adds package 2, taking coins from 0 to 330, and hides
		// the wait window. Failure shows PurchaseFailed.
		FieldInfo impl = typeof(PaymentManager).GetField("m_payImplement", BindingFlags.NonPublic | BindingFlags.Instance);
		UIWait wait = UIWindowManager.Singleton.GetUIWindow<UIWait>();
		WP_MGBinding wp = new WP_MGBinding();
		wp.OnWPPay = id => wp.OnPaySuc(id);
		impl.SetValue(Pm, wp);
		Pm.Reconnect();
		Assert.Equal(PurchaseMethod.WP_MG, Pm.PayingMethod);
		Pm.BuyCoins(2);
		EngineHost.Run(1f);
		Assert.Equal(330, (int)LocalUser.Current.Coins);
		Assert.False(wait.Visible);
		wp.OnWPPay = id => wp.OnPayFailed();
		Pm.BuyCoins(2);
		EngineHost.Run(1f);
		Assert.Equal(Localization.Get("PurchaseFailed"), Message());
		// These two back-ends, added to a new GameObject, send no answer. After three seconds the
		// wait window is still up and coins stay at 330, so EndWait closes it before the next one.
		GameObject host = new GameObject("Host");
		foreach (PayImplement silent in new PayImplement[] { host.AddComponent<AiBeiBinding>(), host.AddComponent<YingYongBaoBinding>() })
		{
			impl.SetValue(Pm, silent);
			Pm.BuyCoins(2);
			EngineHost.Run(3f);
			Assert.True(wait.Visible);
			Assert.Equal(330, (int)LocalUser.Current.Coins);
			wait.EndWait();
		}
	}

	/// <summary>
	/// Each row sends a result code to the WeChat or TalvaTra binding after the VIP offer and
	/// MidBtn. It expects the seen text somewhere in a summary of the message, coins, calls, quit
	/// confirm, init result and login state.
	/// </summary>
	[Theory]
	[InlineData("ysdk", false, "20001", "coins=1000")]
	[InlineData("ysdk", false, "20002", "购买失败")]
	[InlineData("ysdk", true, "20002", "Pay GiftVip 30 gift_vip")]
	[InlineData("ysdk", false, "20003", "购买失败")]
	[InlineData("ysdk", false, "20004", "购买失败")]
	[InlineData(null, false, "10000", "ready=True")]
	[InlineData("ysdk", false, "10001", "login=1")]
	[InlineData("ysdk", false, "10006", "confirm=True")]
	[InlineData("sms", true, "10009", "confirm=True")]
	[InlineData("wechat", false, "10001", "coins=1000")]
	[InlineData("wechat", false, "10002", "购买已取消")]
	[InlineData("wechat", false, "10003", "购买失败")]
	public void ResultCodes(string sdk, bool sms, string code, string seen) => Sandbox.Run(nameof(ResultCodes_Body), sdk, sms, code, seen);
	static void ResultCodes_Body(string sdk, bool sms, string code, string seen)
	{
		Boot(sdk, sms);
		BuyOffer();
		UIHost.Click("MidBtn");
		// Clearing the log here means the SMS 20002 row only passes if that code sends the Pay
		// call again.
		Device.Calls.Clear();
		Assert.Null(Message());
		if (sdk == "wechat")
			MBSingleton<WeChatBinding>.Instance.PaymentResultCallback(code);
		else
			TalvaTraBinding.Instance.PaymentResultCallback(code);
		EngineHost.Run(1f);
		// The login key is the SDK name plus "LoginState", so a null SDK reads "LoginState".
		Assert.Contains(seen, string.Join("|", Message(), "coins=" + LocalUser.Current.Coins, string.Join(",", Device.Calls),
			"confirm=" + UIWindowManager.Singleton.IsVisible<UIQuitConfirm>(), "ready=" + Pm.InitPaymentSDKResult,
			"login=" + DB.GetInt(sdk + "LoginState")));
	}

	[Fact] public void CoinsStayInStep() => Sandbox.Run(nameof(CoinsStayInStep_Body));
	static void CoinsStayInStep_Body()
	{
		Boot(null);
		// Adding 150 and spending 60 leaves 90 in the user and the DB, counts 60 as spent, and
		// sets LowCoinsTime. One second later the cloud Gold is 90, and adding 20 clears
		// LowCoinsTime.
		Pm.AddCoins(150);
		Assert.True(Pm.ConsumeCoins(60));
		Assert.Equal(90, (int)LocalUser.Current.Coins);
		Assert.Equal(90, DB.GetInt("Coins"));
		Assert.Equal(60, LocalUser.Current.GameStatistics.TotalCostGold);
		Assert.True(DB.HasKey("LowCoinsTime"));
		EngineHost.Run(1f);
		Assert.Equal(90, JsonConvert.DeserializeObject<CloudGameUser>(CloudServer.GetUser(CloudLoginManager.Instance.CurrentUser.UserId))["Gold"]);
		Pm.AddCoins(20);
		Assert.False(DB.HasKey("LowCoinsTime"));
		// Spending more than the 110 held fails, and so does spending 0. After adding 100000000,
		// even spending 1 fails, while the DB holds 100000110.
		Assert.False(Pm.ConsumeCoins(111));
		Assert.False(Pm.ConsumeCoins(0));
		Pm.AddCoins(100000000);
		Assert.False(Pm.ConsumeCoins(1));
		Assert.Equal(100000110, DB.GetInt("Coins"));
	}

	[Fact] public void CatalogueLoadedAtStart() => Sandbox.Run(nameof(CatalogueLoadedAtStart_Body));
	static void CatalogueLoadedAtStart_Body()
	{
		Boot("ysdk");
		// The shop lists four packages in this order. After OnInitSucceed, item 4 is priced "12",
		// and buying it raises the max hearts to 6 with a message carrying 120.
		Assert.Equal(new[] { "coins_60", "coins_330", "coins_780", "max_heart_6" }, Pm.GetShopStoreCoinsPackage().Select(s => s.ProductId));
		Pm.OnInitSucceed();
		Assert.Equal("12", Pm.GetPaymentSubItem(4).PriceStr);
		Device.BillingPaid = true;
		Pm.BuyCoins(4);
		EngineHost.Run(1f);
		Assert.Equal(6, DB.GetInt("MaxHeartCount"));
		Assert.Equal(string.Format(Localization.Get("PurchaseSucceedAndAddHeardTo6"), 120), Message());
		// These counts drop item 3 and leave item 1 with only the GarvaVioSDK_Third sub-item.
		// GetMinOrderItem picks 2 from the int list 1, 2 and 10, and 1 from the PayIndex array 1
		// and 10.
		Pm.RefreshAvailableProducts(new Dictionary<string, int> { { "coins_60", 3 }, { "coins_330", 1 }, { "coins_330_sms", 2 }, { "gift_vip", 4 } });
		Assert.Null(Pm.GetPaymentItemByIndex(3));
		Assert.Equal(new[] { PurchaseMethod.GarvaVioSDK_Third }, Pm.GetPaymentItemByIndex(1).SubItems.Keys);
		Assert.Equal(2, Pm.GetMinOrderItem(new List<int> { 1, 2, 10 }).PayIndex);
		Assert.Equal(1, Pm.GetMinOrderItem(new[] { (PayIndex)1, (PayIndex)10 }).PayIndex);
	}

	[Fact] public void PayFallsBackToAnotherSubItem() => Sandbox.Run(nameof(PayFallsBackToAnotherSubItem_Body));
	static void PayFallsBackToAnotherSubItem_Body()
	{
		// With SMS on ysdk, package 3 is paid through GarvaVioSDK_Third as a PaySms call. Item 98,
		// added with no sub-items, makes no device call, and adding id 3 again throws.
		Boot("ysdk", true);
		Pm.BuyCoins(3);
		EngineHost.Run(1f);
		Assert.Equal(PurchaseMethod.GarvaVioSDK_Third, Pm.GetCurrentPaymentSubItem().PayType);
		Assert.Contains("PaySms Coins780 68 coins_780", Device.Calls);
		Pm.AddPaymentItem(98, "Empty");
		Device.Calls.Clear();
		Pm.BuyCoins(98);
		Assert.Empty(Device.Calls);
		Assert.Throws<Exception>(() => Pm.AddPaymentItem(3, "Again"));
	}
}
