using UnityEngine;

/// <summary>
/// Starts the game as the example host does (inside a Sandbox body) and runs its frames.
/// </summary>
public static class Game
{
	public static GameObject Boot(bool developerMode = false)
	{
		GameObject main = new GameObject("Main");
		GameEnviroment env = main.AddComponent<GameEnviroment>();
		env.OpenDevModeOnMobile = developerMode;
		env.ChannelName = StandIn.Device.Channel;
		main.AddComponent<Match3Application>();
		EngineHost.Run(1f);
		return main;
	}

	/// <summary>
	/// A click on the shown object of that name (it must exist), then some frames.
	/// </summary>
	public static void Tap(string name, float seconds = 1f)
	{
		Xunit.Assert.True(UIHost.Click(name), name);
		EngineHost.Run(seconds);
	}

	public static bool Shown<T>() where T : UIWindow => UIWindowManager.Singleton.IsVisible<T>();

	public static string Text(UIWindow window, string name) => window.GetChildComponent<UILabel>(name).text;

	/// <summary>
	/// The back key, then half a second of frames.
	/// </summary>
	public static void Back()
	{
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Run(0.5f);
	}
}
