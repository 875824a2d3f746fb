/*
 * Holds a route segment's ordered route points and flags, and maps a distance or fraction along
 * the segment to a position. The lookups sum the points' DistNext values and use their Position
 * and DirNext, so those must be filled in first. CenterPosition instead uses the transforms of the
 * first and last points.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageParts : MonoBehaviour 
{
	[SerializeField]
	private List<RoutePoint> routePoint;

	public int RoutePointNum { get { return routePoint.Count; } }

	[SerializeField]
	bool _isCurve;
	public bool IsCurve
	{
		get{ return _isCurve; }
        set { _isCurve = value; }
    }

	[SerializeField]
	bool _isIndoor;
	public bool IsIndoor
	{
		get{ return _isIndoor; }
        set { _isIndoor = value; }
	}

	[SerializeField]
	StageFixedCameraSettings _fixedCameraPos;
	public StageFixedCameraSettings FixedCameraPos
	{
		get { return _fixedCameraPos; }
	}

	[SerializeField]
	float _routeLength;
	public float RouteLength
	{
		get { return _routeLength; }
        set { _routeLength = value; }
    }

	public Defs.Attribute Attribute { get; set; }

	public RoutePoint GetRoutePoint(int indx)
	{
		if(indx < 0 || indx >= routePoint.Count)
			return null;
		return routePoint[indx];
	}

	void Start()
	{
        // 周囲を囲む、カメラなどを切る判定のためにパーツの中央を求めておく
        CenterPosition = (routePoint[0].transform.position + routePoint[RoutePointNum - 1].transform.position) * 0.5f;
    }

    /// <summary>
    /// パーツの中央位置を再計算し直す
    /// </summary>
    public void RecalcCenterPosition()
    {
        // Same midpoint as in Start. Call this after the part moves so the stored centre follows
        // it.
        CenterPosition = (routePoint[0].transform.position + routePoint[RoutePointNum - 1].transform.position) * 0.5f;
    }

    /// <summary>
    /// ゲーム中の見かけ上のパスを消す
    /// </summary>
    public void RouteDeactive()
	{
		Transform trans = transform.FindChild("Path");
		trans.gameObject.SetActive(false);
	}

	public Vector3 CenterPosition { get; private set; }			// パーツの中央。包囲しているかの判定用

	public Vector3 PointOnPath(float rate) // ルート上であるパーセンテージにあたる時のルートをとって位置を求める
	{
		// Fractions at or below 0, or at or above 1, return the end points directly. Other
		// fractions are scaled by RouteLength into a distance.
		if (rate <= 0.0f)
		{
			return routePoint[0].Position;
		}
		if (rate >= 1.0f)
		{
			return routePoint[(routePoint.Count - 1)].Position;
		}
		int itn = 0;
		return PointOnPathFromDistance(out itn, (this.RouteLength * rate));
	}

	public Vector3 PointOnPathFromDistance(out int arrivedPoint, float distance) // ルート上で指定の距離に当たった時のそのルートをとった位置とその地点のアドレスを得る関数
	{
		float dest = distance;
		float total = 0.0f;
		arrivedPoint = 0;
		// Finds the first point whose running total of DistNext passes the distance, then steps
		// along its direction by the remainder. With DistNext values 4 and 6, a distance of 7
		// stops at point 1 with 3 left over. A distance at or beyond the total returns the last
		// point and leaves arrivedPoint at 0.
		for (int i = 0; i < routePoint.Count; i++)
		{
			float lastTotal = total;
			total += routePoint[i].DistNext;
			if (total > dest)
			{
				float rem = dest - lastTotal; // 目標地点から今いる次ポイントを足した所から、目標地点に行くまでの距離を求める
				arrivedPoint = i;
				Vector3 returntV = routePoint[i].Position + routePoint[i].DirNext * rem; // 今いるところから進んでいる向きに指定した距離分進んだ所を求める
				return returntV;
			}
		}
		return routePoint[(routePoint.Count - 1)].Position;
	}

	void OnDrawGizmosSelected()
	{
		DrawGizmos();
	}

	public void DrawGizmos()
	{
		// Draws only in the editor while not playing, and only when at least two points exist.
		// Indoor points are drawn in magenta.
		if(Application.isPlaying)
		{
			return;
		}

		if(routePoint == null || routePoint.Count <= 1)
		{
			return;
		}

		Vector3[] points = new Vector3[routePoint.Count];
		for(int i = 0; i < routePoint.Count; i++)
		{
			points[i] = routePoint[i].transform.position;
		}


		Gizmos.color = Color.cyan;
		for(int i = 0; i < points.Length - 1; i++)
		{
			Gizmos.DrawLine(points[i], points[i + 1]);
		}

		for(int i = 0; i < points.Length; i++)
		{
			if(routePoint[i].Indoor)
			{
				Gizmos.color = Color.magenta;
			}
			else
			{
				Gizmos.color = Color.cyan;
			}
			Gizmos.DrawSphere(points[i], 0.5f);
		}
	}
}
