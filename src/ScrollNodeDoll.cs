/*
 * Drives one cell of a scrolling doll list: it fills the cell's icons, rarity frame, attribute
 * badge and one stat line from a player doll or an enemy doll, or clears it to an empty slot.
 * SetDollData is the main entry. It first stores the doll through SetDoll, which the later steps
 * read back through DollData, and then lays out the visuals and badges. The badges read the team
 * roster and the parent DollListView's selected index. A tap can open the detail window, whose
 * close callback updates the list or sends the lock state to the server. A press of 0.5 seconds or
 * more with one touch fires onLongPress from Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ScrollNodeDoll : MonoBehaviour,
	IPointerDownHandler,
	IPointerUpHandler
{
	/// <summary>
	/// Found among the parents in Awake, or replaced by SetDollListView. While null, the selection
	/// badge and the list updates after the detail window are skipped.
	/// </summary>
	private DollListView _listView = null;
	[Header("選択アイコン使用フラグ")]
	[SerializeField] private bool		_useSelectIcon	= false;
	[Header("ドール属性")]
	[Header("[ドールアイコン]")]
	[SerializeField] private Image		_type		= null;
	[Header("キャラアイコン")]
	[SerializeField] private Image		_chIcon		= null;
	[Header("Emptyアイコン")]
	[SerializeField] private GameObject	_emptyIcon	= null;
	[Header("レア度")]
	[SerializeField] private Image		_rarity		= null;
	/// <summary>
	/// Indexed by _setDollType at 1 to 3 only, so the slot at index 0 is never picked there.
	/// </summary>
	[SerializeField] private Sprite[]	_typeSprites	= new Sprite[4];
	/// <summary>
	/// Indexed by _setRarity at 1 to 4 only.
	/// </summary>
	[SerializeField] private Sprite[]	_raritySprites	= new Sprite[5];
	[Header("パラメータテキスト")]
	[SerializeField] private GameObject	_paramTextBase	= null;
	[SerializeField] private Text		_paramText		= null;
	
	[Header("[ステータスベースオブジェクト]")]
	[Header("[所持ステータス]")]
	[SerializeField] private GameObject _status			= null;
	[Header("Newアイコン")]
	[SerializeField] private GameObject _newIcon		= null;
	[Header("Lockアイコン")]
	[SerializeField] private GameObject _lockIcon		= null;
	[Header("使用中アイコン")]
	[SerializeField] private GameObject _usedIcon		= null;
	[Header("Checkアイコン")]
	[SerializeField] private GameObject _checkIcon		= null;
	[Header("選択アイコン")]
	[SerializeField] private GameObject _selectedIcon	= null;
	[Header("限界突破数")]
	[SerializeField] private DollLimitOverCount _limitOverCount = null;
	[Header("[その他]")]
	[Header("追加文言")]
	[SerializeField] private Text _optional = null;
	[Header("ボタン制御有無")]
	[SerializeField] private bool isButtonControll = false;

	[Header("ドールアイコンレアリティ")]
	[SerializeField] private Image _dollIconRarity		= null;
	[SerializeField] private Sprite[]	_dollIconRaritySprites	= new Sprite[6];
	[Header("使用中")]
	[SerializeField] private GameObject	_usedDollTextIcon	= null;
	[Header("基盤拡張アイコン")]
	[SerializeField] private Image		_dollKaiIcon	= null;

	public bool UseSelectIcon{ get {return _useSelectIcon;} }
	
	public Image Type				{ get { return _type;			} }
	public Image ChIcon				{ get { return _chIcon;			} }
	public GameObject EmptyIcon		{ get { return _emptyIcon;		} }
	public Image Rarity				{ get { return _rarity;			} }
	public GameObject ParamTextBase	{ get { return _paramTextBase;	} }
	public Text ParamText			{ get { return _paramText;		} }
	
	public GameObject Status		{ get { return _status;			} }
	public GameObject NewIcon		{ get { return _newIcon;		} }
	public GameObject LockIcon		{ get { return _lockIcon;		} }
	public GameObject UsedIcon		{ get { return _usedIcon;		} }
	public GameObject CheckIcon		{ get { return _checkIcon;		} }
	public GameObject SlectIcon		{ get { return _selectedIcon;	} }
	public DollLimitOverCount LmitOverCount {get {return _limitOverCount;}}
	public Text Optional			{ get { return _optional;		} }
	public bool IsisButtonControll	{ get { return isButtonControll; } }
	public Image DollIconRarity     { get { return _dollIconRarity; } }
	public GameObject UsedDollTextIcon      { get { return _usedDollTextIcon;   } }
	public Image DollKaiIcon        { get { return _dollKaiIcon;    } }

	/// <summary>
	/// Set by SetDoll and SetDollPartsList and cleared by SetEmpty. SetStatusIconActivate,
	/// checkUseOrLock and ShowDollDetail read it.
	/// </summary>
	public UserDataModel.DollParam DollData = null;

	/// <summary>
	/// Position of this cell in the list. SetDollData only overwrites it when given a non-null
	/// index, so passing null keeps the earlier position.
	/// </summary>
	private int? _index;
	public int? Index { get { return _index; } }

	private void Awake() {
		_listView = transform.GetComponentInParent<DollListView>();
	}


	/// <summary>
	/// Returns null instead of throwing when the index is outside the array or the array is
	/// missing. The same holds for the two lookups below.
	/// </summary>
	public Sprite getTypeResourceIcons(int index)
	{
		if (_typeSprites != null && index >= 0 && index < _typeSprites.Length) {
			return _typeSprites[index];
		}
		return null;
	}
	
	
	public Sprite getRarityFremResource(int index)
	{
		if (_raritySprites != null && index >= 0 && index < _raritySprites.Length) {
			return _raritySprites[index];
		}
		return null;
	}

	public Sprite getDollIconRarityResouce(int index) {
		if (_dollIconRaritySprites != null && index >= 0 && index < _dollIconRaritySprites.Length) {
			return _dollIconRaritySprites[index];
		}
		return null;
	}
	

	/// <summary>
	/// Order matters here: SetDoll stores dollParam in DollData before the limit-over digits read
	/// DollData.limit_over_count, and the status badges need it too. When isParamText is false, the
	/// attribute badge and stat line are hidden instead of being filled. The expansion badge only
	/// changes when master data has an entry for doll_id.
	/// </summary>
	public void SetDollData(int? index, UserDataModel.DollParam dollParam, Sprite dollIcon = null, bool isStatus = true, bool isParamText = true, Defs.NodeListSortType sortType = Defs.NodeListSortType.Total, int dollTotalBuff = 0) {
		if (index != null) { _index = index; }
		SetDoll(dollParam);
		
		if (dollIcon != null) {
			_chIcon.gameObject.SetActive(true);
			_chIcon.sprite = dollIcon;
		} else {
			_chIcon.gameObject.SetActive(false);
		}

		if (_dollIconRarity != null && dollParam != null) {
			_dollIconRarity.gameObject.SetActive(true);
			_dollIconRarity.sprite = getDollIconRarityResouce(dollParam.rarity);
		}
		
		_setRarity(dollParam.rarity);

		if (isParamText) {
			_setDollType(dollParam.type);
			
			
			// The label shows the stat that the list is sorted by. For Total, a non-zero
			// dollTotalBuff replaces the doll's own total. For example, a buff of 1520 shows
			// "総合1520" whatever dollParam.Total is.
			switch (sortType) {
			case Defs.NodeListSortType.Hp:
				_paramText.text = "HP" + dollParam.Hp;
				break;
			case Defs.NodeListSortType.Ability:
				_paramText.text = "アビ" + dollParam.Ability;
				break;
			case Defs.NodeListSortType.Speed:
				_paramText.text = "スピ" + dollParam.Speed;
				break;
			case Defs.NodeListSortType.Melee:
				_paramText.text = "格闘" + dollParam.Melee;
				break;
			case Defs.NodeListSortType.Shot:
				_paramText.text = "射撃" + dollParam.Shot;
				break;
			case Defs.NodeListSortType.Defence:
				_paramText.text = "防御" + dollParam.Defence;
				break;
			case Defs.NodeListSortType.Total:
				if (dollTotalBuff == 0) {
				_paramText.text = "総合" + dollParam.Total;
				} else {
					_paramText.text = "総合" + dollTotalBuff;
				}
				break;
			default:
				_paramText.text = "総合" + dollParam.Total;
				break;
			}
		} else {
			Type.gameObject.SetActive(false);
			
			_paramTextBase.SetActive(false);
		}
		
		_limitOverCount.SetDigitSprite(DollData.limit_over_count);

		if (isStatus) {
			SetStatusIconActivate ();
		} else {
			_status.SetActive(false);
		}

		if (_dollKaiIcon != null) {
			MasterDataModel.MstDoll param = ModelManager.MasterDataModel.GetDoll(dollParam.doll_id);
			if (param != null) {
				if (param.expansion_flag == 1) {
					_dollKaiIcon.gameObject.SetActive(true);
				} else {
					_dollKaiIcon.gameObject.SetActive(false);
				}
			}
		}
	}
	

	/// <summary>
	/// Fills the cell from enemy master data. It hides the ownership badges and limit-over digits,
	/// because those only apply to the player's own dolls. DollData is left as it was.
	/// </summary>
	public void SetEnemyDollData(MasterDataModel.MstEnemyDoll doll, Sprite dollIcon = null) {
		_iconActivate();
		
		if (dollIcon != null) {
			_chIcon.gameObject.SetActive(true);
			_chIcon.sprite = dollIcon;
		} else {
			_chIcon.gameObject.SetActive(false);
		}
		
		_setDollType(doll.type);
		_setRarity(doll.rarity);

		_paramText.text = "総合" + doll.total;

		_status.SetActive(false);

		_limitOverCount.gameObject.SetActive(false);

		if (_dollKaiIcon != null) {
			if (doll.expansion_flag == 1) {
				_dollKaiIcon.gameObject.SetActive(true);
			} else {
				_dollKaiIcon.gameObject.SetActive(false);
			}
		}
	}


	/// <summary>
	/// Clears DollData so that SetStatusIconActivate and ShowDollDetail do nothing for this cell.
	/// It also resets the tint to white and clears the optional text.
	/// </summary>
	public void SetEmpty() {
		DollData = null;
		
		_chIcon.gameObject.SetActive(false);
		_rarity.gameObject.SetActive(false);
		Type.gameObject.SetActive(false);
		
		_paramTextBase.SetActive(false);
		_status.SetActive(false);

		_limitOverCount.gameObject.SetActive(false);
		
		_emptyIcon.SetActive(true);
		
		ChangeSelectColor(Color.white);
	}


	/// <summary>
	/// Shows the parts that an empty slot hides. It also resets the tint and optional text through
	/// ChangeSelectColor(Color.white).
	/// </summary>
	private void _iconActivate() {
		_chIcon.gameObject.SetActive(true);
		_rarity.gameObject.SetActive(true);
		Type.gameObject.SetActive(true);
		
		_paramTextBase.SetActive(true);
		_status.SetActive(true);

		_emptyIcon.SetActive(false);
		ChangeSelectColor(Color.white);
	}
	
	
	/// <summary>
	/// The used badge is set before the lock branch on purpose, because checkUseOrLock reads the
	/// badges' active state. A locked doll under button control is greyed and its button disabled.
	/// An unlocked one is only re-enabled when it is neither in use nor unsalable.
	/// </summary>
	public void SetStatusIconActivate() {
		if(null == DollData) return;

		// The selection badge is on only when the list's current selected index equals this cell's
		// index.
		if(_useSelectIcon && null != _listView && null != _selectedIcon) {
			if(null != _index && _listView._currentSelectedIndex == _index.Value) {
				_selectedIcon.SetActive(true);
			} else {
				_selectedIcon.SetActive(false);
			}
		}


		_status.SetActive(true);
		
		_newIcon.SetActive(DollData.new_flag == 1);
		
		var useIds = ModelManager.UserDataModel.GetTeamMembers();
		// A doll counts as in use when its id is among the team members or when it is flagged as
		// an assistant.
		bool useIcon = useIds.Contains(DollData.id) || DollData.assistant_flag == 1;
		_usedIcon.SetActive(useIcon);
		
		if(DollData.lock_flag == 1) {
			if(this.isButtonControll) {
				ChangeSelectColor (Color.gray);
				ButtonInteractable(false);
				_selectedIcon.SetActive(false);
			}
			
			_lockIcon.SetActive(true);
		} else {
			_lockIcon.SetActive(false);

			if(isButtonControll) {
				if(!checkUseOrLock()) {
					ButtonInteractable(true);
					_selectedIcon.SetActive(false);
				}
			}
		}
	
	}

	/// <summary>
	/// Works from the badges' current active state, not from the data. The answer is therefore only
	/// current after SetStatusIconActivate has run. The unsalable flag is read straight from
	/// DollData.
	/// </summary>
	public bool checkUseOrLock() {
		bool useOrLock = false;
	
		if(_usedIcon.activeSelf || _lockIcon.activeSelf || (DollData != null && DollData.unsalable_flag == 1)) {
			useOrLock = true;
		}
		
		return useOrLock;
	}



	public void SetCheck(bool active) {
		_status.SetActive(true);
		_checkIcon.SetActive(active);
	}
	

	public void SetDoll(UserDataModel.DollParam dollParam) {
		DollData = dollParam;
		
		_iconActivate();
	}


	public void SetDollPartsList(UserDataModel.DollParam dollParam) {
		DollData = dollParam;
	}


	/// <summary>
	/// Tints every icon image, the stat background, each limit-over digit image and the stat text
	/// with one colour. It also replaces the optional caption, which the default argument clears.
	/// </summary>
	public void ChangeSelectColor(Color changeColor, string optional = "") {
		List<Image> changeImages = new List<Image>();
		changeImages.Add(_chIcon);
		changeImages.Add(_rarity);
		changeImages.Add(_type);
		changeImages.Add(_lockIcon.GetComponent<Image>());
		changeImages.Add(_usedIcon.GetComponent<Image>());
		changeImages.Add(_newIcon.GetComponent<Image>());
		changeImages.Add(_paramTextBase.transform.FindChild("BackGround").GetComponent<Image>());

		foreach(var image in _limitOverCount.gameObject.GetComponentsInChildren<Image>()) {
			changeImages.Add(image);
		}
		
		foreach(var tar in changeImages) {
			tar.color = changeColor;
		}
		
		_paramText.color = changeColor;
		_optional.text = optional;
	}
	
	public void ButtonInteractable(bool active) {
		var tarButton = transform.GetComponentInChildren<Button>();

		if(null != tarButton) {
			tarButton.interactable = active;
		}
	}


	/// <summary>
	/// Clamps rarity to a frame index. A rarity of 0 or 1 uses frame 1, 2 to 4 use their own frame,
	/// and anything above 4 uses frame 3. For example, rarity 6 gives frame 3. A null sprite keeps
	/// the previous frame.
	/// </summary>
	private void _setRarity(int rarity) {
		Sprite frem = null;

		if (rarity <= 1) {
			frem = _raritySprites[1];
		}
		else if (rarity <= 4) {
			frem = _raritySprites[rarity];
		} else {
			frem = _raritySprites[3];
		}
		
		if (frem != null) {
			_rarity.sprite = frem;
		}
	}


	/// <summary>
	/// Heat, Pulse and Blow map to sprites 1, 2 and 3. Any other attribute leaves the current
	/// sprite in place instead of clearing it.
	/// </summary>
	private void _setDollType(int type) {
		Sprite dollType = null;

		switch((Defs.Attribute)type) {
		case Defs.Attribute.Heat:
			dollType = _typeSprites[1];
			break;
		case Defs.Attribute.Pulse:
			dollType = _typeSprites[2];
			break;
		case Defs.Attribute.Blow:
			dollType = _typeSprites[3];
			break;
		default:
			dollType = null;
			break;
		}
		if (dollType != null) {
			_type.sprite = dollType;
		}
	}


	/// <summary>
	/// A cell with its check badge on ignores the tap. When isAction is false, the close callback
	/// returns early and CloseAction is not invoked either.
	/// </summary>
	public void ShowDollDetail(bool isAction) {
		if(null != DollData) {
			if(_checkIcon.activeSelf) {
				return;
			}

			if(null != _index && null != _listView){
				//表示するのはカードの状態（new）
				//カードの詳細からもどったら、カードの状態（new以外）になるので、ここで変更
				_listView.setNewStatus(_index.Value);
			}

			// The first callback runs when the window opens. The second runs on return with the
			// doll state it reports.
			UIManager.Instance.OpenDollWindow(DollData, null, 
			()=>{
				if (OpenAction != null) {
					OpenAction.Invoke();
				}
			},
			(return_doll_params)=>{

				if(false == isAction) {
					return;// 管理編成に行った場合はアクションを起こさない
				}

				// 詳細画面から帰ってきた時のアクション

				//リストが存在していたら、リストの内容を更新
				if(null != _listView) {
					if(null != _index) {
						// The lock state from the window is written into the list, the selection
						// moves to this cell, and then every icon is redrawn.
						_listView.setLockStatus(_index.Value, return_doll_params);
						_listView.OnSelect(_index.Value);
					}

					_listView.UpdateAllDollIcon();
				}
				//しないならサーバーに直接送る
				else{					
					// With no list, the change goes straight to the server. The doll id goes in
					// the first array when locked and in the second array when unlocked, and the
					// third array stays empty.
					if(DollData.lock_flag == 1) {
						ModelManager.SetCoroutine(APIManager.Instance.SetDollState(new int[]{DollData.id}, new int[0], new int[0], () => {
						}));
						
					} else  {
						// 解除
						
						ModelManager.SetCoroutine(
							APIManager.Instance.SetDollState(new int[0], new int[]{DollData.id}, new int[0],
							                                 () => {
							// 強制ポップアップ無し
						}));
					}
					
				}

				if (CloseAction != null) {
					CloseAction.Invoke();
				}
			});
		}
	}
	
	
	public void SetDollListView(DollListView dollListView) {
		if (dollListView != null) {
			_listView = dollListView;
		}
	}


	/// <summary>
	/// Multi-touch gestures such as pinch never start a long press.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData) {
		if (Input.touchCount > 1) { return; }
		isPressed = true;
	}
	
	public void OnPointerUp(PointerEventData eventData) {
		EndPress();
	}
	
	/// <summary>
	/// Resets the timer so that the next press counts from zero.
	/// </summary>
	public void EndPress() {
		isPressed = false;
		_currentPressTime = 0f;
	}
	
	//Longpress
	public UnityEvent onLongPress = new UnityEvent();
	public bool isPressed { get; private set; }
	private float _longPressTime = 0.5f;
	private float _currentPressTime = 0f;
	/// <summary>
	/// The time is checked before it is added, so the event fires on the first frame after the held
	/// time reaches 0.5 seconds, and fires only once per press. A second finger during the hold
	/// cancels it.
	/// </summary>
	void Update() {
		if(isPressed) {
			if(Input.touchCount > 1) {
				EndPress();
			} else if(_currentPressTime >= _longPressTime) {
				onLongPress.Invoke();
				EndPress();
			} else {
				_currentPressTime += Time.deltaTime;
			}
		}
	}
	
	
	//kpi追加イベ
	public UnityAction OpenAction = null;
	public UnityAction CloseAction = null;
}
