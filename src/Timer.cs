using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clocks and delayed calls. Update, called every frame by the application, runs each delayed
/// call once its time has come (game time, or real time when useGameTime is false) or once its
/// condition is true.
/// </summary>
public static class Timer
{
	private class DelayFunc
	{
		public float time;
		public bool useGameTime;
		public Func<bool> condition;
		public Action func;
	}

	private static List<DelayFunc> m_funcs = new List<DelayFunc>();

	public static float GetGameTimeSinceStartUp()
	{
		return Time.time;
	}

	public static float GetSysTimeSinceStartUp()
	{
		return Time.realtimeSinceStartup;
	}

	public static void AddDelayFunc(float delay, Action func, bool useGameTime = true)
	{
		float now = useGameTime ? GetGameTimeSinceStartUp() : GetSysTimeSinceStartUp();
		m_funcs.Add(new DelayFunc { time = now + delay, useGameTime = useGameTime, func = func });
	}

	public static void AddDelayFunc(Func<bool> condition, Action func)
	{
		m_funcs.Add(new DelayFunc { condition = condition, func = func });
	}

	public static void Update()
	{
		foreach (DelayFunc delayFunc in m_funcs.ToArray())
		{
			bool due = delayFunc.condition != null ? delayFunc.condition()
				: (delayFunc.useGameTime ? GetGameTimeSinceStartUp() : GetSysTimeSinceStartUp()) >= delayFunc.time;
			if (due)
			{
				m_funcs.Remove(delayFunc);
				delayFunc.func();
			}
		}
	}
}
