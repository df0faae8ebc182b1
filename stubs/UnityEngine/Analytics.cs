// Stand-in for the engine's analytics service: each event or transaction is printed on a line,
// e.g. "analytics: gameOver {score: 12, win: False}".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		/// <summary>
		/// Each call only writes a line and returns nothing, while Unity's CustomEvent and
		/// Transaction return an AnalyticsResult.
		/// </summary>
		public static void CustomEvent(string customEventName)
		{
			Console.WriteLine("analytics: " + customEventName);
		}

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if (eventData == null) { CustomEvent(customEventName); return; }
			StringBuilder line = new StringBuilder("analytics: " + customEventName + " {");
			string sep = "";
			foreach (KeyValuePair<string, object> pair in eventData)
			{
				line.Append(sep).Append(pair.Key).Append(": ").Append(Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
				sep = ", ";
			}
			Console.WriteLine(line.Append('}').ToString());
		}

		public static void Transaction(string productId, decimal amount, string currency)
		{
			Console.WriteLine("analytics: transaction " + productId + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + currency);
		}
	}
}
