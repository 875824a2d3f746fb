/*
 * Renders one doll slot on a parts level-up result screen and plays its per-part sound cues.
 * SetDisplayData fills name, total power, attribute and icon, and greys out dolls that cannot
 * enter. For dolls that can enter, it also shows the counts of parts that levelled up or hit the
 * maximum; SetEmptyData clears a slot. StartAnimationPartsLevelUp schedules one sound per entry in
 * _animationObjects, and StopAnimationPartsLevelUp halts iTween motion and all sound effects.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PartsLevelupItem : MonoBehaviour
{
	// 人形の属性画像
	[SerializeField] Sprite[] TypeSprite;

	// 人形表示用のアイコン
	[SerializeField] GameObject CharaIcon;

	// 人形の属性
	[SerializeField] Image CharaAttrivute;

	// 人形の総合力
	[SerializeField] ImageDigits _TotalPowDigits;
    
	// 人形の名前
	[SerializeField] Text CharacterName;

	// パーツ強化出力（遷移分）
	[SerializeField] GameObject _PartsLvUpParent;
	[SerializeField] ImageDigits _PartsLvUpDigits;

    // パーツ強化出力（最大分）
	[SerializeField] GameObject _PartsLvMaxParent;
	[SerializeField] ImageDigits _PartsLvMaxDigits;
    
	// ライトオブジェクト
	[SerializeField] GameObject LightObject;
    // ラベルオブジェクト
	[SerializeField] GameObject LabelObject;

    // データが空の場合に表示するオブジェクト
	[SerializeField] GameObject EmptyObject;

    // アニメーション対象のオブジェクト
	List<GameObject> _animationObjects = new List<GameObject>();

    // アニメーション時間
	float _animationTime = 0.2f;

    // 人形の総合力のプロパティ
    public ImageDigits TotalPowDigits { get { return _TotalPowDigits; } }

    // レベルアップパーツのUIのプロパティ
    public GameObject PartsLvUpParent { get { return _PartsLvUpParent;} }
    public ImageDigits PartsLvUpDigits { get { return _PartsLvUpDigits;} }
    public GameObject PartsLvMaxParent { get { return _PartsLvMaxParent;} }
    public ImageDigits PartsLvMaxDigits { get { return _PartsLvMaxDigits;} }
    public float AnimationTime { get { return _animationTime; } }

	/// <summary>
	/// 表示データ設定
	/// </summary>
	public void SetDisplayData(UserDataModel.DollParam dollParam, UserDataModel.TeamParam teamData, Sprite dollIcon, bool isEntry, UserDataModel.PartsLevelupInfo partsLevelUpInfo = null)
    {
        // 人形がいない
        EmptyObject.SetActive(false);
        LabelObject.SetActive(true);
        CharacterName.gameObject.SetActive(true);

        // 人形名
		CharacterName.text = dollParam.name;
		// 文字数それぞれフォントサイズ
		if(CharacterName.text.Length > 10)
		{
            CharacterName.fontSize = 18;
		}
		else
		{
            CharacterName.fontSize = 22;
        }

		TotalPowDigits.gameObject.SetActive(true);
		// 人形の総合力
		int sumPow = dollParam.total;

		// 相乗効果の判定
		if(teamData != null && teamData.combination_flag)
		{
            float melee = dollParam.melee * (teamData.mag_melee / 100f);
			float shot = dollParam.shot * (teamData.mag_shot / 100f);
			float speed = dollParam.speed * (teamData.mag_speed / 100f);
			float defence = dollParam.defence * (teamData.mag_defence / 100f);
			sumPow = dollParam.hp + dollParam.ability + (int)melee + (int)shot + (int)speed + (int)defence;
		}

		TotalPowDigits.SetValueDirect(sumPow);

        // 人形の属性(Typeは1オリジンなので-1する)
        CharaAttrivute.gameObject.SetActive(true);
        CharaAttrivute.sprite = TypeSprite[dollParam.type - 1];

		ScrollNodeDoll dollIc = CharaIcon.GetComponent<ScrollNodeDoll>();

		CharaIcon.SetActive(true);
		dollIc.SetDollData(null, dollParam, dollIcon, false, false, Defs.NodeListSortType.Total);


		// Dolls that cannot enter are greyed with a label and the method returns here, so level-up
		// counts, the light, the expansion icon and the refresh toggle are all skipped.
		if(!isEntry)
		{
			dollIc.ChangeSelectColor(Color.gray, "出走不可");
			return;
		}

        bool isDisplay = false;
		// パーツ強化前と後のLvが違ったら強化されたパーツだけを表示
		if(partsLevelUpInfo != null)
		{
            // 変わったものがある
            if(partsLevelUpInfo.levelup_parts_count > 0)
            {
                PartsLvUpParent.SetActive(true);
			    PartsLvUpDigits.SetValueDirect(partsLevelUpInfo.levelup_parts_count);
                
                // ２桁の場合は右寄り
                if(partsLevelUpInfo.levelup_parts_count > 9)
                {
                    // Two-digit counts shift the digits to x 19; a count of 12 is offset, while 9
                    // stays at x 0.
                    PartsLvUpDigits.transform.localPosition = new Vector3(19.0f, 0.0f, 0.0f);
                }
                else
                {
                    PartsLvUpDigits.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                }

                isDisplay = true;
            }
            // 変わったものがある
            if(partsLevelUpInfo.levelstop_parts_count > 0)
            {
                PartsLvMaxParent.SetActive(true);
			    PartsLvMaxDigits.SetValueDirect(partsLevelUpInfo.levelstop_parts_count);

                // ２桁の場合は右寄り
                if(partsLevelUpInfo.levelstop_parts_count > 9)
                {
                    PartsLvMaxDigits.transform.localPosition = new Vector3(19.0f, 0.0f, 0.0f);
                }
                else
                {
                    PartsLvMaxDigits.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                }

                isDisplay = true;
            }

            // The light appears when either count is above zero; a null info leaves the light and
            // both count groups untouched.
            if(isDisplay)
            {
                LightObject.SetActive(true);
            }
		}

		// EXPANSIONアイコンの表示
		if(dollIc.DollKaiIcon != null)
        {
            // The expansion icon is set only when the icon has one and the master doll exists;
            // otherwise its current state is kept.
            MasterDataModel.MstDoll mstData = ModelManager.MasterDataModel.GetDoll(dollParam.doll_id);
            if(mstData != null)
            {
                // 改修可能であれば
                if(mstData.expansion_flag == 1)
                {
                    dollIc.DollKaiIcon.gameObject.SetActive(true);
                }
                else
                {
                    dollIc.DollKaiIcon.gameObject.SetActive(false);
                }
            }
        }

        // タイト表示の更新
		// 非表示にしてから表示
		this.gameObject.SetActive(false);
		// The off-then-on toggle re-runs OnDisable and OnEnable for this object and its active
		// children.
		this.gameObject.SetActive(true);
	}

    /// <summary>
    /// 空のデータを設定
    /// </summary>
	public void SetEmptyData()
    {
        // Only the name and the icon are cleared; EmptyObject, labels and digits keep their state.
        CharacterName.text = string.Empty;
		ScrollNodeDoll doll = CharaIcon.GetComponent<ScrollNodeDoll>();
        doll.SetEmpty();
    }

    /// <summary>
    /// アニメーション開始処理
    /// </summary>
	public void StartAnimationPartsLevelUp(float delayTime)
    {
        // パーツ数が0ならする必要がない
		if(_animationObjects.Count == 0)
		{
            // With nothing to animate the step time is set to 0, so AnimationTime reports 0 from
            // then on for this item.
            _animationTime = 0.0f;
            return;
		}

		foreach(GameObject gObj in _animationObjects)
        {
            // Invoke calls _soundPaly by name, with delays growing by _animationTime; a start of
            // 1.0 with three objects plays at 1.0, 1.2 and 1.4 seconds.
            Invoke("_soundPaly", delayTime);
			delayTime += _animationTime;
        }
    }

	void _soundPaly()
	{
        SoundManager.PlaySE(SeNo.se012, 0f, 1f, false, false, 1);
	}

	/// <summary>
	/// アニメーション停止処理
	/// </summary>
	public void StopAnimationPartsLevelUp()
    {
        // Stops the iTween tweens running on this object before flushing sound effects.
        iTween.Stop(this.gameObject);
        // 貯まっていたものを流す(ボタンを押したタイミングで鳴ったら困る)
        SoundManager.SEStopAll();
    }
}
