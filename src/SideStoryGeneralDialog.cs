/*
 * Builds a two-level side-story screen: a grid with one button per character story, and a detail
 * view for the chosen story. ShowCharacterSideStoryList walks the user's stage progress, filters
 * it by the element toggles and the New toggle, and collects parallel lists of story ids, prefab
 * names and doll types. A coroutine loads each icon, and its callback rebuilds the grid from those
 * lists. Clicking a grid button stores the story id and switches to the detail view, and
 * ReturnSideStoryButton switches back. The toggle handlers compare each toggle with a stored copy
 * of its last state to choose an on or off sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Relies on base-class members such as _town, _QuestScrollRect, ToggleBattle, ToggleAdventure,
/// progressBG and NothingText, which this class shows or hides.
/// </summary>
public class SideStoryGeneralDialog : FragmentQuestGeneralDialog
{
    /// <summary>
    /// サイドストーリーのキャラリストGrid
    /// </summary>
    [Header("キャラ一覧のGrid")]
    public GridLayoutGroup _CharaGridQuests;
    /// <summary>
    /// サイドストーリーのコンテンツ
    /// </summary>
    [Header("サイドストーリーのキャラ選択用のプレハブ")]
	public SideStoryQuestItem _SideStoryQuestItem;
    /// <summary>
    /// サイドストーリースクロール
    /// </summary>
    [Header("サイドストーリーのキャラ選択用のスクロール")]
    public ScrollRect _SideStoryCharaScrollRect;
    /// <summary>
    /// サイドストーリーキャラアイコン
    /// </summary>
    [Header("サイドストーリーのキャラクタアイコン")]
    public GameObject _TitleCharacter;
    /// <summary>
    /// Set from the sprite captured from the clicked grid item, not loaded again.
    /// </summary>
    public Image _TitleCharaIcon;
    public Image _TitleAttlibIcon;
    /// <summary>
    /// サイドストーリーフィルタステータス
    /// </summary>
    [Header("サイドストーリーのフィルタボタン用")]
    public GameObject ToggleSideStoryFilterStatus; 
    /// <summary>
    /// サイドストーリーフィルタトグルリスト
    /// </summary>
    [Header("フィルタ項目(Pulse)")]
    public List<Toggle> TogglesList;
    /// <summary>
    /// 属性リスト
    /// </summary>
    [Header("フィルタ項目(New)")]
    public List<Sprite> attlib_List = new List<Sprite>();

	/// <summary>
	/// サイドストーリー用戻るボタン
	/// </summary>
	[Header("サイドストーリー用戻るボタン")]
	[SerializeField]
	private GameObject ReturnDollListButton;
	
	/// <summary>
	/// サイドストーリーフラグリスト
	/// </summary>
	private List<bool> ToggleFlagList = new List<bool>();
    /// <summary>
    /// バトル・脱出切り替えリスト
    /// </summary>
    private List<bool> changeToggleFlagList = new List<bool>();
	/// <summary>
	/// サイドストーリーコルーチン保有用
	/// </summary>
	private Coroutine coroutine;
    /// <summary>
    /// サイドストーリーID
    /// </summary>
    private int _charaStoryID;
    /// <summary>
    /// サイドストーリーフィルタトグルライン
    /// </summary>
	private enum ToggleElement
	{
		/// <summary>
		/// Each value is an index into TogglesList; the New toggle is read directly as
		/// TogglesList[3].
		/// </summary>
		Pulse = 0,
		Heat = 1,
		Blow = 2,
        New = 3,
	};
    /// <summary>
    /// Seeds the last-state lists that ButtonTouchSE and changeFilterSE index; calling either
    /// before Start runs would go out of range.
    /// </summary>
    void Start()
    {
        // Four entries, one per TogglesList entry, so ButtonTouchSE needs TogglesList to hold at
        // most four toggles.
        for (int i = 0; i < 4; i++)
        {
            ToggleFlagList.Add(true);
        }
        for (int i = 0; i < 2; i++)
        {
            changeToggleFlagList.Add(true);
        }
    }
    /// <summary>
    /// サイドストーリーのキャラクタリストを表示する処理
    /// </summary>
    public void ShowCharacterSideStoryList()
    {
		//****************************************************
		// 非表示にする処理
		//****************************************************
        _SideStoryCharaScrollRect.gameObject.SetActive(true);
        // Switches to the character grid mode, the reverse of the visibility set in
        // _ShowQuestSideStoryDetailList.
        _QuestScrollRect.gameObject.SetActive(false);
        _TitleCharacter.gameObject.SetActive(false);
        ToggleBattle.gameObject.SetActive(false);
		ToggleAdventure.gameObject.SetActive(false);
        progressBG.SetActive(false);
        ToggleSideStoryFilterStatus.SetActive(true);
        NothingText.gameObject.SetActive(false);

		//****************************************************
		// 一度全要素削除
		//****************************************************
		foreach (Transform child in _CharaGridQuests.transform)
		{
			// Clears the old grid at once; the coroutine callback clears it again before
			// rebuilding.
			Destroy(child.gameObject);
		}

		//****************************************************
		//  表示できるものをリストにつめて新しく表示する
		//**************************************************** 
		int size = 0;
        // The lists are kept in step: entry n of each belongs to the same story and is later read
        // by the running index size.
        List<int> storyIds = new List<int>();
        List<string> prefabIds = new List<string>();
        List<int> attlibIds = new List<int>();
        Dictionary<string, bool> newLists = new Dictionary<string, bool>();

        //クエストを表示
        foreach (KeyValuePair<int, UserDataModel.StageProgressParam> sp in ModelManager.UserDataModel.stageprogress_list)
        {
            // Keeps only stages known to PrevQuest with type 2 whose doll element passes the
            // element toggles.
            if (_town.PrevQuest.Stages.ContainsKey(sp.Value.stage_id) && _town.PrevQuest.Stages[sp.Value.stage_id].type == 2 && CheckFilterStageIDtoDoll(sp.Value.stage_id))
            {
                if (sp.Value.clear_flag || sp.Value.new_flag)
                {
                    // Removes duplicate stories. A new stage skipped by the New filter adds no id,
                    // so a later cleared stage of the same story can still add it.
                    if (!storyIds.Contains(_town.PrevQuest.Stages[sp.Value.stage_id].story_id))
                    {
                        if (!TogglesList[3].isOn && sp.Value.new_flag)
                        {
                            // 新規を非表示にする場合
                            continue;
                        }
                        storyIds.Add(_town.PrevQuest.Stages[sp.Value.stage_id].story_id);
                        string prefab = _town.PrevQuest.GetStageIDtoPrefabname(sp.Value.stage_id);
                        prefabIds.Add(prefab);
                        attlibIds.Add(ModelManager.MasterDataModel.GetDoll(_town.PrevQuest.Stages[sp.Value.stage_id].doll_id).type);
                        // Keyed by prefab, so two stories sharing a prefab end up with the flag of
                        // whichever was added last.
                        newLists[prefab] = sp.Value.new_flag;
                    }
                }
            }
        }

		//****************************************************
		// ここから表示処理
		//****************************************************

        //存在するなら以前のコルーチンを停止させる
        if (coroutine != null)
        {
            // Stopping the earlier load also drops its callback, so only the latest list rebuilds
            // the grid.
            StopCoroutine(coroutine);
        }

		//取得したキャラ情報の格納先からスプライトを生成。Contentの中の各々のアイテムに付ける。
        coroutine = StartCoroutine(LoadSideStoryCharaIcons(prefabIds, delegate ()
        {
			//****************************************************
			// 非表示にする処理
			//****************************************************
			foreach (Transform child in _CharaGridQuests.transform)
			{
				Destroy(child.gameObject);
			}

			//****************************************************
			// ここから再表示処理
			//****************************************************
			SideStoryQuestItem CurrentOldQuestItem;
            // size counts the built items and is the shared index into prefabIds, attlibIds and
            // the other parallel lists.
            foreach (int storyId in storyIds)
            {
                //クエストアイテムプレハブをインスタンス化、親子関係付け、サイズ、位置を初期化。アイテムにキャラ情報を付ける。
                CurrentOldQuestItem = Instantiate(_SideStoryQuestItem);
                CurrentOldQuestItem.transform.localScale = Vector3.one;
                CurrentOldQuestItem.transform.localPosition = Vector3.zero;
                // worldPositionStays false keeps the scale and position just set, relative to the
                // grid.
                CurrentOldQuestItem.transform.SetParent(_CharaGridQuests.transform, false);
                CurrentOldQuestItem.SetQuestText(TrimTitle(_town.PrevQuest.Stories[storyId].title));
                // A copy per loop pass so each click listener keeps its own story id.
                int current_story_id = storyId;
                //サブストーリー：常に不要
                CurrentOldQuestItem.transform.Find("Button/type_icon").gameObject.SetActive(false);
                _town.SetSprite(CurrentOldQuestItem.transform.Find("Button/chara_icon").GetComponent<Image>(),
                prefabIds[size], null, (int)Defs.BgType.None);

                //属性アイコンを付ける処理
                //キャラアイコン：アイコン付与前にキャラの画像を固定とするための案 
                Sprite _sp = CurrentOldQuestItem.transform.Find("Button/chara_icon").GetComponent<Image>().sprite;
                // Doll types 1 to 3 map to indices 0 to 2; CheckFilterStageIDtoDoll rejects any
                // other type, so only these reach here.
                Sprite _attlib = attlib_List[(attlibIds[size]-1)];//キャラ属性
                CurrentOldQuestItem.transform.Find("Button/abrbt_icon").GetComponent<Image>().sprite = _attlib;

                string _prefab = prefabIds[size]; //******2017/07/12 マイナス対応Prefab取得新規用******
                // Every prefab in prefabIds has a key in newLists, so this lookup does not miss.
                if (newLists[_prefab])
                {
                    CurrentOldQuestItem.GetComponent<SideStoryQuestItem>().new_icon.SetActive(true);
                } 

                // _sp, _attlib and _prefab are declared inside the loop, so each button passes its
                // own values.
                CurrentOldQuestItem.quest_button.onClick.AddListener(() => { this._ShowQuestSideStoryDetailList(current_story_id, _sp, _attlib, _prefab);  }); 
                size++;
            }

            //キャラ数縛り。12キャラ以下なら右端にカーソルが来る。縛り数を変更すると見ためが変わる。必要ならば数値を変更してください。
            //2017/07/10 当面は適応には11に設定しています。
            if (size > 10)
            {
                // The fitter is turned on from 11 items upward; 10 or fewer leaves it off.
                _CharaGridQuests.GetComponent<ContentSizeFitter>().enabled = true;
            }
            else
            {
                _CharaGridQuests.GetComponent<ContentSizeFitter>().enabled = false;
            }

            //存在しない場合は何も表示しない。
            if (size == 0)
            {
                NothingText.gameObject.SetActive(true);
            }
            else
            {
                NothingText.gameObject.SetActive(false);
            }

            // Runs ResetScrollBar 0.2 seconds later, after the new items have had time to lay out.
            Invoke("ResetScrollBar", 0.2f);
        }));
    }
    /// <summary>
    /// サイドストーリー詳細画面を表示する処理
    /// </summary>
    /// <param name="storyId">ストーリーID</param>
    /// <param name="sp">キャラスプライト</param>
    /// <param name="attlib">属性スプライト</param>
    /// <param name="prefab">キャラのプレハブ名</param>
    public void _ShowQuestSideStoryDetailList(int storyId, Sprite sp, Sprite attlib, string prefab)
    {
        // Kept so changetFilterSideStorys can redraw the same story when the Battle or Adventure
        // toggle changes.
        _charaStoryID = storyId;

		//****************************************************
		// 表示する処理
		//****************************************************
		_SideStoryCharaScrollRect.gameObject.SetActive(false);
		_QuestScrollRect.gameObject.SetActive(true);
		_TitleCharacter.gameObject.SetActive(true);
        _TitleCharaIcon.sprite = sp;
        _TitleAttlibIcon.sprite = attlib;
        NothingText.gameObject.SetActive(false);
        ToggleSideStoryFilterStatus.SetActive(false);  
        ToggleBattle.gameObject.SetActive(true);
		ToggleAdventure.gameObject.SetActive(true);
        progressBG.SetActive(true);
        ReturnDollListButton.SetActive(true);

        //キャラ名の表示。該当するキャラ名が存在しない場合（あり得ないはず）を考慮して、nullチェック。
        MasterDataModel.MstDoll dollInfo = ModelManager.MasterDataModel.GetDollByPrefabName(prefab);
        if (dollInfo != null)
        {
            // With variation "A" and basic "B" the title reads "A B"; an empty or null variation
            // shows only "B".
            string characterName = string.IsNullOrEmpty(dollInfo.variation_name) ? dollInfo.basic_name : dollInfo.variation_name + " " + dollInfo.basic_name;
            _TitleCharacter.transform.Find("ImageTitle/TextTitle").GetComponent<Text>().text = characterName;
        }
		//詳細リストを表示する処理
        ShowQuestSideStoryDetailList(storyId, false);
    }
    /// <summary>
    /// サイドストーリーフィルタボタン
    /// キャラフィルタを元に戻すボタン
    /// </summary>
    public void ReturnSideStoryButton()
    {
        // Only visibility changes, so the grid built last time is shown again as it was.
        _SideStoryCharaScrollRect.gameObject.SetActive(true);
        _QuestScrollRect.gameObject.SetActive(false);
        _TitleCharacter.gameObject.SetActive(false);
        NothingText.gameObject.SetActive(false);
        ToggleSideStoryFilterStatus.SetActive(true);
        ToggleBattle.gameObject.SetActive(false);
        ToggleAdventure.gameObject.SetActive(false);
        progressBG.SetActive(false);
        ReturnDollListButton.SetActive(false);
    }
    
    /// <summary>
    /// サイドストーリーキャラアイコンをスプライト生成して
    /// あったらネットから落と処理
    /// </summary>
	public IEnumerator LoadSideStoryCharaIcons(List<string> _prefabList, System.Action finish = null)
	{
        //既に同じアトラスを読み込み済みの場合は読み込まない。
        foreach (string name in _prefabList)
        {
            // LoadSprite is called for every name and waited on in turn; only the cache insert is
            // skipped for names already present, so duplicates keep the first sprite.
            yield return _town.IconInstance.LoadSprite(name, delegate(Sprite res)
            {
                if (!_town._Chara_Icons.ContainsKey(name))
                {
                    _town._Chara_Icons.Add(name, res);
                }
            }, true);//reqFlag
        }
		// Reached only after every load has finished; if StopCoroutine ends the coroutine earlier,
		// finish never runs.
		if (finish != null)
		{
			finish();
		}
	}
    /// <summary>
    /// ステージIDから獣属性かISのフィルタリングを行う
    /// </summary>
    public bool CheckFilterStageIDtoDoll(int stage_id)
    {
        // Decides both whether a stage is listed and whether its doll type is one that attlib_List
        // can index.
        bool returnFlag = true;
        int doll_id = _town.PrevQuest.GetStageIDtoDollID(stage_id);
        // Type 1 reads the Heat toggle, type 2 the Pulse toggle and type 3 the Blow toggle, so the
        // enum order differs from the type numbers.
        int dolltype = ModelManager.MasterDataModel.GetDoll(doll_id).type;
        switch (dolltype)
        {
            case 1:
                returnFlag = TogglesList[(int)ToggleElement.Heat].isOn;
                break;
            case 2:
                returnFlag = TogglesList[(int)ToggleElement.Pulse].isOn;
                break;
            case 3:
                returnFlag = TogglesList[(int)ToggleElement.Blow].isOn;
                break;
            // An unknown type is excluded from the list and logged.
            default: returnFlag = false; Debug.Log("??? doll_type:" + dolltype); break;
        }
        return returnFlag;
    }
    /// <summary>
    /// サイドストーリートグルフィルタを更新する
    /// </summary>
    public void changetFilterSideStorys()
    {                
        // The order matters: changeFilterSE compares the toggles with their stored states before
        // overwriting them.
        changeFilterToggleIcon();
        ShowQuestSideStoryDetailList(_charaStoryID, true);
        SoundManager.PlaySE(changeFilterSE());
    }
    /// <summary>
    /// サイドストーリーキャラクタフィルタを更新する
    /// </summary>
    public void changetFilterCharacter()
    {
        // The grid is rebuilt from the current toggle states first; ButtonTouchSE then recolours
        // the toggles and stores those states.
        ShowCharacterSideStoryList();
        SoundManager.PlaySE(ButtonTouchSE());
    }
    //ボタン横のアイコンのONOFFを切り替える
    private SeNo ButtonTouchSE()
    {
        bool returnON = true;               
        // Greys out toggles that are off and notes which toggle changed since the last call.
        for (int i = 0; i < TogglesList.Count; i++)
        {
            TogglesList[i].targetGraphic.color = TogglesList[i].isOn ? Color.white : Color.gray;
            // If several toggles changed, the last changed one decides; if none changed, returnON
            // stays true.
            if (ToggleFlagList[i] != TogglesList[i].isOn)
            {
                returnON = TogglesList[i].isOn;
            }
            ToggleFlagList[i] = TogglesList[i].isOn;
        }

        // Turning Heat off gives se003, turning it on gives se004.
        if (returnON)
            return SeNo.se004;
        else
            return SeNo.se003;
    }
    /// <summary>
    /// 脱出接続ボタンが押された際のSE再生を生成する
    /// </summary>
    private SeNo changeFilterSE()
    {
        bool returnON = true;        
        // Battle is checked first, so if both changed only Battle's new state decides the sound.
        if (changeToggleFlagList[0] != ToggleBattle.isOn)
        {                        
            returnON = ToggleBattle.isOn;
        }
        else if (changeToggleFlagList[1] != ToggleAdventure.isOn)
        {
            returnON = ToggleAdventure.isOn;
        }
        // Both states are stored even when neither changed, ready for the next comparison.
        changeToggleFlagList[0] = ToggleBattle.isOn;
        changeToggleFlagList[1] = ToggleAdventure.isOn;

        if (returnON)
            return SeNo.se004;
        else
            return SeNo.se003;
    }
}
