#if UNITY_ANDROID || UNITY_IPHONE
#endif

namespace AdjustWrapper
{
	public class Adjust
	{
		public static void TrackEvent( AdjustEventTypes _eventType, int _purchasedPrice = 0 )
		{
			string eventToken = AdjustEventTypesExt.GetEventToken( _eventType );
			com.adjust.sdk.AdjustEvent eventTracker = new com.adjust.sdk.AdjustEvent( eventToken );

			if( _eventType == AdjustEventTypes.Payment ) {
				// 決済の場合は金額も送る.
				eventTracker.setRevenue( (double)_purchasedPrice, "JPY" );
			}

			com.adjust.sdk.Adjust.trackEvent( eventTracker );
		}
	}
}
