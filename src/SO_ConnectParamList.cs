/*
 * Builds a dictionary from additionId to SO_ConnectParam assets and answers lookups from it.
 * Prepare must run first; until then Get returns null, and it also returns null for ids of zero or
 * below and for unknown ids.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 結合値リスト
/// </summary>
public class SO_ConnectParamList : ScriptableObject
{
    #region 入力項目

    [SerializeField]
    private SO_ConnectParam[] _psychicArray;

    #endregion
	
	#region プライベートメソッド
	
	private Dictionary<int, SO_ConnectParam> _dic = null;
	
	#endregion
	
	#region パブリックメソッド
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Prepare()
	{
		_dic = new Dictionary<int, SO_ConnectParam >();
		
		for( int i=0; i<_psychicArray.Length; ++i )
		{
			// Dictionary.Add throws on a repeated additionId, and a null array entry throws too,
			// so Prepare stops partway on either.
			_dic.Add( _psychicArray[i].additionId,  _psychicArray[i] );
		}
	}
	#endregion

    #region 取得
    public SO_ConnectParam Get(int id)
    {
        if (id <= 0 || _dic == null)
        {
            return null;
        }

        SO_ConnectParam param;

        if (_dic.TryGetValue(id, out param))
        {
            return param;
        }

        return null;
    }
    #endregion
}
