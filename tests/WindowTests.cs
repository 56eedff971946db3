/*
 * Checks the shared message box and wait windows after Game.Boot, tracking which window LoginState
 * reports as the pop-up. Local counters record whether, and how often, each callback ran after
 * taps, Back, hides, cancels and timeouts. Shown reads activeInHierarchy, so a child under a
 * hidden parent counts as not shown.
 */
using UnityEngine;
using Xunit;
using static Game;

public class WindowTests
{
	static UIMessageBox Box => UIWindowManager.Singleton.GetUIWindow<UIMessageBox>();
	static UIWait Wait => UIWindowManager.Singleton.GetUIWindow<UIWait>();
	static UIWindow PopUp => LoginState.Instance.GetPopUpWindow();
	static bool Shown(UIWindow w, string name) => w.GetChildComponent<Transform>(name).gameObject.activeInHierarchy;

	[Fact] public void MessageCallbackRunsWhenBoxCloses() => Sandbox.Run(nameof(MessageCallbackRunsWhenBoxCloses_Body));
	static void MessageCallbackRunsWhenBoxCloses_Body()
	{
		Game.Boot();
		int done = 0;
		// Passing true shows only MidBtn, and the callback waits for that tap.
		UIMessageBox.Show(Localization.Get("PurchaseCancelled"), true, () => done++);
		Assert.Equal(Localization.Get("PurchaseCancelled"), Text(Box, "MessageLabel"));
		Assert.Equal(Localization.Get("UIMessageTitle"), Text(Box, "Title"));
		Assert.True(Shown(Box, "MidBtn"));
		Assert.False(Shown(Box, "LeftBtn") || Shown(Box, "RightBtn"));
		Assert.Equal(0, done);
		Game.Tap("MidBtn", 0.5f);
		Assert.False(Box.Visible);
		Assert.Equal(1, done);

		// With false the box still becomes the pop-up, and Back closes it without opening
		// UIQuitConfirm.
		UIMessageBox.Show("again", false, () => done++);
		Assert.Same(Box, PopUp);
		Game.Back();
		Assert.False(Box.Visible);
		Assert.Null(PopUp);
		Assert.False(UIWindowManager.Singleton.IsVisible<UIQuitConfirm>());
		UIMessageBox.ShowConfirmAsWindow("no callback");
		// By the time this box is hidden, done is 2, so the "again" callback has run once.
		Box.HideWindow();
		Assert.Equal(2, done);

		// The first callback opens a second box, so the tap that closes the first leaves the
		// second shown, and its own tap brings done to 3.
		UIMessageBox.Show("first", true, () => UIMessageBox.Show("second", true, () => done++));
		Game.Tap("MidBtn", 0.5f);
		Assert.Equal("second", Text(Box, "MessageLabel"));
		Game.Tap("MidBtn", 0.5f);
		Assert.False(Box.Visible);
		Assert.Equal(3, done);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ConfirmStaysUntilACallbackClosesIt(bool asWindow) => Sandbox.Run(nameof(ConfirmStaysUntilACallbackClosesIt_Body), asWindow);
	static void ConfirmStaysUntilACallbackClosesIt_Body(bool asWindow)
	{
		Game.Boot();
		int left = 0;
		// A box opened as a window hides itself, while a pop-up box is closed through LoginState.
		System.Action close = () => { if (asWindow) Box.HideWindow(); else LoginState.Instance.ClosePopUpWindow(); };
		if (asWindow)
			UIMessageBox.ShowConfirmAsWindow("Switch?", () => left++, close, "", "Yes");
		else
			UIMessageBox.ShowConfirm("Switch?", true, () => left++, close, "", "Yes");
		// Only the pop-up form registers with LoginState.
		Assert.Equal(asWindow ? null : Box, PopUp);
		Assert.Equal("Switch?", Text(Box, "MessageLabel"));
		Assert.False(Shown(Box, "MidBtn"));
		// An empty left text leaves LeftBtn with the default label expected here, and the right
		// button shows "Yes".
		Assert.Equal("取消", Box.GetChildComponent<Transform>("LeftBtn").FindComponent<UILabel>().text);
		Assert.Equal("Yes", Box.GetChildComponent<Transform>("RightBtn").FindComponent<UILabel>().text);
		// The left callback runs but leaves the box open. Only the right callback, which closes
		// it, hides the box and clears the pop-up.
		Game.Tap("LeftBtn", 0.5f);
		Assert.Equal(1, left);
		Assert.True(Box.Visible);
		Game.Tap("RightBtn", 0.5f);
		Assert.False(Box.Visible);
		Assert.Null(PopUp);
	}

	[Fact] public void MidButtonActionRunsOnceOnOk() => Sandbox.Run(nameof(MidButtonActionRunsOnceOnOk_Body));
	static void MidButtonActionRunsOnceOnOk_Body()
	{
		Game.Boot();
		int mid = 0;
		UIMessageBox.Show("Update now");
		// The action is set after Show and runs once on MidBtn.
		UIMessageBox.SetMidButtonAction(() => mid++);
		Game.Tap("MidBtn", 0.5f);
		Assert.Equal(1, mid);
		Assert.False(Box.Visible);
		// A later Show without setting it again does not run the action.
		UIMessageBox.Show("Update now");
		Game.Tap("MidBtn", 0.5f);
		Assert.Equal(1, mid);
		UIMessageBox.Show("Update now");
		UIMessageBox.SetMidButtonAction(() => mid++);
		// An action set and then dismissed by Back does not carry over to the next box.
		Game.Back();
		UIMessageBox.Show("Other");
		Game.Tap("MidBtn", 0.5f);
		Assert.Equal(1, mid);
	}

	[Fact] public void FontSizeAppliesToMessage() => Sandbox.Run(nameof(FontSizeAppliesToMessage_Body));
	static void FontSizeAppliesToMessage_Body()
	{
		Game.Boot();
		UIMessageBox.Show("long text");
		UIMessageBox.SetFontSize(16);
		Assert.Equal(16, Box.GetChildComponent<UILabel>("MessageLabel").fontSize);
	}

	[Fact] public void WaitEndsWithFinishCallbackOnce() => Sandbox.Run(nameof(WaitEndsWithFinishCallbackOnce_Body));
	static void WaitEndsWithFinishCallbackOnce_Body()
	{
		Game.Boot();
		int done = 0;
		// StartWait makes the wait window the pop-up, with the text and spinner shown after one
		// second.
		Wait.StartWait(60f, Localization.Get("UIPayWait"), () => done++);
		EngineHost.Run(1f);
		Assert.Same(Wait, PopUp);
		Assert.Equal(Localization.Get("UIPayWait"), Text(Wait, "IntroduceLabel"));
		Assert.True(Shown(Wait, "Loading"));
		// Calling EndWait twice still runs the finish callback only once.
		Wait.EndWait();
		Wait.EndWait();
		Assert.False(Wait.Visible);
		Assert.Null(PopUp);
		Assert.Equal(1, done);
	}

	[Fact] public void WaitVariantsHandOnTheirResult() => Sandbox.Run(nameof(WaitVariantsHandOnTheirResult_Body));
	static void WaitVariantsHandOnTheirResult_Body()
	{
		Game.Boot();
		string got = "";
		// The no-pop form runs "a" on its end, the param form hands on the state name, and the
		// reward form appends "c" only when a reward is given, for "aLoginSuccessc".
		Wait.StartWaitWithoutPop(60f, "a", () => got += "a");
		Assert.True(Wait.Visible);
		Assert.Null(PopUp);
		Wait.EndWaitWithoutPop();
		Wait.StartWaitWithParam(60f, "b", s => got += s);
		Assert.Same(Wait, PopUp);
		Wait.EndWait(KiiLoginState.LoginSuccess);
		Assert.Null(PopUp);
		Wait.StartWaitRewardCode(60f, "c", (s, r) => got += r != null ? "c" : "");
		Assert.Null(PopUp);
		Wait.EndWait(default(RewardState), new CloudReward());
		Assert.False(Wait.Visible);
		Assert.Equal("aLoginSuccessc", got);
	}

	[Fact] public void SubWindowClosesBackToPopUp() => Sandbox.Run(nameof(SubWindowClosesBackToPopUp_Body));
	static void SubWindowClosesBackToPopUp_Body()
	{
		Game.Boot();
		// Back on a fresh boot opens UIQuitConfirm as the pop-up, and the box and the wait stack
		// above it.
		Game.Back();
		UIQuitConfirm quit = UIWindowManager.Singleton.GetUIWindow<UIQuitConfirm>();
		Assert.Same(quit, PopUp);
		UIMessageBox.Show("sub", true);
		Wait.StartWait(60f, "wait");
		Assert.Same(Wait, PopUp);
		// Ending the wait returns the pop-up to the box, and Back then restores the quit window.
		Wait.EndWait();
		Assert.Same(Box, PopUp);
		Game.Back();
		Assert.Same(quit, PopUp);
		Assert.True(quit.Visible);
		Assert.False(Box.Visible);
		// A box shown with false replaces the quit window as pop-up and hides it.
		UIMessageBox.Show("over", false);
		Assert.Same(Box, PopUp);
		Assert.False(quit.Visible);
	}

	[Fact] public void CancelAppearsOnlyAfterItsDelay() => Sandbox.Run(nameof(CancelAppearsOnlyAfterItsDelay_Body));
	static void CancelAppearsOnlyAfterItsDelay_Body()
	{
		Game.Boot();
		int done = 0;
		Wait.StartWait(60f, "wait", () => done++);
		// CancelBtn is still hidden at 4.5 seconds and shown by 5.5. Cancelling hides the wait
		// without the finish callback, and the no-pop form shows no cancel even after ten seconds.
		EngineHost.Run(4.5f);
		Assert.False(Shown(Wait, "CancelBtn"));
		EngineHost.Run(1f);
		Game.Tap("CancelBtn", 0.5f);
		Assert.False(Wait.Visible);
		Assert.Equal(0, done);
		Wait.StartWaitWithoutPop(60f, "wait");
		EngineHost.Run(10f);
		Assert.False(Shown(Wait, "CancelBtn"));
	}

	[Fact] public void TimeoutDropsFinishCallback() => Sandbox.Run(nameof(TimeoutDropsFinishCallback_Body));
	static void TimeoutDropsFinishCallback_Body()
	{
		Game.Boot();
		int done = 0, timeout = 0;
		// The 3-second timeout fires within 4 seconds, runs the timeout callback once and hides
		// the wait.
		Wait.StartWait(3f, "wait", () => done++, () => timeout++);
		EngineHost.Run(4f);
		Assert.Equal(1, timeout);
		Assert.False(Wait.Visible);
		Game.Back();
		UIQuitConfirm quit = UIWindowManager.Singleton.GetUIWindow<UIQuitConfirm>();
		// Timing out the no-pop form leaves the quit window as the visible pop-up, and ending it
		// afterwards runs no finish callback.
		Wait.StartWaitWithoutPop(3f, "wait", () => done++);
		EngineHost.Run(4f);
		Assert.False(Wait.Visible);
		Assert.Same(quit, PopUp);
		Assert.True(quit.Visible);
		Wait.EndWaitWithoutPop();
		Assert.Equal(0, done);
		Assert.Equal(1, timeout);
		// A plain wait ended at once also hands the pop-up back to the quit window.
		Wait.StartWait(60f, "wait");
		Wait.EndWait();
		Assert.Same(quit, PopUp);
		Assert.False(Wait.Visible);
	}
}
