/*
 * Builds a horizontal row of town icons for the current fragment and makes the icons swing like
 * pendulums driven by how the row is scrolled. ShowFragment rebuilds the row, sets
 * ShowSlideButton, picks the starting scroll position and caches the NewTownItem components.
 * Update does its per-frame work only while the town is a new town and ShowSlideButton is set: the
 * swing, the background shift and the arrow buttons. HideFragment clears the row and turns that
 * work off. The arrow buttons push the scroll through a stoppable coroutine; only one such push
 * runs at a time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class NewTown : MonoBehaviour {

	[Header("タウン")]
	public Town _town;

	//アイコン制御
	[Header("タウンのプレハブ")]
	public GameObject _NewTownItem;	//タウンを作るplehub
	[Header("シーズンのタイトル")]
	public Text _FragmentTitleText;
	[Header("期間限定行うAP半減のイベント名")]
	public GameObject _LimitedTitleObject;

	//スクロール
	[Header("TownItems")]
	public HorizontalLayoutGroup _TownItems;
	[Header("TownItem")]
	public GameObject _TownItem;
	[Header("ScrollRect")]
	public ScrollRect _ScrollRect;
	//ボタンスクロール
	[Header("LeftButton")]
	public GameObject _LeftButton;
	[Header("RightButton")]
	public GameObject _RightButton;
	//振り子
	[SerializeField]
	private float _PendulumAngularAccel = 0.01f; // 振り子の角加速度
	[SerializeField]
	private float _PendulumGravity = 50f;      // 天井から振り子につけた糸を引っ張っている重力
	[SerializeField]
	private float _PendulumFriction = 5f;     // 振り子がおもりにかかる空気抵抗

	// とりあえずTownItemsにスクリプトがかかっていることにしているので
	// foreach文で全部のTownItem関連の処理をしている..
	private NewTownItem[] NewTownItems;

	/// <summary>
	/// Horizontal step per item, used to offset each line background from the first item.
	/// </summary>
	private int IconWidth = 200;//横幅
	/// <summary>
	/// Normalized margin at each end of the scroll range. The left arrow hides below 0.05 and the
	/// right arrow above 0.95. It is also subtracted from the starting scroll position.
	/// </summary>
	private float SlideArea = 0.05f;
	/// <summary>
	/// Set only by ShowFragment when it builds more than five items, and cleared by HideFragment;
	/// Update does nothing while it is false.
	/// </summary>
	private bool ShowSlideButton;//左右で切り替えるかどうか

	/// <summary>
	/// Last frame's horizontal scroll velocity, kept so the next frame can derive acceleration from
	/// the change.
	/// </summary>
	public float ScrollRectVelocity { get; private set; }

	/// <summary>
	/// Swing angle in radians, kept within -π/2 to π/2.
	/// </summary>
	public float CurrentTownItemsAngle { get; private set; }

	public float currentTownItemsAngularAccel;
	public float CurrentTownItemsAngularVelocity { get; private set; }

	private int VelocityStatus;
	private int ButtonSlideing;
	private int IconStatus;
	private NORVIRIX.CoroutineExecuter ButtonScrollWaiter;

	private float IconRotate;
	private float BGPostionX;
	private int ReturnRotate;
	//振り子
	public float PendulumAngularAccel {
		get { return _PendulumAngularAccel; }
	}
	public float PendulumGravity {
		get { return _PendulumGravity; }
	}
	public float PendulumFriction {
		get { return _PendulumFriction; }
	}
	//角度
	void UpdateRotateVal(float val) {
		// Takes degrees and sets them as the z rotation of each cached item's RotateParent. Null
		// items or parents are skipped, and nothing happens before ShowFragment fills
		// NewTownItems.
		IconRotate = val;
		if (NewTownItems != null) {
			foreach (var item in NewTownItems) {
				if (item == null ||
					item.RotateParent == null) {
					continue;
				}

				item.RotateParent.rotation = Quaternion.Euler(0,0, val);
			};
		}
	}

	//アイコン振り子
	void UpdateIconsRotation()
	{
		// 台座の加速度
		float CurrentAccel = (_ScrollRect.velocity.x - ScrollRectVelocity) / Time.unscaledDeltaTime;
		// Stored only after the acceleration is taken, so the difference spans one frame. Example:
		// velocity rising from 0 to 100 over 0.02 s gives 5000; at angle 0 that becomes an angular
		// push of -5000 × 1 × 0.01 = -50.
		ScrollRectVelocity = _ScrollRect.velocity.x;
		// 振り子の角加速度
		currentTownItemsAngularAccel = -CurrentAccel * Mathf.Cos(CurrentTownItemsAngle) * _PendulumAngularAccel;
		// 天井から振り子につけた糸を引っ張っている重力
		float Gravity = -PendulumGravity * Mathf.Sin(CurrentTownItemsAngle);
		// 振り子がおもりにかかる空気抵抗
		float Friction = -CurrentTownItemsAngularVelocity * PendulumFriction;
		// 振り子の角加速度の更新
		CurrentTownItemsAngularVelocity += (currentTownItemsAngularAccel + Gravity + Friction) * Time.unscaledDeltaTime;
		// 振り子の回転角の更新
		CurrentTownItemsAngle += CurrentTownItemsAngularVelocity * Time.unscaledDeltaTime;
		// 台座が90度以上回ると転倒するので、強制でとめる
		if(CurrentTownItemsAngle < -Mathf.PI/2){
			// Clamps to a quarter turn either way so an icon cannot tip past horizontal.
			CurrentTownItemsAngle = -Mathf.PI / 2f;
		}
		if(CurrentTownItemsAngle > Mathf.PI/2){
			CurrentTownItemsAngle = Mathf.PI / 2f;
		}
		// 回転の適用
		UpdateRotateVal(CurrentTownItemsAngle * Mathf.Rad2Deg);
	}

	/// <summary>
	/// Punches the NewTownItemBase child of every row item around z by ReturnRotate over 1 s, then
	/// sets those bases back to zero rotation after 0.5 s.
	/// </summary>
	IEnumerator Bouncing()
	{
		foreach (Transform ts in _TownItems.transform) {
			iTween.PunchRotation(
				ts.transform.Find ("NewTownItemBase").gameObject,
				iTween.Hash (
					"z", ReturnRotate,
					"time", 1f
				)
			);
		}
		yield return new WaitForSeconds (0.5f);
		foreach (Transform ts in _TownItems.transform) {
				ts.transform.Find ("NewTownItemBase").rotation = Quaternion.Euler (new Vector3(0,0,0));
		}
	}
	// アイコンバックするやつ
	private void SetBGPostion()
	{
		if (ShowSlideButton) {
			// Maps scroll position to a background offset running opposite to it. Position 0 gives
			// 50, 0.5 gives 0 and 1 gives -50; the clamps hold the range during overscroll beyond
			// 0..1.
			BGPostionX = ((_ScrollRect.horizontalNormalizedPosition - 1f) * 100.0f + 50f) * -1;
			if (BGPostionX > 50f) {
				BGPostionX = 50f;
			}
			if (BGPostionX < -50f) {
				BGPostionX = -50f;
			}
			_town.town_bg.transform.localPosition = new Vector3(BGPostionX,0f,0f);
		} else
		{
			// With no scrolling the background sits centred.
			_town.town_bg.transform.localPosition = new Vector3(0f,0f,0f);
		}

	}

	//main
	private void Update()
	{
		// Skips all per-frame work unless a scrollable new-town row is shown.
		if (!_town.IsNewTown || !ShowSlideButton) {
			return;
		}
		// The swing reads this frame's scroll velocity before the arrows are updated from the
		// position.
		UpdateIconsRotation ();
		SetBGPostion ();
		//左右のボタンの制御
		if (_ScrollRect.horizontalNormalizedPosition < SlideArea) {
			_LeftButton.SetActive (false);
		} else {
			_LeftButton.SetActive (true);
		}

		// The right arrow hides once the position is within SlideArea of the right end.
		if (_ScrollRect.horizontalNormalizedPosition > (1 - SlideArea)) {
			_RightButton.SetActive (false);
		} else {
			_RightButton.SetActive (true);
		}

	}
	#region public func
	/// <summary>
	/// Hides both arrows, stops Update's work and destroys the row. Clearing NewTownItems also
	/// makes UpdateRotateVal a no-op.
	/// </summary>
	public void HideFragment()
	{
		_RightButton.SetActive (false);
		_LeftButton.SetActive (false);
		ShowSlideButton = false;

		foreach (Transform item in _TownItems.transform) {
			Destroy (item.gameObject);
		};

		NewTownItems = null;
		// Takes the title from master town TownLayer + 1, so layer 0 shows town 1.
		_FragmentTitleText.text = ModelManager.MasterDataModel.GetTownByID(_town.TownLayer +1).name;

		// Shows the campaign banner with its text when a campaign title exists and hides it when
		// the title is null; this is skipped when no banner is assigned.
		if (_LimitedTitleObject != null) {
			if (ModelManager.UserDataModel.campaign_title == null) {
				_LimitedTitleObject.gameObject.SetActive (false);
			} else {
				_LimitedTitleObject.gameObject.SetActive (true);
				Text _LimitedTitleText = _LimitedTitleObject.gameObject.transform.FindChild ("LimitedTitleText").GetComponent<Text> ();
				_LimitedTitleText.text = ModelManager.UserDataModel.campaign_title;
			}
		}
	}

	//_Town_Layer＊Fragmentごとのアイコンを表示
	public void ShowFragment()
	{
		//fragmentが変更の場合はスキップ
		if (_town.TownLayer != 0) {
			// Does nothing unless TownLayer is 0.
			return;
		}

		//まだ呼ばれていないときスキップ
		if (!_town.IsNewTown) {
			return;
		}

		//先どのTownかをチェックし、背景とタイトルを変更
		int town_id = _town.PrevQuest.Stories [_town.PrevQuest.Stages [_town.Fragments [_town.Town_Layer].local_data_list [0].quest_data [0].stage_id].story_id].town_id;
		// town_id follows the first quest of the first local: its stage_id gives a stage, the
		// stage's story_id gives a story, and the story gives the town. That town's file key
		// chooses the background sprite and its name sets the title.
		_town.town_bg.sprite = _town._Town_BGs [ModelManager.MasterDataModel.GetTownByID(town_id).file];
		_FragmentTitleText.text = ModelManager.MasterDataModel.GetTownByID(town_id).name;

		if (_LimitedTitleObject != null) {
			if (ModelManager.UserDataModel.campaign_title == null) {
				_LimitedTitleObject.gameObject.SetActive (false);
			} else {
				_LimitedTitleObject.gameObject.SetActive (true);
				Text _LimitedTitleText = _LimitedTitleObject.gameObject.transform.FindChild ("LimitedTitleText").GetComponent<Text> ();
				_LimitedTitleText.text = ModelManager.UserDataModel.campaign_title;
			}
		}

		//まず全部のTownItemを消す

		foreach (Transform child in _TownItems.transform) {
			Destroy (child.gameObject);
		};

		//生成！

		GameObject instance;
		GameObject item;
		NewTownItem BaseTownItem = null;

		//以下ラインを表示したりするための設定項目
		int local_count = _town.Fragments [_town.Town_Layer].local_data_list.Length;//ローカルの数。仮作成のIconを表示するかどうかに使用
		// count indexes the item being built; show_item_count counts locals whose current_flag is
		// set.
		int count = 0;
		int show_item_count = 0;

		//last_quest_idを探す＆全部終えてたらfragment＋１
		foreach (var local in _town.Fragments[_town.Town_Layer].local_data_list) {
			// Every current local after the first is marked new while its last quest still has
			// new_flag. With three current locals, only the second and third are checked.
			if (local.current_flag == true) {
				show_item_count++;
				if (show_item_count != 1) {//先頭のクエストじゃない場合のみ処理
					var queset_count = local.quest_data.Length - 1;
					if (local.quest_data [queset_count].new_flag) {
						local.new_flag = true;//まだクリアしてなければnew_flagにする
					}
				}
			}
		}

		foreach (var val in _town.Fragments[_town.Town_Layer].local_data_list) {
			// Per-iteration variable handed to this item's click handler.
			var localDataLocal = val;

			instance = Instantiate (_TownItem) as GameObject;
			instance.transform.localScale = Vector3.one;
			instance.transform.localPosition = Vector3.zero;
			instance.transform.SetParent (_TownItems.transform, false);

			//アイコン自体(仮ButanのPlehab（Icon作らせる用)
			item = Instantiate (_town.town_item) as GameObject;
			item.transform.SetParent (instance.transform.Find ("NewTownItemBase").transform, false);
			//タウンアイコンのPosition
			item.transform.localPosition = new Vector3 (0f, 500f, 0);
			//タウンアイコンのTween Time BaunusTown GoTown
			float TweenTime = 0.03f * count;
			iTween.MoveTo (item.gameObject, iTween.Hash ("y", 0, "time", 0.5f, "delay", TweenTime, "islocal", true, "oncomplete", "TownItemFinish", "oncompletetarget", item.gameObject));

			//Icon部分TownItemsの操作
			TownItem townItem = item.GetComponent<TownItem>();
			// The town is assigned before SetTownIcon runs.
			townItem._town = _town;
			townItem.SetTownIcon(val);

			//クリックイベント
			townItem.GetComponent<Button> ().onClick.AddListener(_town.GetTownQuestEvent (localDataLocal, null));

			//ハミ出す時のアイコンの位置と線の位置を交互に変更する
			var ivent_list = instance.GetComponent<NewTownItem>();
			// Even counts sit at base height; odd counts are raised 50 and get a line moved to
			// (100, -75) and turned -34°. Counts 0, 2, 4 stay low and 1, 3 go high, giving a
			// zigzag.
			if (count % 2 == 0) {//奇数
				instance.transform.Find ("NewTownItemBase").transform.localPosition = new Vector3 (0f, 0, 0);
				ivent_list.SlideArea.localPosition = new Vector3 (0f, 0, 0);
			} else {//偶数
				instance.transform.Find ("NewTownItemBase").transform.localPosition = new Vector3 (0f, 50f, 0);
				ivent_list.SlideArea.localPosition = new Vector3 (0f, 70f, 0);//線の上方修正
				ivent_list.Line.transform.localPosition = new Vector3 (100f, -75f, 0f);
				ivent_list.Line.GetComponent<RectTransform>().Rotate (new Vector3 (0, 0, -34));
				ivent_list.LineBG.transform.localPosition = new Vector3 (100f, -75f, 0f);
				ivent_list.LineBG.GetComponent<RectTransform>().Rotate(new Vector3 (0, 0, -34));

			}

			//最後線は表示しない
			if (count >= local_count - 1) {
				// The last local gets no connecting line.
				ivent_list.Line.gameObject.SetActive (false);
			}

			//新しくなる前でも、最後は非表示にする
			if (count >= show_item_count - 1) {
				// Lines are also hidden from the last current local onward. With show_item_count
				// 3, items with count 2 and up lose their line.
				ivent_list.Line.gameObject.SetActive (false);
			}

			//横線調整
			//横幅を修正するための変数用意
			if (count == 0) {
				// The first item's NewTownItem becomes the anchor for every later line background.
				BaseTownItem = ivent_list;
			}else{
				// Each LineBG is moved under the first item keeping its world position, shifted by
				// IconWidth × count (count 3 gives +600), then moved under the first item's
				// LineBG, so all the backgrounds hang from one parent.
				ivent_list.LineBG.transform.SetParent (BaseTownItem.transform,true);
				ivent_list.LineBG.transform.localPosition += new Vector3( IconWidth * count, 0f, 0.0f);//Townの先端でスクロールバーを置く場合はこっち
				ivent_list.LineBG.transform.SetParent (BaseTownItem.LineBG.transform,true);
			}

			// count is incremented before the check below, so it equals the list length only on
			// the final item.
			count++;

			//最後のLineは非表示にする
			if (count == _town.Fragments [_town.Town_Layer].local_data_list.Length) {
				ivent_list.LineBG.gameObject.SetActive (false);
			}
		}

		//まず横幅修正
		//Townの先端でスクロールバーを置く場合はこっち
		var Rect = (_TownItems.GetComponent (typeof(RectTransform)) as RectTransform);
		// Content width is 130 per local; 8 locals give 1040.
		Rect.sizeDelta = new Vector2 (local_count * 130, 0);

		//画面内に収まる項目数だったならスクロールバーを消しておく
		if( local_count <= 5 )
		{
			// Five or fewer items turn scrolling off, leave Update idle and pin the row at x 320.
			_ScrollRect.enabled = false;
			ShowSlideButton = false;
			_LeftButton.SetActive (false);
			_RightButton.SetActive (false);
			Rect.localPosition = new Vector3 (320.0f, 0f, 0f);
		}else{
			_ScrollRect.enabled = true;
			ShowSlideButton = true;
			// Starts near the last current item; 3 current of 10 gives 0.3 - 0.05 = 0.25.
			_ScrollRect.horizontalNormalizedPosition = (show_item_count * 1.0f) / (local_count * 1.0f) - SlideArea;
		}

		//背景
		SetBGPostion();


		// Cached for UpdateRotateVal's per-frame rotation.
		NewTownItems =_TownItems.GetComponentsInChildren<NewTownItem> ();
	}
	#endregion
	//左ボタンイベント
	public void OnClickLeft()
	{
		// Stops a running push so two pushes never set velocity against each other.
		if (ButtonScrollWaiter != null) {
			ButtonScrollWaiter.StopCRs ();
		}
		// +640 drives content right, and OnClickRight uses -640; both last 0.3 s.
		ButtonScrollWaiter = NORVIRIX.CoroutineManager.StartCR_Stoppable(ButtonScrollCR(640.0f, 0.3f));
	}

	//右ボタンイベント
	public void OnClickRight()
	{
		if (ButtonScrollWaiter != null) {
			ButtonScrollWaiter.StopCRs ();
		}
		ButtonScrollWaiter = NORVIRIX.CoroutineManager.StartCR_Stoppable(ButtonScrollCR(-640.0f, 0.3f));
	}
	//左右ボタンタイル
	IEnumerator ButtonScrollCR(float _velocity, float _time)
	{
		// Pulls an overscrolled position just inside 0..1 before pushing; 1.02 becomes 0.999.
		if (_ScrollRect.horizontalNormalizedPosition > 1f) {
			_ScrollRect.horizontalNormalizedPosition = 0.999f;
		}
		if (_ScrollRect.horizontalNormalizedPosition < 0) {
			_ScrollRect.horizontalNormalizedPosition = 0.001f;
		}
		float elapsed = 0.0f;
		while (elapsed < _time) {
			// Velocity is reapplied every frame until _time of unscaled time passes, so the
			// ScrollRect's own deceleration cannot shorten the push. It is zeroed at the end.
			_ScrollRect.velocity = new Vector2 (_velocity, 0);
			yield return null;
			elapsed += Time.unscaledDeltaTime;
		}
		_ScrollRect.velocity = Vector2.zero;
	}
}
