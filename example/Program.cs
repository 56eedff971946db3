// The host: does for the game only what the engine and the device do (see README.md).
using System;
using System.Globalization;
using System.Text;
using HedgehogTeam.EasyTouch;
using UnityEngine;

/// <summary>
/// Drives the game from the console: it reads options, builds the "Main" object with GameEnviroment
/// and Match3Application, runs the engine one second, then turns each input line into a tap, text
/// entry, touch, swipe or back key. After each such action it runs the engine one more second, and
/// "screen" prints what is shown.
/// </summary>
static class Program
{
	static int Main(string[] args)
	{
		Console.OutputEncoding = Encoding.UTF8;
		bool dev = false;
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--android": Application.platform = RuntimePlatform.Android; break;
				case "--sdk": StandIn.Device.SdkName = args[++i]; break;
				case "--account": StandIn.Device.Account = args[++i]; break;
				case "--data": EngineHost.DataPath = args[++i]; break;
				case "--dev": dev = true; break;
				default:
					Console.Error.WriteLine("options: --android --sdk NAME --account NAME --data DIR --dev");
					// Any unknown option prints the usage and exits with code 2.
					return 2;
			}
		}
		GameObject main = new GameObject("Main");
		GameEnviroment env = main.AddComponent<GameEnviroment>();
		env.OpenDevModeOnMobile = dev;
		env.ChannelName = StandIn.Device.Channel;
		main.AddComponent<Match3Application>();
		EngineHost.Run(1f);

		string line;
		// The loop ends at end of input or once the game asks to quit.
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			// Splitting into at most three words keeps spaces in typed text: "type Name hello
			// world" gives TEXT "hello world".
			string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			string arg = words.Length > 1 ? words[1] : "";
			// Starts true so swipe and back, which report nothing, never print the not-found
			// message.
			bool done = true;
			switch (words[0])
			{
				case "tap": done = UIHost.Click(arg); break;
				case "type": done = UIHost.Type(arg, words.Length > 2 ? words[2] : ""); break;
				case "touch": done = EasyTouch.TouchObject(arg); break;
				case "swipe": EasyTouch.Swipe(float.Parse(arg, CultureInfo.InvariantCulture)); break;
				case "back": EngineHost.PressKey(KeyCode.Escape); break;
				// "wait" runs the engine for the given seconds instead of the usual one.
				case "wait": EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture)); continue;
				case "screen": PrintScreen(); continue;
				case "quit": return 0;
				default: Console.WriteLine("commands: tap NAME, type NAME TEXT, touch NAME, swipe DY, back, wait SECONDS, screen, quit"); continue;
			}
			if (!done)
				Console.WriteLine("nothing shown is named " + arg);
			// Each action gets one second of engine time, so its effects show before the next
			// command.
			EngineHost.Run(1f);
		}
		return 0;
	}

	/// <summary>
	/// What a renderer would draw: each shown label's text and sprite's name, by parent/object name.
	/// </summary>
	static void PrintScreen()
	{
		foreach (GameObject obj in EngineHost.AllObjects)
		{
			// Objects hidden themselves or through any parent are skipped.
			if (!obj.activeInHierarchy)
				continue;
			Transform parent = obj.transform.parent;
			// An object "Title" under "Panel" prints as "Panel/Title: ".
			string prefix = (parent != null ? parent.name + "/" : "") + obj.name + ": ";
			UILabel label = obj.GetComponent<UILabel>();
			UISprite sprite = obj.GetComponent<UISprite>();
			MeshAtlas mesh = obj.GetComponent<MeshAtlas>();
			StageNumber3D number = obj.GetComponent<StageNumber3D>();
			UITexture texture = obj.GetComponent<UITexture>();
			// An object with several of these components prints one line for each.
			if (label != null && !string.IsNullOrEmpty(label.text))
				Console.WriteLine(prefix + label.text);
			if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName))
				Console.WriteLine(prefix + sprite.spriteName);
			if (mesh != null && !string.IsNullOrEmpty(mesh.spriteName))
				Console.WriteLine(prefix + mesh.spriteName);
			if (number != null)
				Console.WriteLine(prefix + number.StageNum);
			if (texture != null && texture.mainTexture != null)
				Console.WriteLine(prefix + "(picture)");
		}
	}
}
