/*
 * Binds one gacha category to a buy button. SetGachaData picks the category's current step order
 * from today_count and either shows its pay icon, price, count and step label or hides the button.
 * OnClick passes the stored data to Gacha.OnClickGachaButton.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GachaButton : MonoBehaviour
{
    [SerializeField]
    private Gacha _gacha;
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Text _textPrice;
    [SerializeField]
    private Text _textNumber;
    [SerializeField]
    private GameObject _step; 
    [SerializeField]
    private Text _textStep;

    private MasterDataModel.MstGachaData _gachaData;
    private MasterDataModel.GachaCategory _gachaCategory;
    private MasterDataModel.OrderData _orderData;

    public void SetGachaData(MasterDataModel.MstGachaData gachaData, MasterDataModel.GachaCategory gachaCategory)
    {
        // Hidden when data is missing, or when a multi-step order that does not loop is used up:
        // three steps, loop_flag false and today_count 3 hide it. A single order never runs out.
        if (gachaData == null || gachaCategory == null || gachaCategory.order == null || gachaCategory.order.Length == 0
         || (gachaCategory.order.Length >= 2 && !gachaCategory.order[0].loop_flag && gachaCategory.today_count >= gachaCategory.order.Length))
        {
            _gachaData = null;
            _gachaCategory = null;
            _orderData = null;
            gameObject.SetActive(false);
            return;
        }
        
        _gachaData = gachaData;
        _gachaCategory = gachaCategory;
        // Clamped to the last step. With three steps, today_count 5 selects order[2] and
        // today_count 1 selects order[1].
        _orderData = _gachaCategory.order[Math.Min(_gachaCategory.today_count, _gachaCategory.order.Length-1)];
        
        // アイコン
        if (_icon)
        {
            Sprite icon = _gacha.GetResourceIcon((Defs.PayType)_orderData.price_type);
            // A pay type with no icon hides the icon image rather than leave an old sprite
            // showing.
            if (icon)
            {
                _icon.sprite = icon;
                _icon.gameObject.SetActive(true);
            }
            else
            {
                _icon.gameObject.SetActive(false);
            }
        }

        // 値段
        if (_textPrice)
        {
            _textPrice.text = _orderData.price.ToString();
        }

        // 回数
        if (_textNumber)
        {
            _textNumber.text = _orderData.count.ToString() + "回";
        }

        if (SceneChangeManager.LoadedSceneName != "GachaResult")//resultはinstantiateしていないので、thisがnull参照になっている。
        {
            // STEPアップ演出
            if (_step)
            {
                _step.SetActive(!string.IsNullOrEmpty(_orderData.word));
            }

            // ステップアップ文字
            if (_textStep && !string.IsNullOrEmpty(_orderData.word))
            {
                _textStep.text = _orderData.word;
            
                Color color;
                // A word_color that does not parse keeps the text's current colour and logs a
                // warning.
                if (!ColorUtility.TryParseHtmlString(_orderData.word_color, out color))
                {
                    Debug.LogWarning("word_color に Color に変換できない文字列が設定されています。");
                    color = _textStep.color;
                }
                _textStep.color = color;
            }
        }
        
        // アクティブ
        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        // Taps refused by EventSystemUtil.CheckTapAvailable(0.8f) are dropped.
        if (!EventSystemUtil.CheckTapAvailable(0.8f))
        {
            return;
        }

        // SetGachaData clears the data of a button it hides, so such a button does nothing if
        // clicked.
        if (_gachaData == null || _gachaCategory == null || _orderData == null)
        {
            return;
        }
        
        _gacha.OnClickGachaButton(_gachaData, _gachaCategory, _orderData);
    }
}
