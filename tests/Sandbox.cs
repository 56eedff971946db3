using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

/// <summary>
/// Runs a test body in its own collectible load context, so the game's and the stand-ins' statics
/// start fresh, with EngineHost.DataPath on a new temp folder:
/// <c>[Fact] public void X() => Sandbox.Run(nameof(X_Body));</c> (the body is a method of the
/// calling test class).
/// </summary>
public static class Sandbox
{
	private class Context : AssemblyLoadContext
	{
		public Context() : base(true)
		{
		}

		protected override Assembly Load(AssemblyName name)
		{
			string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
			if (name.Name.StartsWith("xunit") || !File.Exists(path))
				return null;
			return LoadFromAssemblyPath(path);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void Run(string body, params object[] args)
	{
		Type caller = new StackFrame(1).GetMethod().DeclaringType;
		string data = Path.Combine(Path.GetTempPath(), "m3test-" + Guid.NewGuid().ToString("N"));
		Context context = new Context();
		try
		{
			Assembly tests = context.LoadFromAssemblyPath(caller.Assembly.Location);
			Assembly stubs = context.LoadFromAssemblyName(new AssemblyName("Stubs"));
			stubs.GetType("UnityEngine.EngineHost").GetProperty("DataPath").SetValue(null, data);
			MethodInfo method = tests.GetType(caller.FullName).GetMethod(body, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance);
			method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType), args);
		}
		catch (TargetInvocationException e)
		{
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
		finally
		{
			context.Unload();
			if (Directory.Exists(data))
				Directory.Delete(data, true);
		}
	}
}
