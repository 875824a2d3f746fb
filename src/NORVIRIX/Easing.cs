namespace NORVIRIX
{
	/// <summary>
	/// Fade.EaseFunc のイージング種別（並びは Fade.EaseFunc の switch と同じ）
	/// </summary>
	public enum Easing
	{
		Linear,
		QuadOut,
		QuadIn,
		QuadInOut,
		SinOut,
		SinIn,
		SinInOut,
		CubicOut,
		CubicIn,
		CubicInOut,
		CircuOut,
		CircuIn,
		CircuInOut,
	}
}
