// Stand-in for the Adjust SDK (com.adjust.sdk, the part src/ calls): nothing is sent.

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
		public static void trackEvent(AdjustEvent adjustEvent) { }
	}
}
