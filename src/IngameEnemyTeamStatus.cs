/*
 * Drives the enemy team's status panel: a small entry for each member of team 1 and a detailed
 * view for the selected member. SetUp must come first, because it stores the player table that
 * SelectActivePlayer indexes. SetUp binds each small entry that has a matching member, leaves any
 * extra entries unbound, then selects index 0.
 */
using UnityEngine;

public class IngameEnemyTeamStatus : MonoBehaviour
{
	[SerializeField]
	private IngameSelectedEnemyStatus SelectedStatus;

	[SerializeField]
	private IngameSimpleEnemyStatus[] SimpleStatus;

	[SerializeField]
	private RectTransform TutorialEnemy;

	[SerializeField]
	private RectTransform TutorialHP;

	[SerializeField]
	private RectTransform TutorialAtr;

	private SO_IngameSetting.PlayerSetting[] PlayerTable;
	
	public void SetUp(int num, SO_IngameSetting.PlayerSetting[] _playerTable)
	{	
		PlayerTable = _playerTable;

		for (int i = 0; i < SimpleStatus.Length; ++i)
		{
			if (i < IngameSingletonBase<ActorManager>.Instance.GetMemberList(1).Count)
			{
				SimpleStatus[i].SetActorPlayer(IngameSingletonBase<ActorManager>.Instance.GetPlayer(1, i));
			}
		}

		SelectActivePlayer(0);
	}

	public void SelectActivePlayer(int _index)
	{
		// _index must be valid for both PlayerTable and team 1's members. Only the matching small
		// entry stays active, and it also sets the expansion mark from the enemy master data when
		// an entry exists.
		SelectedStatus.SetUp(PlayerTable[_index], IngameSingletonBase<ActorManager>.Instance.GetPlayer(1, _index));

		for (int i = 0; i < SimpleStatus.Length; ++i)
		{
			SimpleStatus[i].SetActive(i == _index);			
			if(i == _index){
				MasterDataModel.MstEnemyDoll mstEnemyDoll = ModelManager.MasterDataModel.GetEnemyDoll(PlayerTable[_index].DollMasterID );
				if (mstEnemyDoll != null) {
					SelectedStatus.setKaiIcon(mstEnemyDoll.expansion_flag);
				}
			}
		}
	}

	public void SetTutorialLeft(bool sw) {
		TutorialEnemy.gameObject.SetActive(sw);
	}

	public void SetTutorialAtr(bool sw) {
		TutorialAtr.gameObject.SetActive(sw);
	}

	public void SetTutorialHP(bool sw) {
		TutorialHP.gameObject.SetActive(sw);
	}

}
