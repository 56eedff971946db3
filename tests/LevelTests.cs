/*
 * Checks entering, pausing and leaving a level: the frame-by-frame start, which pop-up windows
 * pause the game, blur the camera and change HUD boards, quitting and retrying, quitting a
 * challenge, and the back key's order of priorities. Bodies run through Sandbox.Run by name;
 * EnterLevel, shared with HudTests, gets a new player into stage 1 through the map tutorial.
 * MapShown and Hud read live objects, so each assert sees the scene as it stands after the frames
 * run so far.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class LevelTests
{
	static GameState State => GameState.Instance;
	static T Window<T>() where T : UIWindow, new() => UIWindowManager.Singleton.GetUIWindow<T>();
	static bool MapShown() => EngineHost.AllObjects.Any(o => o.name == "Stage1" && o.activeInHierarchy);
	/// <summary>
	/// Joins the names of the active boards in fixed order, e.g. "CoinBoard,MainBtn", or "" when
	/// none; activeSelf ignores parents.
	/// </summary>
	static string Hud() => string.Join(",", Array.FindAll(new[] { "CoinBoard", "HeartBoard", "MainBtn" }, n => HudManager.Instance.GetHudTransform(n).gameObject.activeSelf));

	/// <summary>
	/// A new player plays stage 1 from the stage info that the map tutorial opens.
	/// </summary>
	internal static void EnterLevel()
	{
		RewardTests.ToMap();
		Game.Tap("NextBtn");
		Game.Tap("PlayBtn");
		Assert.IsType<GameStateDefaultImpl>(BaseApplication.BaseSingleton.mCurGameState);
	}

	[Fact] public void PlayEntersLevelAndStartsOnThirdFrame() => Sandbox.Run(nameof(PlayEntersLevelAndStartsOnThirdFrame_Body));
	static void PlayEntersLevelAndStartsOnThirdFrame_Body()
	{
		RewardTests.ToMap();
		Game.Tap("NextBtn");
		Assert.True(UIHost.Click("PlayBtn"));
		Assert.True(GlobalVars.IsLoading);
		Assert.Equal(TAppFlow.GameMode_Normal, GlobalVars.CurAppFlow);
		// The state must switch to the level within three 1/30 s ticks.
		for (int i = 0; !(BaseApplication.BaseSingleton.mCurGameState is GameState); i++)
		{
			Assert.True(i < 3);
			EngineHost.Tick(1f / 30);
		}
		Assert.True(State.GameArea.activeSelf);
		Assert.False(MapShown());
		Assert.True(Shown<UIGameBackground>());
		Assert.False(CameraEffectManager.Singleton.Blured);
		Assert.Equal(20, GameLogic.Singleton.PlayingStageData.StepLimit);
		Assert.True(FtueManager.Instance.HasFtue());
		// The bottom bar appears and loading ends only on the third frame after the switch.
		for (int frame = 1; frame < 3; frame++)
		{
			Assert.False(Shown<UIGameBottom>());
			Assert.True(GlobalVars.IsLoading);
			EngineHost.Tick(1f / 30);
		}
		Assert.True(Shown<UIGameBottom>());
		Assert.False(GlobalVars.IsLoading);
		Assert.Equal("MainBtn", Hud());
		Assert.Equal("MainBtn_Game", HudManager.Instance.GetHudTransform("MainBtn").GetComponent<UISprite>().spriteName);
	}

	[Fact] public void PopUpsInLevelShowTutorialStoreAndSubWindows() => Sandbox.Run(nameof(PopUpsInLevelShowTutorialStoreAndSubWindows_Body));
	static void PopUpsInLevelShowTutorialStoreAndSubWindows_Body()
	{
		EnterLevel();
		// For a new player the retry window brings the retry tutorial, without its mask window.
		State.PopUpRetryUI(true);
		Assert.True(Window<UIRetry>().GetChildComponent<Transform>("ReduceHeart").gameObject.activeSelf);
		Assert.True(Shown<UIFTUENew>());
		Assert.Equal(Localization.Get("FtueGameRetry"), Text(Window<UIFTUENew>(), "DialogLabel"));
		Assert.False(UIWindowManager.Singleton.IsVisible("UIFTUEMask"));
		// Get-item stacks over retry and becomes the current pop-up.
		State.PopUpGetItemUI();
		Assert.True(Shown<UIGetItem>() && Shown<UIRetry>());
		Assert.Same(Window<UIGetItem>(), State.GetPopUpWindow());
		State.PopNoMoreHeart();
		Assert.True(Shown<UINoMoreHearts>() && Shown<UIRetry>());

		// With HideStore set, the store request shows a message box in place of the store.
		GameEnviroment.Instance.HideStore = 1;
		State.PopUpStoreUI();
		Assert.False(Shown<UIStore>());
		Assert.Equal(Localization.Get("StoreHided"), Text(Window<UIMessageBox>(), "MessageLabel"));
		GameEnviroment.Instance.HideStore = 0;
		State.PopUpStoreUI();
		Assert.Same(Window<UIStore>(), State.GetPopUpWindow());
		Assert.True(Shown<UIRetry>());
	}

	[Fact] public void PopUpSetsHudItemsAndCloseResumesExceptRetryAndStageInfo() => Sandbox.Run(nameof(PopUpSetsHudItemsAndCloseResumesExceptRetryAndStageInfo_Body));
	static void PopUpSetsHudItemsAndCloseResumesExceptRetryAndStageInfo_Body()
	{
		EnterLevel();
		// Each case gives the opener, its window, the HUD boards expected while it shows, whether
		// the camera blurs and whether the game stays paused after closing; only the normal game
		// end has no blur.
		var cases = new (Action open, Func<UIWindow> window, string hud, bool blur, bool pausedAfter)[]
		{
			(() => State.PopUpGameEndUI(), Window<UIGameEnd>, "CoinBoard", false, false),
			(() => State.PopUpStoreUI(UIStore.StoreTab.COIN, false), Window<UIStore>, "CoinBoard", true, false),
			(() => State.PopUpWindow(Window<UINoMoreHearts>()), Window<UINoMoreHearts>, "HeartBoard", true, false),
			(() => State.PopUpRetryUI(false), Window<UIRetry>, "HeartBoard", true, true),
			(() => State.PopUpWindow(Window<UINewItem>()), Window<UINewItem>, "CoinBoard,MainBtn", true, false),
			(() => State.PopUpStageInfo(), Window<UIStageInfo>, "", true, true),
			(() => State.PopUpGameEndSpecialUI(), Window<UIGameEndSpecial>, "", true, false),
			(() => State.PopUpChallengeStageUI(), Window<UIChallengeStage>, "", true, false),
			(() => { GlobalVars.CurAppFlow = TAppFlow.GameMode_Challenge; State.PopUpGameEndUI(); }, Window<UIChallengeGameEnd>, "CoinBoard", true, false),
		};
		foreach (var c in cases)
		{
			c.open();
			Assert.True(c.window().Visible);
			Assert.True(GameLogic.Singleton.IsPaused);
			Assert.Equal(c.blur, CameraEffectManager.Singleton.Blured);
			Assert.Equal(c.hud, Hud());
			// Retry and stage info are hidden as the PlayBtn that leads on does (closed, they go to the map).
			State.ClosePopUpWindow(!c.pausedAfter, false);
			Assert.False(c.window().Visible);
			Assert.Equal(c.pausedAfter, GameLogic.Singleton.IsPaused);
			// A closed pop-up that resumes leaves only MainBtn; retry and stage info keep their
			// HUD.
			Assert.Equal(c.pausedAfter ? c.hud : "MainBtn", Hud());
		}
	}

	[Fact] public void QuitLevelThenRetryOrBackToMap() => Sandbox.Run(nameof(QuitLevelThenRetryOrBackToMap_Body));
	static void QuitLevelThenRetryOrBackToMap_Body()
	{
		EnterLevel();
		Game.Tap("MainBtn");
		Assert.True(GameLogic.Singleton.IsPaused);
		Game.Tap("Out1Btn");
		Assert.True(Shown<UIQuitGame>());
		Game.Tap("CloseBtn");
		Assert.False(Shown<UIQuitGame>() || GameLogic.Singleton.IsPaused);

		// Back opens the quit window; QuitBtn fails the level as QuitBySelf, spends a heart (5 to
		// 4) and shows the failed target for about two seconds before the retry window.
		Game.Back();
		Assert.True(UIHost.Click("QuitBtn"));
		Assert.False(Shown<UIQuitGame>() || Shown<UIGameBottom>());
		Assert.Equal(TGameFailReason.QuitBySelf, GameLogic.Singleton.GetFailReason());
		Assert.Equal(Localization.Get("StageTargetGameFailed"), Text(Window<UIStageTarget>(), "TargetLabel"));
		Assert.Equal(4, HeartManager.HeartCount);
		EngineHost.Run(2f);
		Assert.False(Shown<UIStageTarget>());
		Assert.True(Shown<UIRetry>());

		// NextBtn passes the retry tutorial, RetryBtn opens stage info and PlayBtn restarts,
		// clearing the fail reason.
		Game.Tap("NextBtn");
		Game.Tap("RetryBtn");
		Game.Tap("PlayBtn");
		Assert.True(Shown<UIGameBottom>());
		Assert.Equal(TGameFailReason.None, GameLogic.Singleton.GetFailReason());

		Game.Back();
		// Two seconds let the failed target give way to retry, whose BackBtn returns to the map.
		Game.Tap("QuitBtn", 2f);
		Game.Tap("BackBtn");
		Assert.Same(LoginState.Instance, BaseApplication.BaseSingleton.mCurGameState);
		Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
		Assert.False(State.GameArea.activeSelf);
		Assert.True(MapShown());
		Assert.Contains("CoinBoard", Hud());
	}

	[Fact] public void QuitChallengeAsksThenSubmitsAndReturnsToMap() => Sandbox.Run(nameof(QuitChallengeAsksThenSubmitsAndReturnsToMap_Body));
	static void QuitChallengeAsksThenSubmitsAndReturnsToMap_Body()
	{
		EnterLevel();
		// Switching the flow mid-level makes back ask with a message box.
		GlobalVars.CurAppFlow = TAppFlow.GameMode_Challenge;
		UIMessageBox box = Window<UIMessageBox>();
		Game.Back();
		Assert.Equal(Localization.Get("UIChallengeQuitAlert"), Text(box, "MessageLabel"));
		Game.Back();
		Assert.False(box.Visible);
		Game.Back();
		// LeftBtn declines: the level stays and no rank is saved, whereas RightBtn saves a rank
		// and loads the map.
		Game.Tap("LeftBtn");
		Assert.False(box.Visible);
		Assert.IsType<GameStateDefaultImpl>(BaseApplication.BaseSingleton.mCurGameState);
		Assert.False(DB.HasKey("ChallengeRank"));

		Game.Back();
		Assert.True(UIHost.Click("RightBtn"));
		Assert.True(DB.HasKey("ChallengeRank"));
		Assert.True(GlobalVars.IsLoading);
		EngineHost.Run(1f);
		Assert.False(GlobalVars.IsLoading);
		Assert.Same(LoginState.Instance, BaseApplication.BaseSingleton.mCurGameState);
		Assert.Equal(TAppFlow.Map, GlobalVars.CurAppFlow);
	}

	[Fact] public void BackKeyInLevelFollowsItsOrder() => Sandbox.Run(nameof(BackKeyInLevelFollowsItsOrder_Body));
	static void BackKeyInLevelFollowsItsOrder_Body()
	{
		EnterLevel();
		// While loading, the back key does nothing.
		GlobalVars.IsLoading = true;
		Game.Back();
		Assert.False(Shown<UIQuitGame>());
		GlobalVars.IsLoading = false;

		UIGameBottom bottom = Window<UIGameBottom>();
		bottom.IsItemShown = true;
		GlobalVars.UsingItem = PurchasedItem.Hammer;
		// Back first hides the item bar and clears the item in use, then closes a message box,
		// then opens the quit window, then closes it.
		Game.Back();
		Assert.False(bottom.IsItemShown || Shown<UIQuitGame>());
		Assert.Equal(PurchasedItem.None, GlobalVars.UsingItem);

		UIMessageBox.Show("box");
		Game.Back();
		Assert.False(Shown<UIMessageBox>() || Shown<UIQuitGame>());
		Game.Back();
		Assert.True(Shown<UIQuitGame>());
		Game.Back();
		Assert.False(Shown<UIQuitGame>() || GameLogic.Singleton.IsPaused);

		State.PopUpRetryUI(false);
		// With retry showing, back brings up the tutorial rather than leaving.
		Game.Back();
		Assert.True(Shown<UIFTUENew>() && Shown<UIRetry>());
		Game.Tap("NextBtn");
		State.PopUpGetItemUI();
		Game.Back();
		Assert.False(Shown<UIGetItem>());
		Assert.True(Shown<UIRetry>());
		State.PopUpChallengeStageUI();
		Game.Back();
		// Back on the challenge stage window closes it along with retry.
		Assert.False(Shown<UIChallengeStage>() || Shown<UIRetry>());

		// The retry window, and the stage info that its RetryBtn opens, lead back to the map.
		Action backLeadsToMap = () =>
		{
			Game.Back();
			Assert.Same(LoginState.Instance, BaseApplication.BaseSingleton.mCurGameState);
			Assert.True(MapShown());
			Assert.Equal("MainBtn_Map", HudManager.Instance.GetHudTransform("MainBtn").GetComponent<UISprite>().spriteName);
		};
		State.PopUpRetryUI(false);
		Game.Tap("NextBtn");
		backLeadsToMap();
		// The map state opens stage info, PlayBtn enters the level, and retry's RetryBtn reopens
		// stage info.
		LoginState.Instance.PopUpStageInfo();
		Game.Tap("PlayBtn");
		State.PopUpRetryUI(false);
		Game.Tap("RetryBtn");
		Assert.True(Shown<UIStageInfo>());
		backLeadsToMap();
	}
}
