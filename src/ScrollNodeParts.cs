/*
 * Fills one cell of a scrolling parts list from a player's part. It sets the icon, the rarity
 * frame, a shape or connector badge, one stat or name label, a level label and the status badges.
 * SetPartsData is the entry point. It stores the part through SetParts first, because _setSize and
 * the default label branch read PartsData. The status badges are child objects of _status found by
 * name ("Used", "New", "Lock", "Event", "Check"). checkUseOrLock reads their active state back, so
 * its answer follows the last SetStatusIconActivate. The selection badge compares this cell's
 * index with the parent PartsListView's selected index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScrollNodeParts : MonoBehaviour {
	private PartsListView _listView = null;
	[Header("選択アイコン使用フラグ")]
	[SerializeField] private bool _useSelectIcon						= false;
	
	[Header("パーツアイコン")]
	[SerializeField] private Image _Icon								= null;
	[Header("レア度")]
	[SerializeField] private Image _rarity								= null;
	[SerializeField] private Sprite[] _raritySprites					= new Sprite[5];
	[Header("パーツサイズタイプ")]
	[SerializeField] private Image _sizeIcon							= null;
	[SerializeField] private Sprite[] _sizeSprites						= new Sprite[5];
	[Header("パラメータテキスト")]
	[SerializeField] private GameObject _paramText						= null;
	
	[Header("[ステータスベースオブジェクト]")]
	[Header("[所持ステータス]")]
	[SerializeField] private GameObject _status							= null;
	[Header("Newアイコン")]
	[SerializeField] private GameObject _newIcon						= null;
	[Header("Lockアイコン")]
	[SerializeField] private GameObject _lockIcon						= null;
	[Header("使用中アイコン")]
	[SerializeField] private GameObject _usedIcon						= null;
	[Header("Checkアイコン")]
	[SerializeField] private GameObject _checkIcon						= null;
	[Header("Eventアイコン")]
	[SerializeField] private GameObject _eventIcon						= null;
	[Header("レベルテキスト")]
	[SerializeField] private GameObject _levelText						= null;
	[Header("選択アイコン")]
	[SerializeField] private GameObject _selectedIcon					= null;

	[Header("パーツアイコンレアリティ")]
	[SerializeField] private Image _partsIconRarity		= null;
	[SerializeField] private Sprite[]	_parteIconRaritySprites	= new Sprite[6];
	
	
	/// <summary>
	/// Left out of Unity serialization, so it is only set at run time by SetParts.
	/// </summary>
	[NonSerialized] public UserDataModel.PartsParam PartsData = null;
	
	private int? _index = null;
	public int? Index { get { return _index; } }
	
	private void Awake() {
		_listView = transform.GetComponentInParent<PartsListView>();
	}
	

	/// <summary>
	/// When index is null, the earlier index is kept. The level label turns red once level reaches
	/// or passes max_level, and is white otherwise.
	/// </summary>
	public void SetPartsData(int? index, UserDataModel.PartsParam partsParam, Sprite partsIcon = null,Defs.NodeListSortType sortType = Defs.NodeListSortType.Total) {
		if (index != null) { _index = index; }
		SetParts(partsParam);

		if (partsIcon != null) {
			_Icon.gameObject.SetActive(true);
			_Icon.GetComponent<Image>().sprite = partsIcon;
		} else {
			_Icon.gameObject.SetActive(false);
		}

		if (_partsIconRarity != null && partsParam != null) {
			_partsIconRarity.gameObject.SetActive(true);
			_partsIconRarity.sprite = getPartsIconRarityResouce(partsParam.rarity);
		}
		
		_setSize(partsParam.shape_type);
		_setRarity(partsParam.rarity);
		
		
		Text paramText = _paramText.transform.FindChild("Text").GetComponent<Text>();
		switch (sortType) {
		case Defs.NodeListSortType.Hp:
			paramText.text = "HP" + partsParam.hp;
			break;
		case Defs.NodeListSortType.Ability:
			paramText.text = "アビ" + partsParam.ability;
			break;
		case Defs.NodeListSortType.Speed:
			paramText.text = "スピ" + partsParam.speed;
			break;
		case Defs.NodeListSortType.Melee:
			paramText.text = "格闘" + partsParam.melee;
			break;
		case Defs.NodeListSortType.Shot:
			paramText.text = "射撃" + partsParam.shot;
			break;
		case Defs.NodeListSortType.Defence:
			paramText.text = "防御" + partsParam.defence;
			break;
		case Defs.NodeListSortType.Total:
			paramText.text = "総合" + partsParam.total;
			break;
		default:
			// For a sort type with no stat case, the label shows the part name cut to seven
			// characters. For example, "ABCDEFGHIJ" becomes "ABCDEFG".
			if (PartsData.name.Length > 7) {
				paramText.text = PartsData.name.Substring(0,7);
			} else {
				paramText.text = PartsData.name;
			}
			break;
		}

	
		SetStatusIconActivate();
		
		_status.transform.FindChild("Event").gameObject.SetActive(false);
		// The Event child is hidden first and then shown only when the part has a non-empty
		// event_icon, so a reused cell never keeps an old badge.
		if (partsParam.event_icon.Length > 0) {
			_status.transform.FindChild("Event").gameObject.SetActive(true);
		}

		_levelText.GetComponent<Text>().text = "Lv." + partsParam.level.ToString();
		if (partsParam.level >= partsParam.max_level) {
			_levelText.GetComponent<Text>().color = Color.red;
		} else {
			_levelText.GetComponent<Text>().color = Color.white;
		}
	}
	
	
	/// <summary>
	/// Each badge mirrors a flag of PartsData that equals 1. The selection badge is only driven
	/// when select icons are enabled and both the list and the badge exist.
	/// </summary>
	public void SetStatusIconActivate() {
		_status.gameObject.SetActive(true);
		
		_status.transform.FindChild("Used").gameObject.SetActive(PartsData.equip_flag == 1);
		_status.transform.FindChild("New").gameObject.SetActive(PartsData.new_flag == 1);
		_status.transform.FindChild("Lock").gameObject.SetActive(PartsData.lock_flag == 1);

		if(_useSelectIcon && null != _listView && null != _selectedIcon) {
			if(null != _index && _listView._currentSelectedIndex == _index.Value) {
				_selectedIcon.SetActive(true);
			} else {
				_selectedIcon.SetActive(false);
			}
		}
	}

	public bool checkUseOrLock() {
		bool useOrLock = false;
	
		if (_status.transform.FindChild("Used").gameObject.activeSelf || _status.transform.FindChild("Lock").gameObject.activeSelf) {
			useOrLock = true;
		}
		
		return useOrLock;
	}

	/// <summary>
	/// Marking or unmarking a check always hides the selection badge.
	/// </summary>
	public void SetCheck(bool active) {
		_status.gameObject.SetActive(true);
		_status.transform.FindChild("Check").gameObject.SetActive(active);
		_selectedIcon.SetActive(false);
	}
	

	public void SetParts(UserDataModel.PartsParam param) {
		PartsData = param;
		
		_sizeIcon.gameObject.SetActive(true);
		_Icon.gameObject.SetActive(true);
		_paramText.SetActive(true);
		_rarity.gameObject.SetActive(true);
		_status.SetActive(true);
	}

	
	/// <summary>
	/// The level label of a part whose level equals max_level keeps its own green and blue and only
	/// takes red from the tint. For example, red text tinted grey (0.5, 0.5, 0.5) becomes (0.5, 0,
	/// 0), so it still reads as maxed.
	/// </summary>
	public void ChangeSelectColor(Color changeColor, string optional = "") {
		List<Image> changeImages = new List<Image>();
		changeImages.Add(_Icon);
		changeImages.Add(_rarity);
		changeImages.Add(_sizeIcon);
		changeImages.Add(_lockIcon.GetComponent<Image>());
		changeImages.Add(_usedIcon.GetComponent<Image>());
		changeImages.Add(_newIcon.GetComponent<Image>());
		changeImages.Add(_eventIcon.GetComponent<Image>());
		changeImages.Add(_paramText.transform.FindChild("BackGround").GetComponent<Image>());
		
		foreach(var tar in changeImages) {
			tar.color = changeColor;
		}
		
		Text changeText;
		changeText = _paramText.transform.GetComponentInChildren<Text>();
		if (changeText != null) {
			changeText.color = changeColor;
		}
		changeText = _levelText.transform.GetComponentInChildren<Text>();
		if (changeText != null) {
			if (PartsData.level == PartsData.max_level) {
				changeText.color = new Color(changeColor.r, changeText.color.g, changeText.color.b);
			} else {
				changeText.color = changeColor;
			}
		}
	}
	

	/// <summary>
	/// Uses the same clamp as the doll cell. A rarity of 0 or 1 uses frame 1, 2 to 4 use their own
	/// frame, and above 4 uses frame 3.
	/// </summary>
	private void _setRarity(int rarity) {
		Sprite frem = null;

		if (rarity <= 1) {
			frem = _raritySprites[1];
		} else if (rarity <= 4) {
			frem = _raritySprites[rarity];
		} else {
			frem = _raritySprites[3];
		}
		
		if (frem != null) {
			_rarity.sprite = frem;
		}
	}
	
	/// <summary>
	/// A connector id of 0 uses the shape sprite at index size. Any other id looks for a shared
	/// sprite named after the id's digits, so id 12 matches a sprite named "12". If none is found,
	/// it falls back to the shape sprite. PartsData must already be set.
	/// </summary>
	private void _setSize(int size) {
		// パーツの形
		int connectorId = ModelManager.MasterDataModel.GetParts (PartsData.parts_id).connector_id;
		if (connectorId == 0) {
			if(_sizeSprites[size] != null) {
				_sizeIcon.sprite = _sizeSprites[size];
			}
		} else {
			Sprite img = new Sprite();
			List<Sprite> images = SingletonMonoBehaviour<CommonManager>.Instance.m_cmn_Secondpartsicon_List;
			img = images.Find(f => f.name == connectorId.ToString());
			if(img != null){
				_sizeIcon.sprite = img;
			}
			else{
				_sizeIcon.sprite = _sizeSprites[size];
			}
		}
	}

	/// <summary>
	/// Returns null when the rarity is outside the array.
	/// </summary>
	private Sprite getPartsIconRarityResouce(int index) {
		if (_parteIconRaritySprites != null && index >= 0 && index < _parteIconRaritySprites.Length) {
			return _parteIconRaritySprites[index];
		}
		return null;
	}
}
