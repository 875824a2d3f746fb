// Stand-in for the Adjust SDK (com.adjust.sdk, the part src/ calls): tracked events are recorded in a list; nothing is sent.
using System.Collections.Generic;

namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		public string eventToken;
		public double? revenue;
		public string currency;

		public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

		public void setRevenue(double amount, string currency)
		{
			revenue = amount;
			this.currency = currency;
		}
	}

	public static class Adjust
	{
		/// <summary>Every event passed to trackEvent, in order.</summary>
		public static readonly List<AdjustEvent> TrackedEvents = new List<AdjustEvent>();

		public static void trackEvent(AdjustEvent adjustEvent) { TrackedEvents.Add(adjustEvent); }
	}
}
