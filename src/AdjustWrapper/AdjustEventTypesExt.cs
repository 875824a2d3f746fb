#if UNITY_ANDROID || UNITY_IPHONE
#endif

namespace AdjustWrapper
{
	public static class AdjustEventTypesExt
	{
		public static string GetEventToken( this AdjustEventTypes _eventType )
		{
			switch( _eventType )
			{
			case AdjustEventTypes.AppBoot:
				return "ADJUST_EVENT_TOKEN_APP_BOOT";
			case AdjustEventTypes.TitleTap:
				return "ADJUST_EVENT_TOKEN_TITLE_TAP";
			case AdjustEventTypes.AllTutorialsCompleted:
				return "ADJUST_EVENT_TOKEN_ALL_TUTORIALS_COMPLETED";
			case AdjustEventTypes.Payment:
				return "ADJUST_EVENT_TOKEN_PAYMENT";
			default:
				return string.Empty;
			}
		}
	}
}
