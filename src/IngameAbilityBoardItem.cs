/*
 * Renders one board entry as typed-out text. SetUp chooses the team's header, colour and icon and
 * sets a life time; Start waits until that life time is positive before marking the item
 * initialized; Update then appends one character every ViewSpeed seconds. Only after typing ends
 * does the life time count down, and Add appends more same-team text and restarts both typing and
 * life.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class IngameAbilityBoardItem : MonoBehaviour
{
	public bool IsInitialized { get; private set; }

	[SerializeField]
	private Text AbilityText = null;
	[SerializeField]
	private RectTransform AbilityTextRectTransform = null;
	[SerializeField]
	private Image IconImage = null;
	[SerializeField]
	private Sprite EnemyIconSprite = null;

	public int TeamIndex { get; private set; }

	public string ViewText { get; private set; }

	public Vector2 TextAreaSize
	{
		get 
		{
			return AbilityTextRectTransform.sizeDelta;
		}
	}

	private int StringCounter = 0;
	private float Timer = 0.0f;
	private float ViewSpeed = 0.02f;
	private float LifeTime = -1f;
	/// <summary>
	/// Reports alive before initialization, so the board keeps an item that has not started;
	/// afterwards it turns false once LifeTime has counted down to zero.
	/// </summary>
	public bool IsAlive
	{
		get 
		{
			if (IsInitialized == false)
			{
				return true;
			}
			return LifeTime > 0.0f;
		}
	}

	public bool IsAnimating { get; private set; }

	public void SetUp(IngameAbilityBoardData _data, float _lifeTime)
	{
		// Any positive team index counts as enemy; zero or negative uses the player header and
		// default colour and icon.
		if (_data.TeamIndex > 0)
		{
			IconImage.sprite = EnemyIconSprite;
			AbilityText.color = Color.red;
			ViewText = "ENEMY ABILITY\n";
		}
		else
		{
			ViewText = "PLAYER ABILITY\n";
		}

		ViewText += "■" + _data.AbilityEffect;

		TeamIndex = _data.TeamIndex;

		LifeTime = _lifeTime;
	}

	public void Add(IngameAbilityBoardData _data, float _lifeTime)
	{
		if (IsInitialized)
		{
			if (TeamIndex == _data.TeamIndex)
			{
				ViewText += ("\n■" + _data.AbilityEffect);

				LifeTime = _lifeTime;

				IsAnimating = true;
			}
			else
			{
				Debug.LogError("チームインデックスが違う情報を追加しようとしました。");
			}
		}
		else
		{
			SetUp(_data, _lifeTime);
		}
	}

	private IEnumerator Start()
	{
		// LifeTime starts at -1, so this waits for SetUp to supply a positive value.
		while (LifeTime < 0.0f)
		{
			yield return null;
		}

		Timer = ViewSpeed;
		IsAnimating = true;

		IsInitialized = true;

		yield break;
	}

	private void Update()
	{
		if (IsInitialized == false)
		{
			return;
		}

		if (IngameSingletonBase<PauseManager>.Instance != null)
		{
			if (PauseManager.IsPause || PauseManager.IsGamePause)
			{
				return;
			}
		}

		if (IsAnimating)
		{
			Timer -= Time.deltaTime;
			if (Timer < 0.0f)
			{
				// StringCounter resumes where it stopped, so text appended by Add is typed after
				// what is already shown.
				AbilityText.text += ViewText[StringCounter];
				Timer = ViewSpeed;
				StringCounter++;

				if (StringCounter >= ViewText.Length)
				{
					IsAnimating = false;
				}
			}
		}
		else if (LifeTime > 0.0f)
		{
			LifeTime -= Time.deltaTime;
		}
	}
}
