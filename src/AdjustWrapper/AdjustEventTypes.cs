#if UNITY_ANDROID || UNITY_IPHONE
#endif

namespace AdjustWrapper
{
	public enum AdjustEventTypes
	{
		AppBoot,
		TitleTap,
		AllTutorialsCompleted,
		Payment,
	}
}
