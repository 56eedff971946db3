/*
 * Drives the game's social sign-in flow end to end with taps on named buttons and simulated engine
 * time. It then checks the windows shown, the login state, the device call log and the app flow.
 * Each public test passes the name of a static _Body method and its arguments to Sandbox.Run, and
 * nameof keeps that name in step with the method. Most bodies call Boot to set the platform, SDK
 * name and device account before Game.Boot, then advance time with Game.Tap or EngineHost.Run.
 * Shared helpers read the connect window's message and take a first-time player from a sign-in
 * button to the map.
 */
using Msdk;
using StandIn;
using UnityEngine;
using Xunit;
using static Game;

public class LoginTests
{
	/// <summary>
	/// The platform, SDK name and account are set before Game.Boot so the boot sees them. The fixed
	/// account "ann" is what the tests later expect back as "qq_ann" or "wx_ann", depending on the
	/// SDK.
	/// </summary>
	static void Boot(string sdk)
	{
		Application.platform = RuntimePlatform.Android;
		Device.SdkName = sdk;
		Device.Account = "ann";
		Game.Boot();
	}

	/// <summary>
	/// Fetches the connect window on each call, so the text reflects the current sign-in step or
	/// result, not a cached one.
	/// </summary>
	static string ConnectText()
	{
		return UIWindowManager.Singleton.GetUIWindow<UISocialLoginConnect>().GetChildComponent<UILabel>("IntroduceLabel").text;
	}

	/// <summary>
	/// Only fits a player with no cloud save: OK leads from the connect window to the comic, and
	/// Next leads from the comic to the map, which is checked before returning.
	/// </summary>
	static void SignInToMap(string button)
	{
		Game.Tap(button, 2);
		Game.Tap("OKBtn", 2);
		Game.Tap("NextBtn", 2);
		Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
	}

	/// <summary>
	/// Each row pairs an SDK name with its sign-in button, the cloud account built from the device
	/// account "ann", and the welcome text expected on the connect window.
	/// </summary>
	[Theory]
	[InlineData("ysdk", "QQBtn", "qq_ann", "QQ登录成功，欢迎你，ann")]
	[InlineData("wechat", "WechatBtn", "wx_ann", "微信登录成功，欢迎你，ann")]
	public void SignInNewPlayerSeesComicThenMap(string sdk, string button, string account, string text) => Sandbox.Run(nameof(SignInNewPlayerSeesComicThenMap_Body), sdk, button, account, text);

	static void SignInNewPlayerSeesComicThenMap_Body(string sdk, string button, string account, string text)
	{
		Boot(sdk);
		Game.Tap(button, 2);
		Assert.Equal(text, ConnectText());
		Assert.True(UIWindowManager.Singleton.GetUIWindow<UISocialLoginConnect>().GetChildComponent<SocialHeadTexture>("SocialHead").gameObject.activeSelf);
		Assert.Equal(account, CloudLoginManager.Instance.CurrentUser.Account);
		Game.Tap("OKBtn", 2);
		Assert.True(Shown<UIComic>());
		Assert.False(Shown<UILogin>());
		Game.Tap("NextBtn", 2);
		Assert.False(Shown<UIComic>());
		Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
	}

	[Fact]
	public void ReturningPlayerGoesToMapAndStaysAuthorized() => Sandbox.Run(nameof(ReturningPlayerGoesToMapAndStaysAuthorized_Body));

	static void ReturningPlayerGoesToMapAndStaysAuthorized_Body()
	{
		// Pre-saves a cloud user for the account QQ sign-in produces, with 5 stages available. The
		// OK tap then skips the comic and the stage count comes from that save.
		CloudServer.SaveUser("{\"UserId\":\"u9\",\"Account\":\"qq_ann\",\"AvailabeStage\":5,\"FinishedStageCount\":4}");
		Boot("ysdk");
		Game.Tap("QQBtn", 2);
		Game.Tap("OKBtn", 2);
		Assert.False(Shown<UIComic>());
		Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
		Assert.Equal(5, LocalUser.Current.StageAvailableCount);

		// The first LogOut plus one second returns to the login window. A second LogOut while
		// already logged out must leave IsLoading false.
		SocialLoginManager.Instance.LogOut();
		EngineHost.Run(1);
		Assert.True(Shown<UILogin>());
		SocialLoginManager.Instance.LogOut();
		Assert.False(GlobalVars.IsLoading);
		// Device.Calls holds exactly one "Login 1" across both sign-ins. So the second QQ tap
		// reaches Success and the map without a new SDK login and without showing the connect
		// window.
		Game.Tap("QQBtn", 2);
		Assert.Equal(SocialLoginState.Success, SocialLoginManager.Instance.CurrentLoginState);
		Assert.Single(Device.Calls, "Login 1");
		Assert.False(Shown<UISocialLoginConnect>());
		Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void CloudStepWaitsForCloudElseTimesOut(bool networkBack) => Sandbox.Run(nameof(CloudStepWaitsForCloudElseTimesOut_Body), networkBack);

	static void CloudStepWaitsForCloudElseTimesOut_Body(bool networkBack)
	{
		// With no reachability, the QQ sign-in stops at LoginingToKii, the cloud step, and the
		// connect window shows the reading message.
		Application.internetReachability = NetworkReachability.NotReachable;
		Boot("ysdk");
		Game.Tap("QQBtn", 2);
		Assert.Equal(SocialLoginState.LoginingToKii, SocialLoginManager.Instance.CurrentLoginState);
		Assert.Equal("正在读取QQ账号数据…", ConnectText());
		// With the network back, RetryAutoLogin plus two seconds finishes the sign-in. Otherwise
		// 40 seconds end in the failure text, the UnLogin state, HasLogined false and a LogOut
		// call on the device.
		if (networkBack)
		{
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			CloudLoginManager.Instance.RetryAutoLogin();
			EngineHost.Run(2);
			Assert.Equal(SocialLoginState.Success, SocialLoginManager.Instance.CurrentLoginState);
			Assert.Equal("qq_ann", CloudLoginManager.Instance.CurrentUser.Account);
			return;
		}
		EngineHost.Run(40);
		Assert.Equal("QQ登录失败", ConnectText());
		Assert.Equal(SocialLoginState.UnLogin, SocialLoginManager.Instance.CurrentLoginState);
		Assert.False(SocialLoginManager.Instance.HasLogined());
		Assert.Contains("LogOut", Device.Calls);
	}

	[Fact]
	public void PauseDuringRegistrationKeepsTimeoutOff() => Sandbox.Run(nameof(PauseDuringRegistrationKeepsTimeoutOff_Body));

	static void PauseDuringRegistrationKeepsTimeoutOff_Body()
	{
		// 45 idle seconds precede the tap, longer than the 40-second limit in the desktop test. A
		// pause and resume 0.05 seconds into registration must still leave the state at
		// LoginingToKii, and one more second reaches Success.
		Boot("ysdk");
		EngineHost.Run(45);
		Game.Tap("QQBtn", 0.05f);
		SocialLoginManager.Instance.OnPause();
		EngineHost.Run(0.05f);
		SocialLoginManager.Instance.OnResume();
		EngineHost.Run(0.05f);
		Assert.Equal(SocialLoginState.LoginingToKii, SocialLoginManager.Instance.CurrentLoginState);
		EngineHost.Run(1);
		Assert.Equal(SocialLoginState.Success, SocialLoginManager.Instance.CurrentLoginState);
	}

	[Fact]
	public void DesktopLoginFailsAfterFortySeconds() => Sandbox.Run(nameof(DesktopLoginFailsAfterFortySeconds_Body));

	static void DesktopLoginFailsAfterFortySeconds_Body()
	{
		// Skips the Boot helper, so no Android platform or SDK name is set for this run.
		Game.Boot();
		Game.Tap("QQBtn");
		Assert.Equal("正在连接QQ…", ConnectText());
		// 38 seconds still leave LoginingToSDK, and 2 more, 40 in all, give the failure text. OK
		// then closes the connect window back to the login window.
		EngineHost.Run(38);
		Assert.Equal(SocialLoginState.LoginingToSDK, SocialLoginManager.Instance.CurrentLoginState);
		EngineHost.Run(2);
		Assert.Equal("QQ登录失败", ConnectText());
		Game.Tap("OKBtn");
		Assert.False(Shown<UISocialLoginConnect>());
		Assert.True(Shown<UILogin>());
	}

	[Fact]
	public void SignOutUploadsThenShowsLogin() => Sandbox.Run(nameof(SignOutUploadsThenShowsLogin_Body));

	static void SignOutUploadsThenShowsLogin_Body()
	{
		Boot("ysdk");
		SignInToMap("QQBtn");
		// A changed stage count of 3 is what the final check expects to find in the uploaded cloud
		// file.
		LocalUser.Current.StageAvailableCount = 3;
		Game.Tap("MainBtn");
		Game.Tap("SettingBtn");
		Game.Tap("LogoutBtn");
		UISocialLogout logout = UIWindowManager.Singleton.GetUIWindow<UISocialLogout>();
		// Replacing the cloud save file with a directory at the same path makes the upload fail,
		// so the logout window stays open with the retry text and its OK button. Deleting the
		// directory lets the second OK write the file and reach the login screen.
		System.IO.File.Delete(CloudServer.FilePath);
		System.IO.Directory.CreateDirectory(CloudServer.FilePath);
		Game.Tap("OKBtn");
		Assert.Equal("上传失败，请重试", logout.GetChildComponent<UILabel>("MessageLabel").text);
		Assert.True(logout.GetChildComponent<UIButton>("OKBtn").gameObject.activeSelf);
		Assert.True(Shown<UISocialLogout>());

		System.IO.Directory.Delete(CloudServer.FilePath);
		Game.Tap("OKBtn", 2);
		Assert.True(Shown<UILogin>());
		Assert.False(Shown<UISocialLogout>());
		Assert.False(Shown<UIFTUENew>());
		Assert.Equal(TAppFlow.LoginScreen, GlobalVars.CurAppFlow);
		Assert.Contains("\"AvailabeStage\": 3", System.IO.File.ReadAllText(CloudServer.FilePath));
	}

	[Fact]
	public void BackKeyAsksSdkToExit() => Sandbox.Run(nameof(BackKeyAsksSdkToExit_Body));

	static void BackKeyAsksSdkToExit_Body()
	{
		// The first Escape opens the quit confirm and the second closes it without quitting. A
		// third, followed by OK, requests the quit. Each press gets one second of run time.
		Boot("ysdk");
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Run(1);
		Assert.True(Shown<UIQuitConfirm>());
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Run(1);
		Assert.False(Shown<UIQuitConfirm>());
		Assert.False(EngineHost.QuitRequested);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Run(1);
		Game.Tap("OKBtn");
		Assert.True(EngineHost.QuitRequested);
	}

	/// <summary>
	/// Each row gives a callback code, the SDK name and whether the code quits at once. A code that
	/// does not quit shows the quit confirm instead, as the "cucc" row does for "10009".
	/// </summary>
	[Theory]
	[InlineData("10007", "ysdk", true)]
	[InlineData("10009", "ysdk", true)]
	[InlineData("10009", "cucc", false)]
	public void QuitCodes(string code, string sdk, bool quits) => Sandbox.Run(nameof(QuitCodes_Body), code, sdk, quits);

	static void QuitCodes_Body(string code, string sdk, bool quits)
	{
		Boot(sdk);
		TalvaTraBinding.Instance.PaymentResultCallback(code);
		EngineHost.Run(1);
		Assert.Equal(quits, EngineHost.QuitRequested);
		Assert.Equal(!quits, Shown<UIQuitConfirm>());
	}

	[Fact]
	public void SdkLogoutCodeFromSettingShowsLogin() => Sandbox.Run(nameof(SdkLogoutCodeFromSettingShowsLogin_Body));

	static void SdkLogoutCodeFromSettingShowsLogin_Body()
	{
		Boot("ysdk");
		SignInToMap("QQBtn");
		Game.Tap("MainBtn");
		Game.Tap("SettingBtn");
		// The code arrives while the setting window is open. It must close that window, return to
		// the login screen and clear AdapterLoginResult.
		TalvaTraBinding.Instance.PaymentResultCallback("10003");
		EngineHost.Run(1);
		Assert.False(Shown<UISetting>());
		Assert.True(Shown<UILogin>());
		Assert.Equal(TAppFlow.LoginScreen, GlobalVars.CurAppFlow);
		Assert.False(SocialLoginManager.Instance.AdapterLoginResult);
	}

	[Fact]
	public void WeChatWakeUpWithOtherAccountSwitches() => Sandbox.Run(nameof(WeChatWakeUpWithOtherAccountSwitches_Body));

	static void WeChatWakeUpWithOtherAccountSwitches_Body()
	{
		Boot("wechat");
		SignInToMap("WechatBtn");
		// The 150 coins belong to the first account. After the wake-up as "bob" and the message
		// box's left button, the new account starts at stage 1 with 0 coins. The 20 coins added
		// next are saved under "wx_bob", and OK leads to the comic for this new player.
		PaymentManager.GetInstance().AddCoins(150, false);
		WGPlatform.Instance.WakeUp(ePlatform.ePlatform_Weixin, "bob");
		EngineHost.Run(1);
		Assert.True(Shown<UIMessageBox>());
		Game.Tap("LeftBtn", 3);
		Assert.Equal("微信登录成功，欢迎你，bob", ConnectText());
		Assert.Equal("wx_bob", CloudLoginManager.Instance.CurrentUser.Account);
		Assert.Equal(1, LocalUser.Current.StageAvailableCount);
		Assert.Equal(0, (int)LocalUser.Current.Coins);
		PaymentManager.GetInstance().AddCoins(20, false);
		Game.Tap("OKBtn", 2);
		Assert.Equal(20, (int)LocalUser.Current.Coins);
		Assert.Contains("\"Gold\":20", CloudServer.FindAccount("wx_bob"));
		Assert.True(Shown<UIComic>());
	}

	[Fact]
	public void RunningLoginDropsNewCallbacks() => Sandbox.Run(nameof(RunningLoginDropsNewCallbacks_Body));

	static void RunningLoginDropsNewCallbacks_Body()
	{
		Boot("ysdk");
		// A second Login while the first is still running is dropped. The first callback runs
		// once, the second never runs, and only one call starting with "Login" reaches the device.
		int first = 0, second = 0;
		SocialLoginManager.Instance.Login(() => first++, null, (int)SocialOperator.QQ);
		SocialLoginManager.Instance.Login(() => second++, null, (int)SocialOperator.WeChat);
		EngineHost.Run(2);
		Assert.Equal(SocialLoginState.Success, SocialLoginManager.Instance.CurrentLoginState);
		Assert.Equal(1, first);
		Assert.Equal(0, second);
		Assert.Single(Device.Calls, c => c.StartsWith("Login"));
	}

	[Fact]
	public void BackOnComicGoesToMap() => Sandbox.Run(nameof(BackOnComicGoesToMap_Body));

	static void BackOnComicGoesToMap_Body()
	{
		Boot("ysdk");
		Game.Tap("QQBtn", 2);
		Game.Tap("OKBtn", 2);
		// Escape on the comic after a first sign-in leaves it for the map, as the Next button
		// does.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Run(1);
		Assert.False(Shown<UIComic>());
		Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
	}
}
