/*
 * Shows skill and area-bonus banners one at a time. setSkillEffect and setAreaBonus queue a typed
 * id once the root PuzzleMenu reports that it is initialized. A repeating timer started in Start
 * dequeues at most one entry every 0.5 seconds and spawns a SkillEffectController banner for it.
 * Area bonuses show generated text, while skill combos show an image taken from the root menu's
 * PartsDataLists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using uTools;
using MasterDataTable;


//!--@ スキルエフェクト処理群
public class SkillEffecter : MonoBehaviour {

	/// <summary>
	/// infoType values for queued entries: 0 selects the combo-image path and 1 the area-bonus text
	/// path.
	/// </summary>
	private const int type_SkillEffect = 0;
	private const int type_BonusArea = 1;
	private const int MaxQueueCount = 10;
	public GameObject rootMenu;
	public GameObject m_SkillEffectCtrlr;
	private Queue<msgQueueInfo> q_skEffect = new Queue<msgQueueInfo>();
	
	void Start() {
		float ftime = 0.2f;
		float interval = 0.5f;
		q_skEffect.Clear();
		// First check after 0.2 s and then every 0.5 s, so a burst of queued entries is shown
		// spaced apart rather than all at once.
		InvokeRepeating("execSkillEffect",ftime,interval);
	}


	public void setSkillEffect(int id) {
		//前処理済みかチェック
		if(!rootMenu.GetComponent<PuzzleMenu>().isInitial()) return;

		// Requests made before the menu is initialized were dropped just before this, not
		// deferred.
		msgQueueInfo addInfo;
		addInfo.infoType = SkillEffecter.type_SkillEffect;
		addInfo.infoID = id;
		q_skEffect.Enqueue(addInfo);
	}
	
	public void setAreaBonus(int id) {
		if(!rootMenu.GetComponent<PuzzleMenu>().isInitial()) return;
		
		msgQueueInfo addInfo;
		addInfo.infoType = SkillEffecter.type_BonusArea;
		addInfo.infoID = id;
		q_skEffect.Enqueue(addInfo);
	}

	public void execSkillEffect() {
		// An empty queue makes the tick a no-op.
		if(q_skEffect.Count > 0) {
			msgQueueInfo sInfo = q_skEffect.Dequeue();
			startSkillEffect(sInfo);
		}
	}
	//移動処理
	public void startSkillEffect(msgQueueInfo qInfo) {
		// Each banner is a new instance, parented under this object and reset to the slide's start
		// position and unit scale, because the prefab is created at the world origin.
		GameObject skilleffect = (GameObject)GameObject.Instantiate(m_SkillEffectCtrlr,Vector3.zero,Quaternion.identity);
		skilleffect.transform.SetParent(transform);
		skilleffect.transform.localPosition = new Vector3(325f,-92f,0); //基本値
		skilleffect.transform.localScale = new Vector3(1f,1f,1f);
		// Any infoType other than type_BonusArea takes the combo-image path.
		if(qInfo.infoType == SkillEffecter.type_BonusArea) {
			skilleffect.GetComponent<SkillEffectController>().startMoveEffect((int)state_staitus.IN_MOVE, getAreaBonusString(qInfo.infoID));
			return;
		}
		//効果テキストのみイメージで上書き
		skilleffect.GetComponent<SkillEffectController>().startMoveEffect((int)state_staitus.IN_MOVE
		 	,rootMenu.GetComponent<PartsDataLists>().getComboMessageResource(qInfo.infoID));
	}

	private string getSkillString(int id) {
		return GlobalUtility.getSkillString(id);

	}

	private string getAreaBonusString(int id) {
		string retstr = null;
		switch(id) {
			case (int)MasterDataTable.nAreaBonus.Area_choukuukan:		//空中(1)
			case (int)MasterDataTable.nAreaBonus.Area_coolant:			//水中(2)
			case (int)MasterDataTable.nAreaBonus.Area_tiku:				//地表(3)
			case (int)MasterDataTable.nAreaBonus.Area_kounetsu:			//高熱地帯(4)
				// Each group of four builds a level from the id's offset to the group's first
				// member plus 2, padded to two digits. The first member of a group gives "LV02",
				// and each step of one in the enum value raises the level by one.
				retstr = "電池+LV"+string.Format("{0:D2}",id-(int)MasterDataTable.nAreaBonus.Area_choukuukan+2);
				break;
			case (int)MasterDataTable.nAreaBonus.Area_cpu_b:			//無機質エリア(5)
			case (int)MasterDataTable.nAreaBonus.Area_cpu_c:			//有機質エリア(6)
			case (int)MasterDataTable.nAreaBonus.Area_cpu_A:			//電脳空間エリア(7)
			case (int)MasterDataTable.nAreaBonus.Area_cpu_S:			//神秘エリア(8)
				retstr = "CPU+LV"+string.Format("{0:D2}",id-(int)MasterDataTable.nAreaBonus.Area_cpu_b+2);
				break;
			case (int)MasterDataTable.nAreaBonus.Area_mem_b:			//無機質エリア(9)
			case (int)MasterDataTable.nAreaBonus.Area_mem_c:			//有機質エリア(10)
			case (int)MasterDataTable.nAreaBonus.Area_mem_A:			//電脳空間エリア(11)
			case (int)MasterDataTable.nAreaBonus.Area_mem_S:			//神秘エリア(12)
				retstr = "メモリ+LV"+string.Format("{0:D2}",id-(int)MasterDataTable.nAreaBonus.Area_mem_b+2);
				break;
			case (int)MasterDataTable.nAreaBonus.Area_com_close_b:		//ダークサイド(13)
			case (int)MasterDataTable.nAreaBonus.Area_com_close_c:		//塔(14)
			case (int)MasterDataTable.nAreaBonus.Area_com_close_A:		//樹海エリア(15)
			case (int)MasterDataTable.nAreaBonus.Area_com_close_S:		//INFエリア(16)
				retstr = "近接MOD+LV"+string.Format("{0:D2}",id-(int)MasterDataTable.nAreaBonus.Area_com_close_b+2);
				break;
			case (int)MasterDataTable.nAreaBonus.Area_com_far_b:		//ダークサイド(17)
			case (int)MasterDataTable.nAreaBonus.Area_com_far_c:		//塔(18)
			case (int)MasterDataTable.nAreaBonus.Area_com_far_A:		//樹海エリア(19)
			case (int)MasterDataTable.nAreaBonus.Area_com_far_S:		//INFエリア(20)
				retstr = "射撃MOD+LV"+string.Format("{0:D2}",id-(int)MasterDataTable.nAreaBonus.Area_com_far_b+2);
				break;
			case (int)MasterDataTable.nAreaBonus.Area_armer_b:			//スペースデブリ(21)
			case (int)MasterDataTable.nAreaBonus.Area_armer_c:			//洋上都市(22)
			case (int)MasterDataTable.nAreaBonus.Area_armer_A:			//火山地帯(23)
			case (int)MasterDataTable.nAreaBonus.Area_armer_S:			//廃都市(24)
				retstr = "防御MOD+LV"+string.Format("{0:D2}",id-(int)MasterDataTable.nAreaBonus.Area_armer_b+2);
				break;
		}
		// An id outside every group leaves retstr null, and that null is passed to startMoveEffect
		// as the banner text.
		return retstr;
	}
}
