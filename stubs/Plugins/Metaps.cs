// Stand-in for the Metaps analytics SDK helper (MyMetapsUtil, the part src/ calls): nothing is sent.
public static class MyMetapsUtil
{
	public static void TrackPurchase(string productId, double price, string currency)
	{
	}
}
