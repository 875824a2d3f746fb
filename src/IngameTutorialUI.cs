/*
 * Owns the tutorial overlays: the message window, a touch guard, highlight images and a touch
 * plane over a team icon. IngameTutorialManager drives it, calling SetMessage and SetUI for each
 * message and ClearUI and ClearMessage at the end. SetUI keeps one highlight set active at a time
 * by clearing everything before enabling the new one. The touch plane turns a short, nearly
 * stationary press into a call back to the manager's OnClick.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// チュートリアル用UI
/// </summary>
public class IngameTutorialUI : MonoBehaviour
{
	[SerializeField]
	private RectTransform _tutorialTouchGuard;

	//	メッセージウィンドウ
	[SerializeField]
	private IngameTutorialMessageWindow _messageWindow;
	
	//	キャラクタをスワイプして回転させて
	[SerializeField]
	private RectTransform _swipeTrans1;
	[SerializeField]
	private RectTransform _swipeTrans2;

	//	表示用(シチュエーション・ボスの弱点・クリア条件)
	[SerializeField]
	private RectTransform _instructionTrans;
	[SerializeField]
	private Image		  _instructionImage;

	//	サイキック硬直時間
	[SerializeField]
	private RectTransform _coolTimeTrans;

	//	リキャスト時間
	[SerializeField]
	private RectTransform _flickTimeTrans;

	//	タッチプレーン
	[SerializeField]
	private RectTransform _touchTrans;

	//	オートチュートリアルボタン
	[SerializeField]
	private RectTransform _autoTutorial;


	/// <summary>
	/// The highlight set currently shown; SetUI compares against it to skip redundant rebuilds.
	/// </summary>
	private IngameDefs.TutorialUISet currentSet;
	/// <summary>
	/// True between a press on the touch plane and its release.
	/// </summary>
	private bool isTouch;
	private float touchTimer;
	private Vector3 touchStartPos;

	public void SetMessage( string text , bool tapIcon )
	{
		_messageWindow.gameObject.SetActive(true);
		_messageWindow.SetText(text , tapIcon);
	}

	public void ShowMessageAll()
	{
		_messageWindow.ShowAll();
	}

	public bool IsMessageEnd()
	{
		return _messageWindow.IsEnd();
	}

	public void ClearMessage( )
	{
		_messageWindow.gameObject.SetActive(false);
	}

	public void ClearUI( )
	{
		_swipeTrans1.gameObject.SetActive(false);
		_swipeTrans2.gameObject.SetActive(false);
		_instructionTrans.gameObject.SetActive(false);
		_coolTimeTrans.gameObject.SetActive(false);
		// The auto-tutorial button is optional in the scene, so it is null-checked here and in
		// SetUI.
		if (_autoTutorial != null)
		{
			_autoTutorial.gameObject.SetActive(false);
		}

		// Highlights owned by other UI objects are reset through IngameUIManager as well.
		IngameUIManager.Instance.SetTimerTutorial(false);
		IngameEnemyTeamStatus enemyStatus = IngameUIManager.Instance.GetEnemyTeamStatus();
		enemyStatus.SetTutorialLeft(false);
		enemyStatus.SetTutorialHP(false);
		enemyStatus.SetTutorialAtr(false);

		IngamePlayerTeamIconController icons = IngameUIManager.Instance.GetPlayerTeamIconController();
		// Loops over the player team's current members, matching the icon indices shown.
		for (int i = 0; i < ActorManager.Instance.GetTeam((int)IngameDefs.Team.Player).MemberCount; ++i)
		{
			IngameIconController icon = icons.GetIconController(i);
			icon.SetTutorialMain(false);
			icon.SetTutorialHP(false);
			icon.SetTutorialAtr(false);
			icon.SetTutorialTap(false);
			icon.SetTutorialTapMini(false);
		}

		// Resetting currentSet lets the next SetUI rebuild even when it asks for the previous set.
		currentSet = IngameDefs.TutorialUISet.None;
		SetTouchPlane(false);
	}

	public void SetUI(IngameDefs.TutorialUISet set , int index = -1)
	{
		// Asking for the set already shown changes nothing, so its highlights and the cool-time
		// offset are not applied twice.
		if (currentSet != set)
		{
			ClearUI();
			switch (set)
			{
				case IngameDefs.TutorialUISet.Timer:						// タイマー
					IngameUIManager.Instance.SetTimerTutorial(true);
					break;
				case IngameDefs.TutorialUISet.MyDoll:						// 自分のドールーユニットアイコン
					IngamePlayerTeamIconController playerIcons = IngameUIManager.Instance.GetPlayerTeamIconController();
					// Icon 0 is the player's own doll; the Next* sets below use icon 1.
					IngameIconController playerIcon = playerIcons.GetIconController(0);
					playerIcon.SetTutorialMain (true);
					break;
				case IngameDefs.TutorialUISet.MyDollHP:						// 自分のドールーユニットアイコン HP
					IngamePlayerTeamIconController playerIcons2 = IngameUIManager.Instance.GetPlayerTeamIconController();
					IngameIconController playerIcon2 = playerIcons2.GetIconController(0);
					playerIcon2.SetTutorialHP(true);
					break;
				case IngameDefs.TutorialUISet.MyDollAtr:					// 自分のドールーユニットアイコン 属性
					IngamePlayerTeamIconController playerIcons3 = IngameUIManager.Instance.GetPlayerTeamIconController();
					IngameIconController playerIcon3 = playerIcons3.GetIconController(0);
					playerIcon3.SetTutorialAtr(true);
					break;
				case IngameDefs.TutorialUISet.MyDollTap:				// 自分のドールーユニットアイコン タップ可能演出
					IngamePlayerTeamIconController playerIcons4 = IngameUIManager.Instance.GetPlayerTeamIconController();
					IngameIconController playerIcon4 = playerIcons4.GetIconController(0);
					playerIcon4.SetTutorialTap(true);
					break;
				case IngameDefs.TutorialUISet.EnemyDollHP:					// 敵のドールアイコン HP
					IngameEnemyTeamStatus enemyStatus = IngameUIManager.Instance.GetEnemyTeamStatus();
					enemyStatus.SetTutorialHP(true);
					break;
				case IngameDefs.TutorialUISet.EnemyDollLeft:				// 敵の残りのドール数
					IngameEnemyTeamStatus enemyStatus2 = IngameUIManager.Instance.GetEnemyTeamStatus();
					enemyStatus2.SetTutorialLeft(true);
					break;
				case IngameDefs.TutorialUISet.EnemyDollAtr:				// 敵のドールの属性
					IngameEnemyTeamStatus enemyStatus3 = IngameUIManager.Instance.GetEnemyTeamStatus();
					enemyStatus3.SetTutorialAtr(true);
					break;
				case IngameDefs.TutorialUISet.EnemyAndNextDollAtr:	// 敵のドールの次のドール属性
					IngameEnemyTeamStatus enemyStatus4 = IngameUIManager.Instance.GetEnemyTeamStatus();
					enemyStatus4.SetTutorialAtr(true);
					IngamePlayerTeamIconController playerIcons6 = IngameUIManager.Instance.GetPlayerTeamIconController();
					IngameIconController playerIcon6 = playerIcons6.GetIconController(1);
					playerIcon6.SetTutorialAtr(true);
					break;
				case IngameDefs.TutorialUISet.NextDollTap:				// 次のドール
					IngamePlayerTeamIconController playerIcons7 = IngameUIManager.Instance.GetPlayerTeamIconController();
					IngameIconController playerIcon7 = playerIcons7.GetIconController(1);
					playerIcon7.SetTutorialTapMini(true);
					break;
				case IngameDefs.TutorialUISet.Swipe1:						// スワイプ矢印1
					_swipeTrans1.gameObject.SetActive(true);
					break;
				case IngameDefs.TutorialUISet.Swipe2:						// スワイプ矢印2
					_swipeTrans2.gameObject.SetActive(true);
					break;
				case IngameDefs.TutorialUISet.ImageMod1:					// 画像表示1(シチュエーション)
					// InstructionSprite indices 0–2 map to ImageMod1, ImageMod2 and ImageAtr in
					// turn.
					_instructionImage.sprite = IngameResourceManager.TutorialResource.InstructionSprite[0];
					_instructionTrans.gameObject.SetActive(true);
					break;
				case IngameDefs.TutorialUISet.ImageMod2:					// 画像表示2(ボスの弱点)
					_instructionImage.sprite = IngameResourceManager.TutorialResource.InstructionSprite[1];
					_instructionTrans.gameObject.SetActive(true);
					break;
				case IngameDefs.TutorialUISet.ImageAtr:					// 画像表示3(クリア条件)
					_instructionImage.sprite = IngameResourceManager.TutorialResource.InstructionSprite[2];
					_instructionTrans.gameObject.SetActive(true);
					break;
				case IngameDefs.TutorialUISet.CoolTime:					// サイキック硬直時間
					//	攻撃順位で表示場所を決める
					if (index < 0)
					{
						// インデックスの指定がないときはとりあえず0にする。
						index = 0;
					}

					ActorPlayer activePlayer = ActorManager.Instance.GetActivePlayer( (int)IngameDefs.Team.Player );
					// The attack index is counted from the other end of the active player's
					// wrestle plus shooting entries. With 3 wrestle and 2 shooting entries, index
					// 1 gives 5 - 1 - 1 = 3, which moves the marker up 195 units; a result of 0 or
					// less leaves it in place.
					index = activePlayer.AI.WrestleParam.Length + activePlayer.AI.ShootingParam.Length - 1 - index;
					if (index > 0)
					{
						Vector2 pos = _coolTimeTrans.anchoredPosition;
						pos.y += 65f * index;
						// The offset is added to the current anchored position.
						_coolTimeTrans.anchoredPosition = pos;
					}
					_coolTimeTrans.gameObject.SetActive(true);
					break;
				case IngameDefs.TutorialUISet.AutoPlay:					// オートプレイボタン
					if (_autoTutorial != null)
					{
						_autoTutorial.gameObject.SetActive(true);
					}
					break;
				default:
					break;
			}
			// Recorded even for sets with no visual, such as None or unhandled values.
			currentSet = set;
		}
	}

	public void SetTouchGuard( bool sw )
	{
		_tutorialTouchGuard.gameObject.SetActive(sw);
	}

	public void SetTouchPlane(bool sw , int index = (int)IngameDefs.MemberNoTbl.Player)
	{
		if (sw == true)
		{
			isTouch = false;
			// Copies world position and local scale from the icon so the plane covers it; isTouch
			// is reset so a press that began before the plane appeared is not counted.
			Transform targetBone = IngameUIManager.Instance.GetPlayerTeamIconController().GetIconTransform(index);
			_touchTrans.position   = targetBone.position;
			_touchTrans.localScale = targetBone.localScale;
			_touchTrans.gameObject.SetActive(true);
		}
		else
		{
			_touchTrans.gameObject.SetActive(false);
		}
	}

	public void OnPointerDown( )
	{
		if (isTouch == false)
		{
			isTouch = true;
			touchTimer = 0;
			// Timing and the start position are taken only at the first press; repeated downs
			// without an up are ignored.
			touchStartPos = Input.mousePosition;
		}
	}

	public void OnPointerUp()
	{
		if (isTouch == true)
		{
			// A tap requires a hold under 0.2 s and movement below a tenth of an inch, which is
			// Screen.dpi * 0.1 pixels; at 320 dpi that is 32 pixels. If dpi is reported as 0, no
			// release counts as a tap.
			if ( touchTimer <= 0.2f)
			{
				Vector3 pos = Input.mousePosition;
				Vector3 delta = pos - touchStartPos;
				float   dist  = delta.magnitude;
				if ( dist < (Screen.dpi * 0.1f ) && touchTimer < 0.2f)
				{
					IngameTutorialManager.Instance.OnClick();
				}
			}
		}
		// Cleared on every release, tap or not, so the next press starts fresh.
		isTouch = false;
	}

	private void Update()
	{
		if (isTouch == true)
		{
			// Accumulates hold time only while pressed; OnPointerUp reads it.
			touchTimer += Time.deltaTime;
		}
	}
}
