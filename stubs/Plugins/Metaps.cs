// Stand-in for the Metaps analytics SDK helper (MyMetapsUtil, the part src/ calls): tracked purchases are recorded in a list; nothing is sent.
using System.Collections.Generic;

public static class MyMetapsUtil
{
	public class Purchase
	{
		public string productId;
		public double price;
		public string currency;
	}

	/// <summary>Every purchase passed to TrackPurchase, in order.</summary>
	public static readonly List<Purchase> TrackedPurchases = new List<Purchase>();

	public static void TrackPurchase(string productId, double price, string currency)
	{
		TrackedPurchases.Add(new Purchase { productId = productId, price = price, currency = currency });
	}
}
