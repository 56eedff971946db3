/*
 * Checks saved data and platform behaviour of the booted game on the headless engine, with each
 * case in its own Sandbox.Run call. The cases cover coins outliving a restart without clear text,
 * stored key formats and culture, merged text tables, Chinese texts, device metadata, and the
 * social login, token and logout states. Timed cases advance game time with EngineHost.Run and
 * call Update by hand to step the login states.
 */
using System;
using System.Globalization;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

public class DataTests
{
	/// <summary>
	/// Login stores the callback instead of answering, so a test decides when login reports back by
	/// calling Answer, or lets it time out.
	/// </summary>
	class TestPlatform : SocialPlatform
	{
		public Action Answer;

		public override void Login(Action callback)
		{
			Answer = callback;
		}
	}

	static string MessageText() => UIWindowManager.Singleton.GetUIWindow<UIMessageBox>().GetChildComponent<UILabel>("MessageLabel").text;

	[Fact]
	public void CoinsSurviveRestartObscured()
	{
		// A Guid-named temp folder carries the data files from the first body to the second.
		string saved = Path.Combine(Path.GetTempPath(), "m3saved-" + Guid.NewGuid().ToString("N"));
		try
		{
			Sandbox.Run(nameof(ClaimCoins_Body), saved);
			Sandbox.Run(nameof(Restart_Body), saved);
		}
		finally
		{
			Directory.Delete(saved, true);
		}
	}

	static void ClaimCoins_Body(string saved)
	{
		Game.Boot();
		PaymentManager.GetInstance().AddCoins(100, false);
		Directory.CreateDirectory(saved);
		// Copies every file of the data folder, PlayerPrefs.txt included, so the second run starts
		// from this saved state.
		foreach (string file in Directory.GetFiles(EngineHost.DataPath))
			File.Copy(file, Path.Combine(saved, Path.GetFileName(file)));
	}

	static void Restart_Body(string saved)
	{
		Directory.CreateDirectory(EngineHost.DataPath);
		foreach (string file in Directory.GetFiles(saved))
			File.Copy(file, Path.Combine(EngineHost.DataPath, Path.GetFileName(file)));
		Game.Boot();
		Assert.Equal(100, (int)LocalUser.Current.Coins);
		string prefs = File.ReadAllText(Path.Combine(EngineHost.DataPath, "PlayerPrefs.txt"));
		// The leading newline lets the first line match too, so no line may begin with the key
		// Coins and a tab.
		Assert.DoesNotContain("\nCoins\t", "\n" + prefs);
		// No value may be the plain text 100 either, yet ObscuredPrefs must still read back 100.
		Assert.DoesNotContain("\t100\n", prefs);
		Assert.Equal(100, ObscuredPrefs.GetInt("Coins"));
	}

	[Fact]
	public void DBArraysAndKeyIndex() => Sandbox.Run(nameof(DBArraysAndKeyIndex_Body));

	static void DBArraysAndKeyIndex_Body()
	{
		Game.Boot();
		Assert.True(DB.SetIntArray("TestInts", 5, 6));
		// Raw strings are read through PlayerPrefs, so the stored layout, values joined by '|', is
		// pinned as well as the round trip.
		Assert.Equal("5|6", PlayerPrefs.GetString("TestInts"));
		// Four values with default 9 from two stored ones are expected as 5, 6, 0, 0: the default
		// fills only absent keys (9, 9, 9), and length 0 still gives one element.
		Assert.Equal(new[] { 5, 6, 0, 0 }, DB.GetIntArray("TestInts", 9, 4));
		Assert.Equal(new[] { 9, 9, 9 }, DB.GetIntArray("NoInts", 9, 3));
		Assert.Equal(new[] { 9 }, DB.GetIntArray("NoInts", 9, 0));
		Assert.False(DB.SetIntArray("EmptyInts"));
		Assert.False(DB.HasKey("EmptyInts"));
		DB.SetBoolArray("TestBools", true, false);
		Assert.Equal("True|False", PlayerPrefs.GetString("TestBools"));
		Assert.Equal(new[] { true, false }, DB.GetBoolArray("TestBools", true, 5));
		DB.SetStringArray("TestLines", "a", "b");
		Assert.Equal("a\nb", PlayerPrefs.GetString("TestLines"));
		DB.SetStringArray("TestCsv", ',', "x,y", "z");
		Assert.Equal(new[] { "x", "y", "z" }, DB.GetStringArray("TestCsv", ','));
		Assert.Equal(new[] { "d", "d" }, DB.GetStringArray("NoLines", "d", 2));
		Assert.Equal(Vector3.zero, DB.GetVector3("NoVector"));

		// _GameKeys is read as a comma list of key names; it must hold Coins, which this test
		// never writes, and drop a deleted key.
		string[] keys = DB.GetStringArray("_GameKeys", ',');
		Assert.Contains("Coins", keys);
		Assert.Contains("TestInts", keys);
		Assert.Contains("TestLines", keys);
		DB.DeleteKey("TestInts");
		Assert.DoesNotContain("TestInts", DB.GetStringArray("_GameKeys", ','));
		Assert.False(DB.HasKey("TestInts"));
	}

	[Fact]
	public void DBKindsMigrationAndCulture() => Sandbox.Run(nameof(DBKindsMigrationAndCulture_Body));

	static void DBKindsMigrationAndCulture_Body()
	{
		Game.Boot();
		DB.SetLong("TestTicks", 1234567890123L);
		Assert.Equal("1234567890123", PlayerPrefs.GetString("TestTicks"));
		Assert.Equal(1234567890123L, DB.GetLong("TestTicks"));
		Assert.Equal(0L, DB.GetLong("NoTicks"));
		Assert.Equal(7L, DB.GetLong("NoTicks", 7));
		Assert.Equal(3, DB.GetInt("NoInt", 3));
		Assert.Equal("d", DB.GetString("NoString", "d"));

		// The three keys start in plain PlayerPrefs form before InitEncryptionField names them,
		// and both readers must then return the old values.
		PlayerPrefs.SetString("TestNick", "Ann");
		PlayerPrefs.SetFloat("TestSpeed", 2.5f);
		PlayerPrefs.SetFloat("TestScale", 0.5f);
		DB.InitEncryptionField(new[] { "TestNick", "TestSpeed", "TestScale" });
		// Default 1 makes a lost value show as 1 instead of 0.5.
		Assert.Equal(0.5f, DB.GetFloat("TestScale", 1f));
		Assert.Equal(0.5f, ObscuredPrefs.GetFloat("TestScale"));
		Assert.Equal("Ann", DB.GetString("TestNick"));
		Assert.Equal(2.5f, DB.GetFloat("TestSpeed"));
		Assert.Equal("Ann", ObscuredPrefs.GetString("TestNick"));
		Assert.Equal(2.5f, ObscuredPrefs.GetFloat("TestSpeed"));
		DB.DeleteKey("TestNick");
		Assert.False(DB.HasKey("TestNick"));

		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			// German culture writes 1.5 as "1,5", so the stored "1.5" and exact round trips show
			// the current culture is ignored; the finally restores it.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			DB.SetFloat("TestRatio", 1.5f);
			DB.SetFloat("TestSpeed", 0.25f);
			DB.SetVector3("TestPos", new Vector3(1.5f, -2.25f, 3f));
			Assert.Equal("1.5", PlayerPrefs.GetString("TestRatio"));
			Assert.Equal(1.5f, DB.GetFloat("TestRatio"));
			Assert.Equal(0.25f, DB.GetFloat("TestSpeed", 1f));
			Assert.Equal(new Vector3(1.5f, -2.25f, 3f), DB.GetVector3("TestPos"));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void TextTableMergesFiles() => Sandbox.Run(nameof(TextTableMergesFiles_Body));

	static void TextTableMergesFiles_Body()
	{
		// Written as .txt under AppContext.BaseDirectory/Resources, the folder the Resources stub
		// loads text files from.
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", "DataTestsTable.txt");
		// Holds a comment line, a key=value line, and a row mixing two spaces and a tab, expected
		// as the cells row, a, b, c.
		File.WriteAllText(file, "// note\nGreeting=hi\nrow  a\tb c\n");
		try
		{
			TextTable table = new TextTable();
			table.AddTextMap("Localization");
			table.AddTextMap("DataTestsTable");
			Assert.Equal("确定", table.GetString("Confirm"));
			Assert.Equal("hi", table.GetString("Greeting"));
			Assert.Equal(new[] { "row", "a", "b", "c" }, table.GetList("DataTestsTable")[1]);
			Assert.Equal(new[] { "MapAreaEndStage", "10", "20" }, table.GetList("CapsConfig").Find(r => r[0] == "MapAreaEndStage"));
			table.Write("Greeting", "hello");
			Assert.Equal("hello", table.GetString("Greeting"));
			table.Clear();
			Assert.Equal("", table.GetString("Confirm"));
			// Assert.Throws needs exactly System.Exception, not a subclass, from a TextTable built
			// after Clear.
			Assert.Throws<Exception>(() => new TextTable());
		}
		finally
		{
			File.Delete(file);
		}
	}

	[Fact]
	public void StringHelperTexts() => Sandbox.Run(nameof(StringHelperTexts_Body));

	static void StringHelperTexts_Body()
	{
		Game.Boot();
		Assert.Equal("2天0小时0分钟", StringHelper.GetTimeCountDownString(TimeSpan.FromDays(2)));
		Assert.Equal("1天0小时30分钟", StringHelper.GetTimeCountDownString(new TimeSpan(1, 0, 30, 0)));
		Assert.Equal("1小时5分钟", StringHelper.GetTimeCountDownString(new TimeSpan(1, 5, 0)));
		// Under a minute is expected to show 1Min rather than 0, and a negative span an empty
		// string.
		Assert.Equal("1Min", StringHelper.GetTimeCountDownString(TimeSpan.FromSeconds(30)));
		Assert.Equal("", StringHelper.GetTimeCountDownString(TimeSpan.FromMinutes(-5)));
		Assert.Equal(new[] { "一百零五", "一百一十", "十五", "二十", "七", "" },
			Array.ConvertAll(new[] { 105, 110, 15, 20, 7, 1000 }, StringHelper.GetChineseNumber));
		// The empty part between || is skipped, so "1,2||3" fills 4 slots as 1, 2, 3, 0; a bad
		// number, too many parts or null give zeros.
		Assert.Equal(new[] { 1, 2, 3, 0 }, StringHelper.TransStringToIntArray("1,2||3", 4));
		Assert.Equal(new[] { 0, 0 }, StringHelper.TransStringToIntArray("1,x", 2));
		Assert.Equal(new[] { 0, 0 }, StringHelper.TransStringToIntArray("1,2,3", 2));
		Assert.Equal(new[] { 0, 0 }, StringHelper.TransStringToIntArray(null, 2));
		Assert.Equal("3,0,2", StringHelper.TransArrayIntToString(new[] { 3, 0, 2 }));
		Assert.Equal("0", StringHelper.TransArrayIntToString(new int[0]));

		long left;
		bool changed;
		DateTime start = new DateTime(2024, 1, 1);
		// 3661 s shows 01:01:01 with changed false; changed is expected true at 3660 s and at 7199
		// s after a 7200 s call.
		Assert.Equal("01:01:01", StringHelper.GetTimeCountDownString(start, start.AddSeconds(3661), out left, out changed));
		Assert.False(changed);
		Assert.Equal("01:01:00", StringHelper.GetTimeCountDownString(start, start.AddSeconds(3660), out left, out changed));
		Assert.True(changed);
		StringHelper.GetTimeCountDownString(start, start.AddSeconds(7200), out left, out changed);
		Assert.Equal("01:59:59", StringHelper.GetTimeCountDownString(start, start.AddSeconds(7199), out left, out changed));
		Assert.True(changed);
		Assert.Equal("00:00:00", StringHelper.GetTimeCountDownString(start, start.AddSeconds(-30), out left, out changed));
		Assert.Equal(0, left);
		// toMidnight is taken before the call, so left may fall up to two seconds below it: 3600
		// allows 3598 to 3600.
		long toMidnight = (long)(DateTime.Now.Date.AddDays(1) - DateTime.Now).TotalSeconds;
		string text = StringHelper.GetTimeCountDownString(out left, out changed);
		Assert.InRange(left, toMidnight - 2, toMidnight);
		Assert.Equal(TimeSpan.FromSeconds(left).ToString(@"hh\:mm\:ss"), text);
	}

	[Fact]
	public void EnvironmentReadsMetaData() => Sandbox.Run(nameof(EnvironmentReadsMetaData_Body));

	static void EnvironmentReadsMetaData_Body()
	{
		// Device values and the platform are set before Game.Boot; on Android the names come from
		// the StandIn device and goToMarket must reach it.
		StandIn.Device.SdkName = "ysdk";
		StandIn.Device.UseSms = true;
		StandIn.Device.Channel = "mi";
		Application.platform = RuntimePlatform.Android;
		Game.Boot();
		GameEnviroment env = GameEnviroment.Instance;
		Assert.Equal("ysdk", env.GetSDKName());
		Assert.True(env.CheckIsSDK("ysdk"));
		Assert.False(env.CheckIsSDK("YSDK"));
		Assert.True(env.IsSmsMode());
		Assert.Equal("mi", env.GetChannelName());
		Assert.Equal("ysdk", env.GetMetaStringAndroid("sdkName"));
		env.OpenMarket();
		Assert.Contains("goToMarket", StandIn.Device.Calls);

		StandIn.Device.SdkName = "";
		StandIn.Device.Channel = "";
		StandIn.Device.UseSms = false;
		// With the device values emptied, the ChannelName set on the environment is expected as
		// both SDK and channel name.
		env.ChannelName = "huawei";
		Assert.Equal("huawei", env.GetSDKName());
		Assert.Equal("huawei", env.GetChannelName());
		Assert.False(env.IsSmsMode());

		// Off Android the SDK name is expected empty while the channel stays; Calls is cleared
		// first, so OpenMarket must leave it empty.
		Application.platform = RuntimePlatform.WindowsPlayer;
		StandIn.Device.Calls.Clear();
		Assert.Equal("", env.GetSDKName());
		Assert.True(env.CheckIsSDK(""));
		Assert.Equal("huawei", env.GetChannelName());
		env.OpenMarket();
		Assert.Empty(StandIn.Device.Calls);
	}

	[Fact]
	public void SocialPlatformLoginStates() => Sandbox.Run(nameof(SocialPlatformLoginStates_Body));

	static void SocialPlatformLoginStates_Body()
	{
		Game.Boot();
		GlobalVars.GiveFacebookGold = 50;
		TestPlatform p = new TestPlatform { Me = new SocialMe { Id = "fb_ann", Name = "Ann" } };
		p.LoginToSocial();
		Assert.Equal(SocialLoginingState.LoginingToSocial, p.CurLoginState);
		EngineHost.Run(30f);
		p.LoginToSocial();
		// 29 s after the second LoginToSocial still shows LoginingToSocial, though 59 s have
		// passed since the first, so the wait counts from the latest call and ends between 29 and
		// 31 s.
		EngineHost.Run(29f);
		p.Update();
		Assert.Equal(SocialLoginingState.LoginingToSocial, p.CurLoginState);
		EngineHost.Run(2f);
		p.Update();
		Assert.Equal(SocialLoginingState.LoginingToSocialFailed, p.CurLoginState);

		p.LoginToSocial();
		// Answer runs the held callback: success at once, GettingSocialData after one Update, and
		// a social cloud user a second later.
		p.Answer();
		Assert.Equal(SocialLoginingState.LoginingToSocialSuc, p.CurLoginState);
		p.Update();
		Assert.Equal(SocialLoginingState.GettingSocialData, p.CurLoginState);
		EngineHost.Run(1f);
		Assert.True(p.IsLoginSuc());
		Assert.Equal(KiiUserType.SocialUser, CloudLoginManager.Instance.CurrentUser.UserType);
		Assert.Equal(50, (int)LocalUser.Current.Coins);
		// The 50 GiveFacebookGold coins are expected on the user, with the stored GiveFacebookGold
		// value back at 0.
		Assert.Equal(0, DB.GetInt("GiveFacebookGold"));
	}

	[Fact]
	public void SocialTokenTimesOut() => Sandbox.Run(nameof(SocialTokenTimesOut_Body));

	static void SocialTokenTimesOut_Body()
	{
		Game.Boot();
		new TestPlatform().SetToken("tok");
		// The expiry is stored as DateTime ticks in text, expected 45 days ahead; the bound 44.99
		// allows 0.01 day, about 14 minutes, of elapsed time.
		TimeSpan life = new DateTime(long.Parse(DB.GetString("SocialTokenTimeOutDate"))) - DateTime.Now;
		Assert.InRange(life.TotalDays, 44.99, 45);
		TestPlatform p = new TestPlatform();
		p.Init();
		Assert.False(p.IsTokenTimeOut());
		Assert.True(p.HasSocialToken());

		// An expiry 20 hours away still counts as a token but is expected to raise the
		// TokenHasTimeOut message within a second.
		DB.SetString("SocialTokenTimeOutDate", DateTime.Now.AddHours(20).Ticks.ToString());
		Assert.True(p.HasSocialToken());
		EngineHost.Run(1f);
		Assert.Equal(Localization.Get("TokenHasTimeOut"), MessageText());
		// MidBtn is expected to log out: LogOut, then UnLogin after an Update, with the token
		// cleared in memory and storage.
		UIHost.Click("MidBtn");
		EngineHost.Run(1f);
		Assert.Equal(SocialLoginingState.LogOut, p.CurLoginState);
		p.Update();
		Assert.Equal(SocialLoginingState.UnLogin, p.CurLoginState);
		Assert.Equal("", p.Token);
		Assert.Equal("", DB.GetString("SocialToken"));
		Assert.False(p.IsTokenTimeOut());
		Assert.Equal(KiiLoginState.UnLogin, CloudLoginManager.Instance.CurrLoginState);
	}

	[Fact]
	public void SocialLogoutByReason() => Sandbox.Run(nameof(SocialLogoutByReason_Body));

	static void SocialLogoutByReason_Body()
	{
		Game.Boot();
		TestPlatform p = new TestPlatform();
		p.Logout(SocialLogOutState.LogOutForSocialManager);
		Assert.Equal(SocialLoginingState.UnLogin, p.CurLoginState);
		Assert.Null(LoginState.Instance.GetPopUpWindow());

		// With NeedSaveUserInfo set, LogOutWithUpload reaches LogOut a second later, and the next
		// Update requests quit and removes CloudDeviceId.
		GlobalVars.NeedSaveUserInfo = 1;
		p.Logout(SocialLogOutState.LogOutWithUpload);
		Assert.Equal(SocialLoginingState.UnLogin, p.CurLoginState);
		EngineHost.Run(1f);
		Assert.Equal(SocialLoginingState.LogOut, p.CurLoginState);
		p.Update();
		Assert.True(EngineHost.QuitRequested);
		Assert.Equal(KiiLoginState.UnLogin, CloudLoginManager.Instance.CurrLoginState);
		Assert.False(DB.HasKey("CloudDeviceId"));

		// Reason None is expected to show the FbLogOutBadNetWrok message and leave the state at
		// UnLogin.
		p.Logout(SocialLogOutState.None);
		EngineHost.Run(1f);
		Assert.Equal(Localization.Get("FbLogOutBadNetWrok"), MessageText());
		Assert.Equal(SocialLoginingState.UnLogin, p.CurLoginState);
	}
}
