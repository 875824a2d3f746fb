/*
 * Keeps a baseline copy of the currently selected doll's stats and returns them by numeric type
 * code, either raw or scaled against 9999. setInitialDollParam must run first, and until it does
 * every value reads 0. Power, speed, tech and IQ stay 0 even after it runs; only HP and stamina
 * come from the doll.
 */
using UnityEngine;

public class PuzzleParamControl : UIBase {
	private int origin_HP;
	private int origin_Stamina;
	private int origin_Power;
	private int origin_Speed;
	private int origin_Tech;
	private int origin_IQ;

	/// <summary>
	/// init処理
	/// </summary>
	public void setInitialDollParam(GameObject gmfolder_comp) {
		// Dollデータを保持
		SO_DollBoardParams cdobj = GlobalGameData.getNowSelectDoll();
		origin_HP = cdobj.i_Hp;
		origin_Stamina = cdobj.i_Stamina;
		origin_Power = 0;
		origin_Speed = 0;
		origin_Tech = 0;
		origin_IQ = 0;
	}

	public int calcTotalPartsParams(SO_DollBoardParams nDoll, int paraType) {
		int ncnt = nDoll.PartsOnBoard.Count;
		SO_PartsBaseParam pToJudge;
		int retVal = 0;

		for(int i = 0;i<ncnt;i++) {
			pToJudge = GlobalGameData.SearchNowListParts(nDoll.PartsOnBoard[i].i_PartsID);
			if(pToJudge == null) continue;
		}
		return retVal;
	}

	//!--@paraType: 0 power,1 speed ,2 tech, 3 IQ, 4 HP,5 stamina
	public int getOriginParam(int paraType) {
		int retVal = 0;

		// Codes outside 0 to 5 match no case and return 0.
		switch(paraType) {
			case 0: retVal = origin_Power; break;
			case 1: retVal = origin_Speed; break;
			case 2: retVal = origin_Tech; break;
			case 3: retVal = origin_IQ; break;
			case 4: retVal = origin_HP; break;
			case 5: retVal = origin_Stamina; break;
		}
		return retVal;
	}

	public float fgetOriginParam( int paraType ) {
		int get = this.getOriginParam(paraType);
		// Scales by 9999 with no clamping, so an HP of 4999 gives about 0.49995.
		float fRet = (float)get/9999.0f;
		return  fRet;
	}

	public float calcSkillComboParam( int comboID ) {
		float fRet = 0.01f;
		return fRet;
	}
}
