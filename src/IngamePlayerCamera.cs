/*
 * Drives the race camera that follows the player and, while the game is paused, an orbiting free
 * camera worked by touch or mouse. Each frame Update mirrors PauseManager.IsPause into IsPause,
 * which sets Time.timeScale, and forces FreeCamera off whenever there is no pause. LateUpdate then
 * either runs the free camera and stage clipping while paused, or picks one of three follow
 * methods, applies field of view and shake, clips stage parts and copies to child and depth.
 * Turning FreeCamera on saves the pose, hides HUD, popups and enemy symbols, and seeds the orbit
 * angles from the current view. Turning it off restores them.
 */
using UnityEngine;

public class IngamePlayerCamera : IngameCameraBase
{
	/// <summary>
	/// カメラのスタティック設定値
	/// Editorで変更できるようにSerializable
	/// </summary>
	[System.Serializable]
	private class CameraSetting
	{
		[SerializeField]
		public float _distance;                     // プレイヤーから後ろに下がる有効距離
		[SerializeField]
		public float _height;                       // 高さ(Y座標）
		[SerializeField]
		public float _heightDamping;
		[SerializeField]
		public float _rotationDamping;              // 回転のなめらかさ
		[SerializeField]
		public float _lookAtZoffset;                // 注視点のZ座標補正値（前（上）後（下） +-）
		[SerializeField]
		public float _xAngle;                       //ｘ回転
		[SerializeField]
		public float _fov = 50;                     //視野角
	}

	public enum TapStates
	{
		None,
		MultiTap,
		SingleTap
	}

	#region 定数
	/// <summary>ドリフトのカメラぶれをしきい値で止める</summary>
	private const float zRotLimit       = 5;
	/// <summary>カメラぶれの加速値</summary>
	private const float zRotSpeed       = 5;

	///<summary>ドリフト終了でカメラを戻す速度</summary>
	private const float zRotReverseSpeed = 10;

	public const float PIover2 = Mathf.PI / 2f;
	#endregion

	#region フィールド
	//ゲームがポーズならtrue
	private bool _IsPause;

	/// <summary>
	/// 注視の対象プレイヤー
	/// 0プレイヤー
	/// 1対戦相手
	/// </summary>
	ActorPlayer targetPlayer;
	ActorPlayer rivalPlayer;

	[SerializeField]
	private CameraSetting _cameraSetting;
	/// <summary>
	/// Set to _cameraSetting on each unpaused LateUpdate that has a target; the free camera reads
	/// its _distance while paused, so it uses the value from the last such frame.
	/// </summary>
	CameraSetting currentSetting;

	/// <summary>
	/// Drift roll in degrees, kept within plus or minus zRotLimit by LookAtPlayerAndRival.
	/// </summary>
	private float zRot;                     // ドリフト時の振動


	//カメラの　現在位置、回転の記録変数
	private Vector3 oldOffset;
	/// <summary>
	/// oldXRot and oldOffset hold last frame's eased pitch and camera offset, so
	/// LookAtPlayerAndRival can ease from them; Warp turns oldOffset along with a teleport.
	/// </summary>
	private Quaternion oldXRot;


	[SerializeField]
	private Shader _DoFShader = null;
	public Shader DoFShader { get { return _DoFShader; } }
	[SerializeField]
	private float _DoFFocalDistance = 3.5f;
	public float DoFFocalDistance { get { return _DoFFocalDistance; } }
	[SerializeField]
	private float _DoFFocalSize = 0.05f;
	public float DoFFocalSize { get { return _DoFFocalSize; } }
	[SerializeField]
	private float _DoFAperture = 0.5f;
	public float DoFAperture { get { return _DoFAperture; } }
	[SerializeField]
	private float _DoFMaxBlurDistance = 2f;
	public float DoFMaxBlurDistance { get { return _DoFMaxBlurDistance; } }


	/// <summary>
	/// カメラ自由操作用フラグ
	/// </summary>
	private bool _FreeCamera;

	/// <summary>注視点</summary>
	private Vector3 _GazePoint;
	/// <summary>カメラの上下角度(ピッチ)</summary>
	private float _FreeCameraElevation;
	/// <summary>カメラの水平回転角度(ヨー)</summary>
	private float _FreeCameraAzimuth;

	/// <summary>1フレーム前のタッチ数</summary>
	private int PreviousFrameTouchNum;
	/// <summary>マウスを押した位置</summary>
	private Vector3 previousMousePosOnRightClick;
	/// <summary>一本指で触れ始めた座標</summary>
	private Vector2 SingleTapStartPos;
	/// <summary>一本指で触れ始めた座標</summary>
	private Vector2 PreviousFrameTouchPos;
	/// <summary>一本指で触れ始めた時刻</summary>
	private float SingleTapStartTime;
	/// <summary>
	/// A press shorter than this many unscaled seconds counts as a tap in SingleTapEnd and switches
	/// the free camera off.
	/// </summary>
	[SerializeField]
	private float _FreeCameraTapThresholdTime = 0.1f;
	public float FreeCameraTapThresholdTime { get { return _FreeCameraTapThresholdTime; } }
	/// <summary>一本指でタッチしたフィンガーID</summary>
	private int SingleTapFingerID;
	/// <summary>二本指でタッチしたフィンガーID</summary>
	private int MultiTapFinger1;
	/// <summary>1フレーム前の二本指でタッチした座標</summary>
	private Vector2 PreviousFrameMultiTouchPos1;
	/// <summary>二本指でタッチしたフィンガーID</summary>
	private int MultiTapFinger2;
	/// <summary>1フレーム前の二本指でタッチした座標</summary>
	private Vector2 PreviousFrameMultiTouchPos2;

	public float YRotOffset
	{
		get;set;
	}
	public bool IsMotionCheck
	{
		get; set;
	}

	#endregion

	#region プロパティ


	private bool IsPause
	{
		get
		{
			return _IsPause;
		}
		set
		{
			// Only a real change touches Time.timeScale: while paused it is float.Epsilon, the
			// smallest positive float rather than 0, and it returns to 1 when the pause ends.
			if (_IsPause == value)
			{
				return;
			}
			_IsPause = value;
			Time.timeScale = _IsPause ? float.Epsilon : 1f;
		}
	}


	public ActorPlayer TargetPlayer
	{
		get
		{
			return this.targetPlayer;
		}
		set
		{
			this.targetPlayer = value;
		}
	}

	public ActorPlayer RivalPlayer
	{
		get
		{
			return this.rivalPlayer;
		}
		set
		{
			this.rivalPlayer = value;
		}
	}

	public UnityStandardAssets.ImageEffects.DepthOfField DofComponent
	{
		get; private set;
	}

	/// <summary>戦闘用カメラの上下可動範囲</summary>
	public Vector2 FreeCameraElevationMinMaxRadian
	{
		// The serialized limits are in degrees and are converted here so the elevation clamp
		// compares radians; the default (-60, 80) becomes about (-1.047, 1.396).
		get { return this._FreeCameraElevationMinMax * Mathf.Deg2Rad; }
	}
	[SerializeField]
	private Vector2 _FreeCameraElevationMinMax = new Vector2(-60, 80);
	/// <summary>戦闘用カメラごとの注視点可動範囲(min)</summary>
	public Vector3 FreeCameraGazePointBoxMin
	{
		get { return this._FreeCameraGazePointBoxMin; }
	}
	[SerializeField]
	private Vector3 _FreeCameraGazePointBoxMin = new Vector3(-5, -2, -5);
	/// <summary>戦闘用カメラごとの注視点可動範囲(max)</summary>
	public Vector3 FreeCameraGazePointBoxMax
	{
		get { return this._FreeCameraGazePointBoxMax; }
	}
	[SerializeField]
	private Vector3 _FreeCameraGazePointBoxMax = new Vector3(5, 4, 5);


	/// <summary>このオブジェクトの本来の座標値。戦闘用カメラに切り替わった時に一時記憶する</summary>
	private Vector3 BackupPosForFreeCamera
	{
		get; set;
	}
	/// <summary>このオブジェクトの本来の角度値。戦闘用カメラに切り替わった時に一時記憶する</summary>
	private Quaternion BackupRotForFreeCamera
	{
		get; set;
	}

	/// <summary>戦闘用カメラが中心とする座標値</summary>
	private Vector3 FreeCameraGazeCenter
	{
		get; set;
	}

	/// <summary>
	/// 戦闘用カメラの状態到達用プロパティ
	/// あるプロパティで、カメラがfree状態に変更された時の処理</summary>
	public bool FreeCamera
	{
		get
		{
			return this._FreeCamera;
		}
		set
		{
			// The handler runs before the field is written and only on an actual change, so
			// assigning the same value twice does not back up or restore the pose a second time.
			if (_FreeCamera != value)
			{
				// 変数変更されたを検知して、
				OnChangedFreeCameraState(value);
			}
			_FreeCamera = value;
		}
	}

	private void OnChangedFreeCameraState(bool _isEnabled)
	{
		// DofComponent is null unless Start added it, which does not happen while
		// GetDoFAvailableDevice returns false.
		if (DofComponent != null)
		{
			// 被写界深度の有効無効も変えています
			DofComponent.enabled = _isEnabled;
		}

		// キャンバス（一番最背面のダミーと、一番最前面のUI）を無効無効化
		IngameSingletonBase<IngameUIManager>.Instance.HUDCanvas.enabled = !_isEnabled;
		IngameSingletonBase<IngameUIManager>.Instance.PopupRootCanvas.enabled = !_isEnabled;
		// シンボル系も無効化
		var enemySymbols = FindObjectsOfType<IngameEnemySymbol>();
		foreach (var i in enemySymbols)
		{
			i.SetActive(!_isEnabled);
		}

		// このオブジェクトの向きだの位置だのを制御
		if (_isEnabled)
		{
			// 非Freeがアクティブから切り替わった時

			// 戻す用に一回記憶
			BackUpPosRotForFreeCamera();

			// 現在の向きを参考にして初期化
			InitFreeCamera();
		}
		else
		{
			// Freeがアクティブから切り替わった時
			// 戻す
			ResetPosRotOfFreeCamera();
		}
	}

	/// <summary>
	/// 本来のカメラ位置、角度をfreeカメラが動く用に一時記憶しておくメソッド
	/// 変数 backupPosRotForFreeCameraに保存します。
	/// </summary>
	private void BackUpPosRotForFreeCamera()
	{
		// Called when free mode turns on, before InitFreeCamera; ResetPosRotOfFreeCamera puts this
		// pose back when free mode turns off.
		BackupPosForFreeCamera = transform.position;
		BackupRotForFreeCamera = transform.rotation;
	}

	/// <summary>
	/// 保存しておいた値に戻す。
	/// 戦闘用カメラから通常カメラに戻す時に使用しています。
	/// </summary>
	private void ResetPosRotOfFreeCamera()
	{
		transform.position = BackupPosForFreeCamera;
		transform.rotation = BackupRotForFreeCamera;
	}

	/// <summary>注視点プロパティ</summary>
	private Vector3 GazePoint
	{
		get
		{
			return this._GazePoint;
		}
		set
		{
			this._GazePoint = value;
			// Clamps each world axis separately to the box from FreeCameraGazePointBoxMin to
			// FreeCameraGazePointBoxMax around FreeCameraGazeCenter: with the defaults and a
			// center at (0,0,0), setting (7,-3,1) stores (5,-2,1).
			Vector3 gazePoint = _GazePoint - FreeCameraGazeCenter;
			if (gazePoint.x > FreeCameraGazePointBoxMax.x)
			{
				this._GazePoint.x = FreeCameraGazeCenter.x + FreeCameraGazePointBoxMax.x;
			}
			if (gazePoint.x < FreeCameraGazePointBoxMin.x)
			{
				this._GazePoint.x = FreeCameraGazeCenter.x + FreeCameraGazePointBoxMin.x;
			}
			if (gazePoint.y > FreeCameraGazePointBoxMax.y)
			{
				this._GazePoint.y = FreeCameraGazeCenter.y + FreeCameraGazePointBoxMax.y;
			}
			if (gazePoint.y < FreeCameraGazePointBoxMin.y)
			{
				this._GazePoint.y = FreeCameraGazeCenter.y + FreeCameraGazePointBoxMin.y;
			}
			if (gazePoint.z > FreeCameraGazePointBoxMax.z)
			{
				this._GazePoint.z = FreeCameraGazeCenter.z + FreeCameraGazePointBoxMax.z;
			}
			if (gazePoint.z < FreeCameraGazePointBoxMin.z)
			{
				this._GazePoint.z = FreeCameraGazeCenter.z + FreeCameraGazePointBoxMin.z;
			}
		}
	}

	/// <summary>カメラの上下角度(ピッチ)</summary>
	private float FreeCameraElevation
	{
		get
		{
			return this._FreeCameraElevation;
		}
		set
		{
			this._FreeCameraElevation = value;
			if (_FreeCameraElevation < FreeCameraElevationMinMaxRadian.x)
			{
				_FreeCameraElevation = FreeCameraElevationMinMaxRadian.x;
			}
			if (_FreeCameraElevation > FreeCameraElevationMinMaxRadian.y)
			{
				_FreeCameraElevation = FreeCameraElevationMinMaxRadian.y;
			}
		}
	}
	/// <summary>カメラの水平回転角度(ヨー)</summary>
	private float FreeCameraAzimuth
	{
		get
		{
			return this._FreeCameraAzimuth;
		}
		set
		{
			this._FreeCameraAzimuth = value;
			// Wraps into the range from -π up to but not including π by whole turns, so 4.0
			// becomes 4.0 - 2π ≈ -2.283; the loops also handle values several turns away.
			while (_FreeCameraAzimuth >= Mathf.PI)
			{
				_FreeCameraAzimuth -= Mathf.PI * 2;
			}
			while (_FreeCameraAzimuth < -Mathf.PI)
			{
				_FreeCameraAzimuth += Mathf.PI * 2;
			}
		}
	}
	/// <summary>カメラのロール回転角度</summary>
	private float FreeCameraRoll
	{
		get; set;
	}

	/// <summary>
	/// 戦闘用カメラの初期化処理
	/// </summary>
	private void InitFreeCamera()
	{
		// eyeDirection is the camera's unit backward vector, pointing from the point it looks at
		// back toward the camera.
		Vector3 eyeDirection = this.transform.rotation * Vector3.forward * (-1);
		// 実際の注視点と注視点中心が一致しているときに、カメラが dist の位置になるようにしている
		FreeCameraGazeCenter = this.transform.position - eyeDirection * currentSetting._distance;
		// The center lies _distance ahead of the camera. Elevation is then Asin of eyeDirection.y
		// and azimuth is Atan2(z, x), which UpdateFreeCamera's vector (cos e·cos a, sin e, cos
		// e·sin a) inverts. So the first orbit update puts the camera back where it was, unless
		// the elevation clamp changed the angle.
		GazePoint = FreeCameraGazeCenter;
		// ロール角度を初期化
		FreeCameraRoll = 0;

		// 上下角度を保存
		FreeCameraElevation = Mathf.Asin(eyeDirection.y);

		// 水平角度を保存
		FreeCameraAzimuth = GetAtan2Radian(eyeDirection.z, eyeDirection.x);
	}

	/// <summary>
	/// 範囲外でもAtan2を計算してくれる便利メソッド
	/// </summary>
	/// <param name="_v1">計算する引数1</param>
	/// <param name="_v2">計算する引数2</param>
	/// <returns>計算結果</returns>
	private float GetAtan2Radian(float _v1, float _v2)
	{
		// Atan2 already covers all four quadrants, so the result is used as is.
		return Mathf.Atan2(_v1, _v2);
	}


	/// <summary>
	/// 戦闘用カメラの更新処理
	/// LateUpdate(ポーズ中)から実行
	/// </summary>
	private void UpdateFreeCamera()
	{
		//マウス、タッチとも位置取得検索
		UpdateTouches();
		// Stored only after UpdateTouches, which compares against last frame's count; storing it
		// first would make every touch look like a continuation, so no swipe or pinch would ever
		// start.
		PreviousFrameTouchNum = Input.touchCount;
		// Mouse input is read every frame as well; its else-if chain gives the left button
		// priority over the right button, and the right button over the wheel.
		UpdateMouse();

		//マウス、マルチタッチで起動しない場合は、移動制御系の処理をしない
		if (!this.FreeCamera)
		{
			// Input is tracked even with FreeCamera off, but the pose changes only while it is on;
			// a short tap handled just above can switch it off within this same call.
			return;
		}

		//周囲の物体に対しての計算用
		Vector3 vector = new Vector3(
			Mathf.Cos(FreeCameraElevation) * Mathf.Cos(FreeCameraAzimuth),
			Mathf.Sin(FreeCameraElevation),
			Mathf.Cos(FreeCameraElevation) * Mathf.Sin(FreeCameraAzimuth));

		//移動後のカメラの位置
		this.transform.position = GazePoint + vector * (currentSetting._distance);

		//物体をとらえるカメラの状態
		Quaternion rotate = Quaternion.LookRotation(-vector);
		// The vector built above is the unit direction from the gaze point to the camera;
		// elevation 0 and azimuth 0 give (1,0,0), placing the camera _distance along +x.
		// LookRotation(-vector) faces the gaze point, and the roll, in degrees and always 0 here,
		// turns about the view axis.
		this.transform.rotation = rotate * Quaternion.AngleAxis(FreeCameraRoll, Vector3.forward);
	}

	/// <summary>
	/// 一本指でスワイプによる、カメラの位置を少しずらして注視点移動
	/// UpdateTouchs(シングルタッチ時)や
	/// UpdateMouse(左クリック)から実行可能
	/// </summary>
	/// <param name="_moveInches">1フレーム内で動かした位置</param>
	private void UpdateElevAzim(Vector2 _moveInches)
	{
		// Each inch of drag turns the view by 2 radians: a 0.5 inch swipe to the right adds 1
		// radian (about 57°) of azimuth, and the setters then wrap and clamp the result.
		FreeCameraAzimuth += _moveInches.x * 2;
		FreeCameraElevation += _moveInches.y * 2;
	}

	/// <summary>
	/// 二本指で画面挟み込み操作によるズーム、注視点移動
	/// MultiTapContinue(マルチタッチ時)から実行
	/// </summary>
	/// <param name="_previousTouch1">完全に前フレーム時に１本目に触れていた位置</param>
	/// <param name="_previousTouch2">完全に前フレーム時に２本目に触れていた位置</param>
	/// <param name="_currentTouch1">現在の１本目の触れている位置</param>
	/// <param name="_currentTouch2">現在の２本目の触れている位置</param>
	private void UpdateMultiTap(Vector2 _previousTouch1, Vector2 _previousTouch2, Vector2 _currentTouch1, Vector2 _currentTouch2)
	{
		//注視点移動用計算を行い、実行
		Vector2 deltaOfSum = (_currentTouch1 - _previousTouch1 + (_currentTouch2 - _previousTouch2)) * 0.5f;
		// The average movement of both fingers pans, and the change in the distance between them
		// becomes z, movement along the view: fingers spreading from 1.0 to 1.2 inches apart give
		// z = 0.2.
		Vector2 currentClop = _currentTouch1 - _currentTouch2;
		Vector2 previousClop = _previousTouch1 - _previousTouch2;
		float deltaClop = currentClop.magnitude - previousClop.magnitude;
		Vector3 deltaGazePointValue = new Vector3(deltaOfSum.x, deltaOfSum.y, deltaClop);
		// UpdateGazePoint multiplies by zRotReverseSpeed (10), so that 0.2 inch spread moves the
		// gaze 2 units forward.
		UpdateGazePoint(deltaGazePointValue);
	}

	/// <summary>
	/// 注視点を直接移動させるメソッド
	/// UpdateMultiTap(2本指で移動した時)や
	/// UpdateMouseのマウスホイールを動かした、
	/// マウスの右ボタンを押しながら起動から実行
	/// </summary>
	/// <param name="_deltaPosInches">移動値</param>
	private void UpdateGazePoint(Vector3 _deltaPosInches)
	{
		// Converts the input from camera axes (x right, y up, z forward) to world axes before
		// scaling by zRotReverseSpeed; the GazePoint setter then clamps the result to the box.
		_deltaPosInches = this.transform.rotation * _deltaPosInches;
		this.GazePoint += _deltaPosInches * (zRotReverseSpeed);
	}




	/// <summary>
	/// スマートフォン対応用、注視点、一本指でスワイプ、二本指で挟み込みタッチかを判定（FreeCamera用）
	/// UpdateFreeCamera(マウスで移動した時、スマートフォンで移動した時)から実行
	/// </summary>
	private TapStates TapState
	{
		get; set;
	}
	/// <summary>
	/// FreeCameraのスワイプ操作の判定記録を忘れる
	/// （ポーズをやめた時、スワイプを終了時などに実行）
	/// </summary>
	private void ResetTouches()
	{
		// Only TapState is cleared; the stored positions and finger IDs stay until the next start
		// overwrites them.
		TapState = TapStates.None;
	}

	/// <summary>
	/// スマートフォンの戦闘用カメラを動かすため、スワイプやダブルスワイプか校されるメソッド
	/// UpdateFreeCamera(マウスで移動した時、スマートフォンで移動した時)から実行
	/// </summary>
	private void UpdateTouches()
	{
		// Only the first two touches are read. A pinch starts when the touch count rises from zero
		// or one, and continues while there were already two or more last frame.
		if (Input.touchCount > 1)
		{
			//インガメで2本指で選んでいない場合
			if (PreviousFrameTouchNum == 1 || PreviousFrameTouchNum == 0)
			{
				//2本指関数を実行
				MultiTapStart(Input.touches[0], Input.touches[1]);
				return;
			}
			else
			{
				//2本指関数を実行
				MultiTapContinue(Input.touches[0], Input.touches[1]);
				return;
			}
		}
		else if (Input.touchCount == 1)
		{
			Touch touch = Input.touches[0];
			// A single swipe starts only after a frame with no touches. Dropping from two fingers
			// to one reaches SingleTapContinue, which ignores it while TapState is MultiTap, so
			// orbiting resumes only after all fingers are lifted.
			if (PreviousFrameTouchNum == 0)
			{
				//１本指関数を実行
				SingleTapStart(touch.position, touch.fingerId);
				return;
			}
			else
			{
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					SingleTapEnd(touch.position);
					return;
				}
				else
				{
					SingleTapContinue(touch.position, touch.fingerId);
					return;
				}
			}
		}
	}

	/// <summary>
	/// マウスで戦闘用カメラを動かすため、左クリックによって認識し、
	/// 実行されるメソッド (移動用)
	/// UpdateFreeCamera(スマートフォンでの処理と一緒に)から実行
	/// </summary>
	private void UpdateMouse()
	{
		// The mouse reuses the single-swipe path with finger ID 0.
		if (Input.GetMouseButtonDown(0))
		{
			//マウスの左クリックを押した処理を実行
			SingleTapStart(Input.mousePosition, 0);
		}
		else if (Input.GetMouseButton(0))
		{
			//マウスの左クリックを押し続けた処理を実行
			SingleTapContinue(Input.mousePosition, 0);
		}
		else if (Input.GetMouseButtonUp(0))
		{
			//マウスの左クリックを押しやめた処理を実行
			SingleTapEnd(Input.mousePosition);
		}
		else if (Input.GetMouseButtonDown(1))
		{
			//マウスの右クリックを押した処理を実行
			previousMousePosOnRightClick = Input.mousePosition;
		}
		else if (Input.GetMouseButton(1))
		{
			//マウスの右クリックを押し続ける処理を実行
			Vector3 deltaMousePos = Input.mousePosition - previousMousePosOnRightClick;
			// Pixels become inches, and dividing by zRotReverseSpeed cancels UpdateGazePoint's
			// factor of 10, so a right-drag moves the gaze one unit per inch; the stored position
			// is then updated so the next frame measures only new movement.
			deltaMousePos = PixelToInces(deltaMousePos);
			UpdateGazePoint(deltaMousePos / zRotReverseSpeed);
			previousMousePosOnRightClick = Input.mousePosition;
		}
		else if (Input.mouseScrollDelta.y != 0)
		{
			//マウスホイールを動かした処理を実行
			Vector3 deltaValue = new Vector3(0, 0, Input.mouseScrollDelta.y / zRotReverseSpeed);
			// By the same cancellation, a wheel delta of 1 moves the gaze 1 unit along the view.
			UpdateGazePoint(deltaValue);
		}
	}

	/// <summary>
	/// シングルスワイプを開始した時の初期設定メソッド
	/// UpdateTouches(タッチした時)から実行
	/// </summary>
	/// <param name="_pos">タッチした座標</param>
	/// <param name="_fingerID">タッチした指のID(マルチ処理用)</param>
	private void SingleTapStart(Vector2 _pos, int _fingerID)
	{
		TapState = TapStates.SingleTap;
		SingleTapStartPos = _pos;
		PreviousFrameTouchPos = _pos;
		// Unscaled time keeps counting while the pause holds Time.timeScale at float.Epsilon.
		SingleTapStartTime = Time.unscaledTime;
		SingleTapFingerID = _fingerID;
	}

	/// <summary>
	/// シングルスワイプ中に実行され続けるメソッド
	/// UpdateTouches(タッチし続けている時)から実行
	/// </summary>
	/// <param name="_pos">タッチした座標</param>
	/// <param name="_fingerID">タッチした指のID(マルチ処理用)</param>
	private void SingleTapContinue(Vector2 _pos, int _fingerID)
	{
		if (TapState != TapStates.SingleTap)
		{
			return;
		}

		// A different finger ends the swipe, and if the press was short that also switches the
		// free camera off.
		if (_fingerID != SingleTapFingerID)
		{
			SingleTapEnd(_pos);
			return;
		}



		// The delta is taken against the previous frame, not the start position, so each frame
		// adds only its own movement.
		Vector2 delta = _pos - PreviousFrameTouchPos;
		UpdateElevAzim(PixelToInces(delta));

		PreviousFrameTouchPos = _pos;
	}

	/// <summary>
	/// シングルスワイプを終了した時に実行されるメソッド
	/// UpdateTouches(タッチをやめた時や、それ以外のマルチタッチを検出した時)から実行
	/// </summary>
	/// <param name="_pos">タッチをやめた時の座標</param>
	private void SingleTapEnd(Vector2 _pos)
	{
		// Only duration is tested: with a threshold of 0.1 s, a press from 5.00 s to 5.05 s
		// switches the free camera off and restores the saved pose, even if the finger moved.
		if (Time.unscaledTime - SingleTapStartTime < FreeCameraTapThresholdTime)
		{
			FreeCamera = false;
		}

		ResetTouches();
	}


	/// <summary>
	/// ダブルスワイプを開始した時の初期設定メソッド
	/// UpdateTouches(タッチした時)から実行
	/// </summary>
	/// <param name="_touch1">1本目の指</param>
	/// <param name="_touch2">2本目の指</param>
	private void MultiTapStart(Touch _touch1, Touch _touch2)
	{
		TapState = TapStates.MultiTap;
		MultiTapFinger1 = _touch1.fingerId;
		MultiTapFinger2 = _touch2.fingerId;
		PreviousFrameMultiTouchPos1 = _touch1.position;
		PreviousFrameMultiTouchPos2 = _touch2.position;
	}

	/// <summary>
	/// ダブルスワイプ中に実行され続けるメソッド
	/// </summary>
	/// <param name="_touch1">1本目の指</param>
	/// <param name="_touch2">2本目の指</param>
	private void MultiTapContinue(Touch _touch1, Touch _touch2)
	{
		if (TapState != TapStates.MultiTap)
		{
			return;
		}

		// Both finger IDs must match in the same order as at the start. Any change ends the pinch,
		// and a new one needs the touch count to fall to one or zero first.
		if (MultiTapFinger1 != _touch1.fingerId || MultiTapFinger2 != _touch2.fingerId)
		{
			MultiTapEnd();
			return;
		}

		// Both the previous and the current positions are converted to inches before the pan and
		// pinch math.
		UpdateMultiTap(
			PixelToInces(PreviousFrameMultiTouchPos1),
			PixelToInces(PreviousFrameMultiTouchPos2),
			PixelToInces(_touch1.position),
			PixelToInces(_touch2.position));

		PreviousFrameMultiTouchPos1 = _touch1.position;
		PreviousFrameMultiTouchPos2 = _touch2.position;
	}

	/// <summary>
	/// ダブルスワイプを終了した時に実行されるメソッド
	/// ダブルスワイプからほかの認識方法に変わった時は、
	/// 1本目に一気になるように強制的に再接続させるために実行
	/// </summary>
	private void MultiTapEnd()
	{
		ResetTouches();
	}


	/// <summary>
	/// 引数の座標を画面のdpiで割って、Unityの座標単位から、インチに直します。
	/// </summary>
	/// <param name="_pixelCoord">Unityの座標</param>
	/// <returns>インチに直った座標</returns>
	private Vector2 PixelToInces(Vector2 _pixelCoord)
	{
		// Screen.dpi can be 0 where the density is unknown; 100 is assumed then.
		return _pixelCoord / (Screen.dpi > 0 ? Screen.dpi : 100f);
	}

	#endregion

	private void Start()
	{
		// The depth-of-field component is added disabled; OnChangedFreeCameraState enables it only
		// while the free camera is on.
		if (GetDoFAvailableDevice())
		{
			//被写界深度のコンポーネントを張り付け
			DofComponent = gameObject.AddComponent<UnityStandardAssets.ImageEffects.DepthOfField>();

			DofComponent.dofHdrShader = this.DoFShader;
			DofComponent.focalLength = this.DoFFocalDistance;
			DofComponent.blurSampleCount = UnityStandardAssets.ImageEffects.DepthOfField.BlurSampleCount.Low;
			DofComponent.focalSize = this.DoFFocalSize;
			DofComponent.aperture = this.DoFAperture;
			DofComponent.maxBlurSize = this.DoFMaxBlurDistance;
			DofComponent.enabled = false;
		}
	}

	private static bool GetDoFAvailableDevice()
	{
		// Always false, so Start never adds the component and DofComponent stays null.
		return false;
	}


	/// <summary>
	/// Runs before LateUpdate. Any frame without a pause forces FreeCamera off, which restores the
	/// saved pose and shows the HUD again, so the free camera lasts only as long as a pause.
	/// </summary>
	private void Update()
	{
		//停止している場合
		if (PauseManager.IsPause)
		{
			IsPause = true;
			return;
		}
		IsPause = false;

		//停止していない場合
		FreeCamera = false;
	}



	private void LateUpdate()
	{
		// While paused, only the free camera (if on) and clipping run. Clipping here passes the
		// world position, while the unpaused path below passes localPosition.
		if (IsPause)
		{
			if (FreeCamera)
			{
				UpdateFreeCamera();
			}

			IngameSingletonBase<IngameStageManager>.Instance.ClipStageParts(
				transform.position,
				transform.forward
			);

			return;
		}

		if (targetPlayer == null)
		{
			return;
		}

		// Reassigned on every unpaused frame before any follow method reads it.
		currentSetting = _cameraSetting;

		// If team 0's AutoPlayMode is 2, the auto-play view is used; otherwise IsMotionCheck
		// chooses the parallel follow over the player-and-rival view.
		IngameTeam team = IngameSingletonBase<ActorManager>.Instance.GetTeam(0);

		if(team.AutoPlayMode == 2)
		{
			UpdateAutomodeCameraMode2();
		}
		else
		{
			//カメラの「元」座標値、角度を記録しておく
			BackupOrgPosRot();


			if (IsMotionCheck)
			{
				LookAtPlayer_Parallel();
			}
			else
			{
				LookAtPlayerAndRival();
			}
		}

		// The field of view is taken from the setting on every unpaused frame, after positioning.
		ThisCamera.fieldOfView = currentSetting._fov;

		//カメラシェイク
		Shake();

		IngameSingletonBase<IngameStageManager>.Instance.ClipStageParts(
			transform.localPosition,
			transform.forward
		);

		CopyToChild();
		CopyToDepth();
	}


	public void OnChangeAutoPlay(int autoplayMode)
	{
	}

	private void UpdateAutomodeCameraMode2()
	{
		float deltaTime = Time.deltaTime;
		float yPos = 0.0f;

		// The yaw offset depends on the player index: 0 and any unlisted index use -20°, 1 uses
		// 60° and 2 uses -60°. The extra 180° below turns it to face from behind, so index 1
		// rotates the direction by 240°.
		switch (TargetPlayer.MyIndex)
		{
			case 0:
			default:
				yPos = -20.0f;
				break;
			case 1:
				yPos = 60.0f;
				break;
			case 2:
				yPos = -60.0f;
				break;
		}

		// Only the yaw of the current rotation is kept and eased toward the target by
		// rotationDamping times deltaTime each frame; a damping of 2 at 60 fps moves about 3% of
		// the way. The camera sits _distance times 0.5 plus 1 behind the player (4 units for a
		// distance of 6), with no height added.
		Vector3 targetDir = TargetPlayer.Move.PostureTargetDir;
		targetDir.Normalize();

		// キャラ回転値＋真後ろ回転値 （アニメ等で上下が反転しているので回転方向も補正）
		targetDir = Quaternion.Euler(0.0f, yPos + 180.0f, 0.0f) * targetDir;

		// 目標の回転値
		Quaternion targetQt = Quaternion.Euler(0.0f, MathUtil.CalcYAxisRotation(targetDir), 0.0f);



		// やってきた方向
		Quaternion currentQt = Quaternion.Euler(0.0f, transform.localRotation.eulerAngles.y, 0.0f);

		// 徐々に目標の回転をする
		currentQt = Quaternion.Slerp(currentQt, targetQt, currentSetting._rotationDamping * deltaTime);

		// カメラの位置を、プレイヤー位置から後ろを向かせて、距離分下げる
		Vector3 currentPos = TargetPlayer.transform.localPosition - currentQt * Vector3.forward * (currentSetting._distance * 0.5f + 1.0f);



		// カメラに反映
		transform.localPosition = currentPos;
		transform.localRotation = currentQt;
	}
	private void LookAtPlayer_Parallel()
	{
		// Same yaw easing as the auto-play view, but turned by YRotOffset and aimed at the player
		// minus MoveTargetOffset in the camera's yaw frame, with the full _distance behind, raised
		// by _height, and no pitch or roll.
		float deltaTime = Time.deltaTime;

		// 目標とするプレイヤーの移動方向
		Vector3 targetDir = TargetPlayer.Move.PostureTargetDir;
		targetDir.Normalize();
		// プレイヤー方向に合わせるため、YRotOffset分回転させる
		targetDir = Quaternion.Euler(0, YRotOffset, 0) * targetDir;

		// 目標の回転値
		Quaternion targetQt = Quaternion.Euler(0.0f, MathUtil.CalcYAxisRotation(targetDir), 0.0f);



		// やってきた方向
		Quaternion currentQt = Quaternion.Euler(0.0f, transform.localRotation.eulerAngles.y, 0.0f);

		// 徐々に目標の回転をする
		currentQt = Quaternion.Slerp(currentQt, targetQt, currentSetting._rotationDamping * deltaTime);

		// プレイヤー位置を目標点とする
		Vector3 targetPos = TargetPlayer.transform.localPosition - currentQt * TargetPlayer.Move.MoveTargetOffset;
		// カメラの位置を、目標位置から後ろを向かせて、距離分下げる
		Vector3 currentPos = targetPos - currentQt * Vector3.forward * currentSetting._distance;
		//カメラの高さを反映
		currentPos.y += currentSetting._height;



		// カメラに反映
		transform.localPosition = currentPos;
		transform.localRotation = currentQt;
	}

	/// <summary>
	/// プレイヤーを注視するメソッド（自機と敵機も注視）
	/// </summary>
	private void LookAtPlayerAndRival()
	{
		ActorPlayer me = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(0);
		ActorPlayer rival = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1);
		float streakLen = 0.0f;
		// When both active players exist and player 0 leads, the camera pulls back by the lead
		// measured along the route: a progress gap of 0.02 with a RouteLength of 1000 adds 20
		// units.
		if (me != null && rival != null && me.Move.Progress > rival.Move.Progress)
		{
			streakLen = (me.Move.Progress - rival.Move.Progress) * IngameStageManager.RouteLength;
		}

		float deltaTime = Time.deltaTime;

		Vector3 dirToNext = TargetPlayer.Move.PostureTargetDir;
		Vector3 dir = this.transform.forward;
		dir.y = 0;
		dir.Normalize();
		// The y of the cross product is positive when the target direction lies to the right of
		// the flattened camera forward; ±0.1 acts as a dead zone, about 5.7° if dirToNext has unit
		// length.
		Vector3 crossValue = Vector3.Cross(dir, dirToNext);
		float yVal = crossValue.y;

		// Roll builds at 5°/s up to ±5° while turning and falls back toward 0 at 10°/s otherwise,
		// so from 5° it settles in 0.5 s.
		if (yVal >= 0.1f)
		{
			zRot += zRotSpeed * deltaTime;
			if (zRot > zRotLimit)
			{
				zRot = zRotLimit;
			}
		}
		else if (yVal <= -0.1f)
		{
			zRot -= zRotSpeed * deltaTime;
			if (zRot < -zRotLimit)
			{
				zRot = -zRotLimit;
			}
		}
		else if (zRot > 0)
		{
			zRot -= zRotReverseSpeed * deltaTime;
			zRot = Mathf.Max(zRot, 0);
		}
		else if (zRot < 0)
		{
			zRot += zRotReverseSpeed * deltaTime;
			zRot = Mathf.Min(zRot, 0);
		}

		Quaternion cameraRot = Quaternion.Euler(0, 0, zRot);

		dirToNext = TargetPlayer.Move.MoveDir;

		// 目標の回転値
		var xDiff = MathUtil.CalcXAxisRotation(dirToNext);
		Quaternion rivalRotX = Quaternion.Euler(xDiff, 0, 0);

		// Pitch toward MoveDir is eased with rotationDamping and kept in oldXRot for the next
		// frame.
		Quaternion currentRotX = Quaternion.Slerp(oldXRot, rivalRotX, currentSetting._rotationDamping * deltaTime);
		oldXRot = currentRotX;


		// 目標の回転値
		dirToNext = TargetPlayer.Move.PostureTargetDir;
		dirToNext.y = 0;
		dirToNext.Normalize();
		// プレイヤー方向に合わせるため、YRotOffset分回転させる
		dirToNext = Quaternion.Euler(0, YRotOffset, 0) * dirToNext;



		// Yaw eases at a fixed rate of 4 times deltaTime rather than with rotationDamping.
		var yDiff = MathUtil.CalcYAxisRotation(dirToNext);
		Quaternion rivalRotY = Quaternion.Euler(0, yDiff, 0);

		// やってきた方向
		Quaternion currentRot = Quaternion.Euler(0, transform.localRotation.eulerAngles.y, 0);

		// 徐々に目標の回転をする
		currentRot = Quaternion.Slerp(currentRot, rivalRotY, 4 * deltaTime);



		// プレイヤー位置を目標点とする
		Vector3 targetPos = TargetPlayer.transform.localPosition - currentRot * TargetPlayer.Move.MoveTargetOffset;
		// カメラの位置を、目標位置から後ろを向かせて、距離分下げる
		Vector3 newOffsetRot = currentRot * currentRotX * Vector3.forward * (currentSetting._distance + streakLen);
		Vector3 currentOffset;
		// The offset, which applies yaw and pitch to _distance plus the streak length, is itself
		// lerped at 4 times deltaTime from last frame's, so sudden distance changes such as a new
		// lead also ease in.
		currentOffset = Vector3.Lerp(oldOffset, newOffsetRot, 4 * deltaTime);
		Vector3 currentPos = targetPos - currentOffset;
		//カメラの高さを反映
		currentPos.y += currentSetting._height;

		// カメラに反映
		transform.localPosition = currentPos;
		oldOffset = currentOffset;

		// The final rotation applies yaw, then the fixed _xAngle tilt, the eased pitch and the
		// drift roll, in that order.
		Quaternion rot = Quaternion.AngleAxis(currentSetting._xAngle, Vector3.right) * currentRotX;
		transform.localRotation = currentRot * rot * cameraRot;
	}

	/// <summary>
	/// ワープ時の演出へのガード
	/// </summary>
	public override void Warp(Vector3 warpStartPos, Vector3 warpEndPos, Quaternion rot)
	{
		// Turning the stored offset by the warp rotation lets the next lerp in
		// LookAtPlayerAndRival start from the warped direction instead of sweeping from the old
		// one.
		base.Warp(warpStartPos, warpEndPos, rot);
		// 記録しておいたオフセットもワープの回転に合わせる
		oldOffset = rot * oldOffset;
	}
}
