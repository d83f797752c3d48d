// Stand-in for the device behind Unity's Android classes (AndroidJavaClass/AndroidJavaObject): the activity and
// the game's alarm receiver record and print each call. The activity's "Pay" is a billing service that answers
// unpaid: on a later frame it sends OnPayFailed(code) to the PayManager object, as UnitySendMessage would.
using System;
using System.Collections.Generic;
using System.Linq;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>Every call made on the device, "Class.method(arg, ...)", in order.</summary>
		public static readonly List<string> Calls = new List<string>();
		/// <summary>Only a test's own call may set this: the next payment is answered paid, once.</summary>
		internal static bool answerNextPayPaid;

		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		static object Record(string cls, string method, object[] args)
		{
			string line = cls + "." + method + "(" + string.Join(", ", (args ?? new object[0]).Select(a => "" + a)) + ")";
			lock (Calls) Calls.Add(line);
			Debug.Log("[device] " + line);
			if (method == "Pay" && args != null && args.Length > 0)
			{
				bool paid = answerNextPayPaid;
				answerNextPayPaid = false;
				string code = "" + args[0];
				Engine.Post(() =>
				{
					foreach (GameObject go in Engine.AllObjects())
						if (go.GetComponent("PayManager") != null) { go.SendMessage(paid ? "OnPaySuccess" : "OnPayFailed", code); return; }
				});
			}
			return null;
		}
		public void Call(string method, params object[] args) { Record(className, method, args); }
		public void CallStatic(string method, params object[] args) { Record(className, method, args); }
		public T GetStatic<T>(string field)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(className + "." + field);
			return default(T);
		}
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
