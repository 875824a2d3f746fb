/*
 * Drives a horizontal picker over five team panels. Awake caches the scroll target's RectTransform
 * and one panel's width, and Start loads the icon cache and fills every panel. From then on,
 * Update turns the scroll position into the selected index each frame. MoveLeft and MoveRight step
 * that index and tween the target so panel n sits at x = -n × width, and _isMoving blocks further
 * steps until the tween ends. ChagneObjectPosition redraws the highlight row from that same shared
 * index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Defs;

public class DollTeamSelectScroll : MonoBehaviour
{
	[Header("移動対象のオブジェクト")]
	[SerializeField]
	private GameObject _moveTarget;

	[SerializeField]
	[Header("選択中の位置")]
	private GameObject _moveTargetPosion;

	[Header("アイコンキャッシュ元")]
	[SerializeField]
	private GameObject _cacheScene;
	private Dictionary<int, Sprite> _iconCache;


	private int _objectIndex;
	public int ObjectIndex{
		get{ return _objectIndex;}
	}

	/// <summary>
	/// Width of one panel, used both to turn a scroll offset into an index and to compute tween
	/// targets.
	/// </summary>
	private float _objectSize;
	private bool _isMoving;
	private RectTransform _moveTargetRectTransform;

	// Use this for initialization
	public void Start ()
	{
        _iconCache = _cacheScene.GetComponent<PrepareBattle>().DollIcons;

		_moveTarget.GetComponent<InfiniteScroll> ().InitItems (5);

		SetTeams ();
	}

	public void Update()
	{
		// The index is the distance scrolled divided by panel width, with 10 units of slack so a
		// nearly placed panel already counts. For example, width 600 and x = -1195.4 give floor
		// -1196, then (1196 + 10) / 600 = 2.01, so the index is 2. Offsets that map to 5 or more
		// keep the previous index.
		float currentPosX = Mathf.Floor( _moveTargetRectTransform.anchoredPosition.x );
		int newIndex = Mathf.FloorToInt( (Mathf.Abs(currentPosX) + 10f) / _objectSize );

		if( newIndex >= 0 && newIndex < 5 ){
			_objectIndex = newIndex;
			ChagneObjectPosition ();
		}
	}

	void Awake()
	{
		_moveTargetRectTransform = _moveTarget.GetComponent<RectTransform>();
		_objectSize = _moveTarget.transform.FindChild ("TeamData").GetComponent<RectTransform>().sizeDelta.x;

		// 位置設定
		if (ModelManager.UserDataModel.user_param != null)
		{
			// _objectIndex still holds its default 0 here, so this snaps the target to x = 0 with
			// the first team selected.
			_moveTarget.GetComponent<RectTransform>().anchoredPosition = new Vector2( _objectIndex * -1 * _objectSize, _moveTarget.GetComponent<RectTransform>().anchoredPosition.y );

			ChagneObjectPosition();
		}
	}

	/// <summary>
	/// ドール編成の表示を行います.
	/// </summary>
	public void SetTeams()
	{
		// Panels are children named "0" to "4", matched to team_params by the same index.
		for (int i = 0; i < 5; i++)
		{
			GameObject go = _moveTarget.transform.FindChild(i.ToString()).gameObject;
			// チーム情報を取得
			var dict = ModelManager.UserDataModel.team_params[i];
			int total_all = 0;

			List<UserDataModel.DollParam> doll_params = new List<UserDataModel.DollParam>();
			List<int> doll_total_list = new List<int>();	// Listに格納したドール総合力用

			List<int> dollIds = new List<int>();
			dollIds.Add(dict.doll_id01);
			dollIds.Add(dict.doll_id02);
			dollIds.Add(dict.doll_id03);


			foreach (int dollId in dollIds) {

				// Id 0 marks an empty slot; a blank DollParam and a total of 0 keep both lists
				// aligned with slot positions.
				if (dollId == 0) {
					doll_params.Add (new UserDataModel.DollParam ());
					doll_total_list.Add (0);

				} else {

					foreach (var d_params in ModelManager.UserDataModel.doll_params) {
						if (d_params.id == dollId) {
							doll_params.Add (d_params);
							int dollTotal = d_params.total;

							// 編成の場合は倍率も考えて再計算する
							if (dict != null && dict.combination_flag == true) {
								float melee = d_params.melee * (dict.mag_melee / 100f);
								float shot = d_params.shot * (dict.mag_shot / 100f);
								float speed = d_params.speed * (dict.mag_speed / 100f);
								float defence = d_params.defence * (dict.mag_defence / 100f);

								dollTotal = d_params.hp + d_params.ability + (int)melee + (int)shot + (int)speed + (int)defence;
								total_all += dollTotal;
							} else {
								total_all += d_params.total;
							}

							doll_total_list.Add (dollTotal);

							break;
						}
					}
				}
			}

			// チーム内のドールを表示
			for (int x = 0; x < doll_params.Count; x++)
			{
				var doll = doll_params[x];

				if (doll.doll_id == 0) {
					// 空の場合はEmpty
					go.transform.FindChild("TeamMember" + (x + 1).ToString()).GetComponent<ScrollNodeDoll>().SetEmpty();
				} else {
					var data_node = go.transform.FindChild("TeamMember" + ( x + 1 ).ToString()).GetComponent<ScrollNodeDoll>();

					int total = doll_total_list [x];
					data_node.SetDollData (null, doll, GetDollIcon (doll.doll_id), false, true, Defs.NodeListSortType.Total, total);					
				}
			}

			// チーム名、及び、合計値の記載
			go.transform.FindChild("PlayerName").GetComponent<Text>().text = ModelManager.UserDataModel.user_param.name;
			go.transform.FindChild("TeamName").GetComponent<Text>().text = "チーム" + dict.team_no;

			// バフ名の記載
			if (dict != null && dict.combination_flag == true)
			{
				var node = go.transform.FindChild("PairName").GetComponent<Text>();
				if (node != null)
				{
					node.text = "バフ「" + dict.pair_name + "」発動";
					node.gameObject.SetActive(true);
				}
			}
			else
			{
				var node = go.transform.FindChild("PairName").GetComponent<Text>();
				if (node != null)
				{
					node.gameObject.SetActive(false);
				}
			}

			// team総合力
			go.transform.FindChild("Total/TeamPower").GetComponent<Text>().text = "チーム総合力:" + total_all;
		}

		ChagneObjectPosition ();
	}

	public Sprite GetDollIcon(int doll_id)
	{
		// Returns null when the id has no cached sprite.
		Sprite sprite = null;

		// キャッシュにデータがあるか確認
		if (_iconCache.ContainsKey(doll_id))
		{
			// キャッシュから画像を設定
			sprite = _iconCache[doll_id];
		}

		return sprite;
	}

	public void SetObjectIndex(int newIndex)
	{
		// Indexが一緒の場合はスルー
		if (_objectIndex == newIndex)
		{
			return;
		}

		_objectIndex = newIndex;
	}

	private void ChagneObjectPosition()
	{
		// すべての表示を通常に戻し、選択されている表示へ変更
		for (int i = 0; i < 5; i++)
		{
			// Highlight entries are named "1" to "5", so panel i uses child i + 1, and only the
			// selected one shows Selected.
			GameObject go = _moveTargetPosion.transform.FindChild((i + 1).ToString()).gameObject;
			GameObject selectBg = go.transform.FindChild("Selected").gameObject;
			GameObject nonSelectBg = go.transform.FindChild("NonSelected").gameObject;

			if (i == _objectIndex)
			{
				selectBg.SetActive(true);
				nonSelectBg.SetActive(false);
			}
			else
			{
				selectBg.SetActive(false);
				nonSelectBg.SetActive(true);
			}
		}
	}

	/// <summary>
	/// オブジェクトをiTweenを使って指定の位置へ移動させます.
	/// </summary>
	private void MoveObject()
	{
		// iTween sends UpdateVal with each interpolated x over 0.2 seconds, then
		// CompleteMoveObject at the end. Both are sent by name to this GameObject, so those
		// methods must keep their names.
		Hashtable hs = new Hashtable();
		hs.Add("from", _moveTarget.GetComponent<RectTransform>().anchoredPosition.x);
		hs.Add("to", -1 * _objectIndex * _objectSize);
		hs.Add("time", 0.2f);
		hs.Add("onupdate", "UpdateVal");
		hs.Add("oncomplete", "CompleteMoveObject");

		iTween.ValueTo(gameObject, hs);

		_isMoving = true;
	}

	/// <summary>
	/// 左側へ移動.
	/// </summary>
	public void MoveLeft()
	{
		// Stops at panel 0 and ignores input while a tween is still running.
		if (ObjectIndex > 0 && !_isMoving)
		{
			_objectIndex--;

			MoveObject();
		}
	}

	/// <summary>
	/// 右側へ移動.
	/// </summary>
	public void MoveRight()
	{
		if (ObjectIndex < 4 && !_isMoving)
		{
			_objectIndex++;

			MoveObject();
		}
	}

	/// <summary>
	/// iTweenが動いている際の値を設定.
	/// </summary>
	/// <param name="newVal">New value.</param>
	private void UpdateVal(float newVal)
	{
		_moveTarget.GetComponent<RectTransform>().anchoredPosition = new Vector2(newVal, _moveTarget.GetComponent<RectTransform>().anchoredPosition.y);
	}

	/// <summary>
	/// iTweenが完了した際の設定.
	/// </summary>
	private void CompleteMoveObject()
	{
		_isMoving = false;
	}
}
