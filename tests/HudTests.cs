/*
 * Checks the heads-up display on the map and in a level: heart and coin counters, the heart
 * countdown, the main menu slide-out, side boards chosen by server flags and stacked vertically,
 * buttons that open windows, a gift bag purchase, audio switches and fly effects with their end
 * callbacks. Bodies run through Sandbox.Run by name, most after MapTests.SignIn(5, 4, 2), and
 * advance frames with EngineHost.Run so labels refresh and animations finish before asserting.
 * Device records platform calls in Device.Calls and decides whether billing succeeds.
 */
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using StandIn;
using UnityEngine;
using Xunit;
using static Game;

public class HudTests
{
	static HudManager Hud => HudManager.Instance;

	/// <summary>
	/// activeInHierarchy is used so that a HUD item hidden through a parent also counts as
	/// inactive.
	/// </summary>
	static bool Active(string name) => Hud.GetHudTransform(name).gameObject.activeInHierarchy;

	static T Get<T>() where T : UIWindow, new() => UIWindowManager.Singleton.GetUIWindow<T>();

	[Fact]
	public void HeartsCountdownAndCoinsShow() => Sandbox.Run(nameof(HeartsCountdownAndCoinsShow_Body));

	static void HeartsCountdownAndCoinsShow_Body()
	{
		MapTests.SignIn(5, 4, 2);
		PaymentManager.GetInstance().AddCoins(150, false);
		// A short run of frames lets the HUD labels pick up the new coin count.
		EngineHost.Run(0.1f);

		Assert.Equal("5/5", Hud.GetChildComponent<UILabel>("HeartNum").text);
		Assert.Equal("150", Hud.GetChildComponent<UILabel>("CoinNum").text);
		Assert.True(Active("MaxHeart"));
		Assert.False(Active("HeartTime"));
		HeartManager.UseHeart();
		EngineHost.Run(0.1f);
		Assert.Equal("4/5", Hud.GetChildComponent<UILabel>("HeartNum").text);
		Assert.False(Active("MaxHeart"));
		// Either value is accepted because the countdown can cross a second boundary during the
		// 0.1 second run.
		Assert.Contains(Hud.GetChildComponent<UILabel>("HeartTime").text, new[] { "29:00", "28:59" });
	}

	/// <summary>
	/// Worked cases: at rabbit level 3, 500 s elapsed shows 18:40 (1120 s left, 1620 s in all); at
	/// level 1, 1739 s shows 00:01 (1740 s in all) and 1741 s has refilled the heart.
	/// </summary>
	[Theory]
	[InlineData(3, 500, "18:40")]
	[InlineData(1, 1739, "00:01")]
	[InlineData(1, 1741, null)]
	public void HeartCountdownTextFollowsRabbitLevel(int rabbitLevel, int elapsed, string text) => Sandbox.Run(nameof(HeartCountdownTextFollowsRabbitLevel_Body), rabbitLevel, elapsed, text);

	static void HeartCountdownTextFollowsRabbitLevel_Body(int rabbitLevel, int elapsed, string text)
	{
		MapTests.SignIn(5, 4, 2);
		PetManager.Singleton.GetPetObj(PetEnum.Pet_Rabbit).level = rabbitLevel;
		HeartManager.UseHeart();
		// The extra half second places the clock mid-second so the shown whole seconds are not on
		// a rounding edge.
		HeartManager.GetHeartTime = GlobalVars.TimeUtcNow.AddSeconds(-elapsed - 0.5);
		EngineHost.Run(0.1f);

		// A null text means the heart has refilled, so MaxHeart shows in place of the countdown.
		Assert.Equal(text == null, Active("MaxHeart"));
		if (text != null)
			Assert.Equal(text, Hud.GetChildComponent<UILabel>("HeartTime").text);
	}

	[Fact]
	public void MainButtonSlidesTheMenuOnTheMapAndInALevel() => Sandbox.Run(nameof(MainButtonSlidesTheMenuOnTheMapAndInALevel_Body));

	static void MainButtonSlidesTheMenuOnTheMapAndInALevel_Body()
	{
		MapTests.SignIn(5, 4, 2);
		string[] mapItems = { "AchivementBtn", "BagBtn", "OutBtn", "SettingBtn" }, gameItems = { "SoundBtn", "MusicBtn", "Out1Btn", "HelpBtn" };

		UIHost.Click("MainBtn");
		EngineHost.Run(0.5f);
		Assert.All(mapItems, b => Assert.True(Active(b)));
		// The achievement count badge sits under AchivementBtn.
		Assert.Equal("AchivementBtn", Hud.GetChildComponent<NumberDrawer>("ArchivementCount").transform.parent.name);
		UIHost.Click("MainBtn");
		EngineHost.Run(0.5f);
		Assert.All(mapItems, b => Assert.False(Active(b)));
		Assert.False(Hud.IsMainMuneShowingExtend);

		// Touching Stage5 opens its stage info, whose PlayBtn enters the level; three seconds of
		// frames let it load.
		EasyTouch.TouchObject("Stage5");
		UIHost.Click("PlayBtn");
		EngineHost.Run(3f);
		UIHost.Click("MainBtn");
		EngineHost.Run(0.5f);
		Assert.All(gameItems, b => Assert.True(Active(b)));
		// In a level the menu pauses the game while open and resumes it when closed.
		Assert.True(GameLogic.Singleton.IsPaused);
		UIHost.Click("MainBtn");
		EngineHost.Run(0.5f);
		Assert.All(gameItems, b => Assert.False(Active(b)));
		Assert.False(GameLogic.Singleton.IsPaused);
		// No frames run between these clicks, yet the quit window shows at once.
		UIHost.Click("MainBtn");
		UIHost.Click("Out1Btn");
		Assert.True(Shown<UIQuitGame>());
	}

	[Fact]
	public void SideBoardsShowByServerFlagsStacked() => Sandbox.Run(nameof(SideBoardsShowByServerFlagsStacked_Body));

	static void SideBoardsShowByServerFlagsStacked_Body()
	{
		MapTests.SignIn(5, 4, 2);

		Assert.All(new[] { "WebBoard", "ActivityBoard", "GiftBoard", "VipBoard", "ShopBoard" }, b => Assert.True(Active(b)));
		Assert.False(Active("ChallengeBoard"));
		// Defaults: ActivityBoard at -270 and ShopBoard at -390, 120 apart.
		Assert.Equal(-270f, Hud.GetHudTransform("ActivityBoard").localPosition.y);
		Assert.Equal(-390f, Hud.GetHudTransform("ShopBoard").localPosition.y);
	}

	[Theory]
	[InlineData("ysdk", false, true, true, -270f)]
	[InlineData("wechat", true, false, false, -270f)]
	public void FlagsFallBackPerSdkAndStackingSkipsHiddenBoards(string sdk, bool vip, bool activity, bool shop, float lastRightY) => Sandbox.Run(nameof(FlagsFallBackPerSdkAndStackingSkipsHiddenBoards_Body), sdk, vip, activity, shop, lastRightY);

	static void FlagsFallBackPerSdkAndStackingSkipsHiddenBoards_Body(string sdk, bool vip, bool activity, bool shop, float lastRightY)
	{
		// OpenVip is 1 but OpenVipysdk is 0, and activity has only an ysdk key, so an SDK-suffixed
		// key decides for that SDK; web is off and the gift bag on for both.
		MapTests.SignIn(5, 4, 2, flags: "{\"OpenVip\":1,\"OpenVipysdk\":0,\"OpenWeb\":0,\"OpenGiftBag\":1,\"OpenActivityysdk\":1}");
		Device.SdkName = sdk;
		// SignIn already laid out the boards, so they are laid out again after the SDK name
		// changes.
		Hud.ShowMapItems();

		Assert.Equal(new[] { vip, activity, shop, false, true }, new[] { Active("VipBoard"), Active("ActivityBoard"), Active("ShopBoard"), Active("WebBoard"), Active("GiftBoard") });
		// Hidden boards are skipped in stacking: with VIP hidden the shop rises to -270 and
		// activity to -150, and with activity and shop hidden VIP takes -270.
		Assert.Equal(lastRightY, Hud.GetHudTransform(shop ? "ShopBoard" : "VipBoard").localPosition.y);
		if (activity)
			Assert.Equal(-150f, Hud.GetHudTransform("ActivityBoard").localPosition.y);
	}

	[Fact]
	public void HudButtonsOpenTheirWindows() => Sandbox.Run(nameof(HudButtonsOpenTheirWindows_Body));

	static void HudButtonsOpenTheirWindows_Body()
	{
		MapTests.SignIn(5, 4, 2);

		// The window and button arrays are paired by index.
		UIWindow[] windows = { Get<UIVIPAd>(), Get<UIStore>(), Get<UIGiftBag>(), Get<UIActivity>(), Get<UIDailyRewards>(), Get<UIUserInfo>(), Get<UISetting>() };
		string[] buttons = { "VipBtn", "ShopBtn", "GiftBagBtn", "ActivityBtn", "DailyRewardBtn", "SocialBtn", "SettingBtn" };
		for (int i = 0; i < buttons.Length; i++)
		{
			// SettingBtn lives in the main menu, so the menu is opened first.
			if (buttons[i] == "SettingBtn")
				UIHost.Click("MainBtn");
			UIHost.Click(buttons[i]);
			Assert.True(windows[i].Visible, buttons[i]);
			if (buttons[i] == "ShopBtn")
				Assert.True(windows[i].GetChildComponent<Transform>("GiftPanel").gameObject.activeSelf);
			// The back key closes each window before the next button is clicked.
			Game.Back();
		}

		// Logged out, WebBtn shows the waiting window for about a second and then records a show
		// call on the device.
		CloudLoginManager.Instance.LogOut();
		UIHost.Click("WebBtn");
		Assert.True(Shown<UIConnectWaitting>());
		EngineHost.Run(1f);
		Assert.False(Shown<UIConnectWaitting>());
		Assert.Contains("KTPlay.Show", Device.Calls);

		// A VIP expiry three days after server time, reloaded into local data, makes VipBtn open
		// the rewards window.
		DB.SetLong("VipExpireTime", GlobalVars.ServerTime.AddDays(3).Ticks);
		Match3Application.Singleton.LoadLocalData();
		UIHost.Click("VipBtn");
		Assert.True(Shown<UIVipRewards>());
	}

	[Fact]
	public void GiftBagBoardOffersBagThreeUntilBought() => Sandbox.Run(nameof(GiftBagBoardOffersBagThreeUntilBought_Body));

	static void GiftBagBoardOffersBagThreeUntilBought_Body()
	{
		MapTests.SignIn(5, 4, 2);
		Game.Tap("GiftBagBtn");
		UIGiftBag offer = Get<UIGiftBag>();
		Transform second = offer.GetChildComponent<Transform>("RewardItem2");
		Assert.Equal("1元", offer.GetChildComponent<UILabel>("OKText").text);
		Assert.Equal("Shuffle x1", second.FindChild<UISprite>("RewardIcon").spriteName + " " + second.FindChild<UILabel>("Num").text);
		// Billing is not yet paid, so the purchase fails with a message box, which the back key
		// closes.
		Game.Tap("OKBtn");
		Assert.Equal(Localization.Get("PurchaseFailed"), Get<UIMessageBox>().GetChildComponent<UILabel>("MessageLabel").text);
		Game.Back();

		// Paid billing closes the offer, gives 100 coins, marks bag slot 3 as bought and hides the
		// gift board.
		Device.BillingPaid = true;
		Game.Tap("OKBtn");
		Assert.False(offer.Visible);
		Assert.Equal(100, (int)LocalUser.Current.Coins);
		Assert.Equal(1, DB.GetIntArray("HasBuyGiftBags")[3]);
		Assert.False(Active("GiftBoard"));
	}

	[Fact]
	public void MusicAndSoundButtonsFlipTheirSavedSwitches() => Sandbox.Run(nameof(MusicAndSoundButtonsFlipTheirSavedSwitches_Body));

	static void MusicAndSoundButtonsFlipTheirSavedSwitches_Body()
	{
		LevelTests.EnterLevel();
		Game.Tap("MainBtn");
		Game.Tap("MusicBtn");
		// The default 1 is returned when the key is missing, so 0 shows the switch was written
		// off.
		Assert.Equal(0, DB.GetInt("UseMusic", 1));
		Assert.Equal("OptionMusic_Close", Hud.GetChildComponent<UISprite>("MusicBtn").spriteName);
		Assert.Contains("Audio.StopMusic 0", Device.Calls);
		Game.Tap("MusicBtn");
		Assert.Equal("OptionMusic", Hud.GetChildComponent<UISprite>("MusicBtn").spriteName);
		Assert.Equal("Audio.PlayMusic MapMusic", Device.Calls[Device.Calls.Count - 1]);
		Game.Tap("SoundBtn");
		Assert.Equal(0, DB.GetInt("UseSFX", 1));
		Assert.Equal("OptionSound_Close", Hud.GetChildComponent<UISprite>("SoundBtn").spriteName);
	}

	[Fact]
	public void FlownRewardsAndPraiseEndInTheirCallbacks() => Sandbox.Run(nameof(FlownRewardsAndPraiseEndInTheirCallbacks_Body));

	static void FlownRewardsAndPraiseEndInTheirCallbacks_Body()
	{
		// The trailing text is one more user entry for SignIn's list, whose id u2 is opened later
		// for the praise button.
		MapTests.SignIn(5, 4, 2, ",{\"UserId\":\"u2\",\"DisplayName\":\"Lily\",\"AvailabeStage\":3}");
		Transform from = Hud.GetHudTransform("RewardFrom");
		int ends = 0;

		Hud.PlayFlyItem(PurchasedItem.Hammer, from, 2, () => ends++);
		EngineHost.Run(5f);
		Assert.Equal(1, ends);
		Assert.False(Active("FlyBag"));
		Assert.True(Hud.GetChildComponent<UIButton>("MainBtn").isEnabled);
		Hud.PlayFlyEffect(HudFlyEffect.Gold, from, 4, () => ends++);
		Hud.PlayFlyRewards(CapsConfig.TranslateStrToRewards("Gold:100"), from, () => ends++, 0.6f);
		EngineHost.Run(5f);
		Assert.Equal(3, ends);
		Assert.Equal(100, (int)LocalUser.Current.Coins);
		// This effect's callback has not run 1.2 s after it was added but has by 1.7 s.
		FlyEffectManager.Singleton.AddFlyEffect(FlyEffectCase.UISingleSpriteOnUI, "ItemCoin", Vector2.zero, new Vector2(0, 100), 0.5f, 1f, () => ends++);
		EngineHost.Run(1.2f);
		Assert.Equal(3, ends);
		EngineHost.Run(0.5f);
		Assert.Equal(4, ends);

		UIWindowManager.Singleton.GetUIWindow<UIUserInfo>().ShowDetailsByUserId("u2");
		EngineHost.Run(1f);
		// During the praise reward the coin board is hidden; back brings it and MainBtn back with
		// no fly effect left.
		UIHost.Click("GoodJobBtn");
		EngineHost.Run(5f);
		Assert.False(Active("CoinBoard"));
		Game.Back();
		Assert.True(Active("CoinBoard") && Active("MainBtn"));
		Assert.Equal(0, FlyEffectManager.Singleton.GetFlyingEffectCount());
	}

	[Fact]
	public void OnlyTheLastFlownItemCallsTheEndCallback() => Sandbox.Run(nameof(OnlyTheLastFlownItemCallsTheEndCallback_Body));

	static void OnlyTheLastFlownItemCallsTheEndCallback_Body()
	{
		MapTests.SignIn(5, 4, 2);
		Transform from = Hud.GetHudTransform("RewardFrom");
		int ends = 0;
		// Factor3D 2 is expected to scale the star drop particles to a start size of 2.
		BaseApplication.BaseSingleton.Factor3D = 2f;

		Hud.PlayFlyItems(new List<PurchasedItem> { PurchasedItem.Hammer, PurchasedItem.Shuffle }, new List<Transform> { from, from }, new List<int> { 3, 2 }, () => ends++);
		EngineHost.Run(6f);
		Assert.Equal(1, ends);
		Hud.FlyItem(PurchasedItem.Shuffle, from, 3, () => ends++);
		// Checks every active object named StarDropEffect; others pass the assert.
		Assert.All(EngineHost.AllObjects, o => Assert.True(!o.activeSelf || !o.name.StartsWith("StarDropEffect") || o.GetComponent<ParticleSystem>().startSize == 2f));
		EngineHost.Run(6f);
		Assert.Equal(2, ends);
	}
}
