using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// アビリティリスト
/// </summary>
public class SO_AbilityParamList : ScriptableObject
{
    #region 入力項目
    /// アビリティデータの配列
    [SerializeField]
    private SO_AbilityParam[] _abilityArray;

    #endregion

    #region プライベートメソッド

    /// <summary>
    /// Built by Prepare; Get and OverwriteParam throw a NullReferenceException if it has not run.
    /// </summary>
    private Dictionary<int, SO_AbilityParam> _dic = null;

    #endregion

    #region パブリックメソッド

    /// <summary>
    /// 初期化
    /// </summary>
    public void Prepare()
    {
        _dic = new Dictionary<int, SO_AbilityParam>();


        for (int i = 0; i < _abilityArray.Length; ++i)
        {
            // Null slots are skipped, but duplicate IDs still make Dictionary.Add throw.
            if(_abilityArray[i] != null)
                _dic.Add(_abilityArray[i].ID, _abilityArray[i]);
        }
    }

    /// <summary>
    /// アビリティIDからアビリティを取得
    /// </summary>
    /// <param name="id">アビリティID</param>
    /// <returns>該当のアビリティパラメータ</returns>
    public SO_AbilityParam Get(int id)
    {
        // IDs of 0 or below mean an empty slot.
        if (id <= 0)
        {
            return null;
        }

        SO_AbilityParam param;

        // 値がなかったらnull (PlayerAbility keeps an empty slot)
        _dic.TryGetValue(id, out param);
        return param;
    }

    #endregion

    /// <summary>
    /// 上書きパラメータ
    /// </summary>
    /// <param name="id">アビリティID</param>
    /// <param name="abName">上書きパラメータの名前</param>
    /// <param name="desc">上書きパラメータの説明</param>
    public void OverwriteParam( int id, string abName, string desc )
    {
		// An unknown ID is ignored, so the call has no effect when the ability is not in the list.
		SO_AbilityParam param;

        if (_dic.TryGetValue(id, out param))
        {
			param.SetData( abName, desc );
        }
    }
}
