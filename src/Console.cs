using System;
using System.Collections.Generic;

/// <summary>
/// Game log: print and error go to the sinks added at boot, unless switched off. Callable from
/// the socket thread.
/// </summary>
public static class Console
{
	static bool enabled = true;
	static List<Action<string>> logOutputs = new List<Action<string>>();
	static List<Action<string>> warningOutputs = new List<Action<string>>();
	static List<Action<string>> errorOutputs = new List<Action<string>>();

	public static void SetEnabled(bool value)
	{
		lock (logOutputs) enabled = value;
	}

	public static void AddLogOutput(Action<string> output)
	{
		lock (logOutputs) logOutputs.Add(output);
	}

	public static void AddWarningOutput(Action<string> output)
	{
		lock (logOutputs) warningOutputs.Add(output);
	}

	public static void AddErrorOutput(Action<string> output)
	{
		lock (logOutputs) errorOutputs.Add(output);
	}

	public static void print(string msg)
	{
		Send(logOutputs, msg);
	}

	public static void error(string msg)
	{
		Send(errorOutputs, msg);
	}

	static void Send(List<Action<string>> outputs, string msg)
	{
		lock (logOutputs)
		{
			if (!enabled) return;
			foreach (Action<string> output in outputs) output(msg);
		}
	}
}
