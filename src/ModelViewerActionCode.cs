/*
 * Drives the doll and parts list screens and the doll team editor. Recycled list items each map to
 * a 1-based view number via currentObjNumber, are hidden past the end of the sorted node list, and
 * otherwise get data and freshly bound click listeners. The sell lists read their checked state
 * from the Sell manager (CheckedNumbers, isMaxSelect, isMinSelect) on every redraw, and they gray
 * out locked or unselectable entries. The team editor waits for the doll list to initialize, then
 * draws five team panels from UserDataModel.team_params. Clicks in the doll list fill the first
 * empty slot of the centered team, and clicks on a team member clear it. A ScrollRect subclass
 * snaps its content to item-sized steps after a drag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;

/// <summary>
/// Binds parts data to each pooled sell item. The 1-based view number is the key kept in
/// CheckedNumbers, so selection belongs to the list entry rather than to the recycled GameObject.
/// </summary>
public class itemPartsSell : itemSellBase{
	public override void UpdateItem(int count){
		// The base call records count in _currentCnt, which AllEnable later uses to rebuild the
		// same view numbers.
		base.UpdateItem (count);

		int objCount = 0;
		foreach(GameObject item in itemList){
			int viewNumber = currentObjNumber(count, objCount);
			// View numbers start at 1, so view 1 reads SortedNodeList[0].
			int listIndex = viewNumber - 1;
			//表示するプレイヤーのslot番号がリストの数を超えていたらnodeの非表示
			if(viewNumber > _nodeListView.SortedNodeList.Count){
				item.SetActive(false);
				continue;
			}
			item.SetActive(true);
			UserDataModel.PartsParam param = (UserDataModel.PartsParam)_nodeListView.SortedNodeList[listIndex];
			item.GetComponent<ScrollNodeParts>().SetPartsData(listIndex, param, _nodeListView.GetNodeIcon(param.parts_id), _nodeListView.SortType);
			//選択初期化
			var exParam = new Sell.Param ();
			exParam.rarity = param.rarity;
			exParam.id = param.id;
			exParam.number = viewNumber;

			var iconObj = item.GetComponent<ScrollNodeParts> ();
			Button button = item.GetComponent<Button> ();
			// The same pooled button is rebound on every UpdateItem; clearing first keeps clicks
			// from also running handlers bound for rows shown earlier.
			button.onClick.RemoveAllListeners();
			// Toggles selection. A checked item is deselected unless the manager is at its
			// minimum, and an unchecked item is selected unless it is at its maximum; when
			// blocked, the click does nothing.
			button.onClick.AddListener(() => {
				if (_sellManager.CheckedNumbers.Contains(viewNumber)){
					if (!_sellManager.isMinSelect){
						_sellManager.OnDeSelect(exParam);	//選択解除
						iconObj.SetCheck(false);
					}
				} else if (!_sellManager.isMaxSelect){
					_sellManager.OnSelect(exParam);	//選択可能
					iconObj.SetCheck(true);
				}
			});

			// GetComponentInChildren also searches the item itself, so this can be the same Button
			// used above.
			Button doingBtn = item.transform.GetComponentInChildren<Button>();

			// The check mark comes from CheckedNumbers, not from whatever the recycled node last
			// showed.
			if (_sellManager.CheckedNumbers.Contains(viewNumber)){
				iconObj.SetCheck(true);
			} else {
				iconObj.SetCheck(false);
			}

			// Priority order: locked or in-use nodes are always gray. When the selection is full,
			// only unchecked nodes are grayed, so checked ones stay clickable for deselection.
			// Everything else is white and interactable.
			if (iconObj.checkUseOrLock()){//ロック状態ならグレー
				iconObj.ChangeSelectColor(Color.gray);
				if (doingBtn != null){
					doingBtn.interactable = false;
				}
			} else if (_sellManager.isMaxSelect && !_sellManager.CheckedNumbers.Contains(viewNumber)){
				iconObj.ChangeSelectColor(Color.gray);
				if (doingBtn != null){
					doingBtn.interactable = false;
				}
			} else {
				iconObj.ChangeSelectColor(Color.white);
				if (doingBtn != null){
					doingBtn.interactable = true;
				}
			}

			objCount++;
		}

	}
}
/// <summary>
/// Shared base for sell lists. It finds the parent NodeListView and remembers the last scroll
/// count, so AllCheck and AllEnable can act on the pooled items between updates.
/// </summary>
public class itemSellBase : InfiniteItemMultiBase{	
	protected NodeListView _nodeListView;

	[SerializeField]
	protected Sell _sellManager;
	
	/// <summary>
	/// Stays -1 until the first UpdateItem.
	/// </summary>
	protected int _currentCnt = -1;
	
	void Awake(){
		_nodeListView = transform.GetComponentInParent<NodeListView>();
	}
	
	public override void UpdateItem (int count){
		base.UpdateItem(count);
		_currentCnt = count;
	}

	/// <summary>
	/// Acts on every pooled item, including hidden ones, without consulting CheckedNumbers.
	/// </summary>
	public void AllCheck(bool active){
		foreach(GameObject item in itemList) {
			item.transform.FindChild("Status/Check").gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// When active is true, items become white and interactable. When false, items not in
	/// CheckedNumbers turn gray and non-interactable. Locked nodes are gray in both cases.
	/// </summary>
	public void AllEnable(bool active){
		int cnt = 0;
		foreach(GameObject item in itemList) {
			int viewNumber = currentObjNumber(_currentCnt, cnt);
			int listIndex = viewNumber - 1;
			// Uses break, not continue: with 3 entries, view 4 gives 3 < 4, and the loop stops,
			// leaving any remaining pooled items as they were.
			if (_nodeListView.SortedNodeList.Count < listIndex + 1){
				break;
			}
			Color col = Color.white;
			bool interactableBtn = true;
			if(active){
				col = Color.white;
				interactableBtn = true;
			} else if(!_sellManager.CheckedNumbers.Contains(currentObjNumber(_currentCnt, cnt))){
				col = Color.gray;
				interactableBtn = false;
			}
			// sellType selects which node component to read; for any other type only the button
			// state below changes.
			if (_sellManager.sellType == Sell.SellType.Doll){
				ScrollNodeDoll node = item.transform.GetComponent<ScrollNodeDoll>();
				if (node.checkUseOrLock()){//ロック状態ならグレー
					col = Color.gray;
					interactableBtn = false;
				}
				item.transform.GetComponent<ScrollNodeDoll>().ChangeSelectColor(col);
			} else if (_sellManager.sellType == Sell.SellType.Parts){
				ScrollNodeParts node = item.transform.GetComponent<ScrollNodeParts>();
				if (node.checkUseOrLock()){//ロック状態ならグレー
					col = Color.gray;
					interactableBtn = false;
				}
				item.transform.GetComponent<ScrollNodeParts>().ChangeSelectColor(col);
			}
			Button btn = item.transform.GetComponentInChildren<Button>();
			if(btn != null){
				btn.interactable = interactableBtn;
			}
			cnt++;
		}
	}
}

/// <summary>
/// Doll list click action team.
/// </summary>
public class DollListClickActionTeam : MonoBehaviour, INodeClickAction{
	[SerializeField]
	private DollTeamEditScroll _targetTeam;
	[SerializeField]
	private DollListView _listView;
	
	void Start(){
		SetButtonAction();
	}
	
    /// <summary>
    /// Called from Start and again by DollListData on each list update through INodeClickAction, so
    /// the handler is rebound whenever the node is reused.
    /// </summary>
    public void SetButtonAction()
    {
		var myDoll = transform.GetComponent<ScrollNodeDoll>();
        var button = transform.GetComponent<Button>();
        if (button != null){
            button.onClick.RemoveAllListeners();
            // The node is captured, not its data, so the click reads whichever DollData the node
            // holds at click time.
            button.onClick.AddListener(() => OnClickedDollButton(myDoll));
            OnClickSound clickSound = base.GetComponent<OnClickSound>();
            if(clickSound!= null)
            {
                clickSound.SetSound();
            }
        }		
	}

	
	/// <summary>
	/// Highlights the doll in the list, then writes its id into the first zero slot of the team
	/// shown in the team scroll. A doll already in that team is not added twice. If all three slots
	/// are filled, nothing is assigned, but the panels are still redrawn.
	/// </summary>
	private void OnClickedDollButton(ScrollNodeDoll myDoll){
		if(_listView != null){
			_listView.OnSelect(myDoll.Index.Value);
		}
		// The index comes from the team scroll position (0 to 4), and the team entry is changed in
		// place on the model.
		var team = ModelManager.UserDataModel.team_params[_targetTeam.ObjectIndex];
		if(team.doll_id01 == myDoll.DollData.id || 
			team.doll_id02 == myDoll.DollData.id ||
			team.doll_id03 == myDoll.DollData.id){
			myDoll.SetStatusIconActivate();
			return;
		}
		if(team.doll_id01 == 0){
			team.doll_id01 = myDoll.DollData.id;
		}else if(team.doll_id02 == 0){
			team.doll_id02 = myDoll.DollData.id;
		}else if(team.doll_id03 == 0){
			team.doll_id03 = myDoll.DollData.id;
		}
		_targetTeam.SetTeams();
		myDoll.SetStatusIconActivate();
	}
}


/// <summary>
/// ドールListのデータ設定
/// </summary>
public class DollListData : InfiniteItemMultiBase {
	private NodeListView _nodeListView;

	void Awake(){
		_nodeListView = transform.GetComponentInParent<NodeListView>();
	}

	public override void UpdateItem (int count){
		base.UpdateItem(count);
		int objCount = 0;
		foreach(GameObject item in itemList) {
			int viewNumber = currentObjNumber(count, objCount);
			int listIndex = viewNumber - 1;
			//表示するプレイヤーのslot番号がリストの数を超えていたらnodeの非表示
			if(viewNumber > _nodeListView.SortedNodeList.Count){
				item.SetActive(false);
				continue;
			}
			item.SetActive(true);
			UserDataModel.DollParam param = (UserDataModel.DollParam)_nodeListView.SortedNodeList[listIndex];
			ScrollNodeDoll dollNode = item.GetComponent<ScrollNodeDoll>();
			//アイコンの挿入
			dollNode.SetDollData(listIndex, param, _nodeListView.GetNodeIcon(param.doll_id), true, true, _nodeListView.SortType);
			// GetComponents returns an empty array when there are none, so the loop simply does
			// not run.
			var setbtn = dollNode.GetComponents<INodeClickAction>();
			if (setbtn != null) {
				foreach (var btn in setbtn) {
					btn.SetButtonAction();
				}
			}
			objCount ++;
        }
    }
}

/// <summary>
/// ドール編成シーン全体の挙動を管理するクラス
/// </summary>
public class DollTeamEdit : MonoBehaviour {
	private UserDataModel.DollParam[] _dolls;
	private Transform _dollList;
	private Transform _teamList;
	[SerializeField]
	private UnityEngine.UI.Button _Town;
	// Use this for initialization
	/// <summary>
	/// Start this instance.
	/// </summary>
	IEnumerator Start() {
		// Once the gacha tutorial is finished, gives the doll list view an action that loads the
		// DollList scene.
		if (TutorialManager.checkEndTutorial(TutorialFlg.GACHA)) {
			_dollList.GetComponent<DollListView> ().SetChangeScene (() => {
				 SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollList", SceneChangeManager.LoadingType.Image);
			},"一覧");
		}

		var dollListView = _dollList.GetComponent<DollListView>();
        // Polls once per frame; sorting and drawing the teams happen only after the list view
        // reports Initialized.
        while(!dollListView.Initialized)
        {
            yield return null;
        }
		dollListView.CreateSortedDataList(dollListView.SortType);
		//チームを取得
		DollTeamEditScroll teamListView = transform.FindChild("UI/TeamListView/ScrollTeams").GetComponent<DollTeamEditScroll>();
		teamListView.SetTeams();
		// The loading screen ends last, after the teams are drawn.
		SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading(SceneChangeManager.LoadingType.Default);
	}

	void Update() {
	}

	/// <summary>
	/// Awake runs before Start, so _dollList is set by the time Start uses it. SetTeamData is
	/// registered by name as the scene change wait method only when UIManager exists.
	/// </summary>
	void Awake(){
		if(UIManager.Instance != null){
			SingletonMonoBehaviour<SceneChangeManager>.Instance.setChangeWaitMethod(this.gameObject, "SetTeamData");
			UIManager.Instance.commonHeader.SetSceneTitle("ドール編成");
			UIManager.Instance.commonHeader.SetBackScene("RootMenu");
		}
		_dollList = transform.FindChild("UI/DollListView");
		_Town.onClick.AddListener(() => {
            SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("town_map", SceneChangeManager.LoadingType.Image);
        });
	}

	/// <summary>
	/// Sets the team data.
	/// </summary>
	public void SetTeamData(){
		DollTeamEditScroll teamListView = transform.FindChild("UI/TeamListView/ScrollTeams").GetComponent<DollTeamEditScroll>();
		// Index plus one: a centered team at index 2 sends 3.
		var mainTeamNo = teamListView.ObjectIndex + 1;
		StartCoroutine(this.CallApiSetTeam(mainTeamNo));
	}

    /// <summary>
    /// call Api set team
    /// </summary>
    private IEnumerator CallApiSetTeam(int mainTeamNo)
    {
		// The response is not inspected; the callback only releases the scene change wait.
		yield return ModelManager.SetCoroutine(
			APIManager.Instance.SetTeam(
				mainTeamNo,
				res =>
				{
					SingletonMonoBehaviour<SceneChangeManager>.Instance.waitBreak();
				}));
    }
}

/// <summary>
/// ドールチームのレイアウト管理
/// </summary>
public class DollTeamEditScroll : MonoBehaviour {
	
	//動かす手持ち一覧
	[SerializeField,Header("移動対象のオブジェクト")]
	private GameObject _moveTarget;
	//位置合わせ目標
	[SerializeField,Header("選択中の位置")]
	private GameObject _moveTargetPosion;
	//移動対象の機体リスト
	[SerializeField,Header("ドールリストビュー")]
	private DollListView _dollListView;	
	
	/// <summary>
	/// Index of the centered team, kept within 0 to 4 by every writer in this class.
	/// </summary>
	private int _objectIndex;
	/// <summary>
	/// Width of one team panel, read from ExpandTeamData in Awake; position-to-index math divides
	/// by it.
	/// </summary>
	private float _objectSize;	
	/// <summary>
	/// True while an iTween move runs; MoveLeft and MoveRight are ignored until CompleteMoveObject
	/// clears it.
	/// </summary>
	private bool _isMoving;
	private RectTransform _moveTargetRectTransform;
	//各リストの選択中のObjectIndex
	
	public int ObjectIndex{ get { return this._objectIndex;}}
	
	public void Start() {
		// Five panels, matching the fixed loops of 5 used throughout this class.
		_moveTarget.GetComponent<InfiniteScroll>().InitItems(5);
	}
	
	public void Update() {
		float positionX = Mathf.Floor(_moveTargetRectTransform.anchoredPosition.x);
		// Example with _objectSize 600 and x -1195: (1195 + 10) / 600 = 2.008, giving index 2. The
		// +10 lets a panel count as reached ten units early.
		var index = Mathf.FloorToInt((Mathf.Abs(positionX) + 10) / _objectSize);
		// Indexes outside 0 to 4, from overscrolling, leave the previous selection unchanged.
		if (0 <= index && 5 > index){
			_objectIndex = index;
			ChagneObjectPosition();
		}
	}

	void Awake(){
		_moveTargetRectTransform = _moveTarget.GetComponent<RectTransform>();
		_objectSize = _moveTarget.transform.FindChild("ExpandTeamData").GetComponent<RectTransform>().sizeDelta.x;
		if(ModelManager.UserDataModel.user_param!=null){
			// Starts on the team whose team_no equals the user's main team, then shifts the
			// content left by index × panel width so that team is in view.
			_objectIndex = ModelManager.UserDataModel.team_params.Select((value, index) => new {Value = value, Index = index}).Where(w => w.Value.team_no == ModelManager.UserDataModel.user_param.main_team_no).FirstOrDefault().Index;
			_moveTarget.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-1 * _objectIndex * _objectSize, _moveTarget.GetComponent<RectTransform> ().anchoredPosition.y);						
			ChagneObjectPosition();
		}
	}
	
	/// <summary>
	/// For each of the five teams, resolves up to three doll ids against doll_params, sums their
	/// total into teamPower, and fills the TeamMember1-3 and PartsMod1-3 children. An id of 0 adds
	/// an empty placeholder; an id not found adds nothing, so later member slots are not touched.
	/// </summary>
	public void SetTeams(){		
		for (int i = 0; i < 5; i++) {
			GameObject teamObject = _moveTarget.transform.FindChild(i.ToString()).gameObject;
			var teamData = ModelManager.UserDataModel.team_params[i];
			int teamPower = 0;
			//プレイヤーのドールを取得
			var playerDolls = new List<UserDataModel.DollParam>();
			var dollIds = new List<int>();
			dollIds.Add(teamData.doll_id01);
			dollIds.Add(teamData.doll_id02);
			dollIds.Add(teamData.doll_id03);
			foreach(var dollId in dollIds){
				if (dollId == 0){
					playerDolls.Add(new UserDataModel.DollParam());
				} else {
					foreach(var dollParam in ModelManager.UserDataModel.doll_params){
						if(dollParam.id == dollId){
							playerDolls.Add(dollParam);
							teamPower += dollParam.total;
							break;
						}
					}
				}
			}

			for (int j = 0; j < playerDolls.Count; j++){
				var playerDollObj = teamObject.transform.FindChild("TeamMember" + (j + 1));
				var dollNode = playerDollObj.GetComponent<ScrollNodeDoll>();
				var partsModObj = teamObject.transform.FindChild("PartsMod" + (j + 1));
				var modNode = partsModObj.GetComponent<TeamMemberPartsMod>();
				var playerDoll = playerDolls[j];
				//初期化
				if (playerDoll.doll_id == 0){
					dollNode.SetEmpty();
					modNode.SetPartsModStatusClear();
				} else {
					dollNode.SetDollData(null, playerDoll, _dollListView.GetDollIcon(playerDoll.doll_id), false, true);
					dollNode.SetDollListView(_dollListView);
					//改造しているパーツがあるかどうか
					var playerDollMods = ModelManager.UserDataModel.parts_params.Where(w => w.used_id == playerDoll.id && w.mod_type != 0).ToList();
					if(playerDollMods != null){
						modNode.SetPartsModStatus(
							playerDollMods.Where(w => w.mod_type == 1).Any(),	//格闘
							playerDollMods.Where(w => w.mod_type == 2).Any(),	//射撃
							playerDollMods.Where(w => w.mod_type == 3).Any(),	//バーリア
							playerDollMods.Where(w => w.mod_type == 4).Any());	//カウンター
					}
				}
				
				Button button = playerDollObj.GetComponent<Button>();
				if (button != null){
					button.onClick.RemoveAllListeners();
					// Clicking a filled member removes that doll from every slot that holds it,
					// blanks the node and subtracts its total from teamPower. teamPower is one
					// variable per team, shared by that team's three closures, so successive
					// removals keep subtracting from the running value.
					button.onClick.AddListener(() => {
						if(playerDoll.id == 0){
							return;
						}
						ScrollNodeDoll node = null;
						if (teamData.doll_id01 == playerDoll.id){
							teamData.doll_id01 = 0;
							node = teamObject.transform.FindChild("TeamMember1").GetComponent<ScrollNodeDoll>();
						}
						if (teamData.doll_id02 == playerDoll.id){
							teamData.doll_id02 = 0;
							node = teamObject.transform.FindChild("TeamMember2").GetComponent<ScrollNodeDoll>();
						}
						if (teamData.doll_id03 == playerDoll.id){
							teamData.doll_id03 = 0;
							node = teamObject.transform.FindChild("TeamMember3").GetComponent<ScrollNodeDoll>();
						}
						if (node != null){
							node.SetEmpty();
							modNode.SetPartsModStatusClear();
							var teamMembers = ModelManager.UserDataModel.GetTeamMembers();
							// List icons are refreshed only once the doll is no longer a member of
							// any team.
							if(teamMembers != null && !teamMembers.Contains(playerDoll.id)){
								_dollListView.UpdateAllDollIcon();
							}
                            if(node.DollKaiIcon != null){
                                node.DollKaiIcon.gameObject.SetActive(false);
                            }
							//チーム戦闘力を変更
							teamPower -= playerDoll.total;
							teamData.team_param = teamPower;
							teamObject.transform.FindChild("Total/TeamPower").GetComponent<Text>().text = string.Empty + teamPower;
							_dollListView.OnSelect(-1);
						}
					});
					//クリック音
					OnClickSound onClickSound = playerDollObj.GetComponent<OnClickSound>();
					if(onClickSound != null)
					{
						onClickSound.SetSound();
					}	
				}
			}
			teamObject.transform.FindChild("TeamName").GetComponent<Text>().text = string.Empty + teamData.team_no;
			// The computed power is written back to the model as well as shown.
			teamData.team_param = teamPower;
			teamObject.transform.FindChild("Total/TeamPower").GetComponent<Text>().text = string.Empty + teamPower;
		}
		ChagneObjectPosition();
	}
	
	/// <summary>
	/// 選択した機体情報を一番前に持っていく
	/// </summary>
	private void ChagneObjectPosition(){
		//前後関係の変更
		for (int i = 0; i < 5; i++){
			// The marker children are named 1 to 5, hence i + 1.
			var gObj = _moveTargetPosion.transform.FindChild((i+1).ToString()).gameObject;
			var gSelect = gObj.transform.FindChild("Selected").gameObject;
			var gNonSelect = gObj.transform.FindChild("NonSelected").gameObject;
			if(i == _objectIndex){
				gSelect.SetActive(true);
				gNonSelect.SetActive(false);
			}else{
				gSelect.SetActive(false);
				gNonSelect.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// オブジェクトを移動
	/// </summary>
	private void MoveObject(){
		// Tweens x from its current value to -index × panel width over 0.2 seconds. iTween calls
		// UpdateVal and CompleteMoveObject by name, so renaming them breaks the move.
		Hashtable tweenDatas = new Hashtable();
		tweenDatas.Add("from", (float)_moveTarget.GetComponent<RectTransform>().anchoredPosition.x);
		tweenDatas.Add("to", (float)-1 * _objectIndex * _objectSize);
		tweenDatas.Add("time", 0.2f);
		tweenDatas.Add("onupdate", "UpdateVal");
		tweenDatas.Add("oncomplete", "CompleteMoveObject");
		iTween.ValueTo( gameObject, tweenDatas );
		_isMoving = true;
	}
	
	/// <summary>
	/// go left button value
	/// </summary>
	public void MoveLeft(){
		// Both direction methods keep the index within 0 to 4 and refuse to start while a tween
		// runs.
		if (_objectIndex > 0 && !_isMoving){
			_objectIndex--;
			MoveObject();
		}
		
	}
	
	/// <summary>
	/// go right button value
	/// </summary>
	public void MoveRight(){
		if (_objectIndex < 4 && !_isMoving){
			_objectIndex++;
			MoveObject();
		}
	}
	
	/// <summary>
	/// Updates the value.
	/// </summary>
	/// <param name="newVal">New value.</param>
	private void UpdateVal (float newVal){
		_moveTarget.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (newVal, _moveTarget.GetComponent<RectTransform> ().anchoredPosition.y);							
	}
	
	/// <summary>
	/// complete the move.
	/// </summary>
	private void CompleteMoveObject(){
		_isMoving = false;
	}
}

/// <summary>
/// ドールチーム data表示
/// </summary>
public class DollTeamEditTeamList : MonoBehaviour {
	/// <summary>
	/// update val
	/// </summary>
	/// <param name="val">Value.</param>
	private void UpdateVal (float val){
		// Moves this RectTransform horizontally and keeps its y.
		GetComponent<RectTransform> ().anchoredPosition = new Vector2 (val, GetComponent<RectTransform> ().anchoredPosition.y);							
	}
}

/// <summary>
/// A ScrollRect that, after a drag, eases the content to a whole multiple of ItemScale. The
/// vertical axis is negated so one code path serves both directions.
/// </summary>
public class FixedScrollRectEx : ScrollRect
{
	/// <summary>
	/// Used both as the lerp speed factor and as the snap tolerance in units.
	/// </summary>
	private const float POWER = 10f;
	
	private InfiniteScroll _infinityScroll;
	private RectTransform _rectTransform;
	
	[SerializeField]
	private float _moveVelocity = 200f;
	
	/// <summary>
	/// Zero means not yet computed, so a true result of 0 is recomputed on every read.
	/// </summary>
	private int _maxPosition;
	
	private bool _isMoving;
	
	private int _nextPosition;
	
	private float _startDragPosition;
	
	private InfiniteScroll infinityScroll {
		get {
			if (_infinityScroll == null) {
				_infinityScroll = GetComponentInChildren<InfiniteScroll>();
			}
			
			return _infinityScroll;
		}
	}
	
	public bool isDrag { get; private set; }
	
	private float Velocity {
		get {
			return infinityScroll.direction == InfiniteScroll.Direction.Vertical ? -velocity.y : velocity.x;
		}
	}

	private float AnchoredPosition {
		get {
			if (_rectTransform == null) {
				_rectTransform = transform.GetChild(0).GetComponent<RectTransform>();
			}
			return infinityScroll.direction == InfiniteScroll.Direction.Vertical ? -_rectTransform.anchoredPosition.y : _rectTransform.anchoredPosition.x;
		}
		
		set {
			if (infinityScroll.direction == InfiniteScroll.Direction.Vertical) {
				_rectTransform.anchoredPosition = new Vector2(0f, -value);
			} else {
				_rectTransform.anchoredPosition = new Vector2(value, 0f);
			}
		}
	}

	private float Size {
		get {
			if (_rectTransform == null) {
				_rectTransform = transform.GetChild(0).GetComponent<RectTransform>();
			}
			return infinityScroll.direction == InfiniteScroll.Direction.Vertical ? _rectTransform.sizeDelta.y : _rectTransform.sizeDelta.x;
		}
	}
	
	private int MaxPosition {
		get {
			if (_maxPosition == 0) {
				// Last reachable step: Size 1000 with ItemScale 200 gives 5 - 1 = 4; Size 1050
				// gives 6 - 1 = 5.
				_maxPosition = Mathf.CeilToInt((float)Size / infinityScroll.ItemScale) - 1;
			}
			
			return _maxPosition;
		}
	}
	
	private void Update()
	{
		//ドラッグ中か、速度が一定より速いとき、など。吸着しない
		if (isDrag || Mathf.Abs(Velocity) > _moveVelocity){
			return;
		}
		
		if (_isMoving) {
			
			// Distance past the last step boundary: at -430 with ItemScale 200, 430 % 200 = 30,
			// which is above 10, so lerping continues.
			float value = Mathf.Ceil(Mathf.Abs(AnchoredPosition)) % infinityScroll.ItemScale;
			
			if (value <= POWER) {
				_isMoving = false;
				// The sign follows the current position, so the target lies on the same side of
				// zero.
				AnchoredPosition = (float)infinityScroll.ItemScale * (AnchoredPosition > 0f ? 1 : -1) * _nextPosition;
				return;
			}
			
			// Each frame covers a Time.deltaTime × 10 share of the remaining gap.
			AnchoredPosition = Mathf.Lerp(AnchoredPosition, (float)infinityScroll.ItemScale * (AnchoredPosition > 0f ? 1 : -1) * _nextPosition, Time.deltaTime * POWER);
		}
	}
	
	public override void OnBeginDrag(PointerEventData eventData)
	{
		base.OnBeginDrag(eventData);
		
		isDrag = true;
		
		_startDragPosition = AnchoredPosition;
	}
	
	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);
		
		isDrag = false;
		
		// A positive value means the position decreased during the drag, so the target rounds up
		// to the next step, capped at MaxPosition. Otherwise it rounds down, with a floor of 0.
		// Example: from 0 to -250 with ItemScale 200, ceil(1.25) = 2, so the target is -400.
		float value = _startDragPosition - AnchoredPosition;
		
		if (value > 0f) {
			_nextPosition = Mathf.CeilToInt(Mathf.Ceil(Mathf.Abs(AnchoredPosition)) / infinityScroll.ItemScale);
			
			if (_nextPosition > MaxPosition) {
				_nextPosition = MaxPosition;
			}
		} else {
			_nextPosition = Mathf.FloorToInt(Mathf.Ceil(Mathf.Abs(AnchoredPosition)) / infinityScroll.ItemScale);
			
			if (_nextPosition < 0) {
				_nextPosition = 0;
			}
		}
		
		_isMoving = true;
	}
}

/// <summary>
/// パーツリストデータ
/// </summary>
public class PartsListData : InfiniteItemMultiBase
{
	//管理開始
	[SerializeField]
	public PartsList _listManager;
	private PartsListView _nodeListView;
	
	void Awake(){
		_nodeListView = transform.GetComponentInParent<PartsListView>();
	}
	
	/// <summary>
	/// Same visibility mapping as the other lists. listIndex is declared inside the loop, so each
	/// click closure selects its own row.
	/// </summary>
	public override void UpdateItem (int count)
	{
		base.UpdateItem (count);
		int objCount = 0;
		foreach(GameObject item in itemList) {
			int viewNumber = currentObjNumber(count, objCount);
			int listIndex = viewNumber - 1;
			//表示するプレイヤーのslot番号がリストの数を超えていたらnodeの非表示
			if(viewNumber > _nodeListView.SortedNodeList.Count){
				item.SetActive(false);
				continue;
			}
			item.SetActive(true);
			UserDataModel.PartsParam param = (UserDataModel.PartsParam)_nodeListView.SortedNodeList[listIndex];
			item.GetComponent<ScrollNodeParts>().SetPartsData(listIndex, param, _nodeListView.GetNodeIcon(param.parts_id), _nodeListView.SortType);
			
			Button button = item.GetComponent<Button> ();
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => {
				SoundManager.PlaySE(SeNo.se001);
				_nodeListView.OnSelect(listIndex);
			});
			objCount ++;
		}
	}
}

/// <summary>
/// チームリストデータ
/// </summary>
public class TeamListData : InfiniteItemBase{
}

/// <summary>
/// チームリストのノード
/// </summary>
public class TeamMemberPartsMod : MonoBehaviour {
    [SerializeField,Header("格闘")]
    private Image _melee;
    [SerializeField,Header("射撃")]
    private Image _shot;
    [SerializeField,Header("バリア")]
    private Image _barrier;
    [SerializeField,Header("カウンター")]
    private Image _counter;

    [SerializeField]
    private Sprite[] _meleeSprites = new Sprite[2];
    [SerializeField]
    private Sprite[] _shotSprites = new Sprite[2];
    [SerializeField]
    private Sprite[] _barrierSprites = new Sprite[2];
    [SerializeField]
    private Sprite[] _counterSprites = new Sprite[2];

	/// <summary>
	/// Each sprite array needs two entries: index 1 marks a modded type and index 0 an unmodded
	/// one. Setting the status shows the indicator object, and clearing it hides the object.
	/// </summary>
	public void SetPartsModStatus(bool melee,bool shot,bool barrier,bool counter){
		_melee.sprite = _meleeSprites[melee ? 1 : 0];
		_shot.sprite = _shotSprites[ shot ? 1 : 0];
		_barrier.sprite = _barrierSprites[barrier ? 1 : 0];
		_counter.sprite = _counterSprites[ counter ? 1 : 0];
		gameObject.SetActive(true);
	}

	public void SetPartsModStatusClear(){
		_melee.sprite = _meleeSprites[0];
		_shot.sprite = _shotSprites[0];
		_barrier.sprite = _barrierSprites[0];
		_counter.sprite = _counterSprites[0];
		gameObject.SetActive(false);
	}
}
