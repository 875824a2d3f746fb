/*
 * Drives an event reward screen with three panels: achievement rewards, point exchange and
 * ranking. Start reads the cached event data and decides whether the event is open now, which
 * greys the Next button when it is not. It hides a tab depending on ep_type, then chains
 * callbacks: character texture, town background, town info, and then load(). load() fetches the
 * quest icons, the reward response and the doll icons, then calls SetRewardRespons. That method
 * fills the texts and builds the three scroll lists once, after which a tab is selected and the
 * reward list scrolls toward the accepted items. List items read their data by index through the
 * Get methods, and Update moves the telop text leftward every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;
using System;

public class EventReward : Town
{
   
	//================================================================================
	// member
	//--------------------------------------------------------------------------------
	[SerializeField] InfiniteScroll _infiniteScroll;
	/// <summary>
	/// Together with _infiniteScroll, these lists are sized in SetRewardRespons by the reward,
	/// exchange and ranking counts, in that order; ResizeExchangeRewardScroll later resizes the
	/// second one.
	/// </summary>
	[SerializeField] InfiniteScroll _infiniteScroll2;
	[SerializeField] InfiniteScroll _infiniteScroll3;
	[SerializeField] FixedScrollRectEx _ScrollRect;
	[SerializeField] ScrollRect _ScrollRect2;
	[SerializeField] ScrollRect _ScrolRect3;
	[SerializeField] Image _Tab1;
	[SerializeField] GameObject _TabNotSelected1;
	[SerializeField] GameObject _TabSelected1;
	[SerializeField] Image _Tab2;
	[SerializeField] GameObject _TabNotSelected2;
	[SerializeField] GameObject _TabSelected2;
	[SerializeField] GameObject _RewardOBJ;
	[SerializeField] GameObject _ExchangeOBJ;
	[SerializeField] GameObject _RakingOBJ;
	/// <summary>
	/// The three scroll bars stay hidden from Awake until SetRewardRespons has data to show.
	/// </summary>
	[SerializeField] GameObject _scrollBar;
	[SerializeField] GameObject _scrollBar2;
	[SerializeField] GameObject _scrollBar3;
	[SerializeField] Sprite _imageAchieveTitle;
	[SerializeField] Sprite _imageExchangeTitle;
	[SerializeField] Sprite _imageRankingTitle;
	[SerializeField] Image _imageTitle;
	[SerializeField] Text _titleValue;
	[SerializeField] Text _textTitle;
	[SerializeField] Text _textTotalPtTitle;
	[SerializeField] Text _textTotalPtValue;
	[SerializeField] Text _textColumnTitle;
	[SerializeField] Text _textColumnValue;
	[SerializeField] Text _textEventTelop;
	[SerializeField] Image _imageTotalPtTitle;
	[SerializeField] Text _textTotalPtValueRanking;
	[SerializeField] Image _imageTotalPt;
	[SerializeField] Text _textOutRank;
	[SerializeField] Image _imageBackGround;
	[SerializeField] Image _dollImage;
	[SerializeField] ChangeGeneralDialog _ChangeGeneralDialog;
	[SerializeField] ChangeErrorGeneralDialog _ChangeErrorGeneralDialog;
	[SerializeField] Sprite _EmptySprite;
	[SerializeField] RectTransform _parentRectTransform;
	[SerializeField] Button _ButtonNext;
	[SerializeField] Text _ButtonNextText;
	[SerializeField] Button _rankingViewButton;

	/// <summary>
	/// Set in Start from the event's start and end dates and read by OnClickNextButton.
	/// </summary>
	[HideInInspector] public bool _EventEnable = false;
	[HideInInspector] public bool _ChangeEnable = false;


	/// <summary>
	/// Filled by SetRewardData, SetChangeData and load(), and read back by index through
	/// GetRewardData, GetExchangeRewardData and GetRankingData.
	/// </summary>
	UserDataModel.EventPointRewardData[] _rewardData;
	UserDataModel.EventPointChangeData[] _exchangeRewardData;
	UserDataModel.EventUserRankingData _userRankingData;
	UserDataModel.EventRankingData[] _rankingData;
	UserDataModel.EventpointRewardResponse _eventpointRewardResponse;

	/// <summary>
	/// 1 means the achievement tab and 2 the exchange tab; it picks the value SetPointView shows
	/// and the tab that OnClickRankingVew returns to.
	/// </summary>
	int selected_tab = 1;

	/// <summary>
	/// Per accepted reward, load() scrolls the list by this many units.
	/// </summary>
	private int itemHeight = 120;
	private RectTransform _textEventTelopRectTransform;
	/// <summary>
	/// The telop moves by telopValue each frame, starting at telopInitX, and jumps back once x
	/// drops below telopLimit. For example, with limit -2000 it leaves 800 and is reset on the
	/// 1401st frame, when x reaches -2002.
	/// </summary>
	private int telopValue = -2;
	private int telopLimitEPAchievement = -1200;
	private int telopLimitEPChange = -2000;
	private int telopLimit = -2000;
	private int telopInitX = 800;
	private int barMarginHeight;
	private RectTransform _ScrollRectTransform;

	bool InitList = false;
	bool _init = false;


	//================================================================================
	// property
	//--------------------------------------------------------------------------------
	protected Dictionary<int, Sprite> _nodeIcons = new Dictionary<int, Sprite>();

	//イベントリストにもたせるようになり、パーツごとに分けなくてもよい
	public Dictionary<int, Sprite> NodeIcons
	{
		// Recreates the dictionary if it has been set to null, so callers never get null.
		get
		{
			if (_nodeIcons == null)
			{
				_nodeIcons = new Dictionary<int, Sprite>();
			}
			return _nodeIcons;
		}
	}

	//================================================================================
	// instance method
	//--------------------------------------------------------------------------------
	public Sprite GetNodeIcon(int id)
	{
		// Returns null when no icon was loaded for the id.
		Sprite sprite = null;

		if (NodeIcons.ContainsKey(id))
		{
			sprite = NodeIcons[id];               
		}

		return sprite;
	}

	//================================================================================
	// function
	//--------------------------------------------------------------------------------
	public ChangeGeneralDialog GetChangeGeneralDialog()
	{
		return _ChangeGeneralDialog;
	}

	public ChangeErrorGeneralDialog GetChangeErrorGeneralDialog()
	{
		return _ChangeErrorGeneralDialog;
	}

	/// <summary>
	/// Registers the header back action, places the telop at its starting x and hides the scroll
	/// bars before any data arrives.
	/// </summary>
	void Awake()
	{
		if (UIManager.Instance != null)
		{
			UIManager.Instance.commonHeader.SetBackScene("town_map");
			UIManager.Instance.commonHeader.BackButton.SetAction(this.OnPressedBackButton);
		}

		_textEventTelopRectTransform = _textEventTelop.GetComponent<RectTransform>();
		_textEventTelopRectTransform.localPosition = new Vector3(telopInitX, _textEventTelopRectTransform.localPosition.y, _textEventTelopRectTransform.localPosition.z);

		if (_scrollBar)
		{
			_scrollBar.SetActive(false);
		}
		if (_scrollBar2)
		{
			_scrollBar2.SetActive(false);
		}
		if (_scrollBar3)
		{
			_scrollBar3.SetActive(false);
		}
	}

	/// <summary>
	/// Runs action once after waitTime seconds; load() uses it to delay the auto-scroll.
	/// </summary>
	IEnumerator DelayMethod(float waitTime, Action action)
	{
		yield return new WaitForSeconds(waitTime);
		action();
	}

	/// <summary>
	/// Start only begins a chain of callbacks; each step starts the next one when it completes,
	/// ending in load().
	/// </summary>
	void Start()
	{		
		_ScrollRectTransform = _infiniteScroll.GetComponent<RectTransform>();

		ModelManager.SetCoroutine(APIManager.Instance.GetUserData(false, (UserDataModel.UserDataResponse user_res) =>
		{
		}));
		
		_CurrentEventLocaleData = (UserDataModel.EventLocaleData)CacheManager.Instance.GetGroupCache("EventLocaleData", false);
		_CurrentEventData = (UserDataModel.EventData)CacheManager.Instance.GetGroupCache("EventData", false);
		// A negative ts1 means the start has passed, and a positive ts2 means the end is still
		// ahead; only both together enable the event.
		TimeSpan ts1 = _CurrentEventLocaleData.start_date.Value - DateTime.Now;
		TimeSpan ts2 = _CurrentEventLocaleData.end_date.Value - DateTime.Now;

		if (ts1.TotalSeconds < 0 && ts2.TotalSeconds > 0)
		{
			_EventEnable = true;
		}
		else
		{
			_EventEnable = false;
			// Only the button's colours are greyed; it stays clickable, and OnClickNextButton then
			// shows an error.
			ColorBlock cb = _ButtonNext.colors;
			cb.highlightedColor = new Color(0.5f, 0.5f, 0.5f);
			cb.normalColor = new Color(0.5f, 0.5f, 0.5f);
			cb.pressedColor = new Color(0.5f, 0.5f, 0.5f);
			_ButtonNext.colors = cb;
			_ButtonNext.GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f);
			_ButtonNextText.color = new Color(0.5f, 0.5f, 0.5f);
		}
		// With ep_type 3 the achievement tab is hidden and the exchange tab is moved to its place.
		// With ep_type 2 the exchange tab is hidden, and the shorter limit fits the telop, which
		// then omits the exchange period.
		if (_CurrentEventLocaleData.ep_type == 3)
		{
			_Tab1.gameObject.SetActive(false);
            _Tab2.transform.localPosition = new Vector3(52, 0, 0);
			telopLimit = telopLimitEPChange;
		}
		else if (_CurrentEventLocaleData.ep_type == 2)
		{
			_Tab2.gameObject.SetActive(false);
			telopLimit = telopLimitEPAchievement;
		}
		else
		{
			telopLimit = telopLimitEPChange;
		}


		// Appending "" turns a null prefab name into an empty string, so the Length check below
		// cannot throw.
		string doll_prefab = _CurrentEventLocaleData.doll_prefab + "";

		_titleValue.text = _CurrentEventData.title;
		
		if (doll_prefab.Length == 0)
		{
			doll_prefab = "ch0034_03";
		}
		StartCoroutine(LoadAssetBundleManager.Instance.LoadScriptableObject("ingame/chara/" + doll_prefab, doll_prefab, (ScriptableObject sobj) =>
		{
			PlayerDataHolder dataHolder = (PlayerDataHolder)sobj;
			Texture2D texture = (Texture2D)dataHolder.CutInTexture;
			// Builds a new material on the image's shader with the cut-in texture as main texture
			// and its alpha texture in _SubTex.
			Material material = new Material(_dollImage.material.shader);
			material.mainTexture = dataHolder.CutInTexture;
			material.SetTexture("_SubTex", dataHolder.CutInAlphaTexture);
			_dollImage.material = material;

			// The sprite covers the whole texture, with its pivot at the bottom-left corner.
			_dollImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
			_dollImage.gameObject.SetActive(true);

			// 背景セット
			StartCoroutine(LoadAssetBundleManager.Instance.LoadSprite("town/map", ModelManager.MasterDataModel.GetTownByID(town_event_quest_layer+1).file, (Sprite res) =>
			{
				_imageBackGround.sprite = res;

				// タウンに戻った時のイベント報酬表示用に、これがここで必要
				StartCoroutine(APIManager.Instance.GetTownInfo((UserDataModel.GetTownInfoResponse res2) =>
				{
					// Town info is indexed by town_event_quest_layer itself, while the background
					// above uses the town master entry at town_event_quest_layer + 1.
					UserDataModel.TownInfoParam param = ModelManager.UserDataModel.towninfo_params[town_event_quest_layer];

					foreach (var e in param.event_list)
					{
						// Replaces the cached locale data with the fresh entry whose ep_id and
						// locale match, provided both have event data; with several matches the
						// last one wins.
						if (_CurrentEventLocaleData.event_data.Length > 0 && e.event_data.Length > 0 && _CurrentEventLocaleData.ep_id == e.ep_id
							&& _CurrentEventLocaleData.locale == e.locale)
						{
							_CurrentEventLocaleData = e;
						}
					}
					StartCoroutine(load());
				}));
			},true));

		},true));
        
	}
	

	/// <summary>
	/// Moves the telop by telopValue each frame and wraps it back to telopInitX past telopLimit.
	/// </summary>
	void Update()
	{
		_textEventTelopRectTransform.localPosition = new Vector3(_textEventTelopRectTransform.localPosition.x + telopValue, _textEventTelopRectTransform.localPosition.y, _textEventTelopRectTransform.localPosition.z);
		if (_textEventTelopRectTransform.localPosition.x < telopLimit)
		{
			_textEventTelopRectTransform.localPosition = new Vector3(telopInitX, _textEventTelopRectTransform.localPosition.y, _textEventTelopRectTransform.localPosition.z);
		}
	}

	/// <summary>
	/// Called by name through iTween's onupdate during the auto-scroll, with the tweened y
	/// position.
	/// </summary>
	public void UpdateHandler(float newValue)
	{
		_ScrollRectTransform.anchoredPosition = new Vector2(_ScrollRectTransform.anchoredPosition.x, newValue);
	}

	public void ResizeExchangeRewardScroll()
	{
		_infiniteScroll2.Resize(_exchangeRewardData.Length);
	}

	/// <summary>
	/// Ends at once with yield break; the real work runs in nested callbacks, so the coroutine that
	/// starts load() does not wait for them.
	/// </summary>
	IEnumerator load()
	{
		// ドールアイコン読みこみ
		StartCoroutine(LoadQuestCharaIcons(_CurrentEventLocaleData.event_data, () =>
		{
			StartCoroutine(APIManager.Instance.getEventpointReward(_CurrentEventLocaleData.ep_id, _CurrentEventLocaleData.event_id, (UserDataModel.EventpointRewardResponse res) =>
			{
				// Ranking and user ranking data must be stored before _loadDollIcons, which reads
				// both to choose the icons to load.
				SetRankingData(res.ranking_data);
				_userRankingData = res.user_ranking_data;

				StartCoroutine(_loadDollIcons(() =>
				{
					SetRewardRespons(res, () =>
					{
						// With no rewards, the exchange tab is shown and loading ends at once;
						// otherwise loading ends only after the delayed scroll starts.
						if (_eventpointRewardResponse.reward_list.Length == 0)
						{
							OnClickTab2();
							SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading(SceneChangeManager.LoadingType.Default, default(Color), 0.0f);
						}
						else
						{
							OnClickTab1();
							// Counts rewards already accepted that do not loop, so the list
							// scrolls past them.
							int count = _eventpointRewardResponse.reward_list.Where(w => w.accept_flag == 1 && w.loop_flag == 0).Count();

							StartCoroutine(this.DelayMethod(0.3f, () =>
							{
								RectTransform scrollbarRectTransform = _scrollBar.GetComponent<RectTransform>();

								// Clamps the scroll target. For example, with 3 accepted items
								// from y 0 the target is 360; if the content height is 1000 and
								// the bar is 400, the limit is 600 minus barMarginHeight, so 360
								// stands.
								float maxAnchoredPosition = _ScrollRectTransform.sizeDelta.y - scrollbarRectTransform.sizeDelta.y - barMarginHeight;

								float value = _ScrollRectTransform.anchoredPosition.y + itemHeight * count;
								if (value > maxAnchoredPosition)
								{
									value = maxAnchoredPosition;
								}

								iTween.ValueTo(this.gameObject, iTween.Hash("from", _ScrollRectTransform.anchoredPosition.y, "to", value, "time", 0.3f, "onupdate", "UpdateHandler"));
								

								SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading(SceneChangeManager.LoadingType.Default, default(Color), 0.0f);
							}));
							
						}
					});
				}));
			}));
		}));

		yield break;
	}
	
	/// <summary>
	/// Clears the texts, stores the response and rebuilds the telop and data arrays. On the first
	/// call it builds the three lists one after another before calling finish; later calls only
	/// call finish and do not resize the lists.
	/// </summary>
	public void SetRewardRespons(UserDataModel.EventpointRewardResponse res, Action finish)
	{
		_textTotalPtValue.text = string.Empty;
		_textColumnTitle.text = string.Empty;
		_textColumnValue.text = string.Empty;
		_textEventTelop.text = string.Empty;


		_eventpointRewardResponse = res;

		_textTotalPtValue.text = _eventpointRewardResponse.total_ep.ToString() + ("pt");
		_textEventTelop.text = "イベント開催期間…" + _CurrentEventLocaleData.start_date.Value.ToString("yyyy/M/d HH:mm") + "～" + _CurrentEventLocaleData.end_date.Value.ToString("yyyy/M/d HH:mm")+"まで";
		if (_CurrentEventLocaleData.ep_type != 2)
		{
			// The exchange period is added for every type except 2, which has no exchange tab.
			_textEventTelop.text += "　　　　　ポイント交換期間…" + _CurrentEventLocaleData.show_start_date.Value.ToString("yyyy/M/d HH:mm") + "～" + _CurrentEventLocaleData.show_end_date.Value.ToString("yyyy/M/d HH:mm") + "まで";
		}
		SetRewardData(res.reward_list);
		SetChangeData(res.change_list);


		if (_scrollBar != null)
		{
			_scrollBar.SetActive(true);
		}
		if (_scrollBar2 != null)
		{
			_scrollBar2.SetActive(true);
		}
		if (_scrollBar3 != null)
		{
			_scrollBar3.SetActive(true);
		}
		
		// Without ranking data the ranking list is built with zero items and its button is hidden.
		int rankingdataLength = 0;
		if (_rankingData != null)
		{
			rankingdataLength = _rankingData.Length;
		} else
		{
			_rankingViewButton.gameObject.SetActive(false);
		}

		if (!InitList)
		{
			_infiniteScroll.InitItems(_rewardData.Length, () =>
			{
				_infiniteScroll2.InitItems(_exchangeRewardData.Length, () =>
				{
					_infiniteScroll3.InitItems(rankingdataLength, () =>
					{
						InitList = true;
						if (finish != null)
						{
							finish();
						}
					});
				});
			});
		}
		else
		{
			if (finish != null)
			{
				finish();
			}
		}
	}

	/// <summary>
	/// Tab 1 shows the points still needed for the next reward (next_ep); any other tab shows the
	/// points that can be spent (use_ep).
	/// </summary>
	public void SetPointView()
	{
		if (selected_tab == 1)
		{
			_textColumnTitle.text = ("次の報酬まで…");
			_textColumnValue.text = _eventpointRewardResponse.next_ep.ToString() + ("pt");
		}
		else
		{
			_textColumnTitle.text = ("所持pt　　 …");
			_textColumnValue.text = _eventpointRewardResponse.use_ep.ToString() + ("pt");
		}
	}
	/// <summary>
	/// Keeps only non-looping rewards, so indexes used by GetRewardData and the reward list refer
	/// to this filtered array.
	/// </summary>
	public void SetRewardData(UserDataModel.EventPointRewardData[] reward_list)
	{
		_rewardData = reward_list.Where(c => c.loop_flag == 0).ToArray();
	}


	public void SetChangeData(UserDataModel.EventPointChangeData[] change_list)
	{
		_exchangeRewardData = change_list;
	}

	public void SetRankingData(UserDataModel.EventRankingData[] ranking_list)
	{
		_rankingData = ranking_list;
	}

	/// <summary>
	/// Returns null for an index outside the array or before data is set; the two Get methods below
	/// follow the same rule.
	/// </summary>
	public UserDataModel.EventPointRewardData GetRewardData(int count)
	{
		if (_rewardData == null || (count < 0 || count >= _rewardData.Length))
		{
			return null;
		}

		return _rewardData[count];
	}

	public UserDataModel.EventPointChangeData GetExchangeRewardData(int count)
	{
		if (_exchangeRewardData == null || (count < 0 || count >= _exchangeRewardData.Length))
		{
			return null;
		}

		return _exchangeRewardData[count];
	}

	public UserDataModel.EventRankingData GetRankingData(int count)
	{
		if (_rankingData == null || (count < 0 || count >= _rankingData.Length))
		{
			return null;
		}

		return _rankingData[count];
	}

	/// <summary>
	/// Marks a ranking row as the player's own by comparing user ids; _userRankingData must already
	/// have been set by load().
	/// </summary>
	public bool CheckRankin(UserDataModel.EventRankingData rankingData)
	{
		if (rankingData.user_id == _userRankingData.user_id)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Both web view handlers open the event page; they differ only in the web view type passed.
	/// </summary>
	public void OnOpenWebView()
	{
		string url = _CurrentEventLocaleData.event_page;

		UIManager.Instance.commonWebView.WebViewOpen(Defs.WebViewType.Help, string.Empty, string.Empty, url, Defs.BgType.Black);
	}

	public void OnClickWebViewButton()
	{
		string url =  _CurrentEventLocaleData.event_page;

		UIManager.Instance.commonWebView.WebViewOpen(Defs.WebViewType.None, string.Empty, string.Empty, url, Defs.BgType.Black);
	}

	/// <summary>
	/// Runs the level-select action for the current event only while the event date check in Start
	/// passed.
	/// </summary>
	public void OnClickNextButton()
	{
		// 期間判定
		if (_EventEnable)
		{
			GetLevelSelectEvent(_CurrentEventLocaleData).Invoke();
		}
		else
		{
			ShowErrorMessage("開催期間ではありません。");
		}
	}

	/// <summary>
	/// Needs SetRewardData to have run; with no rewards it changes nothing, so the current panel
	/// stays.
	/// </summary>
	public void OnClickTab1()
	{
		if (_rewardData.Length > 0)
		{
			selected_tab = 1;
			_RewardOBJ.SetActive(true);
			_ExchangeOBJ.SetActive(false);
			_RakingOBJ.SetActive(false);

			_textTotalPtTitle.gameObject.SetActive(true);
			_textTotalPtValue.gameObject.SetActive(true);
			_textColumnTitle.gameObject.SetActive(true);
			_textColumnValue.gameObject.SetActive(true);

			_imageTotalPtTitle.gameObject.SetActive(false);
			_textTotalPtValueRanking.gameObject.SetActive(false);
			_imageTotalPt.gameObject.SetActive(false);
			_textOutRank.gameObject.SetActive(false);


			_imageTitle.sprite = _imageAchieveTitle;
			_TabNotSelected1.SetActive(false);
			_TabSelected1.SetActive(true);
			_TabNotSelected2.SetActive(true);
			_TabSelected2.SetActive(false);
			SetPointView();
		}
	}

	/// <summary>
	/// Same as OnClickTab1, but for the exchange panel; it is skipped when there is nothing to
	/// exchange.
	/// </summary>
	public void OnClickTab2()
	{
		if (_exchangeRewardData.Length > 0)
		{
			selected_tab = 2;
			_RewardOBJ.SetActive(false);
			_ExchangeOBJ.SetActive(true);
			_RakingOBJ.SetActive(false);

			_textTotalPtTitle.gameObject.SetActive(true);
			_textTotalPtValue.gameObject.SetActive(true);
			_textColumnTitle.gameObject.SetActive(true);
			_textColumnValue.gameObject.SetActive(true);

			_imageTotalPtTitle.gameObject.SetActive(false);
			_textTotalPtValueRanking.gameObject.SetActive(false);
			_imageTotalPt.gameObject.SetActive(false);
			_textOutRank.gameObject.SetActive(false);


			_imageTitle.sprite = _imageExchangeTitle;
			_TabNotSelected1.SetActive(true);
			_TabSelected1.SetActive(false);
			_TabNotSelected2.SetActive(false);
			_TabSelected2.SetActive(true);
			SetPointView();

		}
	}

	/// <summary>
	/// Toggles the ranking panel. Closing it re-applies the selected tab and restores the point
	/// labels; opening it hides both reward panels and shows the player's total points instead.
	/// </summary>
	public void OnClickRankingVew()
	{
		if (_RakingOBJ.activeInHierarchy)
		{
			_RakingOBJ.SetActive(false);

			if (selected_tab == 1)
			{
				OnClickTab1();
			}
			else
			{
				OnClickTab2();
			}

			_textTotalPtTitle.gameObject.SetActive(true);
			_textTotalPtValue.gameObject.SetActive(true);
			_textColumnTitle.gameObject.SetActive(true);
			_textColumnValue.gameObject.SetActive(true);

			_imageTotalPtTitle.gameObject.SetActive(false);
			_textTotalPtValueRanking.gameObject.SetActive(false);
			_imageTotalPt.gameObject.SetActive(false);
			_textOutRank.gameObject.SetActive(false);
		}
		else
		{
			_RewardOBJ.SetActive(false);
			_ExchangeOBJ.SetActive(false);
			_RakingOBJ.SetActive(true);

			_imageTitle.sprite = _imageRankingTitle;
			_textTotalPtTitle.gameObject.SetActive(false);
			_textTotalPtValue.gameObject.SetActive(false);
			_textColumnTitle.gameObject.SetActive(false);
			_textColumnValue.gameObject.SetActive(false);

			_imageTotalPtTitle.gameObject.SetActive(true);
			_textTotalPtValueRanking.gameObject.SetActive(true);
			_imageTotalPt.gameObject.SetActive(true);
			_textTotalPtValueRanking.text = _userRankingData.total_ep.ToString() + ("");

			// Only ranks above 50 show the out-of-rank label; for example rank 51 shows it and
			// rank 50 does not.
			if (50 < _userRankingData.rank)
			{
				_textOutRank.gameObject.SetActive(true);
			}
			else
			{
				_textOutRank.gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Leaves for the town map scene, the same target Awake registers for the header.
	/// </summary>
	public void OnPressedBackButton()
    {
	   // タウン表示なのでそのまま
	   SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("town_map", SceneChangeManager.LoadingType.Image, false, true);
	}
	//================================================================================
	// global
	//--------------------------------------------------------------------------------

	public Sprite GetEmptySprite()
	{
		return _EmptySprite;
	}

	public UserDataModel.EventpointRewardResponse GetEventpointRewardResponse()
	{
		return _eventpointRewardResponse;
	}

	/// <summary>
	/// Sets up an error dialog with one OK button; whichever of its three callbacks fires, the
	/// dialog closes.
	/// </summary>
	public void ShowErrorMessage(string message)
	{
		_ChangeErrorGeneralDialog.Set(string.Empty, string.Empty, "OK", string.Empty,
				() =>
				{
					_ChangeErrorGeneralDialog.Close();
				},
				() =>
				{
					_ChangeErrorGeneralDialog.Close();
				},
				() =>
				{
					_ChangeErrorGeneralDialog.Close();
				});
		_ChangeErrorGeneralDialog.SetErrorMessage(message);
		_ChangeErrorGeneralDialog.Open(false);
	}

	//================================================================================
	// global
	//--------------------------------------------------------------------------------
	void OnDestroy()
	{
		// Clears the CharaPartsIcon cache when this screen is destroyed.
		CharaPartsIcon.ClearCache();
	}

	public bool Initialized
	{
		get
		{
			return _initialized;
		}
	}

	protected bool _initialized = false;

	/// <summary>
	/// Gathers the dolls used in the ranking plus the player's own doll, skipping any already
	/// listed. It loads each icon in turn into _nodeIcons keyed by doll_id and then calls finish.
	/// </summary>
	IEnumerator _loadDollIcons(System.Action finish = null)
	{
		var list = new List<MasterDataModel.MstDoll>();
		for (int i = 0; _rankingData != null && i < _rankingData.Length; i++)
		{
			var doll = ModelManager.MasterDataModel.GetDolls().Find(w => w.doll_id == _rankingData[i].doll_id);
			if (!list.Contains(doll))
			{
				list.Add(doll);
			}
		}
		// Adds the player's doll only when no ranking entry has the same doll_id, so it is not
		// loaded twice.
		if (list.Where(w => w.doll_id == _userRankingData.doll_id).Count() == 0)
		{
			var doll = ModelManager.MasterDataModel.GetDolls().Find(w => w.doll_id == _userRankingData.doll_id);
			list.Add(doll);
		}

		foreach (MasterDataModel.MstDoll doll in list)
		{
			// Waiting on each load means every icon is in _nodeIcons before finish runs.
			yield return StartCoroutine(
				LoadAssetBundleManager.Instance.LoadPartsIcon(
					"model/cutin",
					doll.doll_prefab,
					(Sprite res2) =>
					{
						_nodeIcons.Add(doll.doll_id, res2);
					}
				)
			);
		}

		if (finish != null)
		{
			finish();
		}
		yield break;
	}
}
