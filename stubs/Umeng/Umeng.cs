// Stands in for the Umeng analytics SDK: every call is written to the log.
using System.Collections.Generic;
using UnityEngine;

namespace Umeng
{
	public static class Analytics
	{
		internal static void Record(string name, params object[] args)
		{
			for (int i = 0; i < args.Length; i++)
				if (args[i] is Dictionary<string, string> d) args[i] = "{" + string.Join(",", d) + "}";
			string e = name + "(" + string.Join(", ", args) + ")";
			Debug.Log("Umeng " + e);
		}

		public static void StartWithAppKeyAndChannelId(string appKey, string channelId) { Record("Start", appKey, channelId); }
		public static void SetLogEnabled(bool value) { Record("SetLogEnabled", value); }
		public static void Event(string eventId) { Record("Event", eventId); }
		public static void Event(string eventId, string label) { Record("Event", eventId, label); }
		public static void Event(string eventId, Dictionary<string, string> attributes, int value) { Record("Event", eventId, attributes, value); }
	}

	public static class GA
	{
		public enum PaySource { silvershell }
		public enum BonusSource { }

		public static void StartLevel(string level) { Analytics.Record("StartLevel", level); }
		public static void FinishLevel(string level) { Analytics.Record("FinishLevel", level); }
		public static void FailLevel(string level) { Analytics.Record("FailLevel", level); }
		public static void Pay(double cash, PaySource source, string item, int amount, double price) { Analytics.Record("Pay", cash, source, item, amount, price); }
		public static void Buy(string item, int amount, double price) { Analytics.Record("Buy", item, amount, price); }
		public static void Use(string item, int amount, double price) { Analytics.Record("Use", item, amount, price); }
		public static void Bonus(double coin, BonusSource source) { Analytics.Record("Bonus", coin, source); }
		public static void Bonus(string item, int amount, double price, BonusSource source) { Analytics.Record("Bonus", item, amount, price, source); }
		public static void SetUserLevel(string level) { Analytics.Record("SetUserLevel", level); }
	}
}
