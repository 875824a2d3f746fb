/*
 * Builds a course from a stage layout by placing part prefabs end to end under this object, then
 * turns the parts into an ordered list of route points with distances, directions and progress
 * ratios that other code queries. LoadData must run first so the resource manager holds the common
 * data and part prefabs; SetUpStage then clears old children, places parts, adds entrance, exit,
 * goal and cloud objects, and creates the audio source. Initialized reads true only after
 * SetUpStage has finished. With loop on a non-cyclic layout, extra parts are appended past the
 * goal so LoopWarp can move players, camera, bullets and skybox back from the loop end to the loop
 * start, swapping part transforms each time. Update only drives the fading environment sound
 * started by PlayTrainSE.
 */
using System.Collections.Generic;
using UnityEngine;

// ステージを管理するクラス
public class IngameStageManager : IngameSingletonBase<IngameStageManager>
{
	/// <summary>
	/// Squared world distances compared with SqrMagnitude in ClipStageParts: parts nearer than 80
	/// units are shown, parts beyond 330 units are hidden, and in between the view direction
	/// decides.
	/// </summary>
	private const float CameraClipNearSq = 80.0f * 80.0f;
	private const float CameraClipFarSq = 330.0f * 330.0f;

	/// <summary>ステージの共通データ</summary>
	public StageDataHolder StageData{ get; private set; }

	/// <summary>
	/// These forward to StageData, so they throw a NullReferenceException until SetUpStage has
	/// assigned it.
	/// </summary>
	private GameObject CloudEffect{ get{ return StageData.CloudEffect; } }

	private GameObject EntranceObject{ get{ return StageData.EntranceObject; } }
	private GameObject ExitObject{ get{ return StageData.ExitObject; } }
	private GameObject GoalObject{ get{ return StageData.GoalObject; } }

	public GameObject[] CarObjects{ get{ return StageData.CarObjects; } }

	/// <summary>
	/// Set from the layout's StartGoalCheck; the route runs over parts StartIndex through
	/// GoalIndex, or through the last created part when warping.
	/// </summary>
	public int StartIndex{ get; private set; }
	public int GoalIndex{ get; private set; }

	public bool IsCyclic{ get; private set; }

	public int LoopStartIndex{ get; private set; }
	public int LoopEndIndex{ get; private set; }

	/// <summary>
	/// Counts LoopWarp calls; its parity decides whether the tail parts are swapped into loop-start
	/// places or put back.
	/// </summary>
	public int LoopCnt{ get; private set; }

	public Vector3 LoopStartPos{ get; private set; }
	public Vector3 LoopEndPos{ get; private set; }
	/// <summary>
	/// Yaw-only rotation of LoopEnd2StartRotY degrees: the loop-start part's heading minus the
	/// loop-end part's heading.
	/// </summary>
	public Quaternion LoopEnd2StartRot{ get; private set; }
	public float LoopEnd2StartRotY{ get; private set; }

	private float _skyboxRotation;
	/// <summary>
	/// Wraps with one adjustment, so values within one turn of the range land in [0, 360); for
	/// example 350 + 20 stores 10.
	/// </summary>
	private float SkyboxRotation
	{
		get{ return _skyboxRotation; }
		set
		{
			_skyboxRotation = value;
			if( _skyboxRotation >= 360 )
			{
				_skyboxRotation -= 360;
			}
			else if( _skyboxRotation < 0 )
			{
				_skyboxRotation += 360;
			}
		}
	}

	private StageParts[] partsListAll;      //生成されたパーツ一覧
	private StageParts[] partsListCourse;   //コース部分のパーツ一覧

	private RoutePoint[] routeList;		//ポイント集合(経路評価など用)

	/// <summary>
	/// World position and rotation of each created part, recorded at creation so LoopWarp can swap
	/// and later restore them.
	/// </summary>
	private Vector3[] partsPosList;
	private Quaternion[] partsRotList;

	private bool initialized = false;

	public static bool Initialized { get { return IngameStageManager.Instance.initialized; } }

	private AudioSource envSESource;
	private bool playingEnvSE = false;
	private float envSETimer;
	private float envSEVolume;

	public static StageParts[] PartsListAll { get { return IngameStageManager.Instance.partsListAll; } }
	public static StageParts[] PartsListCourse { get { return IngameStageManager.Instance.partsListCourse; } }
	public static RoutePoint[] RoutePointList { get { return IngameStageManager.Instance.routeList; } }
	/// <summary>
	/// TotalDist of the last point is the summed length of all route segments; 0 when no route has
	/// been built.
	/// </summary>
	public static float RouteLength {
		get
		{
			RoutePoint[] points = IngameStageManager.RoutePointList;
			if (points != null && points.Length >= 1)
			{
				return points[points.Length - 1].TotalDist;
			}

			return 0.0f;
		}
	}

	public StageLayout.StageLayoutData LayoutData { get; set; }

	/// <summary>
	/// ロードとかせずにクリアだけしたい
	/// </summary>
	public void ClearStage()
	{
		// Children are gathered before destroying; Object.Destroy takes effect at the end of the
		// frame, so the old parts still exist during the rest of this frame.
		List<GameObject> list = new List<GameObject>();

		for( int i = 0; i < this.transform.childCount; ++i )
		{
			list.Add( this.transform.GetChild( i ).gameObject );
		}

		for( int i = 0; i < list.Count; ++i )
		{
			Object.Destroy( list[ i ] );
		}

		partsListAll = null;
		partsListCourse = null;
		routeList = null;
	}

	// ステージデータをテキストアセットから読み込みます
	public void LoadData(TextAsset text)
	{
		// Parses the text into layout data and takes the same path as the layout overload.
		this.LoadData( StageLayout.Load( text ) );
	}

	// ステージデータをレイアウトデータから読み込みます(外部から)
	public void LoadData(StageLayout.StageLayoutData layout)
	{
		this.LayoutData = layout;

		// Common data is loaded from the stage folder under the folder name plus "_data"; part
		// prefabs are loaded by prefabName so SetUpStage can later fetch them by the same names.
		IngameResourceManager.LoadStageCommonData( LayoutData.stageFolder, LayoutData.stageFolder + "_data" );

		// コース部分のオブジェクトをそれぞれ読み込む
		for( int i = 0; i < LayoutData.partsList.Count; ++i )
		{
			string resourceName = LayoutData.partsList[i].prefabName;

			IngameResourceManager.LoadStageParts( LayoutData.stageFolder, resourceName );
		}
	}

	public void SetUpStage( bool loop )
	{
		// Uses the layout stored by the last LoadData call.
		SetUpStage( LayoutData, loop );
	}

	public void SetUpStage( StageLayout.StageLayoutData layout, bool loop )
	{
		// Cleared first so Initialized reads false during the build and stays false if the method
		// returns early on an empty layout or a missing prefab.
		initialized = false;

		ClearStage();

		StartGoalCheck( layout );

		this.IsCyclic = layout.cyclic;

		// Common data comes from the resource manager, filled by LoadData; the null check only
		// logs and does not stop the method.
		StageData = IngameSingletonBase<IngameResourceManager>.Instance.StageCommonData;

		if( StageData == null )
		{
			Debug.LogError( "NULLPO" );
		}

		StageData.SetUp();

		// An empty layout returns here, leaving partsListAll null from ClearStage and Initialized
		// false.
		if( layout.partsList.Count <= 0 )
		{
			return;
		}

		int createNum = layout.partsList.Count;

		bool warp = false;

		//ループ対応用にかさましする
		if (loop && !layout.cyclic)
		{
			// Five extra parts follow the goal so the course keeps going past it for the loop
			// warp; for example 10 layout parts become 15 created parts.
			createNum = layout.partsList.Count + 5;
			warp = true;
		}


		partsListAll = new StageParts[ createNum ];//生成されたパーツ一覧
		partsPosList = new Vector3[ createNum ];
		partsRotList = new Quaternion[ createNum ];

		// パーツを並べて生成
		Transform tmpNext = null;
		for( int i = 0; i < createNum; ++i )
		{
			int defIndex = i % layout.partsList.Count;

			if( warp && i > GoalIndex )
			{
				// Parts after the goal repeat the layout from StartIndex; with start 1 and goal 8,
				// i = 9 gives 1, i = 10 gives 2, up to i = 14 giving 6.
				defIndex = ( i - ( GoalIndex + 1 ) ) % ( GoalIndex - StartIndex + 1 ) + StartIndex;
			}

			string resourceName = layout.partsList[ defIndex ].prefabName;
			GameObject prefab = null;
			prefab = IngameResourceManager.GetStageParts( resourceName );

			if( prefab != null )
			{
				GameObject tmpObj = null;
				tmpObj = MonoBehaviour.Instantiate( prefab ) as GameObject;

				tmpObj.transform.SetParent( base.gameObject.transform );
				tmpObj.transform.localScale = Vector3.one;

				// Each part starts at the previous part's EndPoint transform; the first part, or
				// one following a prefab with no EndPoint child, goes to the origin.
				if( tmpNext != null )
				{
					tmpObj.transform.position = tmpNext.position;
					tmpObj.transform.rotation = tmpNext.rotation;
				}
				else
				{
					tmpObj.transform.position = Vector3.zero;
					tmpObj.transform.rotation = Quaternion.identity;

				}

				// These are world values taken after placement, which LoopWarp later writes back.
				partsPosList[ i ] = tmpObj.transform.position;
				partsRotList[ i ] = tmpObj.transform.rotation;

				tmpObj.SetActive( true );


				StageParts tmp = tmpObj.GetComponent<StageParts>();
				tmp.Attribute = layout.partsList[ defIndex ].attribute;
				partsListAll[ i ] = tmp;

				// パーツの終端を記録し、次のパーツ始端とする
				tmpNext = tmpObj.transform.Find( "EndPoint" );

			}
			else
			{
				// A missing prefab stops the build here with partsListAll only partly filled and
				// Initialized still false.
				Debug.LogError( "StageParts Not Found!!! " + layout.partsList[ defIndex ].prefabName );
				return;
			}
		}

		if( warp )
		{
			// Both indices sit two parts into their sequence: GoalIndex + 1 reuses StartIndex's
			// prefab, so GoalIndex + 3 reuses StartIndex + 2's; with start 1 and goal 8, LoopStart
			// is 3 and LoopEnd is 11, both from layout part 3.
			LoopStartIndex = StartIndex + 2;
			LoopEndIndex = GoalIndex + 3;

			float end = MathUtil.CalcYAxisRotation( PartsListAll[ LoopEndIndex ].transform.forward );
			float start = MathUtil.CalcYAxisRotation( PartsListAll[ LoopStartIndex ].transform.forward );

			float diff = start - end;

			LoopEnd2StartRotY = diff;
			LoopEnd2StartRot = Quaternion.Euler( 0, diff, 0 );

			// Local positions, relative to this object that parents every part.
			LoopStartPos = PartsListAll[ LoopStartIndex ].transform.localPosition;
			LoopEndPos = PartsListAll[ LoopEndIndex ].transform.localPosition;

			Material mat = RenderSettings.skybox;
			// The skybox's current rotation is the base that each LoopWarp adds its yaw to.
			SkyboxRotation = mat.GetFloat( "_Rotation" );
		}
		else
		{
			// -1 marks that no loop exists.
			LoopStartIndex = -1;
			LoopEndIndex = -1;

		}

		// 屋内の出入口にオブジェクトを配置
		for( int i = 1; i < partsListAll.Length; ++i )
		{
			if( partsListAll[ i ].IsIndoor && !partsListAll[ i - 1 ].IsIndoor )
			{
				InstantiateObject( this.EntranceObject, this.EntranceObject.name, partsListAll[ i ].transform, new Vector3( 0, -3, 0 ), Vector3.one, Quaternion.identity );
			}

			if( partsListAll[ i - 1 ].IsIndoor && !partsListAll[ i ].IsIndoor )
			{
				Transform tf = partsListAll[ i - 1 ].transform.Find( "EndPoint" );

				InstantiateObject( this.ExitObject, this.ExitObject.name, tf, new Vector3( 0, -3, 0 ), Vector3.one, Quaternion.identity );
			}

			if( partsListAll[ i ].IsIndoor && i == partsListAll.Length - 1 )
			{
				Transform tf = partsListAll[ i ].transform.Find( "EndPoint" );

				InstantiateObject( this.ExitObject, this.ExitObject.name, tf, new Vector3( 0, -3, 0 ), Vector3.one, Quaternion.identity );

			}
		}

		// コース上のポイントをリストに格納
		CreateRoute( layout, loop, warp );

		// Clouds need partsListAll, so this runs after placement.
		FogEffectGenerate();

		PrepareSound();

		initialized = true;
	}

	private void StartGoalCheck( StageLayout.StageLayoutData layout )
	{
		int start;
		int goal;

		layout.StartGoalCheck( out start, out goal );

		this.StartIndex = start;
		this.GoalIndex = goal;
	}

	/// <summary>
	/// コース上のポイントをリストに格納
	/// </summary>
	private void CreateRoute( StageLayout.StageLayoutData layoutData, bool loop, bool warp )
	{
		if( partsListAll.Length <= 0 )
		{
			return;
		}

		int start = StartIndex;
		int goal = GoalIndex;

		// When warping, the route runs to the last created part so the padding parts are covered.
		if( warp )
		{
			goal = PartsListAll.Length - 1;
		}

		// コースの始点・終点を求めて、コース部分のパーツ一覧を作成
		partsListCourse = new StageParts[goal - start + 1];

		// Each part adds all but its last route point and the goal part also adds its last; three
		// parts with 5 points each give 4 + 4 + 4 + 1 = 13 points.
		int ptNum = 0;
		for( int i = start; i <= goal; i++ )
		{
			StageParts parts = partsListAll[ i ];
			partsListCourse[ i - start ] = partsListAll[ i ];
			for( int j = 0; j < parts.RoutePointNum - 1; j++ )
			{
				ptNum++;
			}
			if( i == goal )
			{
				ptNum++;
			}
		}

		// ポイントの総和が分かったので、総和をもとにrouteポイントの配列を初期化
		this.routeList = new RoutePoint[ptNum];

		ptNum = 0;

		for( int i = start; i <= goal; i++ )
		{
			StageParts parts = partsListAll[ i ];
			for( int j = 0; j < parts.RoutePointNum - 1; j++ )
			{
				routeList[ ptNum ] = parts.GetRoutePoint( j );
				// PartsIndex refers to partsListAll, not partsListCourse; LastArea marks every
				// point of the goal part.
				routeList[ ptNum ].LastArea = ( i == goal );
				routeList[ ptNum++ ].PartsIndex = i;
			}

			if( i == goal )
			{
				routeList[ ptNum ] = parts.GetRoutePoint( parts.RoutePointNum - 1 );
				routeList[ ptNum ].LastArea = true;
				routeList[ ptNum++ ].PartsIndex = i;
			}
		}

		if( layoutData.cyclic )
		{
			// Cyclic courses move the last point's transform onto the first point so the route
			// closes.
			routeList[ routeList.Length - 1 ].transform.position = routeList[ 0 ].transform.position;
		}

		// ポイントの情報を割り出す
		for( int i = 0; i < this.routeList.Length; i++ )
		{
			this.routeList[i].Position = this.routeList[i].transform.position;
		}

		float total = 0;

		// Builds the segment data; with points at x = 0, 3 and 7, DistNext is 3 and 4 and
		// TotalDist is 0, 3 and 7.
		for( int i = 0; i < this.routeList.Length; i++ )
		{
			float dist = 0;
			if( i == 0 )
			{
				dist = 0;
			}
			else
			{
				Vector3 vecDistTmp = this.routeList[i].Position - this.routeList[i - 1].Position;
				dist = vecDistTmp.magnitude;

				this.routeList[i - 1].DistNext = dist;
			}

			this.routeList[i].DistPrev = dist;

			total += dist;
			this.routeList[i].TotalDist = total;

			if( i == routeList.Length - 1 )
			{
				// The last point has no following segment, so it reuses the previous direction,
				// which PointOnPath uses to extend past the end.
				this.routeList[i].DirNext = routeList[i - 1].DirNext;
				this.routeList[i].RotNext = routeList[i - 1].RotNext;
			}
			else
			{
				Vector3 v = this.routeList[i + 1].Position - this.routeList[i].Position;
				v.Normalize();

				this.routeList[i].DirNext = v;
				this.routeList[i + 1].DirPrev = -v;

				this.routeList[i].RotNext = CalcRotNext( v );
				this.routeList[i + 1].RotPrev = CalcRotNext( -v );
			}
		}

		// The first point has no earlier segment, so it takes the backward direction from point 1.
		this.routeList[ 0 ].DirPrev = this.routeList[ 1 ].DirPrev;
		this.routeList[ 0 ].RotPrev = this.routeList[ 1 ].RotPrev;

		for( int i = 0; i < this.routeList.Length; i++ )
		{
			// Progress is the share of the total length; in the 0, 3, 7 example point 1 gets 3 /
			// 7, about 0.43.
			this.routeList[i].Progress = this.routeList[i].TotalDist / this.routeList[this.routeList.Length - 1].TotalDist;
		}

		//ゴール地点にによるオブジェクトの配置
		if( !loop )
		{
			// Only without looping is a goal object placed at the final route point, turned like
			// the last course part's EndPoint.
			GameObject tmpObj = GameObject.Instantiate( GoalObject ) as GameObject;
			tmpObj.transform.SetParent( this.gameObject.transform );
			tmpObj.transform.position = this.routeList[ this.routeList.Length - 1 ].Position;
			tmpObj.transform.rotation = PartsListCourse[ PartsListCourse.Length - 1 ].transform.FindChild( "EndPoint" ).rotation;
			tmpObj.transform.localScale = Vector3.one;
		}
	}

	private Quaternion CalcRotNext( Vector3 v )
	{
		// Pitch and yaw come from the direction; roll is always zero.
		return Quaternion.Euler( MathUtil.CalcXAxisRotation( v ), MathUtil.CalcYAxisRotation( v ), 0 );
	}

	private Transform InstantiateObject( GameObject sourceObject, string objectName, Transform parent, Vector3 localPos,Vector3 localScale, Quaternion localRot )
	{
		GameObject obj = GameObject.Instantiate( sourceObject ) as GameObject;

		Transform tf = obj.transform;

		// Local values are set after parenting, so localPos is measured from the parent transform.
		tf.SetParent( parent );

		tf.localPosition = localPos;
		tf.localScale = localScale;
		tf.localRotation = localRot;

		return tf;
	}

	private void FogEffectGenerate()
	{
		if( CloudEffect == null )
		{
			return;
		}

		if( partsListAll == null || partsListAll.Length < 0 )
		{
			return;
		}

		// 屋外ステージパーツにエフェクトを発生させる
		for( int i = 0; i < partsListAll.Length; i++ )
		{
			if( partsListAll[ i ].IsIndoor )
			{
				continue;
			}
			// One cloud per 30 units of a part's route, truncated, so a 95-unit part gets 3.
			int createCount = (int)( partsListAll[ i ].RouteLength / 30.0f );
			for( int j = 0; j < createCount; j++ )
			{
				// A random spot on the part's path, lowered 25 units, then jittered up to 5 units
				// each way and up to 15 units vertically.
				Vector3 pos = partsListAll[ i ].PointOnPath( Random.value );
				pos.y -= 25;

				Vector3 vec = Random.insideUnitSphere;
				pos += vec * 5;
				pos.y += vec.y * 10;

				GameObject obj = GameObject.Instantiate( CloudEffect ) as GameObject;
				ParticleEffect particle = obj.GetComponent<ParticleEffect>();
				particle.Initialize( false, true, 0 );
				obj.transform.SetParent( partsListAll[ i ].transform );
				obj.transform.localScale = Vector3.one;
				// Set after parenting, so this is a world position.
				obj.transform.position = pos;
			}
		}
	}

	/// <summary>
	/// Checked for each part against its CenterPosition every call; SetActive runs only when the
	/// state would change.
	/// </summary>
	public void ClipStageParts( Vector3 pos, Vector3 dir )
	{
		for( int i = 0; i < partsListAll.Length; ++i )
		{
			float sqrDist = Vector3.SqrMagnitude( partsListAll[ i ].CenterPosition - pos );

			//近い
			if( CameraClipNearSq > sqrDist )
			{
				if( !partsListAll[ i ].gameObject.activeSelf )
				{
					partsListAll[ i ].gameObject.SetActive( true );
				}
			}
			else if( CameraClipFarSq < sqrDist )
			{
				if( partsListAll[ i ].gameObject.activeSelf )
				{
					partsListAll[ i ].gameObject.SetActive( false );
				}
			}
			else
			{
				Vector3 target = partsListAll[ i ].CenterPosition - pos;

				// In the middle band, a part whose center lies behind the view direction is hidden
				// and one ahead is shown.
				if( Vector3.Dot( dir, target ) < 0 )
				{
					if( partsListAll[ i ].gameObject.activeSelf )
					{
						partsListAll[ i ].gameObject.SetActive( false );
					}
				}
				else
				{
					if( !partsListAll[ i ].gameObject.activeSelf )
					{
						partsListAll[ i ].gameObject.SetActive( true );
					}
				}
			}
		}
	}


	// ステージデータのルートを描く
	public void OnDrawGizmosSelected()
	{
		// ステージに何もオブジェクトがない場合は異常
		if( RoutePointList != null && RoutePointList.Length > 0 )
		{
			// 引いたポイント間の距離を線で表示
			Gizmos.color = Color.cyan;
			// Cyan lines join consecutive points; spheres are magenta at indoor points.
			for( int i = 0; i < RoutePointList.Length - 1; i++ )
			{
				Gizmos.DrawLine( RoutePointList[ i ].Position, RoutePointList[ i + 1 ].Position );

			}

			for( int i = 0; i < RoutePointList.Length; i++ )
			{
				if( RoutePointList[ i ].Indoor )
				{
					Gizmos.color = Color.magenta;
				}
				else
				{
					Gizmos.color = Color.cyan;
				}

				Gizmos.DrawSphere( RoutePointList[ i ].Position, 0.5f );
			}
		}
	}

	private float CalcParamt( Vector3 start, Vector3 end, Vector3 p)
	{
		Vector3 startEnd = end - start;

		// Distance from start to p over the segment length, ignoring direction; with start at 0,
		// end at 10 and p at 4 it gives 0.4.
		return (p - start).magnitude / startEnd.magnitude;
	}

	public float GetProgress( Vector3 pos, int searchStartPoint )
	{
		int tmpNext;
		return GetProgress( out tmpNext, pos, searchStartPoint );
	}

	/// <summary>
	/// レールの象限を調べる
	/// </summary>
	public float GetProgress( out int arrivedPoint, Vector3 pos, int searchStartPoint )
	{
		// At or past the last point, progress is 1 and the arrived point is the last index.
		if( searchStartPoint >= routeList.Length - 1 )
		{
			arrivedPoint = routeList.Length - 1;
			
			return 1.0f;
		}

		//次の点が範囲外の時の
		Vector3 next = pos - routeList[ searchStartPoint ].Position;

		// Projects pos onto the search point's forward direction; the result is neither clamped to
		// the segment nor to the range 0 to 1.
		float dotNext = Vector3.Dot( routeList[ searchStartPoint ].DirNext, next );

		float total = routeList[searchStartPoint].TotalDist + dotNext;

		if( searchStartPoint >= routeList.Length - 1 )
		{
			arrivedPoint = routeList.Length - 1;
		}
		else if( dotNext >= routeList[ searchStartPoint ].DistNext )
		{
			arrivedPoint = searchStartPoint + 1;
		}
		else
		{
			arrivedPoint = searchStartPoint;
		}

		return total / routeList[ routeList.Length - 1 ].TotalDist;
	}

	/// <summary>
	/// 比を入れて座標を取得
	/// </summary>
	public Vector3 PointOnPath( float percent, int searchStartPoint = 0 )
	{
		int tmp;
		return PointOnPath( out tmp, percent, searchStartPoint );
	}

	/// <summary>
	/// 比を入れて座標を取得
	/// </summary>
	public Vector3 PointOnPath( out int arrivedPoint, float percent, int searchStartPoint = 0 )
	{
		// Progress of zero or less returns the first point.
		if( percent <= 0 )
		{
			arrivedPoint =  0;
			return routeList[0].Position;
		}

		float targetDist = routeList[ routeList.Length - 1 ].TotalDist;

		if( percent >= 1 )
		{
			// Cyclic courses wrap, so 1.25 becomes 0.25 searched from the start; other courses
			// extend along the last direction, so 1.1 on a 200-unit route lands 20 units past the
			// end.
			if( IsCyclic )
			{
				percent -= 1;
				searchStartPoint = 0;
			}
			else
			{
				arrivedPoint =  routeList.Length - 1;

				Vector3 ret = routeList[ routeList.Length - 1 ].Position + routeList[ routeList.Length - 1 ].DirNext * ( targetDist * ( percent - 1 ) );
				return ret;
			}
		}

		targetDist *= percent;

		// Finds the first point beyond the target and interpolates within the segment before it;
		// with TotalDist 0, 3, 7 and percent 0.5 the target is 3.5 and t = 0.5 / 4 = 0.125. A
		// searchStartPoint already past the target gives a negative t, which Lerp clamps to that
		// point.
		for( int i = 1 + searchStartPoint; i < routeList.Length; i++ )
		{
			if( targetDist < routeList[ i ].TotalDist )
			{
				float lenNotest	= targetDist - routeList[ i - 1 ].TotalDist;
				float t = lenNotest / routeList[ i - 1 ].DistNext;
				arrivedPoint =  i - 1;
				return Vector3.Lerp(routeList[i - 1].Position, routeList[i].Position, t);
			}
		}

		// Reached when no point lies beyond the target, for example a cyclic percent of 2 or more.
		arrivedPoint =  0;
		return Vector3.zero;
	}

	public Vector3 PointOnPathFromDistance( out int arrivedPoint, float distance )
	{
		float targetDist = distance;
		float accumulation = 0;

		arrivedPoint = 0;

		// Sums DistNext from the first point; with DistNext 3 and 4, a distance of 5 stops at
		// point 1 and moves 2 units along its direction.
		for( int i = 0; i < RoutePointList.Length; i++ )
		{
			float oldAccumulation = accumulation;

			accumulation += RoutePointList[ i ].DistNext;

			if( accumulation > targetDist )
			{
				float lenNotest = targetDist - oldAccumulation;

				Vector3 ret = RoutePointList[ i ].Position + RoutePointList[ i ].DirNext * lenNotest;
				arrivedPoint = i;

				return ret;
			}
		}

		// Distances past the end return the last point with arrivedPoint left at 0.
		return RoutePointList[ RoutePointList.Length - 1 ].Position;
	}

	// もっとも近いレールの地点を求める
	private Vector3 CalcCrossPointOnPathBase( Vector3 pos, int arrivedPoint )
	{
		// Clamps the index into the list, then projects pos onto the infinite line through that
		// point along DirNext.
		if( arrivedPoint < 0 )
		{
			arrivedPoint = 0;
		}

		if( arrivedPoint >= routeList.Length )
		{
			arrivedPoint = routeList.Length - 1;
		}

		Vector3 v = pos - routeList[ arrivedPoint ].Position;
		float dot = Vector3.Dot( routeList[ arrivedPoint ].DirNext, v );

		Vector3 ret = routeList[ arrivedPoint ].Position + routeList[ arrivedPoint ].DirNext * dot;
		return ret;
	}

	public static Vector3 CalcCrossPointOnPath( Vector3 pos, int arrivedPoint )
	{
		return IngameStageManager.Instance.CalcCrossPointOnPathBase( pos, arrivedPoint );
	}

	// レールから見たxy平面での座標を求める
	private Vector3 CalcPositionFromPathBase( Vector3 pos, int arrivedPoint )
	{
		Vector3 tmpPoint = pos - CalcCrossPointOnPathBase( pos, arrivedPoint );

		tmpPoint = Quaternion.Inverse( routeList[ arrivedPoint ].RotNext ) * tmpPoint;

		return tmpPoint;
	}

	public static Vector3 CalcPositionFromPath( Vector3 pos, int arrivedPoint )
	{
		return IngameStageManager.Instance.CalcPositionFromPathBase( pos, arrivedPoint );
	}

	/// <summary>
	/// Set by LoopWarpReq and cleared at the end of LoopWarp.
	/// </summary>
	public bool LoopWarpReqFlag { get; private set; }

	private void Update()
	{
		UpdateSound();
	}

	public void LoopWarpReq()
	{
		LoopWarpReqFlag = true;
	}

	/// <summary>
	/// Moves players 0 and 1, the player camera and the bullets by the same start, end and
	/// rotation, and turns the skybox by the same yaw so the sky matches the new heading.
	/// </summary>
	public void LoopWarp()
	{
		ActorPlayer player = ActorManager.Instance.GetActivePlayer( 0 );
		player.Warp( LoopStartPos, LoopEndPos, LoopEnd2StartRot );

		player = ActorManager.Instance.GetActivePlayer( 1 );
		player.Warp( LoopStartPos, LoopEndPos, LoopEnd2StartRot );

		IngamePlayerCamera camera = IngameCameraManager.Instance.PlayerCamera;
		camera.Warp( LoopStartPos, LoopEndPos, LoopEnd2StartRot );

		BulletManager.Warp( LoopStartPos, LoopEndPos, LoopEnd2StartRot );

		Material mat = RenderSettings.skybox;
		SkyboxRotation += LoopEnd2StartRotY;
		mat.SetFloat("_Rotation", SkyboxRotation);
		RenderSettings.skybox = mat;

		// Even counts move the parts from LoopEndIndex onward into the recorded places of the
		// parts from LoopStartIndex onward and the reverse; odd counts put both back. With
		// LoopStart 3, LoopEnd 11 and 15 parts, the pairs are 11 and 3 through 14 and 6.
		if( LoopCnt % 2 == 0 )
		{
			for( int i = LoopEndIndex; i < partsListAll.Length; ++i )
			{
				PartsListAll[ i ].transform.position = partsPosList[ LoopStartIndex + ( i - LoopEndIndex ) ];
				PartsListAll[ i ].transform.rotation = partsRotList[ LoopStartIndex + ( i - LoopEndIndex ) ];

				PartsListAll[ LoopStartIndex + ( i - LoopEndIndex ) ].transform.position = partsPosList[ i ];
				PartsListAll[ LoopStartIndex + ( i - LoopEndIndex ) ].transform.rotation = partsRotList[ i ];

				// Centers are refreshed so ClipStageParts sees the new positions.
				PartsListAll[ i ].RecalcCenterPosition();
				PartsListAll[ LoopStartIndex + ( i - LoopEndIndex ) ].RecalcCenterPosition();

			}

		}
		else
		{
			for( int i = LoopEndIndex; i < partsListAll.Length; ++i )
			{
				PartsListAll[ i ].transform.position = partsPosList[ i ];
				PartsListAll[ i ].transform.rotation = partsRotList[ i ];

				PartsListAll[ LoopStartIndex + ( i - LoopEndIndex ) ].transform.position = partsPosList[ LoopStartIndex + ( i - LoopEndIndex ) ];
				PartsListAll[ LoopStartIndex + ( i - LoopEndIndex ) ].transform.rotation = partsRotList[ LoopStartIndex + ( i - LoopEndIndex ) ];

				PartsListAll[ i ].RecalcCenterPosition();
				PartsListAll[ LoopStartIndex + ( i - LoopEndIndex ) ].RecalcCenterPosition();
			}
		}
		
		LoopCnt++;
		LoopWarpReqFlag = false;
	}

	private void PrepareSound()
	{
		// Each call adds another AudioSource to this object and points envSESource at it.
		envSESource = gameObject.AddComponent<AudioSource>();
	}

	private void UpdateSound()
	{
		if( playingEnvSE )
		{
			// Pause and unpause triggers act on the source; while paused the timer and volume are
			// held.
			if( PauseManager.GamePauseTrig || PauseManager.PauseTrig )
			{
				envSESource.Pause();
			}
			else if( PauseManager.GameUnpauseTrig || PauseManager.UnpauseTrig )
			{
				envSESource.UnPause();
			}

			if( PauseManager.IsGamePause || PauseManager.IsPause )
			{
				return;
			}

			envSETimer -= Time.deltaTime;

			// Volume rises one unit per second until the last second, then falls one unit per
			// second, clamped to 0 to 1 and scaled by the master SE volume.
			if( envSETimer < 1.0f )
			{
				envSEVolume -= Time.deltaTime;
			}
			else
			{
				envSEVolume += Time.deltaTime;
			}

			envSEVolume = Mathf.Clamp( envSEVolume, 0.0f, 1.0f );
			envSESource.volume = envSEVolume * SoundManager.MasterSEVolume;

			if( envSETimer <= 0 )
			{
				// Once the timer runs out the sound stops and a new PlayTrainSE can start it
				// again.
				envSESource.Stop();
				envSESource.clip = null;

				playingEnvSE = false;
			}
		}
	}


	/// <summary>
	/// SE再生
	/// </summary>
	public void PlayTrainSE( float time )
	{
		// A new sound starts looped at master volume, and the next Update replaces that with the
		// faded volume; nothing plays when no clip is found.
		if( !playingEnvSE )
		{
			envSESource.clip = SoundManager.GetSEAudioClip( SeNo.se281 );

			if( envSESource.clip == null )
			{
				return;
			}

			envSESource.volume = SoundManager.MasterSEVolume;
			envSESource.loop = true;
			envSESource.Play();

			envSETimer = time;

			playingEnvSE = true;
		}
		else
		{
			// While playing, the timer only grows: 0.5 seconds left and a call with 2 gives 2, but
			// a call with 0.3 leaves it unchanged.
			if( envSETimer < time )
			{
				envSETimer = time;
			}
		}
	}
}
