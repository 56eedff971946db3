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
	/// The back key, then half a second of frames.
	/// </summary>
	public static void Back()
	{
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Run(0.5f);
	}
}
