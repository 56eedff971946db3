/*
 * Drives reward flows end to end: daily sign-in, the VIP daily gift, pet unlock popups, hearts
 * from a video, and hard stage wins. ToMap writes the cloud file with a fixed server day and
 * users, boots as Android, signs in and reaches the map. Tests set DB keys before calling it so
 * the boot sees them. SetDay later rewrites only the day in that file to step into a new day, and
 * ProfileTests uses both through its static import. WinHardStage and NoHeartsTapStage1 are shared
 * setups that leave the game on a known screen. Most assertions pair a visible label with the
 * stored counter behind it.
 */
using System;
using System.IO;
using System.Linq;
using StandIn;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using Xunit;

public class RewardTests
{
	/// <summary>
	/// Seeds the cloud with the server day and users, signs in with QQ and goes on to the map,
	/// through the comic for a new player.
	/// </summary>
	internal static void ToMap(string users = "[]")
	{
		// Users defaults to an empty array, and SetDay later reads and rewrites this same file.
		File.WriteAllText(CloudServer.FilePath, "{\"Time\":\"2024-03-05T10:00:00\",\"Users\":" + users + "}");
		Application.platform = RuntimePlatform.Android;
		Device.SdkName = "ysdk";
		Game.Boot();
		Game.Tap("QQBtn", 3f);
		// The connect dialog and the comic are each dismissed only when visible. The final
		// assertion fails the test if anything else stands before the map.
		if (UIWindowManager.Singleton.IsVisible<UISocialLoginConnect>())
			Game.Tap("OKBtn", 2f);
		if (UIWindowManager.Singleton.IsVisible<UIComic>())
			Game.Tap("NextBtn", 2f);
		Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
	}

	/// <summary>
	/// The regex allows spaces after the colon and replaces the whole quoted time, always at 10:00.
	/// ToMap must have written the file first, or ReadAllText throws.
	/// </summary>
	internal static void SetDay(string day) => File.WriteAllText(CloudServer.FilePath, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(CloudServer.FilePath), "\"Time\": *\"[^\"]*\"", "\"Time\":\"" + day + "T10:00:00\""));

	/// <summary>
	/// Takes the first NoticeLabel whether active or not.
	/// </summary>
	static string Notice() => EngineHost.AllObjects.First(o => o.name == "NoticeLabel").GetComponent<UILabel>().text;

	/// <summary>
	/// The stored array is indexed by the item's enum value.
	/// </summary>
	static int Item(PurchasedItem item) => DB.GetIntArray("UserItems", 0, 10)[(int)item];

	[Fact] public void DailySignInClaimsToday() => Sandbox.Run(nameof(DailySignInClaimsToday_Body));
	static void DailySignInClaimsToday_Body()
	{
		ToMap();
		Game.Tap("DailyRewardBtn");
		UIDailyRewards daily = UIWindowManager.Singleton.GetUIWindow<UIDailyRewards>();
		Assert.True(daily.Visible);
		Transform day1 = daily.GetChildComponent<Transform>("Day1Board");
		// Day one is expected to offer 100 coins, with the sign-in text on the button.
		Assert.Equal("ItemCoin", UIToolkits.FindComponent<UISprite>(day1, "RewardIcon").spriteName);
		Assert.Equal("x100", UIToolkits.FindComponent<UILabel>(day1, "Num").text);
		Assert.Equal(Localization.Get("UIBtnSign"), daily.GetChildComponent<UILabel>("OKBtnTxt").text);
		UIHost.Click("OKBtn");
		// The coins land between 0.4 and 1.0 seconds after the click, so the first check still
		// sees 0 and the second sees 100.
		EngineHost.Run(0.4f);
		Assert.Equal(0, (int)LocalUser.Current.Coins);
		EngineHost.Run(0.6f);
		Assert.Equal(100, (int)LocalUser.Current.Coins);
		// The claim stores the seeded day as a year-month-day number in DailyGetRewardDay, while
		// DailyRewardedDay reads 0 here.
		Assert.Equal(0, DB.GetInt("DailyRewardedDay"));
		Assert.Equal(240305, DB.GetInt("DailyGetRewardDay"));
		Assert.True(UIToolkits.FindComponent<UISprite>(day1, "Checked").gameObject.activeSelf);
		Assert.Equal("明日继续", daily.GetChildComponent<UILabel>("OKBtnTxt").text);
		// The second OK only closes the window: coins stay at 100 and the VIP ad opens.
		Game.Tap("OKBtn");
		Assert.False(daily.Visible);
		Assert.Equal(100, (int)LocalUser.Current.Coins);
		Assert.True(UIWindowManager.Singleton.IsVisible<UIVIPAd>());
	}

	[Fact] public void VipRewardClaimedOnce() => Sandbox.Run(nameof(VipRewardClaimedOnce_Body));
	static void VipRewardClaimedOnce_Body()
	{
		// The expiry lies after the seeded day, so VIP gifts are offered until a later SetDay
		// passes it.
		DB.SetLong("VipExpireTime", new DateTime(2024, 4, 1).Ticks);
		ToMap();
		Game.Tap("VipBtn");
		UIVipRewards vip = UIWindowManager.Singleton.GetUIWindow<UIVipRewards>();
		Assert.True(vip.Visible);
		Assert.Equal("ItemGold", vip.GetChildComponent<UISprite>("ItemImg").spriteName);
		Assert.Equal("x100", vip.GetChildComponent<UILabel>("ItemNum").text);
		Assert.Equal("领取", vip.GetChildComponent<UILabel>("OKText").text);
		// The first claim gives 100 coins, sets VipRewardedDay to 1 and stores the day in
		// VipGetRewardDay.
		Game.Tap("OKBtn");
		Assert.False(vip.Visible);
		Assert.Equal(100, (int)LocalUser.Current.Coins);
		Assert.Equal(1, DB.GetInt("VipRewardedDay"));
		Assert.Equal(240305, DB.GetInt("VipGetRewardDay"));
		// Reopening on the same day shows the next-day text, and OK grants nothing, leaving
		// VipRewardedDay at 1.
		Game.Tap("VipBtn");
		Assert.Equal("明日继续", vip.GetChildComponent<UILabel>("OKText").text);
		Game.Tap("OKBtn");
		Assert.False(vip.Visible);
		Assert.Equal(1, DB.GetInt("VipRewardedDay"));
		// On the next day the gift is a hammer: claiming stores one Hammer and raises
		// VipRewardedDay to 2.
		SetDay("2024-03-06");
		Game.Tap("VipBtn");
		Assert.Equal("Hammer", vip.GetChildComponent<UISprite>("ItemImg").spriteName);
		Game.Tap("OKBtn");
		Assert.Equal(1, Item(PurchasedItem.Hammer));
		Assert.Equal(2, DB.GetInt("VipRewardedDay"));
		// Past the expiry, VipBtn opens UIVIPAd instead, and forcing the VIP window up shows the
		// non-VIP text.
		SetDay("2024-04-02");
		Game.Tap("VipBtn");
		Assert.True(UIWindowManager.Singleton.IsVisible<UIVIPAd>());
		Game.Tap("CloseBtn");
		LoginState.Instance.PopUpWindow(vip);
		Assert.Equal("您不是VIP", vip.GetChildComponent<UILabel>("OKText").text);
	}

	[Fact] public void UnlockPetPopsOnMap() => Sandbox.Run(nameof(UnlockPetPopsOnMap_Body));
	static void UnlockPetPopsOnMap_Body()
	{
		// With six stages available, the map opens with the first unlock popup, User1.
		DB.SetInt("StageAvailableCount", 6);
		ToMap();
		UIUnlockPet unlock = UIWindowManager.Singleton.GetUIWindow<UIUnlockPet>();
		Assert.True(unlock.Visible);
		Assert.Equal("User1", unlock.GetChildComponent<UISprite>("UnlockitemImg").spriteName);
		Assert.Equal("小兔店员", unlock.GetChildComponent<UILabel>("PetName").text);
		Assert.Equal(Localization.Get("PetType1"), unlock.GetChildComponent<UILabel>("PetType").text);
		Assert.Equal("爱心恢复时间缩短1分钟", unlock.GetChildComponent<UILabel>("MessageLabel").text);
		// TipBtn shows LockedTip, and tapping the tip hides it again.
		Game.Tap("TipBtn");
		Assert.True(unlock.GetChildComponent<Transform>("LockedTip").gameObject.activeSelf);
		Game.Tap("LockedTip");
		Assert.False(unlock.GetChildComponent<Transform>("LockedTip").gameObject.activeSelf);
		// OK on the first pet moves the mission to 2, leaves one achievement to claim and shows
		// the next unlock, User2.
		Game.Tap("OKBtn");
		Assert.Equal(2, MissionManager.Instance.GetCurMissionID());
		Assert.Equal(1, ArchivementManager.Instance.CanGetRewardAchivementCount);
		Assert.Equal("User2", unlock.GetChildComponent<UISprite>("UnlockitemImg").spriteName);
		Assert.True(unlock.Visible);
		Assert.Equal(0, ChallengeManager.HasOpenChallenge);
		// The second OK opens the challenge, shows UIChallengeStage and leaves MyPets as
		// "1,1,2,1".
		Game.Tap("OKBtn");
		Assert.Equal(1, ChallengeManager.HasOpenChallenge);
		Assert.True(UIWindowManager.Singleton.IsVisible<UIChallengeStage>());
		Assert.Equal("1,1,2,1", DB.GetString("MyPets"));
	}

	static void NoHeartsTapStage1()
	{
		// Both keys are set before ToMap. TouchObject must hit Stage1, and one second passes so
		// the next screen can open.
		DB.SetInt("HeartCount", 0);
		DB.SetLong("GetHeartTime", DateTime.UtcNow.Ticks);
		ToMap();
		Assert.True(EasyTouch.TouchObject("Stage1"));
		EngineHost.Run(1f);
	}

	[Fact] public void WatchVideoGivesHeart() => Sandbox.Run(nameof(WatchVideoGivesHeart_Body));
	static void WatchVideoGivesHeart_Body()
	{
		NoHeartsTapStage1();
		Assert.True(UIWindowManager.Singleton.IsVisible<UINoMoreHearts>());
		// The first two taps lead to Ads.PlayVideo with no heart yet. The third tap collects one
		// heart, stores WatchVideoTime and closes both windows.
		Game.Tap("WatchVideoBtn");
		Game.Tap("WatchVideoBtn");
		Assert.Contains("Ads.PlayVideo", Device.Calls);
		Assert.Equal(0, HeartManager.HeartCount);
		Game.Tap("WatchVideoBtn");
		Assert.Equal(1, HeartManager.HeartCount);
		Assert.True(DB.HasKey("WatchVideoTime"));
		Assert.False(UIWindowManager.Singleton.IsVisible<UIWatchVideo>());
		Assert.False(UIWindowManager.Singleton.IsVisible<UINoMoreHearts>());
	}

	/// <summary>
	/// Plays hard stage 5 from the map; a won level ends in PlayEndGameAnim(true).
	/// </summary>
	static UIDevilRewards WinHardStage()
	{
		// Five stages and MyPets "1,1" are set before ToMap. After PlayBtn the win is forced with
		// PlayEndGameAnim(true), and two seconds let UIDevilRewards come up.
		DB.SetInt("StageAvailableCount", 5);
		DB.SetString("MyPets", "1,1");
		ToMap();
		Assert.True(EasyTouch.TouchObject("Stage5"));
		EngineHost.Run(1f);
		Game.Tap("PlayBtn", 3f);
		GameLogic.Singleton.PlayEndGameAnim(true);
		EngineHost.Run(2f);
		return UIWindowManager.Singleton.GetUIWindow<UIDevilRewards>();
	}

	[Fact] public void HardStageWinGrantsRewards() => Sandbox.Run(nameof(HardStageWinGrantsRewards_Body));
	static void HardStageWinGrantsRewards_Body()
	{
		UIDevilRewards devil = WinHardStage();
		Assert.True(devil.Visible);
		// Reward0 is expected to show 300 and Reward1 to show 30.
		Assert.Equal("x300", UIToolkits.FindComponent<UILabel>(devil.GetChildComponent<Transform>("Reward0"), "Num").text);
		Assert.Equal("x30", UIToolkits.FindComponent<UILabel>(devil.GetChildComponent<Transform>("Reward1"), "Num").text);
		// Half a second after the tap coins are still 0 and a second click is refused. Another 1.5
		// seconds credit 300 coins and 30 PetPoint and reach UIRetry.
		Game.Tap("NextLevelBtn", 0.5f);
		Assert.Equal(0, (int)LocalUser.Current.Coins);
		Assert.False(UIHost.Click("NextLevelBtn"));
		EngineHost.Run(1.5f);
		Assert.Equal(300, (int)LocalUser.Current.Coins);
		Assert.Equal(30, DB.GetInt("PetPoint"));
		Assert.True(UIWindowManager.Singleton.IsVisible<UIRetry>());
	}

	[Fact] public void HardStageTotalsPerStage() => Sandbox.Run(nameof(HardStageTotalsPerStage_Body));
	static void HardStageTotalsPerStage_Body()
	{
		WinHardStage();
		// Each pass claims the current rewards, expects 35 more fly effects after a 0.01 second
		// tick, then forces another win.
		for (int win = 0; win < 2; win++)
		{
			int flying = FlyEffectManager.Singleton.GetFlyingEffectCount();
			UIHost.Click("NextLevelBtn");
			EngineHost.Tick(0.01f);
			Assert.Equal(flying + 20 + 15, FlyEffectManager.Singleton.GetFlyingEffectCount());
			EngineHost.Run(2f);
			GameLogic.Singleton.PlayEndGameAnim(true);
			EngineHost.Run(2f);
		}
		// Two claims of 300 give 600, and the win forced at the end of the second pass stays
		// unclaimed.
		Assert.Equal(600, (int)LocalUser.Current.Coins);
	}

	[Fact] public void DailyIndexWrapsAndClaimsOncePerDay() => Sandbox.Run(nameof(DailyIndexWrapsAndClaimsOncePerDay_Body));
	static void DailyIndexWrapsAndClaimsOncePerDay_Body()
	{
		// With seven days already claimed, Day1 shows checked and Day2 does not.
		DB.SetInt("DailyRewardedDay", 7);
		ToMap();
		UIDailyRewards daily = UIWindowManager.Singleton.GetUIWindow<UIDailyRewards>();
		Func<int, bool> isChecked = day => UIToolkits.FindComponent<UISprite>(daily.GetChildComponent<Transform>("Day" + day + "Board"), "Checked").gameObject.activeSelf;
		Game.Tap("DailyRewardBtn");
		Assert.True(isChecked(1));
		Assert.False(isChecked(2));
		// Offline, OK shows the NoticeNeedInternet notice and the count stays at 7.
		Application.internetReachability = NetworkReachability.NotReachable;
		Game.Tap("OKBtn");
		Assert.Equal(Localization.Get("NoticeNeedInternet"), Notice());
		Assert.Equal(7, LocalUser.Current.DailyRewardedDay);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// Back online, the claim gives 20 PetPoint, raises the count to 8 and checks Day2.
		Game.Tap("OKBtn");
		Assert.Equal(20, DB.GetInt("PetPoint"));
		Assert.Equal(8, LocalUser.Current.DailyRewardedDay);
		Assert.True(isChecked(2));
		Game.Tap("OKBtn");
		Assert.False(daily.Visible);
		Game.Tap("CloseBtn");
		// After the following window is closed, PetPoint is still 20, so nothing more was granted.
		Assert.Equal(20, DB.GetInt("PetPoint"));
		// On the next day Day3 starts unchecked. The click disables OK at once, and after three
		// seconds one hammer is stored, the window closes, UIVIPAd opens and the count is 9.
		SetDay("2024-03-06");
		Game.Tap("DailyRewardBtn");
		Assert.False(isChecked(3));
		UIHost.Click("OKBtn");
		Assert.False(daily.GetChildComponent<UIButton>("OKBtn").isEnabled);
		EngineHost.Run(3f);
		Assert.Equal(1, Item(PurchasedItem.Hammer));
		Assert.False(daily.Visible);
		Assert.True(UIWindowManager.Singleton.IsVisible<UIVIPAd>());
		Assert.Equal(9, LocalUser.Current.DailyRewardedDay);
	}

	[Fact] public void WatchFlagGatesCollect() => Sandbox.Run(nameof(WatchFlagGatesCollect_Body));
	static void WatchFlagGatesCollect_Body()
	{
		NoHeartsTapStage1();
		// Closing the video offer after one tap leaves no WatchVideoTime and keeps UINoMoreHearts
		// open.
		Game.Tap("WatchVideoBtn");
		Game.Tap("CloseBtn");
		Assert.False(UIWindowManager.Singleton.IsVisible<UIWatchVideo>());
		Assert.True(UIWindowManager.Singleton.IsVisible<UINoMoreHearts>());
		Assert.False(DB.HasKey("WatchVideoTime"));
		// In the second round the ad is reached with two taps and then closed, and the heart is
		// still granted as UINoMoreHearts closes.
		Game.Tap("WatchVideoBtn");
		Game.Tap("WatchVideoBtn");
		Game.Tap("CloseBtn");
		Assert.Equal(1, HeartManager.HeartCount);
		Assert.False(UIWindowManager.Singleton.IsVisible<UINoMoreHearts>());
	}
}
