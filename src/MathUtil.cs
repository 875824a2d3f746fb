using UnityEngine;

/// <summary>
/// 方向ベクトルから回転角を求める計算群.
/// Quaternion.Euler( CalcXAxisRotation(v), CalcYAxisRotation(v), 0 ) は v の方向を向く.
/// </summary>
public static class MathUtil
{
	/// <summary>Y軸回りの回転角(度). z+ が 0, x+ が 90.</summary>
	public static float CalcYAxisRotation( Vector3 dir )
	{
		return Mathf.Atan2( dir.x, dir.z ) * Mathf.Rad2Deg;
	}

	/// <summary>X軸回りの回転角(度). 上向きが負.</summary>
	public static float CalcXAxisRotation( Vector3 dir )
	{
		float horizontal = Mathf.Sqrt( dir.x * dir.x + dir.z * dir.z );
		return -Mathf.Atan2( dir.y, horizontal ) * Mathf.Rad2Deg;
	}

	/// <summary>Y軸回りの回転のみ.</summary>
	public static Quaternion LookRotationOnYAxis( Vector3 dir )
	{
		return Quaternion.Euler( 0f, CalcYAxisRotation( dir ), 0f );
	}

	/// <summary>X軸回りの回転のみ. LookRotationOnYAxis(dir) * LookRotationOnXAxis(dir) が dir を向く.</summary>
	public static Quaternion LookRotationOnXAxis( Vector3 dir )
	{
		return Quaternion.Euler( CalcXAxisRotation( dir ), 0f, 0f );
	}
}
