/*
 * Holds one route point as a component. It keeps world-space data such as Position, the distances
 * and directions to the neighbouring points, and a radius, which other code fills in and reads.
 * Indoor and Radius can be set only from the inspector, because their setters are private.
 */
using UnityEngine;

public class RoutePoint : MonoBehaviour
{
	public Vector3 Position { get; set; }						// 位置

	[SerializeField]
	private bool indoor = false;								// 屋内フラグ

	public bool Indoor { get { return indoor; } private set { indoor = value; } }
	
	public float TotalDist { get; set; }                     // 累計（規定ルート地点の0地点から）距離		
	public float Progress { get; set; }						// 元の規定ルートのどの区間に属しているか。Sでスタート、Gでゴール地点のパーセンテージ			
	public float DistNext { get; set; }						// 次ポイントと当ポイントとの距離
	public float DistPrev { get; set; }						// 直前のポイントと当ポイントとの距離

	public Vector3 DirNext { get; set; }						// 次の目的地の方向ベクトル
	public Vector3 DirPrev { get; set; }						// 直前の通過地点から来た方向ベクトル

	public Quaternion RotNext { get; set; }						// 次の目的地の方向回転量
    public Quaternion RotPrev { get; set; }						// 直前の通過地点から来たの方向回転量

	[SerializeField]
	private float radius = 5.0f;						        // ビーム演出などで使用するための半径

	public float Radius { get { return radius; } private set { radius = value; } }	// 半径

	public Defs.Attribute Attribute { get; set; }   //ルートの属性

    public int PartsIndex { get; set; }    //何区切り目のパーツのポイントなのか

    public bool LastArea { get; set; }//最終エリアのポイントなのか

    void Awake()
	{
        // Distances start at -1 and directions at forward and back until they are assigned.
        // Position is not taken from the transform here, so it stays at zero.
        TotalDist = 0.0f;
        DistNext = -1.0f;
        DistPrev = -1.0f;
        DirNext = Vector3.forward;
        DirPrev = Vector3.back;
        Attribute = Defs.Attribute.None;
	}
}
