/*
 * Indexes SO_PsychicParam assets by ID for lookup and for runtime renaming. Prepare builds the
 * dictionary, skipping null entries but throwing on a repeated ID. OverwriteParam, and Get with a
 * positive id, read the dictionary, so they throw if called before Prepare.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 超能力リスト
/// </summary>
public class SO_PsychicParamList : ScriptableObject
{
    #region 入力項目
    /// 技データの配列
    [SerializeField]
    private SO_PsychicParam[] _psychicArray;

    #endregion

    #region プライベートメソッド

    private Dictionary<int, SO_PsychicParam> _dic = null;

    #endregion

    #region パブリックメソッド

    /// <summary>
    /// 初期化
    /// </summary>
    public void Prepare()
    {
        _dic = new Dictionary<int, SO_PsychicParam>();


        for (int i = 0; i < _psychicArray.Length; ++i)
        {
            if(_psychicArray[i] != null)
                _dic.Add(_psychicArray[i].ID, _psychicArray[i]);
        }
    }

    /// <summary>
    /// 技IDから技を取得
    /// </summary>
    /// <param name="id">技ID</param>
    /// <returns>該当の技パラメータ</returns>
    public SO_PsychicParam Get(int id)
    {
        if (id <= 0)
        {
            return null;
        }

        SO_PsychicParam param;

        if (_dic.TryGetValue(id, out param))
        {
            return param;
        }

        // 値がなかったらID０のものを返す
        return _dic[0];
    }

    #endregion

    /// <summary>
    /// 上書きパラメータ
    /// </summary>
    /// <param name="id">超能力ID</param>
    /// <param name="psyName">上書きパラメータの名前</param>
    /// <param name="desc">上書きパラメータの説明</param>
    public void OverwriteParam( int id, string psyName, string desc )
    {
		SO_PsychicParam param;

        // An unknown id is ignored and nothing changes.
        if (_dic.TryGetValue(id, out param))
        {
			param.SetData( psyName, desc );
        }
    }
}
