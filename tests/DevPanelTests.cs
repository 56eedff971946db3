/*
 * Drives the developer panel and the new-version prompt with simulated taps, typed text and key
 * presses, then checks saved values, the server's copy of the user, game state and visible
 * windows. Each xUnit entry point hands a static body to Sandbox.Run by method name. Panel bodies
 * reach the map with ToMap, open the panel through OpenPanel's menu path, and then use Enter to
 * type into a field and tap its OK button. Prompt bodies write server flags to the cloud file and
 * stamp a day before booting, so the prompt decision sees both.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using StandIn;
using UnityEngine;
using Xunit;
using static Game;

public class DevPanelTests
{
	static UIDevelopControl Panel => UIWindowManager.Singleton.GetUIWindow<UIDevelopControl>();
	static UINewVersion Prompt => UIWindowManager.Singleton.GetUIWindow<UINewVersion>();
	/// <summary>
	/// Day of the year (1 to 366), the unit in which LastShowNewVersionDay is stamped and compared
	/// by these asserts.
	/// </summary>
	static int Today => DateTime.Today.DayOfYear;

	/// <summary>
	/// A new player on the map in developer mode (the example's --dev).
	/// </summary>
	static void ToMap()
	{
		RewardTests.ToMap();
		GameEnviroment.Instance.OpenDevModeOnMobile = true;
	}

	static void OpenPanel()
	{
		// A MainBtn tap toggles the menu, as HudTests shows a second tap closing it, so tapping
		// only when it is not extended keeps an open menu from being shut before SettingBtn is
		// looked for.
		if (!HudManager.Instance.IsMainMuneShowingExtend)
			Game.Tap("MainBtn");
		Game.Tap("SettingBtn");
		Game.Tap("DevelopBtn");
		Assert.True(Panel.Visible);
	}

	static void Enter(string field, string text, string button)
	{
		// Type's result is asserted so that a field taking no text fails here instead of letting
		// the button act on an empty input.
		Assert.True(UIHost.Type(field, text));
		Game.Tap(button);
	}

	[Fact] public void SetProgressSavesStagesAndMovesMap() => Sandbox.Run(nameof(SetProgressSavesStagesAndMovesMap_Body));
	static void SetProgressSavesStagesAndMovesMap_Body()
	{
		ToMap();
		OpenPanel();
		// With the field empty, OKBtn4 keeps the panel open and leaves one available stage, so
		// empty input changes nothing.
		Game.Tap("OKBtn4");
		Assert.True(Panel.Visible);
		Assert.Equal(1, LocalUser.Current.StageAvailableCount);

		// Entering 15 finishes stages 1 to 14 and makes 15 the available stage, so the counts
		// differ by one.
		Enter("StageTxt1", "15", "OKBtn4");
		Assert.False(Panel.Visible);
		Assert.Equal(14, DB.GetInt("FinishedStageCount"));
		Assert.Equal(15, DB.GetInt("StageAvailableCount"));
		// Both arrays are read with default -1 and length 20; index 13 is stage 14, the last
		// finished one (99999 and 3 stars), and index 14 is stage 15, still at 0.
		int[] scores = DB.GetIntArray("StageScores", -1, 20), stars = DB.GetIntArray("StageStars", -1, 20);
		Assert.Equal(new[] { 99999, 3, 0, 0 }, new[] { scores[13], stars[13], scores[14], stars[14] });
		Assert.Equal(14, DB.GetInt("FtueFinishedMap"));
		Assert.Equal(14, DB.GetInt("FtueFinishedGame"));
		// The logged-in user object keeps no custom data while the server record holds
		// AvailabeStage 15, so progress lands on the server side.
		Assert.Empty(CloudLoginManager.Instance.CurrentUser.CustomData);
		Assert.Contains("\"AvailabeStage\":15", CloudServer.GetUser(CloudLoginManager.Instance.CurrentUser.UserId));
		Assert.Equal(1, MapController.Instance.CurrentMapIndex);
		Assert.Contains(EngineHost.AllObjects, o => o.activeInHierarchy && o.GetComponent<StageNumber3D>()?.StageNum == 15);
		Assert.Equal("", Panel.GetChildComponent<UIInput>("StageTxt1").value);
	}

	/// <summary>
	/// Entering 20 gives 19 finished and 20 available, and 21 gives the same, so these cases show
	/// progress capped at 20 stages.
	/// </summary>
	[Theory]
	[InlineData("20", 19, 20)]
	[InlineData("21", 20, 20)]
	public void SetProgressClampsToStageTotal(string input, int finished, int available) => Sandbox.Run(nameof(SetProgressClampsToStageTotal_Body), input, finished, available);
	static void SetProgressClampsToStageTotal_Body(string input, int finished, int available)
	{
		ToMap();
		OpenPanel();
		Enter("StageTxt1", input, "OKBtn4");
		Assert.Equal(finished, LocalUser.Current.FinishedStageCount);
		Assert.Equal(available, LocalUser.Current.StageAvailableCount);
		// finished - 1 is the zero-based slot of the last finished stage, e.g. 19 gives slot 18,
		// which must hold 3 stars.
		Assert.Equal(3, DB.GetIntArray("StageStars", 0, 20)[finished - 1]);
	}

	[Fact] public void JumpEntersStageAndZeroOnlyCloses() => Sandbox.Run(nameof(JumpEntersStageAndZeroOnlyCloses_Body));
	static void JumpEntersStageAndZeroOnlyCloses_Body()
	{
		ToMap();
		OpenPanel();
		// Zero only closes the panel: nothing loads and the map state stays current.
		Enter("StageTxt", "0", "OKBtn1");
		Assert.False(Panel.Visible || GlobalVars.IsLoading);
		Assert.Same(LoginState.Instance, BaseApplication.BaseSingleton.mCurGameState);

		OpenPanel();
		Enter("StageTxt", "3", "OKBtn1");
		Assert.IsType<GameStateDefaultImpl>(BaseApplication.BaseSingleton.mCurGameState);
		Assert.Equal(TAppFlow.GameMode_Normal, GlobalVars.CurAppFlow);
		Assert.Equal(3, GlobalVars.JumpStageNum);
		Assert.Equal(24, GameLogic.Singleton.PlayingStageData.StepLimit);
		Assert.True(UIWindowManager.Singleton.IsVisible<UIGameBottom>());

		// Returning to the map and running a second of frames resets JumpStageNum to 0, so the
		// next jump to 4 loads stage 4 from the map.
		GameState.Instance.BackToMap();
		EngineHost.Run(1f);
		Assert.Equal(0, GlobalVars.JumpStageNum);
		OpenPanel();
		Enter("StageTxt", "4", "OKBtn1");
		Assert.Equal(4, GameLogic.Singleton.PlayingStageData.StageNum);
	}

	[Fact] public void TestStageButtonEntersStage9999() => Sandbox.Run(nameof(TestStageButtonEntersStage9999_Body));
	static void TestStageButtonEntersStage9999_Body()
	{
		ToMap();
		OpenPanel();
		Game.Tap("OKBtn5");
		Assert.IsType<GameStateDefaultImpl>(BaseApplication.BaseSingleton.mCurGameState);
		Assert.Equal(9999, GameLogic.Singleton.PlayingStageData.StageNum);
		Assert.True(UIWindowManager.Singleton.IsVisible<UIGameBottom>());
	}

	[Fact] public void AddCoinsButtonAddsTypedCoins() => Sandbox.Run(nameof(AddCoinsButtonAddsTypedCoins_Body));
	static void AddCoinsButtonAddsTypedCoins_Body()
	{
		ToMap();
		OpenPanel();
		Enter("GoldTxt", "500", "OKBtn2");
		Assert.Equal(500, (int)LocalUser.Current.Coins);
		Assert.Equal("500", HudManager.Instance.GetChildComponent<UILabel>("CoinNum").text);
		// A second tap with no new input leaves the saved coins at 500 and the panel open.
		Game.Tap("OKBtn2");
		Assert.Equal(500, DB.GetInt("Coins"));
		Assert.True(Panel.Visible);
	}

	[Fact] public void AddPetPointsButtonAddsTypedPoints() => Sandbox.Run(nameof(AddPetPointsButtonAddsTypedPoints_Body));
	static void AddPetPointsButtonAddsTypedPoints_Body()
	{
		ToMap();
		OpenPanel();
		Enter("PetPointTxt", "40", "OKBtn3");
		Assert.Equal(40, DB.GetInt("PetPoint"));
		Assert.Equal("", Panel.GetChildComponent<UIInput>("PetPointTxt").value);
	}

	[Fact] public void TutorialToggleShowsStateAndCloseStartsMapTutorial() => Sandbox.Run(nameof(TutorialToggleShowsStateAndCloseStartsMapTutorial_Body));
	static void TutorialToggleShowsStateAndCloseStartsMapTutorial_Body()
	{
		ToMap();
		// NextBtn advances the new player's map tutorial before the panel is opened.
		Game.Tap("NextBtn");
		OpenPanel();
		Game.Tap("FtueOpen");
		Assert.False(GlobalVars.UseFTUE);
		Assert.Equal("Radio_Close", Panel.GetChildComponent<UISprite>("FtueOpen").spriteName);
		Enter("StageTxt1", "2", "OKBtn4");
		EngineHost.Run(2f);
		Assert.False(UIWindowManager.Singleton.IsVisible<UIFTUENew>());

		// The toggle sprite still reads Radio_Close after reopening, so it follows the saved
		// switch.
		OpenPanel();
		Assert.Equal("Radio_Close", Panel.GetChildComponent<UISprite>("FtueOpen").spriteName);
		Game.Tap("FtueOpen");
		Assert.Equal("Radio_Open", Panel.GetChildComponent<UISprite>("FtueOpen").spriteName);
		// Closing the panel with the back key after switching tutorials on starts the map tutorial
		// for stage 2 within three seconds.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Run(3f);
		Assert.False(Panel.Visible);
		Assert.Equal(Localization.Get("FtueMapStage2"), Text(UIWindowManager.Singleton.GetUIWindow<UIFTUENew>(), "DialogLabel"));
	}

	/// <summary>
	/// The cloud stand-in's server flags name version 1.3.0 (the game is 1.2.0).
	/// </summary>
	static void BootWithNewVersion(int force, int stampedDay = 0, int version = 10300)
	{
		// Notes are gzip-compressed and then Base64-encoded into the flag; the using block must
		// end before ToArray because GZipStream writes its last block on dispose, and ToArray
		// still works on the closed MemoryStream.
		MemoryStream zipped = new MemoryStream();
		using (GZipStream zip = new GZipStream(zipped, CompressionMode.Compress))
			zip.Write(Encoding.UTF8.GetBytes("新增关卡"));
		File.WriteAllText(CloudServer.FilePath, "{\"Flags\":{\"NewVersion\":" + version + ",\"ForceUpdate\":" + force
			+ ",\"NewVersionUrl\":\"http://localhost/new\",\"NewVersionContents\":\"" + Convert.ToBase64String(zipped.ToArray()) + "\"}}");
		// Zero leaves the key unset; a positive day acts as a prompt already shown that day.
		if (stampedDay > 0)
			DB.SetInt("LastShowNewVersionDay", stampedDay);
		Game.Boot();
	}

	[Fact] public void OptionalPromptShowsNotesCancelClosesOkOpensUrl() => Sandbox.Run(nameof(OptionalPromptShowsNotesCancelClosesOkOpensUrl_Body));
	static void OptionalPromptShowsNotesCancelClosesOkOpensUrl_Body()
	{
		BootWithNewVersion(0);
		Assert.True(Prompt.Visible && UIWindowManager.Singleton.IsVisible<UILogin>());
		Assert.Equal("新增关卡", Text(Prompt, "MessageLabel"));
		Assert.Equal(string.Format(Localization.Get("VersionCompare"), "1.2.0", "1.3.0"), Text(Prompt, "VersionLabel"));
		// Showing the optional prompt stamps today's day.
		Assert.Equal(Today, DB.GetInt("LastShowNewVersionDay"));
		Game.Tap("CancelBtn");
		Assert.False(Prompt.Visible);
		Assert.Null(EngineHost.OpenedURL);
		// Cancel closed the prompt, so it is popped again through the map state to test OK.
		LoginState.Instance.PopUpWindow(Prompt);
		Game.Tap("OKBtn");
		Assert.False(Prompt.Visible || EngineHost.QuitRequested);
		Assert.Equal("http://localhost/new", EngineHost.OpenedURL);
	}

	[Fact] public void ForcedPromptHasNoCancelIsNotStampedAndOkOrBackQuits() => Sandbox.Run(nameof(ForcedPromptHasNoCancelIsNotStampedAndOkOrBackQuits_Body));
	static void ForcedPromptHasNoCancelIsNotStampedAndOkOrBackQuits_Body()
	{
		BootWithNewVersion(1);
		Assert.Equal(Localization.Get("VersionTooLow"), Text(Prompt, "MessageLabel"));
		Assert.False(UIHost.Click("CancelBtn"));
		// The forced prompt writes no day stamp.
		Assert.False(DB.HasKey("LastShowNewVersionDay"));
		Game.Back();
		Assert.True(EngineHost.QuitRequested && Prompt.Visible);
		// Back already requested a quit; the flag is cleared so OK's own quit request can be seen.
		EngineHost.QuitRequested = false;
		Game.Tap("OKBtn");
		Assert.Equal("http://localhost/new", EngineHost.OpenedURL);
		Assert.True(EngineHost.QuitRequested);
	}

	/// <summary>
	/// With today already stamped: a newer optional version stays hidden, a newer forced one still
	/// shows, and a forced one equal to the game's version stays hidden.
	/// </summary>
	[Theory]
	[InlineData(10300, 0, false)]
	[InlineData(10300, 1, true)]
	[InlineData(10200, 1, false)]
	public void PromptOnlyForNewerVersionForcedOrNotShownToday(int version, int force, bool shown) => Sandbox.Run(nameof(PromptOnlyForNewerVersionForcedOrNotShownToday_Body), version, force, shown);
	static void PromptOnlyForNewerVersionForcedOrNotShownToday_Body(int version, int force, bool shown)
	{
		BootWithNewVersion(force, Today, version);
		Assert.Equal(shown, Prompt.Visible);
	}
}
