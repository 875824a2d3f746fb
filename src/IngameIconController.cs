/*
 * Controls one party member's icon: portrait, attribute and expansion marks, HP and psychic
 * gauges, and touch input. Start waits frame by frame until ActorManager returns a player for team
 * 0 at IconIndex, then builds the skill gauge; until then Update does nothing. A press claims the
 * parent's shared TouchingIndex so that only one icon tracks a touch at a time. Holding for 0.2
 * seconds pauses the game and shows the psychic instruction. A short tap either uses the active
 * member's psychic or requests a change to this member. PointerUp, ResetInput and ClearInput each
 * release the claim and lift that pause.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class IngameIconController : MonoBehaviour
{
	public IngamePlayerTeamIconController ParentController { get; set; }

	public int IconIndex { get; set; }

	[SerializeField]
	private GameObject SkillGaugePrefab;

	[SerializeField]
	private IngamePlayerHpGauge HpGauge;

	[SerializeField]
	private IngamePlayerStateIcones StatusIcones;

	[SerializeField]
	private Sprite[] BgTable;

	[SerializeField]
	private Sprite[] AttributeIconTable;

	[SerializeField]
	private Image CharaIcon;

	[SerializeField]
	private Image CharaBg;

	[SerializeField]
	private Image AttributeIcon;

	[SerializeField]
	private Image SkillAttentionIcon;

	[SerializeField]
	private ImageAnimation[] ImageAnimationes;

	[SerializeField]
	private UnityEngine.UI.Image[] PlayerIconImages;

	[SerializeField]
	private GameObject AutoMode;

	[SerializeField]
	private RectTransform TutorialMain;

	[SerializeField]
	private RectTransform TutorialHP;

	[SerializeField]
	private RectTransform TutorialAtr;

	[SerializeField]
	private RectTransform TutorialTap;

	[SerializeField]
	private RectTransform TutorialTapMini;

	[SerializeField]
	private Image KaiIcon;

	private bool IsAlive = true;

	private bool isAutoMode;

	private bool isTouch;

	private float touchTimer;

	private Vector3 touchStartPos;

	private ActorPlayer MyActorPlayer;

	private GameObject SkillGauge;

	private RectTransform SkillMeterTransform;

	private void UpdateInput()
	{
		// A member with no HP never opens the hold instruction.
		if (MyActorPlayer.Status.CurrentHP <= 0)
		{
			return;
		}

		if (isTouch && !IngameTutorialManager.IsForbid(MyActorPlayer.MyTeam.TeamIndex, IngameDefs.TutorialActionFlag.ForbidPsychic))
		{
			touchTimer += Time.deltaTime;
			// Once 0.2 s is reached, the pause and instruction calls repeat every frame for as
			// long as the touch is held.
			if (touchTimer >= 0.2f)
			{
				PauseManager.SetGamePause(PauseManager.GamePauseReason.PsychicInput, true);
				IngameSingletonBase<IngameUIManager>.Instance.DispPsychicInst(IconIndex, true);
			}
		}
	}

	public void ResetInput()
	{
		isTouch = false;
		if (ParentController.TouchingIndex == IconIndex)
		{
			ParentController.TouchingIndex = -1;
		}
		if(IngameSingletonBase<IngameUIManager>.Instance.IsDispPsychicInst)
		{
			IngameSingletonBase<IngameUIManager>.Instance.DispPsychicInst(IconIndex, false);
			PauseManager.SetGamePause(PauseManager.GamePauseReason.PsychicInput, false);
		}
	}

	public void SetCharacter(int characterID, int textureID, int rarity, Defs.Attribute atr, int dollMsterID)
	{
		var data = IngameResourceManager.GetCharacter(characterID, textureID);

		CharaIcon.sprite = data.IconSprite;
		// Rarity 1 and anything below use the first background; rarity n uses index n-1.
		CharaBg.sprite = BgTable[rarity < 1 ? 0 : rarity - 1];

		if (atr != Defs.Attribute.None)
		{
			// Attribute values from 1 upward index the table from 0. For None, the previous sprite
			// stays.
			AttributeIcon.sprite = AttributeIconTable[(int)atr - 1];
		}
		AttributeIcon.SetNativeSize();

		if (SkillAttentionIcon != null)
		{
			SkillAttentionIcon.gameObject.SetActive(false);
		}

		// 解放判定アイコン表示
		if (KaiIcon != null)
		{
			MasterDataModel.MstDoll mstDoll = ModelManager.MasterDataModel.GetDoll(dollMsterID);
			if (mstDoll != null)
			{
				if (mstDoll.expansion_flag == 1)
				{
					KaiIcon.gameObject.SetActive(true);
				}
				else
				{
					KaiIcon.gameObject.SetActive(false);
				}
			}
			else
			{
				KaiIcon.gameObject.SetActive(false);
			}
		}
	}

	public void SetAutoMode(bool sw)
	{
		AutoMode.SetActive(sw);
		isAutoMode = sw;
	}

	public void SetActorPlayer(ActorPlayer _actorPlayer)
	{
		MyActorPlayer = _actorPlayer;
	}

	public void PointerDown()
	{
		if (!MyActorPlayer.Status.IsAlive)
		{
			return;
		}

		if (!IngameSingletonBase<inGameController>.Instance.IsGamePlaying)
		{
			return;
		}

		if (IngameSingletonBase<IngameUIManager>.Instance.IsDispPsychicInst)
		{
			return;
		}

		// Another icon already holds the touch, so this press is ignored.
		if (ParentController.TouchingIndex >= 0)
		{
			return;
		}

		touchStartPos = Input.mousePosition;
		touchTimer = 0.0f;
		isTouch = true;

		// A TouchingIndex of -1 means no icon holds a touch.
		ParentController.TouchingIndex = IconIndex;
	}

	public void PointerUp()
	{
		if (!isTouch)
		{
			return;
		}

		isTouch = false;
		if (ParentController.TouchingIndex == IconIndex)
		{
			ParentController.TouchingIndex = -1;
		}

		// The claim and any pause are released before the playing and alive checks, so they are
		// undone even when the tap itself is then ignored.
		if (IngameSingletonBase<IngameUIManager>.Instance.IsDispPsychicInst)
		{
			IngameSingletonBase<IngameUIManager>.Instance.DispPsychicInst(IconIndex, false);
			PauseManager.SetGamePause(PauseManager.GamePauseReason.PsychicInput, false);
		}

		if (!IngameSingletonBase<inGameController>.Instance.IsGamePlaying)
		{
			return;
		}

		if (!MyActorPlayer.Status.IsAlive)
		{
			return;
		}

		Vector3 touchEndPos = Input.mousePosition;
		Vector3 diff = touchEndPos - touchStartPos;

		float diffLen = diff.magnitude;

		// The release counts as a tap only if the pointer moved less than a tenth of an inch and
		// was held under 0.2 s. At 320 dpi, for example, that means under 32 pixels. Anything else
		// does nothing here.
		if ((diffLen < Screen.dpi * 0.1f) && (touchTimer < 0.2f))
		{
			// Tap
			if (MyActorPlayer.Status.IsAlive && !isAutoMode)
			{
                // Tapping the active member uses its psychic when it is ready and a target is
                // alive. Tapping another member requests a change, unless an ailment, the tutorial
                // or the team forbids it.
                if (IngameSingletonBase<ActorManager>.Instance.GetActivePlayerIndex(0) == IconIndex)
                {
                    if (MyActorPlayer.Psychic.CanUse && MyActorPlayer.Psychic.CheckAliveTarget())
                    {
                        IngameSingletonBase<inGameController>.Instance.UsePsychicReq(0, IconIndex);
						IngameSingletonBase<IngameUIManager>.Instance.InstructionAnimationEnd();
					}
                }
                else
                {
					if( !MyActorPlayer.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForbidMemberChange)
						&& !IngameTutorialManager.IsForbid(MyActorPlayer.MyTeam.TeamIndex, IngameDefs.TutorialActionFlag.ForbidChange)
						&& MyActorPlayer.MyTeam.IsChangeEnable)

					{
                    	IngameSingletonBase<inGameController>.Instance.ChangePlayerReq(0, IconIndex);
					}
                }
			}

		}
	}

	public void ClearInput()
	{
		isTouch = false;
		if (ParentController.TouchingIndex == IconIndex)
		{
			ParentController.TouchingIndex = -1;
		}
		if (IngameSingletonBase<IngameUIManager>.Instance.IsDispPsychicInst)
		{
			IngameSingletonBase<IngameUIManager>.Instance.DispPsychicInst(IconIndex, false);
			PauseManager.SetGamePause(PauseManager.GamePauseReason.PsychicInput, false);
		}
	}

	private IEnumerator Start()
	{
		MyActorPlayer = null;
		// Polls once per frame until the player exists, because Update skips all its work while
		// MyActorPlayer is null.
		while (true)
		{
			SetActorPlayer(IngameSingletonBase<ActorManager>.Instance.GetPlayer(0, IconIndex));
			if (MyActorPlayer == null)
			{
				yield return null;
			}
			else
			{
				break;
			}
		}
		StatusIcones.SetActorPlayer(MyActorPlayer);
		SkillGauge = Instantiate(SkillGaugePrefab) as GameObject;
		SkillGauge.transform.SetParent(transform);
		// Places the skill gauge directly after the HP gauge among its siblings, so it is drawn
		// above it.
		SkillGauge.transform.SetSiblingIndex(HpGauge.transform.GetSiblingIndex() + 1);
		SkillGauge.transform.localPosition = Vector3.zero;
		SkillGauge.transform.localScale = Vector3.one;
		SkillMeterTransform = SkillGauge.transform.FindChild("SpecialGurge_Mask/SpecialGurge") as RectTransform;

		SkillGauge.SetActive(false);
		yield break;
	}

	private void Update()
	{
		if (MyActorPlayer == null)
		{
			return;
		}

		UpdateInput();
		
		if (SkillAttentionIcon != null)
		{
			// The attention animations start or stop only when usability changes, not every frame.
			if (MyActorPlayer.Psychic.CanUse != SkillAttentionIcon.gameObject.activeInHierarchy)
			{
				SkillAttentionIcon.gameObject.SetActive(MyActorPlayer.Psychic.CanUse);
				if (ImageAnimationes != null)
				{
					for (int cnt = 0; cnt < ImageAnimationes.Length; ++cnt)
					{
						if (MyActorPlayer.Psychic.CanUse)
						{
							ImageAnimationes[cnt].Play();
						}
						else
						{
							ImageAnimationes[cnt].Stop();
						}
					}
				}
			}

			// The meter shows only while the psychic is charging; once the psychic is usable, the
			// attention icon shows instead.
			if (MyActorPlayer.Status.IsAlive && MyActorPlayer.Psychic.PsychicParam != null && !IngameTutorialManager.IsForbid(MyActorPlayer.MyTeam.TeamIndex, IngameDefs.TutorialActionFlag.ForbidPsychic) && !MyActorPlayer.Psychic.CanUse)
			{
				Vector2 anchoredPos = SkillMeterTransform.anchoredPosition;
				// The meter slides from -160 when empty to 0 when full; a power rate of 0.25 gives
				// -120.
				anchoredPos.y = -160.0f + 160.0f * MyActorPlayer.Status.CurrentPsychicPowerRate;
				SkillGauge.SetActive(true);
				SkillMeterTransform.anchoredPosition = anchoredPos;
			}
			else
			{
				SkillGauge.SetActive(false);
			}
		}

		if (HpGauge != null)
		{
			HpGauge.SetHp(MyActorPlayer.Status.CurrentHP, MyActorPlayer.Status.MaxHP);
		}

		// When alive status changes, grays every icon image and hides the skill gauge, then stores
		// the new status so this runs once per change.
		if (IsAlive != MyActorPlayer.Status.IsAlive)
		{
			for (int cnt = 0; cnt < PlayerIconImages.Length; ++cnt)
			{
				PlayerIconImages[cnt].color = Color.gray;
			}
			SkillGauge.SetActive(false);
			IsAlive = MyActorPlayer.Status.IsAlive;
		}
	}

	public void SetTutorialMain(bool sw) {
		TutorialMain.gameObject.SetActive(sw);
	}	

	public void SetTutorialHP(bool sw) {
		TutorialHP.gameObject.SetActive(sw);
	}

	public void SetTutorialAtr(bool sw) {
		TutorialAtr.gameObject.SetActive(sw);
	}

	public void SetTutorialTap(bool sw) {
		TutorialTap.gameObject.SetActive(sw);
	}

	public void SetTutorialTapMini(bool sw) {
		TutorialTapMini.gameObject.SetActive(sw);
	}
}
