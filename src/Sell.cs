/*
 * Drives a screen for selling up to 30 dolls or parts at once, chosen by sellType. Awake fills in
 * per-type limits and labels, caches UI references and hooks the list view's filter. Start reads
 * the bonus cap, clears the selection and waits for the list to load. Row components call OnSelect
 * and OnDeSelect, which keep four things in step and refresh the texts: the selected user IDs,
 * their one-based list numbers, a rare-item count and four running bonus totals. OnDecide leads to
 * a confirm dialog, an extra warning when rare items are chosen, the sell API, a completion dialog
 * and a reload that clears all selection state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Sell : MonoBehaviour
{

    /// <summary>
    /// Cap on items in one sale. Reaching it greys out unchecked rows, and further OnSelect calls
    /// are ignored.
    /// </summary>
    const int SELECT_MAX = 30;

    /// <summary>
    /// ドール、パーツ売却切り替え用タイプ
    /// </summary>
    [SerializeField]
    public SellType sellType = SellType.Doll;

    /// <summary>
    /// Picks which user data, list view, row component, API call and bonus formula the screen uses.
    /// </summary>
    public enum SellType
    {
        /// <summary>
        /// With None, no list view is fetched, rows are left untouched by Reset and CalcSellExp
        /// returns zeros.
        /// </summary>
        None,
        Doll,
        Parts
    }

    /// <summary>
    /// このレアリティ以上が含まれると売却時に警告します
    /// </summary>
    private int _ratityCheckNum = 3;

    /// <summary>
    /// 所持ドールの最大数
    /// </summary>
    private int _posessionMax = 100;

    /// <summary>
    /// ドールの現在数　※こちらで管理
    /// </summary>
    private int _itemCnt = 40;

    /// <summary>
    /// Defaults. SetUp rebuilds the scene, prompt and completion texts from _SellStr for every
    /// type, and it replaces _SellStr and _BackScene for Doll and Parts only.
    /// </summary>
    private string _SellStr = "ドール";
    private string _SceneStr = "ドール売却";
    private string _ExplaStr = "売却するドールを選んでください";
    private string _BackScene = "DollList";
    private string _SellCompleteStr = "ドールを売却しました。";

    //--------------------------  共通  --------------------------//
    private Transform _rootSelectedBoard;
    private Text _selectedTitleText;
    /// <summary>
    /// Count of currently selected items, from 0 to SELECT_MAX, shown as "n/30" by SetText.
    /// </summary>
    private int _selectedNum = 0;
    private Text _selectedNumText;
    private Text _explaText;
    /// <summary>
    /// Scroll content whose child rows are disabled, re-enabled and cleared as a group.
    /// </summary>
    private InfiniteScroll _infiniteScroll;

    [System.NonSerialized]
    public System.Collections.Generic.List<UserDataModel.DollParam> _dollListData = new System.Collections.Generic.List<UserDataModel.DollParam>();
    /// <summary>
    /// 売却ドールListデータ
    /// </summary>
    public System.Collections.Generic.List<UserDataModel.DollParam> dollListData {
        get { return _dollListData; }
        set { _dollListData = value; }
    }
    //------------------------------------------------------------//

    //------------------------------------------------------------//
    public class Param
    {
        /// <summary>
        /// One-based position of the row in the sorted list, the same numbering stored in
        /// CheckedNumbers.
        /// </summary>
        public int number;
        /// <summary>
        /// User-owned item ID, sent to the sell API and used by CalcSellExp to look up stats.
        /// </summary>
        public int id;
        public int rarity;
    }
    //チェックしたアイテムのUserIDリスト
    List<int> _sellIds = new List<int>();

    //アイテムリストに反映するチェック済みアイテムの配列番号
    List<int> _checkedNumbers = new List<int>();
    /// <summary>
    /// Read by rows to draw check marks. _sellAfterFilter rebuilds it on every filter pass, while
    /// _sellIds survives filtering.
    /// </summary>
    public List<int> CheckedNumbers
    {
        get { return _checkedNumbers; }
    }

    //ドールリスト表示
    private DollListView dolllistView;
    //パーツリスト表示
    private PartsListView partslistView;


    //------------------------------------------------------------//
    //補正値
    private int _param1Num = 0;
    /// <summary>
    /// With _param1Num above, these are running totals in the order speed, melee, shot, defence.
    /// OnSelect adds to them, and OnDeSelect subtracts from them with a floor at zero.
    /// </summary>
    private int _param2Num = 0;
    private int _param3Num = 0;
    private int _param4Num = 0;
    /// <summary>
    /// Board texts for the four totals. The dialog texts below show the same capped numbers without
    /// the plus sign.
    /// </summary>
    private Text _param1Text;
    private Text _param2Text;
    private Text _param3Text;
    private Text _param4Text;
    //ダイアログ用
    private Text _param1DialogText;
    private Text _param2DialogText;
    private Text _param3DialogText;
    private Text _param4DialogText;
    /// <summary>
    /// Title of the dialog's SellInfo panel, rewritten on every SetText call.
    /// </summary>
    private Text _sellInfoTitleText;
    private Text _posessionText;
    //--------------------------  共通  --------------------------//

    /// <summary>
    /// 今回売却する最大のレアリティドールの数
    /// </summary>
    private int _rarityCnt = 0;

    /// <summary>
    /// Re-entry guard raised during a decide, a sell request or a completion close. Dialog
    /// callbacks return early while it is set.
    /// </summary>
    private bool _exclusiveFlag;

    private GeneralDialog _dialogConfirm;

    /// <summary>
    /// Panel inside the confirm dialog that lists the bonus points. It is visible only while the
    /// first confirmation page is up.
    /// </summary>
    private GameObject _dialogSellInfo;

    /// <summary>
    /// Cap for each user enhancement stat, read from game config in CommonStartRoutine. SetText
    /// compares against it, so it must be set before the first Reset.
    /// </summary>
    private int _exBonusLimit;

    /// <summary>
    /// Set once SELECT_MAX items are chosen and cleared by any deselect or Reset. Rows read it to
    /// decide whether unchecked items stay clickable.
    /// </summary>
    private bool _isMaxSelect = false;
    public bool isMaxSelect
    {
        get { return _isMaxSelect; }
    }

    /// <summary>
    /// True when nothing is selected. Rows skip their deselect branch while it is set.
    /// </summary>
    private bool _isMinSelect = false;
    public bool isMinSelect
    {
        get { return _isMinSelect; }
    }

    /// <summary>
    /// Filled only by GetPartsData.
    /// </summary>
    private UserDataModel.PartsParam[] _parts;

    //--------------------------  共通  --------------------------//

    void Awake()
    {
        // 初期化
        SetUp();

        // SetUp must run first, because CommonAwakeRoutine writes _ExplaStr, which SetUp builds,
        // into the prompt text.
        CommonAwakeRoutine();
        if (sellType == SellType.Doll)
        {
            dolllistView = GetComponentInChildren<DollListView>();
            // After each filter pass the view calls _sellAfterFilter, so selected items are kept
            // and renumbered.
            dolllistView.SetAfterFilterAction(() => _sellAfterFilter<UserDataModel.DollParam>(dolllistView), false);
        }
        else if (sellType == SellType.Parts)
        {
            partslistView = GetComponentInChildren<PartsListView>();
            partslistView.SetAfterFilterAction(() => _sellAfterFilter<UserDataModel.PartsParam>(partslistView), false);
        }
        //--------------------------  共通  --------------------------//
    }


    public IEnumerator GetPartsData()
    {
        // Uses the cached array when present. Otherwise it waits for the parts-list API and stores
        // the response's parts array.
        if (ModelManager.UserDataModel.parts_params == null)
        {
            yield return ModelManager.SetCoroutine(
                APIManager.Instance.GetPartsList((res) =>
                {
                    _parts = res.parts;
                })
                );
        }
        else
        {
            _parts = ModelManager.UserDataModel.parts_params;
        }

        yield return null;
    }

    void Start()
    {
        // The selection is cleared before CreateList has loaded the rows. Reset runs again after
        // each sale.
        CommonStartRoutine();
        StartCoroutine(CreateList());
    }

    #region INITIAL SETTING
    /// <summary>
    /// 共通Awake処理
    /// </summary>
    private void CommonAwakeRoutine()
    {
        _dialogConfirm = transform.FindChild("UI/RootUI/DialogConfirm").GetComponent<GeneralDialog>();
        _infiniteScroll = transform.FindChild("UI/RootUI/List/ListView/InfinitScroll/ScrollMask/ScrollContent").GetComponent<InfiniteScroll>();
        _rootSelectedBoard = transform.FindChild("UI/RootUI/SelectedBoard");
        _explaText = _rootSelectedBoard.FindChild("Expla/Text").gameObject.GetComponent<Text>();
        _explaText.text = _ExplaStr;
        _selectedTitleText = _rootSelectedBoard.FindChild("SelectedNum/ImageTitleBack/TextTitle").gameObject.GetComponent<Text>();
        _selectedNumText = _rootSelectedBoard.FindChild("SelectedNum/TextSelectedNum").gameObject.GetComponent<Text>();
        _param1Text = _rootSelectedBoard.FindChild("ExBornus/Param1/ImageBg/TextNum").gameObject.GetComponent<Text>();
        _param2Text = _rootSelectedBoard.FindChild("ExBornus/Param2/ImageBg/TextNum").gameObject.GetComponent<Text>();
        _param3Text = _rootSelectedBoard.FindChild("ExBornus/Param3/ImageBg/TextNum").gameObject.GetComponent<Text>();
        _param4Text = _rootSelectedBoard.FindChild("ExBornus/Param4/ImageBg/TextNum").gameObject.GetComponent<Text>();
        _dialogSellInfo = _dialogConfirm.transform.FindChild("RootDialog/Dialog/SellInfo").gameObject;
        _sellInfoTitleText = _dialogSellInfo.transform.FindChild("TextTitle").GetComponent<Text>();
        _param1DialogText = _dialogSellInfo.transform.FindChild("Param1/ImageBg/TextNum").gameObject.GetComponent<Text>();
        _param2DialogText = _dialogSellInfo.transform.FindChild("Param2/ImageBg/TextNum").gameObject.GetComponent<Text>();
        _param3DialogText = _dialogSellInfo.transform.FindChild("Param3/ImageBg/TextNum").gameObject.GetComponent<Text>();
        _param4DialogText = _dialogSellInfo.transform.FindChild("Param4/ImageBg/TextNum").gameObject.GetComponent<Text>();

        // The sell-info panel starts hidden and is shown only by OpenSellConfirm.
        _dialogSellInfo.SetActive(false);
    }

    /// <summary>
    /// 共通Start処理
    /// </summary>
    private void CommonStartRoutine()
    {
        // Read before Reset, because SetText checks every stat against this cap.
        _exBonusLimit = (int)ModelManager.MasterDataModel.GetGameConfig(Defs.GameConfigsId.EX_BONUS_LIMIT).config_value;

        Reset();

        // The header's back button goes to the list scene chosen in SetUp.
        UIManager.Instance.commonHeader.SetBackScene(_BackScene);
        UIManager.Instance.commonHeader.SetSceneTitle(_SceneStr);
    }

    /// <summary>
    /// 指定のシーンに遷移する(UI入力用)
    /// </summary>
    /// <param name="scene"></param>
    public void ChangeScene(string scene)
    {
        // Uses the same transition settings as the in-list back button registered in SetUp.
        SceneChangeManager.Instance.startChangeScene(scene, SceneChangeManager.LoadingType.Image, false, true);
    }

    /// <summary>
    /// 売却対象によって最大所持数、アイテム数などセットアップ
    /// </summary>
    private void SetUp()
    {
        if (sellType == SellType.Doll)
        {
            // Capacity is base slots plus extra slots. It is used only in the completion message.
            _posessionMax = ModelManager.UserDataModel.user_param.doll_slot + ModelManager.UserDataModel.user_param.doll_slot_ex;
            // Initial count. Reset, Reload and CreateList refresh it from user data.
            _itemCnt = ModelManager.UserDataModel.doll_params.Length;
            _SellStr = "ドール";
            _BackScene = "DollList";
        }
        else if (sellType == SellType.Parts)
        {
            _posessionMax = ModelManager.UserDataModel.user_param.parts_slot + ModelManager.UserDataModel.user_param.parts_slot_ex;
            _itemCnt = ModelManager.UserDataModel.parts_params.Length;
            _SellStr = "パーツ";
            _BackScene = "PartsList";
        }

        // The listener reads _BackScene when clicked, so it sees the value set above.
        transform.FindChild("UI/RootUI/List/ListView/Menu/ChangeScene").GetComponent<Button>().onClick.AddListener(() =>
        {
            SceneChangeManager.Instance.startChangeScene(_BackScene, SceneChangeManager.LoadingType.Image, false, true);
        });

        // Built for every type, so None keeps the doll wording of the default _SellStr.
        _SceneStr = _SellStr + "売却";
        _ExplaStr = "売却する" + _SellStr + "を選んでください";
        _SellCompleteStr = _SellStr + "を売却しました。";
    }

    #endregion

    #region SCROLL ROUTINE
    /// <summary>
    /// ボタンを押した際のSelect処理
    /// </summary>
    /// <param name="param"></param>
    public void OnSelect(Param param)
    {
        // Calls at SELECT_MAX are ignored entirely: no sound and no state change.
        if (_selectedNum < SELECT_MAX)
        {
            SoundManager.PlaySE(SeNo.se001);

            _selectedNum++;
            _isMinSelect = false;

            // The bonus is recomputed from current data on each call. OnDeSelect recomputes the
            // same values in order to subtract them.
            ExParam ex = CalcSellExp(param.id);
            _param1Num += ex.ex_speed;
            _param2Num += ex.ex_melee;
            _param3Num += ex.ex_shot;
            _param4Num += ex.ex_defence;

            SetText();

            // Numbers and IDs are recorded once each. The rare count rises only when the row
            // number is new.
            if (!_checkedNumbers.Contains(param.number))
            {
                if (param.rarity >= _ratityCheckNum)
                    _rarityCnt++;

                _checkedNumbers.Add(param.number);
            }

            if (!_sellIds.Contains(param.id))
            {
                _sellIds.Add(param.id);
            }

            // Reaching the cap disables every row object under the scroll content. OnDeSelect
            // undoes this when stepping down from the cap.
            if (_selectedNum >= SELECT_MAX)
            {
                _isMaxSelect = true;

                InfiniteItemBase[] targets = _infiniteScroll.transform.GetComponentsInChildren<InfiniteItemBase>();

                if (targets.Length > 0)
                {
                    foreach (InfiniteItemBase target in targets)
                    {
                        target.GetComponent<itemSellBase>().AllEnable(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// ボタンを押した際のDeselect処理
    /// </summary>
    /// <param name="param"></param>
    public void OnDeSelect(Param param)
    {
        // Ignored when nothing is selected.
        if (_selectedNum > 0)
        {
            SoundManager.PlaySE(SeNo.se002);

            // Rows are re-enabled only when stepping down from exactly SELECT_MAX, the point where
            // OnSelect disabled them. The component type depends on sellType.
            if (_selectedNum == SELECT_MAX)
            {
                InfiniteItemBase[] targets = _infiniteScroll.transform.GetComponentsInChildren<InfiniteItemBase>();

                if (targets.Length > 0)
                {
                    foreach (InfiniteItemBase target in targets)
                    {
                        if (sellType == SellType.Doll)
                        {
                            target.GetComponent<itemDollSell>().AllEnable(true);
                        }
                        else
                        {
                            target.GetComponent<itemPartsSell>().AllEnable(true);
                        }
                    }
                }
            }

            // The rare count is clamped at zero, so a deselect without a matching select cannot
            // make it negative.
            if (param.rarity >= _ratityCheckNum)
            {
                _rarityCnt--;
                if (_rarityCnt < 0)
                    _rarityCnt = 0;
            }

            _selectedNum--;
            _isMaxSelect = false;

            if (_selectedNum <= 0)
                _isMinSelect = true;

            ExParam ex = CalcSellExp(param.id);
            _param1Num -= ex.ex_speed;
            _param2Num -= ex.ex_melee;
            _param3Num -= ex.ex_shot;
            _param4Num -= ex.ex_defence;

            // Totals are floored at zero; for example, a total of 5 minus a bonus of 8 becomes 0,
            // not -3.
            if (_param1Num < 0)
                _param1Num = 0;
            if (_param2Num < 0)
                _param2Num = 0;
            if (_param3Num < 0)
                _param3Num = 0;
            if (_param4Num < 0)
                _param4Num = 0;

            SetText();

            // List.Remove deletes only the first match and does nothing if the value is absent.
            _checkedNumbers.Remove(param.number);
            _sellIds.Remove(param.id);
        }
    }
    #endregion

    #region BUTTON ROUTINE
    /// <summary>
    /// 決定ボタン
    /// </summary>
    public void OnDecide()
    {
        // With nothing selected the button does nothing. The flag is lowered as soon as the dialog
        // is set up, so it guards only this call.
        if (_exclusiveFlag)
            return;

        _exclusiveFlag = true;

        if (_sellIds.Count > 0)
        {
            OpenSellConfirm();
        }

        _exclusiveFlag = false;
    }

    /// <summary>
    /// キャンセルボタン
    /// </summary>
    public void OnCancel()
    {
        // Cancel is ignored while a sell request or a completion close holds the flag.
        if (_exclusiveFlag)
            return;

        Reset();
    }

    /// <summary>
    /// リセット
    /// </summary>
    private void Reset()
    {
        // Clears check marks and re-enables every row object except the child whose name equals
        // RectItemBase's name.
        for (int i = 0; i < _infiniteScroll.transform.childCount; i++)
        {
            Transform obj = _infiniteScroll.transform.GetChild(i);

            if (obj == null)
                continue;

            if (obj.name == _infiniteScroll.RectItemBase.name)
                continue;

            if (sellType == SellType.Doll)
            {
                obj.GetComponent<itemDollSell>().AllCheck(false);
                obj.GetComponent<itemDollSell>().AllEnable(true);
            }
            else if (sellType == SellType.Parts)
            {
                obj.GetComponent<itemPartsSell>().AllCheck(false);
                obj.GetComponent<itemPartsSell>().AllEnable(true);
            }
        }

        // Refreshes the owned count from user data, so the next completion message uses current
        // numbers.
        if (sellType == SellType.Doll)
        {
            _itemCnt = ModelManager.UserDataModel.doll_params.Length;
        }
        else if (sellType == SellType.Parts)
        {
            _itemCnt = ModelManager.UserDataModel.parts_params.Length;
        }

        // An empty selection means min is true and max is false, the state rows expect.
        _isMaxSelect = false;
        _isMinSelect = true;

        _checkedNumbers.Clear();
        _sellIds.Clear();

        _rarityCnt = 0;
        _selectedNum = 0;
        _param1Num = 0;
        _param2Num = 0;
        _param3Num = 0;
        _param4Num = 0;

        SetText();
    }
    #endregion

    #region UPDATE ROUTINE
    /// <summary>
    /// TEXTをセットする
    /// </summary>
    private void SetText()
    {
        // Also rewrites the dialog title, so _SellStr must be final before the first call.
        _sellInfoTitleText.text = _SellStr + "を売却します。よろしいですか？\n\n【獲得強化ポイント】";
        _selectedTitleText.text = "選択" + _SellStr + "数";
        _selectedNumText.text = _selectedNum.ToString() + "/" + SELECT_MAX.ToString();

        //overした場合強化値を上限値までにし、赤文字に変換 
        int _calcBornus = calcBornusLimitOver(ModelManager.UserDataModel.user_param.ex_speed, _param1Num);
        // Each stat is shown capped: the user's current value plus the pending total may not pass
        // _exBonusLimit.
        SetParamText(ModelManager.UserDataModel.user_param.ex_speed, _param1Num, _calcBornus, _param1Text, _param1DialogText);

        _calcBornus = calcBornusLimitOver(ModelManager.UserDataModel.user_param.ex_melee, _param2Num);
        SetParamText(ModelManager.UserDataModel.user_param.ex_melee, _param2Num, _calcBornus, _param2Text, _param2DialogText);

        _calcBornus = calcBornusLimitOver(ModelManager.UserDataModel.user_param.ex_shot, _param3Num);
        SetParamText(ModelManager.UserDataModel.user_param.ex_shot, _param3Num, _calcBornus, _param3Text, _param3DialogText);

        _calcBornus = calcBornusLimitOver(ModelManager.UserDataModel.user_param.ex_defence, _param4Num);
        SetParamText(ModelManager.UserDataModel.user_param.ex_defence, _param4Num, _calcBornus, _param4Text, _param4DialogText);

        return;
    }

    /// <summary>
    /// ボーナス合計計算およびボーナス計算(上限値超えたかチェック)
    /// </summary>
    /// <param name="nowExBornus"></param>
    /// <param name="paramNum"></param>
    /// <returns></returns>
    private int calcBornusLimitOver(int nowExBornus, int paramNum)
    {
        // Returns the part of the bonus that still fits under the cap. With a limit of 100,
        // current 100 gives 0; current 90 with pending 20 gives 10; current 50 with pending 20
        // gives 20.
        int _calcNum = paramNum;

        if (nowExBornus >= _exBonusLimit)
        {
            _calcNum = 0;
        }
        else if (checkBornusLimitOver(nowExBornus, paramNum))
        {
            _calcNum = _exBonusLimit - nowExBornus;
        }

        return _calcNum;
    }

    /// <summary>
    /// テキスト設定
    /// </summary>
    /// <param name="nowExBornus"></param>
    /// <param name="paramNum"></param>
    /// <param name="showNum"></param>
    /// <param name="paramText"></param>
    private void SetParamText(int nowExBornus, int paramNum, int showNum, Text paramText, Text dialogText)
    {
        // Only the board text gets a full-width plus sign, and only for a positive pending total.
        // The dialog shows the bare number.
        paramText.text = string.Empty;
        dialogText.text = string.Empty;

        if (paramNum > 0)
            paramText.text = "＋";

        paramText.text += showNum.ToString();
        dialogText.text += showNum.ToString();

        // Red marks a pending total that overflows the cap, even though the number shown is
        // already clipped. For example, 90 current and 20 pending shows 10 in red.
        if (checkBornusLimitOver(nowExBornus, paramNum))
        {
            paramText.color = Color.red;
            dialogText.color = Color.red;
        }
        else
        {
            paramText.color = Color.white;
            dialogText.color = Color.white;
        }
    }

    /// <summary>
    /// boolean処理化
    /// </summary>
    /// <param name="nowExBornus"></param>
    /// <param name="paramNum"></param>
    /// <returns></returns>
    private bool checkBornusLimitOver(int nowExBornus, int paramNum)
    {
        bool _param = false;

        // Strictly greater, so landing exactly on the cap (90 plus 10 with a limit of 100) is not
        // an overflow.
        if (nowExBornus + paramNum > _exBonusLimit)
        {
            _param = true;
        }

        return _param;
    }
    #endregion

    #region DIALOG & API ROUTINE

    /// <summary>
    /// 売却前確認ダイアログオープン処理
    /// </summary>
    private void OpenSellConfirm()
    {
        // A second decide while the dialog is already open is ignored.
        if (_dialogConfirm.IsOpen)
            return;

        _dialogSellInfo.SetActive(true);

        _dialogConfirm.HideAllButton();

        // With any rare item chosen, the first callback moves to a warning page instead of
        // selling, and hides the sell-info panel.
        if (_rarityCnt > 0)
        {
            _dialogConfirm.Set("CAUTION!", string.Empty, "はい", "いいえ", () =>
            {
                OpenSellWarning();
                _dialogSellInfo.SetActive(false);
            }, () =>
            {
                // The other two callbacks close the dialog and hide the panel, unless a dialog
                // action is still executing.
                if (_dialogConfirm.IsExecuting)
                    return;

                _dialogConfirm.Close();
                _dialogSellInfo.SetActive(false);
            }, () =>
            {
                if (_dialogConfirm.IsExecuting)
                    return;

                _dialogConfirm.Close();
                _dialogSellInfo.SetActive(false);
            }
            );
        }
        else
        {
            // Without rare items, the first callback sells directly. Every callback here also
            // waits out _exclusiveFlag.
            _dialogConfirm.Set("CAUTION!", string.Empty, "はい", "いいえ", () =>
            {
                if (_exclusiveFlag || _dialogConfirm.IsExecuting)
                    return;

                SellExe();
            }, () =>
            {
                if (_exclusiveFlag || _dialogConfirm.IsExecuting)
                    return;

                _dialogConfirm.Close();
                _dialogSellInfo.SetActive(false);
            }, () =>
            {
                if (_exclusiveFlag || _dialogConfirm.IsExecuting)
                    return;

                _dialogConfirm.Close();
                _dialogSellInfo.SetActive(false);
            }
            );
        }

        // Close, yes and no buttons are shown again after HideAllButton above, and only then is
        // the dialog opened.
        _dialogConfirm.ShowCloseButton();
        _dialogConfirm.ShowYesNoButton();
        _dialogConfirm.Open(false);
    }

    /// <summary>
    /// 警告ダイアログ表示処理
    /// </summary>
    private void OpenSellWarning()
    {
        // Reuses the dialog that is already open, replacing its text and callbacks. It is not
        // opened again.
        _dialogConfirm.HideAllButton();

        _dialogConfirm.Set("CAUTION!", "★★★以上の" + _SellStr + "が含まれていますが、\n\nよろしいですか？",
            "はい", "いいえ", () =>
            {
                if (_exclusiveFlag || _dialogConfirm.IsExecuting)
                    return;

                SellExe();
            }, () =>
            {
                if (_exclusiveFlag || _dialogConfirm.IsExecuting)
                    return;

                // Declining closes the dialog. The sell-info panel was already hidden by the first
                // page.
                _dialogConfirm.Close();
            }, () =>
            {
                if (_exclusiveFlag || _dialogConfirm.IsExecuting)
                    return;

                _dialogConfirm.Close();
            }
        );

        _dialogConfirm.ShowCloseButton();
        _dialogConfirm.ShowYesNoButton();
    }

    /// <summary>
    /// 売却API実行
    /// </summary>
    private void SellExe()
    {
        //API処理
        if (_exclusiveFlag)
            return;

        // Raised before the request and lowered only in the response callback, so a second yes
        // during the request returns early.
        _exclusiveFlag = true;

        if (sellType == SellType.Doll)
        {
            // The ID list is copied to an array when the request is sent. The selection itself
            // stays until Reload calls Reset.
            ModelManager.SetCoroutine(APIManager.Instance.SellDoll(
                _sellIds.ToArray(),
                (res) =>
                {
                    OpenSellComplete();
                    _exclusiveFlag = false;

                }
                ));
        }
        else if (sellType == SellType.Parts)
        {
            ModelManager.SetCoroutine(APIManager.Instance.SellParts(
                _sellIds.ToArray(),
                (res) =>
                {
                    OpenSellComplete();
                    _exclusiveFlag = false;

                }
                ));
        }
    }
    /// <summary>
    /// 売却成功表示
    /// </summary>
    private void OpenSellComplete()
    {
        // Only the close button remains. Its callback closes the dialog and starts Reload.
        _dialogConfirm.HideAllButton();
        _dialogSellInfo.SetActive(false);

        // The remaining count is derived before Reload refreshes _itemCnt; for example, 40 owned,
        // 5 sold and a capacity of 100 show 35/100.
        _dialogConfirm.Set("COMPLETE!", _SellCompleteStr + "\n\n所持" + _SellStr + "数：" + (_itemCnt - _selectedNum).ToString() + "/" + _posessionMax.ToString(), string.Empty, string.Empty, () =>
        {
        }, () =>
        {
        }, () =>
        {
            if (_exclusiveFlag || _dialogConfirm.IsExecuting)
                return;

            // The flag is lowered as soon as StartCoroutine returns, not when Reload finishes.
            _exclusiveFlag = true;
            _dialogConfirm.Close();
            StartCoroutine(Reload());
            _exclusiveFlag = false;
        }
        );

        _dialogConfirm.ShowCloseButton();
    }

    /// <summary>
    /// リスト情報を再セット
    /// </summary>
    private IEnumerator Reload()
    {
        if (sellType == SellType.Doll)
        {
            // Waits frame by frame until the view reports Initialized, then re-sorts with the
            // current sort type.
            dolllistView.Load();
            while (!dolllistView.Initialized)
            {
                yield return null;
            }
            dolllistView.CreateSortedDataList(dolllistView.SortType);
            _itemCnt = ModelManager.UserDataModel.doll_params.Length;
        }
        else if (sellType == SellType.Parts)
        {
            partslistView.Load(ModelManager.UserDataModel.parts_params);
            while (!partslistView.Initialized)
            {
                yield return null;
            }
            partslistView.CreateSortedDataList(partslistView.SortType);
            _itemCnt = ModelManager.UserDataModel.parts_params.Length;
        }

        // Reset runs last, so it works on the rebuilt rows and the fresh item counts.
        Reset();

        yield return null;
    }

    private IEnumerator CreateList()
    {
        // For dolls the view is only waited on, not loaded here. For parts, the cached user array
        // is handed to Load first.
        if (sellType == SellType.Doll)
        {
            // データロードが完了するのを待つ
            while (!dolllistView.Initialized)
            {
                yield return null;
            }

            dolllistView.CreateSortedDataList(dolllistView.SortType);
            _itemCnt = ModelManager.UserDataModel.doll_params.Length;
        }
        else if (sellType == SellType.Parts)
        {
            partslistView.Load(ModelManager.UserDataModel.parts_params);

            // データロードが完了するのを待つ
            while (!partslistView.Initialized)
            {
                yield return null;
            }

            partslistView.CreateSortedDataList(partslistView.SortType);
            _itemCnt = ModelManager.UserDataModel.parts_params.Length;
        }

        // One extra frame passes before the loading screen is dismissed.
        yield return null;

        // ローディングを完了する
        SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading(SceneChangeManager.LoadingType.Default);
    }
    #endregion 
    
    #region 計算処理
    /// <summary>
    /// 売却して得られる強化ポイント
    /// </summary>
    public class ExParam
    {
        /// <summary>
        /// Points gained per stat from selling one item. OnSelect adds them and OnDeSelect
        /// subtracts them.
        /// </summary>
        public int ex_melee;
        public int ex_shot;
        public int ex_speed;
        public int ex_defence;
    }

    /// <summary>
    /// 得られるパーツ・ドールボーナス計算
    /// </summary>
    private Sell.ExParam CalcSellExp(int id)
    {
        // All four stats start at zero, which is the result for SellType None.
        Sell.ExParam _ex_param = new ExParam();
        float config_val = 1;
        int calc = 0;

        _ex_param.ex_speed = calc;
        _ex_param.ex_melee = calc;
        _ex_param.ex_shot = calc;
        _ex_param.ex_defence = calc;

        if (sellType == SellType.Doll)
        {
            config_val = ModelManager.MasterDataModel.GetGameConfig(Defs.GameConfigsId.SELL_COEFFICIENT_DOLL).config_value;
            UserDataModel.DollParam _selectedDoll = ModelManager.UserDataModel.GetDollByUserDollId(id);
            // For dolls, the four stats are summed, divided by the coefficient and floored, and
            // the result goes to every stat; for example, 10+20+30+40 = 100 with a coefficient of
            // 4 gives 25 each.
            calc = (int)System.Math.Floor((_selectedDoll.melee + _selectedDoll.shot + _selectedDoll.speed + _selectedDoll.defence) / config_val);
            _ex_param.ex_speed = calc;
            _ex_param.ex_melee = calc;
            _ex_param.ex_shot = calc;
            _ex_param.ex_defence = calc;
        }
        else if (sellType == SellType.Parts)
        {
            config_val = ModelManager.MasterDataModel.GetGameConfig(Defs.GameConfigsId.SELL_COEFFICIENT_PARTS).config_value;
            UserDataModel.PartsParam _selectedParts = ModelManager.UserDataModel.GetPartsByUserPartsId(id);

            // The base value depends on the part's shape type and rarity.
            int base_num = ModelManager.MasterDataModel.GetSellBaseValueByRarity((Defs.PartsSizeType)_selectedParts.shape_type, _selectedParts.rarity);

            // For parts, the total is floor((base + level + (base+2)*level/4) * coefficient); for
            // example, base 10, level 4 and coefficient 1 give 10+4+12 = 26. Unlike dolls, the
            // coefficient multiplies here.
            calc = (int)System.Math.Floor(((double)base_num + _selectedParts.level + ((double)(base_num + 2) * _selectedParts.level / 4.0)) * config_val);

            MasterDataModel.MstBonusRate _bonus =
            ModelManager.MasterDataModel.GetBonusRate((Defs.PartsType)_selectedParts.type);

            // The total is split by percentage rates for the part's type, each result floored; for
            // example, 26 at a rate of 50 gives 13.
            _ex_param.ex_speed = (int)System.Math.Floor(calc * (_bonus.speed_rate / 100.0));
            _ex_param.ex_melee = (int)System.Math.Floor(calc * (_bonus.melee_rate / 100.0));
            _ex_param.ex_shot = (int)System.Math.Floor(calc * (_bonus.shot_rate / 100.0));
            _ex_param.ex_defence = (int)System.Math.Floor(calc * (_bonus.defence_rate / 100.0));
        }

        return _ex_param;
    }
    #endregion

    #region リストアイテム情報の取得
    /// <summary>
    /// リストアイテム情報の取得
    /// </summary>
    private void _sellAfterFilter<DATA_TYPE>(NodeListView nodeListView) where DATA_TYPE : INodeData
    {
        // Rebuilds CheckedNumbers from _sellIds after the view filters or sorts its list.
        if (_sellIds == null)
        {
            return;
        }

        _checkedNumbers.Clear();

        // Deferred query: it reads SortedNodeList anew each time it is enumerated, so items
        // inserted below are seen by later checks.
        System.Collections.Generic.IEnumerable<INodeData> dataList = nodeListView.SortedNodeList
            .Where(w => _sellIds.Contains(((DATA_TYPE)w).UserId));

        bool   isDollDataType = typeof(DATA_TYPE) == typeof(UserDataModel.DollParam);
        bool isPartsDataType = typeof(DATA_TYPE) == typeof(UserDataModel.PartsParam);
        int lastIndex = 0;

        // Each selected item missing from the filtered list is fetched from user data and inserted
        // at the front, keeping selection order, so selected rows stay visible and can be
        // deselected.
        foreach (int sellId in _sellIds) {

            bool hasSelfData = dataList.Where(w => ((DATA_TYPE)w).UserId == sellId).Any();
            if (hasSelfData == false) {

                INodeData data = null;

                if (isDollDataType) {
                    data = ModelManager.UserDataModel.doll_params
                        .Where(w => w.id == sellId)
                        .FirstOrDefault();

                } else if (isPartsDataType) {
                    data = ModelManager.UserDataModel.parts_params
                        .Where(w => w.id == sellId)
                        .FirstOrDefault();

                } else {
                    // Only doll and part types are handled. Any other type logs an error and
                    // leaves CheckedNumbers empty.
                    Debug.LogError("許容外のデータ型です。");
                    return;
                }

                if (data != null) {
                    nodeListView.SortedNodeList.Insert(lastIndex++, data);
                }
            }
        }

        // Pairs each node with its zero-based position in the updated list.
        var indexList = nodeListView.SortedNodeList
            .Select((value, index) => new rl<INodeData, int>(value, index));

        foreach (int id in _sellIds) {

            rl<INodeData,int> data =
                indexList.Where(w => ((DATA_TYPE)w.Value).UserId == id).FirstOrDefault();

            if (data != null) {
                // Stored one-based to match the numbers rows compare against; for example, an item
                // at index 0 becomes number 1.
                _checkedNumbers.Add(data.Index + 1);
            }
        }
    }
    #endregion
}
