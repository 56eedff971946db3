/*
 * Boots the game in a sandbox and checks the first screen: the login window with both login
 * buttons active, LoginState current and the app flow at LoginScreen.
 */
using Xunit;

public class BootTests
{
	[Fact]
	public void BootShowsLoginWindow() => Sandbox.Run(nameof(BootShowsLoginWindow_Body));

	static void BootShowsLoginWindow_Body()
	{
		Game.Boot();

		UILogin login = UIWindowManager.Singleton.GetUIWindow<UILogin>();
		Assert.True(login.Visible);
		Assert.True(login.GetChildComponent<UIButton>("QQBtn").gameObject.activeInHierarchy);
		Assert.True(login.GetChildComponent<UIButton>("WechatBtn").gameObject.activeInHierarchy);
		Assert.Same(LoginState.Instance, BaseApplication.BaseSingleton.mCurGameState);
		Assert.Equal(TAppFlow.LoginScreen, GlobalVars.CurAppFlow);
	}
}
