/*
 * Loads, converts, stores and uploads the board layout and parts placement for the currently
 * selected doll. getBoardInfo fetches the doll's base stats from the server and then calls
 * converBoardInfo, which runs deserializeBoardInfo. deserializeBoardInfo parses the saved JSON,
 * converts part slot ids with ConvBoardIndex25to49, and overwrites the layout and bonus areas with
 * master data. On save, saveBoardInfo refills the parts list from the selected doll and
 * serializeBoardInfo converts ids back with ConvBoardIndex49to25. setBoardInfo then sends the
 * result in the background. nBoard_id and nDoll_id are set only by getBoardInfo, and
 * deserializeBoardInfo reads both, so getBoardInfo must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using MiniJSON;
using UnityEngine;

public class pzBoardInfo : MonoBehaviour
{
	/// <summary>
	/// The working board; it is null until deserializeBoardInfo or setBoardInfoParam fills it.
	/// </summary>
	private BoardInfo boardInfo;
	private int nBoard_id;
	private int nDoll_id;
	//追加修正 2017_01_19
	private bool isInitialized;
	//ドールのオリジナルステータス情報
	public DollOriginalParam OriginParam;

	public BoardInfo GetBoard()
	{
		return boardInfo;
	}

	/// <summary>
	/// Nothing happens when no doll is selected, and isInitialized then stays false. Callers poll
	/// isBoardInfoInitialized to learn when the response callback has run.
	/// </summary>
	public IEnumerator getBoardInfo()
	{
		SO_DollBoardParams doll = GlobalGameData.getNowSelectDoll();

		if (doll != null)
		{
			nBoard_id = doll.board_id;
			// doll_id を記録しておく
			nDoll_id = doll.i_id;
			yield return ModelManager.SetCoroutine(APIManager.Instance.GetBoardInfo(
				doll.i_id,
				(res) =>
			{
				OriginParam.doll_hp = res.doll_hp;
                OriginParam.doll_ability = res.doll_ability;

                //格闘基礎ステ
                OriginParam.doll_melee = res.doll_melee;

                //射撃基礎ステ
                OriginParam.doll_shot = res.doll_shot;

                //速度基礎ステ
                OriginParam.doll_speed = res.doll_speed;

                //防御基礎ステ
                OriginParam.doll_defence = res.doll_defence;

				//格闘種別ステ
				OriginParam.base_doll_melee = res.base_doll_melee;

				//射撃種別ステ
				OriginParam.base_doll_shot = res.base_doll_shot;

				//速度種別ステ
				OriginParam.base_doll_speed = res.base_doll_speed;

				//防御種別ステ
				OriginParam.base_doll_defence = res.base_doll_defence;

				// The callback's res supplies only the stats. The board string itself is read from
				// ModelManager.UserDataModel.board_params.
				converBoardInfo();
				isInitialized = true;
			}));
		}
		yield break;

	}

	private void converBoardInfo()
	{
		// If board_params is null, board_info stays null, so deserializeBoardInfo builds a fresh
		// board from the selected doll.
		string board_info = null;

        //異常系追加
        if( ModelManager.UserDataModel.board_params != null )
        {
		    board_info = ModelManager.UserDataModel.board_params.board_info;
        }

		deserializeBoardInfo( board_info );
	}

	//追加修正 2017_01_19
	public bool isBoardInfoInitialized()
	{
		return isInitialized;
	}

	//追加修正 2017_01_19
	public DollOriginalParam getOriginDollParam()
	{
		return OriginParam;
	}

	public IEnumerator setBoardInfo( string boardstr )
	{
		SO_DollBoardParams doll = GlobalGameData.getNowSelectDoll();

		yield return ModelManager.SetCoroutine(APIManager.Instance.SetBoardInfo(
			doll.i_id,
			boardstr,
			()=>
		{
		}));

		yield break;
	}

	/// <summary>
	/// With a null string, this builds a new board through setBoardInfoParam. With a non-null
	/// string, nothing is parsed unless master data has a board for nBoard_id. A failed parse
	/// leaves boardInfo null.
	/// </summary>
	public void deserializeBoardInfo( string serialstr )
	{

		if( serialstr != null )
		{
			//ドールに対応する盤面のbaseデータを抽出する
			MasterDataModel.MstBoard baseData = ModelManager.MasterDataModel.GetBoard( nBoard_id );
			if( baseData != null )
			{
				List<string> baseLayout = GlobalUtility.ConvStringToMBLayout( baseData.board_shape );
				List< bonusAreaOnBoardInfo > baseBonus = GlobalUtility.ConvStringToBonusArea(  baseData.bonus_area );

				string s = serialstr;
				boardInfo = JsonMapper.ToObject<BoardInfo>(s);
	
				if( boardInfo != null )
				{
					//基準となるドールのboardInfoを書き換える。
					SO_DollBoardParams doll = GlobalGameData.SearchBaseDollParam( nDoll_id );

					// IDs are saved in the form ConvBoardIndex49to25 produces in
					// serializeBoardInfo, and this loop applies the reverse conversion.
					for(int i=0; i<boardInfo.partsList.Length; i++ )
					{
						boardInfo.partsList[i].i_SetID = GlobalUtility.ConvBoardIndex25to49( boardInfo.partsList[i].i_SetID );
					}

					//盤面を書き換える
					for( int j=0; j<baseLayout.Count; j++ )
					{
						// Master data always wins over the saved layout. boardInfo.MBLayout must
						// hold at least baseLayout.Count entries.
						boardInfo.MBLayout[j] = baseLayout[j];
					}

					//パーツ情報を書き換える
					doll.MBBonusList.Clear();
					// The base doll's bonus list is rebuilt from master data, with each layoutID
					// converted the same way as the part ids.
					for( int i=0; i < baseBonus.Count; i++ )
					{
						bonusAreaOnBoardInfo value;
						value.layoutID = GlobalUtility.ConvBoardIndex25to49( baseBonus[i].layoutID  );
						value.typeID = baseBonus[i].typeID;
						doll.MBBonusList.Add( value );
					}

				}
			}
		}
		else
		{
			//セーブデータを新しく作る
			setBoardInfoParam();
		}
	}

	/// <summary>
	/// The conversion works in place, so after this call the held boardInfo keeps the
	/// ConvBoardIndex49to25 ids until it is deserialized again.
	/// </summary>
	public string serializeBoardInfo()
	{
		Debug.Log( "boardInfo:" + boardInfo );
		if( boardInfo == null ) return null;

		//49配列から25配列に変換する
		for( int i=0; i<boardInfo.partsList.Length; i++ )
		{
			boardInfo.partsList[i].i_SetID = GlobalUtility.ConvBoardIndex49to25( boardInfo.partsList[i].i_SetID );
		}

		string s = JsonMapper.ToJson(boardInfo);

		return s;
	}

	public void setBoardInfoParam()
	{
		// An existing board is left untouched. Only a missing one is built from the selected
		// doll's layout and parts.
		if( boardInfo == null )
		{
			SO_DollBoardParams doll = GlobalGameData.getNowSelectDoll();
			boardInfo = new BoardInfo();
			boardInfo.board_type = doll.board_id;
			boardInfo.MBLayout = new string[doll.MBLayout.Count];
			for( int i=0; i < doll.MBLayout.Count; i++ )
			{
				boardInfo.MBLayout[i] = doll.MBLayout[i];
			}

			boardInfo.partsList = new partsOnBoardInfo[doll.PartsOnBoard.Count];
			for( int i=0; i < doll.PartsOnBoard.Count; i++ )
			{
				boardInfo.partsList[i] = doll.PartsOnBoard[i];
			}
		}
	}

	/// <summary>
	/// If boardInfo is null, serializeBoardInfo returns null and that null is what gets sent. The
	/// upload runs as a coroutine, so the return value never carries the result and is always null.
	/// </summary>
	public string saveBoardInfo()
	{
		SO_DollBoardParams doll = GlobalGameData.getNowSelectDoll();

		if( boardInfo != null )
		{
			int nSize = doll.PartsOnBoard.Count;
			boardInfo.partsList = new partsOnBoardInfo[nSize];
			for( int i=0; i<nSize; i++ )
			{
				boardInfo.partsList[i] = doll.PartsOnBoard[i];
				// Each part is stamped with the current doll's id before serialization.
				boardInfo.partsList[i].i_dollID = doll.i_id;
			}
		}
		string s = serializeBoardInfo ();
        // [Tutorial] チュートリアル実装
		TutorialManager.addEndTutorial(TutorialFlg.PUZZLE );
		// バックグラウンドで実行
		this.StartCoroutine( setBoardInfo(s) );

		return null;
	}

	private string Encrypt(string text, bool useIv=true)
	{
		return Encrypt( text, "YOUR_ENCRYPTION_KEY", useIv );
	}
   
	/// <summary>
	/// Null or empty text comes back unchanged. In CBC mode a fresh random IV is used on every
	/// call, and the result is Base64 of a JSON object whose "value" and "iv" fields are each
	/// Base64. ECB mode returns only the Base64 ciphertext.
	/// </summary>
	private string Encrypt( string text, string key, bool useIv=true )
	{
		if(( text == null ) || ( text.Length == 0 )) {
			return text;
		}

		RijndaelManaged aes = new RijndaelManaged();
		aes.BlockSize = 0x80;
		aes.KeySize = 0x80;
		aes.GenerateIV();
		aes.Key = Encoding.UTF8.GetBytes(key);
		if( useIv ){
			aes.Mode = CipherMode.CBC;
		}else{
			aes.Mode = CipherMode.ECB;
		}
		aes.Padding = PaddingMode.PKCS7;
		byte[] encoded = Encoding.UTF8.GetBytes(text);
		using (ICryptoTransform encryptor = aes.CreateEncryptor())
		{
			byte[] encrypted = encryptor.TransformFinalBlock(encoded, 0, encoded.Length);
			if( useIv ){
				Dictionary< string, object > dictionary = new Dictionary< string, object >();
				dictionary[ "value" ] = Convert.ToBase64String(encrypted);
				dictionary[ "iv" ] = Convert.ToBase64String(aes.IV);
				string s = Json.Serialize(dictionary);

				return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
			}else{
				return Convert.ToBase64String(encrypted);
			}
		}
	}

	private string Decrypt(string text, string iv)
	{
		return Decrypt( text, "", iv );
	}

	/// <summary>
	/// Text that is null or empty, or that starts with '&lt;', '{' or '[', is treated as plain and
	/// returned as is. An iv equal to the "static_const_key" sentinel selects ECB. Any other iv is
	/// decoded from Base64 for CBC.
	/// </summary>
	private string Decrypt(string text, string key, string iv)
	{
		if((( text == null ) || ( text.Length == 0 )) || ((( text.IndexOf( "<" ) == 0 ) || ( text.IndexOf( "{" ) == 0 )) || ( text.IndexOf( "[" ) == 0 ))) {
			return text;
		}

		bool useIv = true;
		if( iv == "static_const_key" )
		{
			useIv = false;
		}

		RijndaelManaged aes = new RijndaelManaged();
		aes.BlockSize = 0x80;
		aes.KeySize = 0x80;
		aes.Key = Encoding.UTF8.GetBytes(key);
		if( useIv ){
			aes.Mode = CipherMode.CBC;
			aes.IV = Convert.FromBase64String(iv);
		}else{
			aes.Mode = CipherMode.ECB;
			aes.IV = Encoding.UTF8.GetBytes(iv);
		}
		aes.Padding = PaddingMode.PKCS7;
		try
		{
			byte[] encrypted = Convert.FromBase64String(text);
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				byte[] decrypted = decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
				return Encoding.UTF8.GetString(decrypted);
			}
		}
		catch
		{
			// Bad Base64, a wrong key or bad padding all land here, and the input is returned
			// unchanged instead of throwing.
			return text;
		}
	}
}
