/*
 * Acts as the single in-game hub that the battle code calls to drive the HUD and on-screen
 * effects. It toggles HUD roots, shows the psychic-power overlay and cut-in, and runs the pause
 * and retire dialog. It cycles and stores the auto-play mode, turns world positions into damage
 * and status popups, and tweens the fade panel and sliding HUD edges through iTween callbacks that
 * are looked up by method name. Start caches the overlay's child components and gives the overlay
 * and cut-in images their own materials. Initialize creates the versus, win-or-lose and countdown
 * objects, and it must run before FadeInVersus, WinDirection, LoseDirection or CountDown use them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

//! ゲーム中のUI全般の管理
public class IngameUIManager : IngameSingletonBase<IngameUIManager>
{
    /// <summary>
    /// Read-only access to objects wired in the inspector, for other systems that need them.
    /// </summary>
    public IngameTutorialUI TutorialUI {
        get { return _tutorialUI; }
    }
    public Canvas HUDCanvas {
        get { return _HUDCanvas; }
    }
    public Canvas PopupRootCanvas {
        get { return _PopupRootCanvas; }
    }


    //! HUD以下のUI全体のルート用オブジェクト
    [SerializeField]
    private GameObject UIRoot = null;

    //! 演出系のUIのルート用オブジェクト
    [SerializeField]
    private GameObject DirectionRoot = null;

    //! 念力のやつ
    [SerializeField]
    private GameObject psychicInst = null;

    //! 念力カットイン用
    [SerializeField]
    private GameObject Cutin = null;

    //! ダメージポップアップ
    [SerializeField]
    public GameObject DamagePopup = null;

    //! テキストポップアップ（補助効果
    [SerializeField]
    private GameObject TextPopup = null;

    //! 制限時間後半警告
    [SerializeField]
    private GameObject TimeLimitWarningObj = null;

    //! TouchGuard
    [SerializeField]
    private GameObject TouchGuardObj = null;

    /// <summary>
    /// The four RectTransforms below are the HUD edges that FadeInAllUI and FadeOutAllUI slide on
    /// and off screen.
    /// </summary>
    [SerializeField]
    private RectTransform MyTeamRectTransform = null;
    [SerializeField]
    private RectTransform TopRightAnchorRectTransform = null;
    [SerializeField]
    private RectTransform LeftAnchorRectTransform = null;

    [SerializeField]
    private GameObject AutoModeMark = null;

    [SerializeField]
    private RectTransform TimerRectTransform = null;

    //! テキストポップアップルート
    [SerializeField]
    private RectTransform TextPopupRoot = null;

    //! ダメージポップアップルート
    [SerializeField]
    private RectTransform DamagePopupRoot = null;

    //! 各能力発動のアイコンとゲージ(配列の順番で位置が固定されるので注意)
    [SerializeField]
    private IngameCoolTimeGauge[] CoolTimeGauge = null;

    [SerializeField]
    private IngameFlickCoolTimeGauge FlickTimeGauge = null;

    //! フェードに使うパネル
    [SerializeField]
    private Image FadePlane = null;

    //! プレイヤーチームのアイコン管理
    [SerializeField]
    private IngamePlayerTeamIconController PlayerTeam = null;

    //! 敵チームのアイコン管理
    [SerializeField]
    private IngameEnemyTeamStatus EnemyTeamStatus = null;
    
    //! 予告演出の管理
    [SerializeField]
    private IngameVersusDirectionController VersusDirection = null;

    //! 終了演出の管理
    [SerializeField]
    private IngameWinOrLoseDirectionController WinOrLoseDirection = null;

    //! Ready Goの演出
    [SerializeField]
    private IngameCountDownDirection CountDownDirection = null;

    //! 制限時間の表示管理
    [SerializeField]
    private IngameTimeText TimeText = null;

    //! コンボをカウント
    [SerializeField]
    private IngameComboCounter ComboCounter = null;

    [SerializeField]
    private IngameTutorialUI _tutorialUI = null;

    [SerializeField]
    private GeneralDialog PauseDialog = null;

    /// <summary>
    /// GUI表示用のCanvas
    /// </summary>
    [SerializeField]
    private Canvas _HUDCanvas;

    //! 演出用のルートCanvas
    [SerializeField]
    private Canvas _PopupRootCanvas;

    //! 念力用インスト画像
    private Image psychicInstImage;
    //! 念力用インストタイトルテキスト
    private Text psychicInstTitleText;
    //! 念力用インスト説明テキスト
    private Text psychicInstDescText;

    //! 念力用インストキャンバスグループ
    private CanvasGroup psychicInstCanvasGroupe;

    //! フェードパネルのカラー
    private Color fadeColor;

    //! 負けフラグ
    private bool LoseFlag = false;


    /*! @name 参照用プロパティ
         */
    //@{
    public bool IsDispPsychicInst { get; private set; }
    /// <summary>
    /// Holds the player index whose overlay is showing, or -1 once DispPsychicInst has been called
    /// with false.
    /// </summary>
    public int DispPsychicInstIndx { get; private set; }
    public Transform DirectionRootTransform { get { return DirectionRoot.transform; } }
    //@}

    /// <summary>
    /// HUD UI自体のオンオフ管理
    /// </summary>
    public void SetActiveUIRoot(bool sw)
    {
        UIRoot.SetActive(sw);
    }

    /// <summary>
    /// 念力とかUI以外の演出周りのオンオフ管理
    /// </summary>
    public void SetActiveDirectionRoot(bool sw)
    {
        DirectionRoot.SetActive(sw);
    }

    //! 制限時間の残り一分以内の警告のオンオフ
    public void SetActiveTimeLimitWarning(bool sw)
    {
        TimeLimitWarningObj.SetActive(sw);
    }

    //! タッチガードのオンオフ
    public void SetActiveTouchGuard(bool sw)
    {
        TouchGuardObj.SetActive(sw);
    }

    /// <summary>
    /// 念力の演出終了時に呼ばれる
    /// </summary>
    public void InstructionAnimationEnd()
    {
        // DispPsychicInst(false) only plays the reverse clip. The overlay stays active and keeps
        // blocking pause and auto until this resets its alpha, hides it and clears the flag.
        psychicInstCanvasGroupe.alpha = 0.0f;
        psychicInst.SetActive(false);
        IsDispPsychicInst = false;
    }

    /// <summary>
    /// 念力演出画面表示
    /// </summary>
    /// <param name='indx'>Indx.</param>
    /// <param name='sw'>If set to <c>true</c> sw.</param>
    public void DispPsychicInst(int indx, bool sw)
    {
        // The method acts only when the requested state differs from the current one. For example,
        // if player 1's overlay is showing, calling (2, true) does nothing, and the overlay must
        // be closed before another player's can open.
        if (IsDispPsychicInst != sw)
        {   // 値が変わってたら
            if (sw)
            {   // 念力演出発動だ！
                // The overlay always reads from team 0, so indx is an index into the player's own
                // team.
                ActorPlayer pl = IngameSingletonBase<ActorManager>.Instance.GetPlayer(0, indx);
                PlayerDataHolder ph = IngameResourceManager.GetCharacter(pl.MyCharacterID, pl.MyTextureID);
                //任意画像
                psychicInstImage.material.mainTexture = ph.CutInTexture;
                psychicInstImage.material.SetTexture("_SubTex", ph.CutInAlphaTexture);

                //モーションセット
                SO_PsychicParam pp = pl.Psychic.PsychicParam;
                // When the player has no psychic parameter, a fixed title is shown and the
                // description is left empty.
                if (pp == null)
                {
                    psychicInstTitleText.text = "超能力がありません";
                    psychicInstDescText.text = string.Empty;
                }
                else
                {
                    psychicInstTitleText.text = pp.PsychicName;
                    psychicInstDescText.text = pp.PsychicInstruction;
                }

                psychicInst.SetActive(true);
                psychicInstCanvasGroupe.alpha = 1.0f;
                psychicInst.GetComponent<Animator>().Play("psides_animation");
                DispPsychicInstIndx = indx;
            }
            else
            {   
                psychicInst.GetComponent<Animator>().Play("psides_animation_reverse");
                DispPsychicInstIndx = -1;
            }
            IsDispPsychicInst = sw;
        }
    }

    //! 念力カットインを表示する
    public IEnumerator PsychicCutin(ActorPlayer useActor, string psychicName)
    {
        // Any open instruction overlay is hidden at once, so the cut-in never plays on top of it.
        InstructionAnimationEnd();

        //念力Textセット
        GameObject temp = Cutin;
        temp.transform.FindChild("SkillName").GetComponent<Text>().text = psychicName;
        PlayerDataHolder ph = IngameResourceManager.GetCharacter(useActor.MyCharacterID, useActor.MyTextureID);

        Image iamge = temp.transform.FindChild("Chara").GetComponent<Image>();
        iamge.material.mainTexture = ph.CutInTexture;
        iamge.material.SetTexture("_SubTex", ph.CutInAlphaTexture);

        temp.SetActive(true);
        Animator animator = temp.GetComponent<Animator>();
        // Team index 0 plays the player-side clip and any other index plays the enemy-side one.
        // Passing layer 0 and normalized time 0 restarts the clip from its first frame, even if it
        // is already playing.
        if (useActor.MyTeam.TeamIndex == 0)
        {
            animator.Play("Cutin_animation", 0, 0.0f);
        }
        else
        {
            animator.Play("Cutin_animation_enemy", 0, 0.0f);
        }
        SoundManager.PlaySE(SeNo.se244, 0.0f, 1.0f, false, false, 1);

        // The cut-in is hidden after a fixed 1.45 seconds, whatever the clip's length. A caller
        // that yields on this coroutine resumes only after the cut-in is gone.
        yield return new WaitForSeconds(1.45f);
        temp.SetActive(false);
    }


    /*! 各能力のアイコンとゲージを作成
         * @param team 作るチームを0か1で
         * @param num 作る数
         * @param charaTable キャラステータス
         */
    public void CreateCharaIcon(int team, int num, SO_IngameSetting.PlayerSetting[] charaTable)
    {
        // Only team values 0 and 1 are handled, and any other value does nothing.
        if (team == 0) {
            PlayerTeam.CreateIcon(num, charaTable);
        } else if (team == 1) {
            EnemyTeamStatus.SetUp(num, charaTable);
        }
    }

    //! EnemyTeamStatusを返す
    public IngameEnemyTeamStatus GetEnemyTeamStatus()
    {
        return EnemyTeamStatus;
    }

    //! TeamIconのコントローラを返す
    public IngamePlayerTeamIconController GetPlayerTeamIconController()
    {
        return PlayerTeam;
    }

    /*! 操作キャラ切り替え時に専用のUIを表示
         * @param _team 味方か敵か
         * @param _index それぞれの配列の添字
         */
    public void SelectActivePlayer(int _team, int _index)
    {
        //チームで分ける
        if (_team == 0)
        {
            PlayerTeam.SelectActivePlayer(_index);
            // Switching the player team's active character also rebuilds the cool-time gauges for
            // that character. The enemy side has no gauges to refresh.
            SetCoolTimeGauge(IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(_team));
        }
        else if (_team == 1)
        {
            EnemyTeamStatus.SelectActivePlayer(_index);
        }
    }
    //! ゲームの進行時間をセットする
    public void SetTime(float time)
    {
        // The time is split into minutes, seconds and hundredths. For example, 125.678 gives 2
        // minutes, 5 seconds and (int)12567.8 % 100 = 67.
        int min = ((int)time) / 60;
        int sec = ((int)time) % 60;
        int msec = ((int)(time * 100)) % 100;
        TimeText.UpdateView(min, sec, msec);
    }
    public void TimerOff()
    {
        TimeText.gameObject.SetActive(false);
    }
    public void SetTimerTutorial(bool sw)
    {
        TimeText.SetTutorial(sw);
    }
    /// <summary>
    /// ポーズボタンを押したら呼ばれる
    /// </summary>
    public void OnClickedPause()
    {
        if(IsDispPsychicInst || IngameSingletonBase<inGameController>.Instance.IsDecideWinner)
        {   // 念力が閉じるまで／ゲーム終了が決まるまではポーズボタンはつかわせない
            return;
        }

        // The menu pause is toggled by reading its current state and writing the opposite. The
        // sound effect and the BGM pause then follow.
        bool isPause = !PauseManager.GetPause(PauseManager.PauseReason.Menu);
        PauseManager.SetPause(PauseManager.PauseReason.Menu, isPause);
        SoundManager.PlaySE(SeNo.se001, 0.0f, 1.0f, false, false, 1);
        SoundManager.PauseBGM(true);

        // The retire button reuses the same dialog for a confirmation. Its first button returns to
        // battle, and its second asks the game controller to exit with a Lose result.
        UnityEngine.Events.UnityAction retireMode = new UnityEngine.Events.UnityAction(() =>
        {
            PauseDialog.Set("リタイア確認", "本当にバトルをリタイアしますか?", TextAnchor.MiddleCenter
                             , "バトルに戻る", "リタイアする"
                             ,
                             () =>
                             {
                                 PauseDialog.Close();
                                 PauseManager.SetPause(PauseManager.PauseReason.Menu, false);
                                 SoundManager.PauseBGM(false);
                             },
                             () =>
                             {

                                 // LoseFlag makes the lose exit run at most once, even if the
                                 // retire button is pressed again before the dialog closes.
                                 if (LoseFlag == false)
                                 {

                                     IngameSingletonBase<inGameController>.Instance.Exit(IngameDirectionController.DirectionKind.Lose);
                                     PauseDialog.Close();
                                     // 負け処理呼び出し
                                     LoseFlag = true;

                                 }
                             });

            PauseDialog.Open(false);
        });
        // The back-to-battle button closes the dialog, lifts the menu pause and resumes the BGM.
        UnityEngine.Events.UnityAction backBattle = new UnityEngine.Events.UnityAction(() =>
        {
            PauseDialog.Close();
            PauseManager.SetPause(PauseManager.PauseReason.Menu, false);
            SoundManager.PauseBGM(false);
        });

        //ポーズ演出開始
        PauseDialog.Set("ポーズ", "バトルをリタイアしますか？", TextAnchor.MiddleCenter
                                 , "バトルに戻る", "リタイアする", backBattle, retireMode);
        // The button layout is reset after Set: only the yes and no buttons stay visible, and the
        // close button is hidden.
        PauseDialog.HideAllButton();
        PauseDialog.ShowYesNoButton();
        PauseDialog.HideCloseButton();

        PauseDialog.Open(false);
    }
    /// <summary>
    /// オートフラグを変える
    /// </summary>
    public void OnClickedAuto()
    {
        if (IsDispPsychicInst || IngameSingletonBase<inGameController>.Instance.IsDecideWinner)
        {   // 念力が閉じるまで／ゲーム終了が決まるまではオートボタンはつかわせない
            return;
        }
        IngameTeam team = IngameSingletonBase<ActorManager>.Instance.GetTeam(0);
        // Each press cycles the mode 0 → 1 → 2 → 0. SetAutoPlay treats 0 as manual and any other
        // value as auto.
        int autoPlayMode = (team.AutoPlayMode + 1) % 3;
        SetAutoPlay(autoPlayMode);

        SoundManager.PlaySE(SeNo.se127, 0.0f, 1.0f, false, false, 1);
    }

    public void SetupAutoPlay()
    {
        // PlayerPrefs.GetInt returns 0 when the key is missing, so with nothing stored yet the
        // match starts in manual mode.
        int autoMode = PlayerPrefs.GetInt("IngameAutoPlay");
        SetAutoPlay(autoMode);
    }

    public void SetAutoPlay(int autoplayMode)
    {
        // Any non-zero mode counts as auto for the team icons and the auto mark, while the team
        // and camera receive the exact mode number.
        bool isAutoPlay = autoplayMode == 0 ? false : true;
        IngameTeam team = IngameSingletonBase<ActorManager>.Instance.GetTeam(0);
        team.SetAutoPlay(autoplayMode);
        PlayerTeam.SetAutoMode(isAutoPlay);
        AutoModeMark.SetActive(isAutoPlay);

        // 前回オートマでゲームを終了したかどうかを保持
        PlayerPrefs.SetInt("IngameAutoPlay", autoplayMode);
        IngameSingletonBase<IngameCameraManager>.Instance.PlayerCamera.OnChangeAutoPlay(autoplayMode);
        
    }
    /// <summary>
    /// ダメージ表示
    /// </summary>
    /// <param name="pos">ワールド座標</param>
    /// <param name="damage">ダメージ</param>
    /// <param name="isEnemy">相手のダメージならtrue</param>
    /// <param name="isWeak">弱点かどうか</param>
    /// <param name="isResist">耐性があるかどうか</param>
    /// <param name="isCritical">完璧に命中しの時に使う</param>
    public void DispDamage(Vector3 pos, int damage, bool isEnemy, bool isWeak, bool isResist, bool isCritical, bool isShield)
    {
        // The world position is projected to screen pixels. A negative z means the point is behind
        // the camera, and then no popup is made.
        pos = IngameSingletonBase<IngameCameraManager>.Instance.CurrentCamera.ThisCamera.WorldToScreenPoint(pos);
        if (pos.z < 0.0f)
        {   //画面外
            return;
        }
        // プレイヤーUIの上になるので、超えないように位置を変更しておく
        if(pos.y >= Screen.height * 0.8f)
        {
            pos.y = Screen.height * 0.8f;
        }
        // A new popup instance is created for every hit and parented under the damage popup root.
        GameObject obj = GameObject.Instantiate(DamagePopup) as GameObject;
        obj.transform.SetParent(DamagePopupRoot);
        SetPopupPos(obj.transform, pos);

        obj.GetComponent<IngameDamagePopup>().SetInfo(isEnemy,damage, isWeak, isResist, isCritical, isShield);
    }

    private void SetPopupPos(Transform trans, Vector3 screenPos)
    {
        RectTransform rect = this.transform as RectTransform;
        // Screen pixels are mapped into this object's RectTransform space with the origin at its
        // centre. On a 1920×1080 screen with sizeDelta 1280×720, the point (960, 270) becomes (0,
        // -180). The scale is reset to one after parenting.
        screenPos.x = (screenPos.x / Screen.width - 0.5f) * rect.sizeDelta.x;
        screenPos.y = (screenPos.y / Screen.height - 0.5f) * rect.sizeDelta.y;
        trans.localPosition = new Vector3(screenPos.x, screenPos.y, 0.0f);
        trans.localScale = Vector3.one;
    }

    /*! テキストポップアップ表示
         * @param pos 表示するワールド座標
         * @param type 状態異常の種類
         */
    public void DispPopupText(Vector3 pos, IngameDefs.StatusAilments type)
    {
        // アニメ終了に呼ばれていなかったため、ここで例外をはじく。
        // 後々この状態異常はあるのかないのかを、例外ではなく情報から判断できるようにするべき。
        if (IngameTextPopup.IsExistText(type) == false)
        {
            return;
        }

        pos = IngameSingletonBase<IngameCameraManager>.Instance.CurrentCamera.ThisCamera.WorldToScreenPoint(pos);
        if (pos.z < 0.0f)
        {   //画面外
            return;
        }
        // プレイヤーUIの上になるので、超えないように位置を変更しておく
        if (pos.y >= Screen.height * 0.8f)
        {
            pos.y = Screen.height * 0.8f;
        }
        GameObject obj = GameObject.Instantiate(TextPopup) as GameObject;
        obj.transform.SetParent(TextPopupRoot);
        SetPopupPos(obj.transform, pos);

        //出現位置算出
        obj.GetComponent<IngameTextPopup>().SetInfo(type);
    }

    /// <summary>
    /// Same steps as the status-ailment overload, applied to defense kinds.
    /// </summary>
    public void DispPopupText(Vector3 pos, IngameDefs.DefenseKind type)
    {
        // アニメ終了に呼ばれていなかったため、ここで例外をはじく。
        // 後々この状態異常はあるのかないのかを、例外ではなく情報から判断できるようにするべき。
        if (IngameTextPopup.IsExistText(type) == false)
        {
            return;
        }

        pos = IngameSingletonBase<IngameCameraManager>.Instance.CurrentCamera.ThisCamera.WorldToScreenPoint(pos);
        if (pos.z < 0.0f)
        {   //画面外
            return;
        }
        // プレイヤーUIの上になるので、超えないように位置を変更しておく
        if (pos.y >= Screen.height * 0.8f)
        {
            pos.y = Screen.height * 0.8f;
        }
        GameObject obj = GameObject.Instantiate(TextPopup) as GameObject;
        obj.transform.SetParent(TextPopupRoot);
        SetPopupPos(obj.transform, pos);

        //出現位置算出
        obj.GetComponent<IngameTextPopup>().SetInfo(type);
    }

    /// <summary>
    /// Ability text is not checked for existence, and it shows whatever string is passed in.
    /// </summary>
    public void DispPopupAbilityText( Vector3 pos, bool isEnemy, string ability)
    {
        pos = IngameSingletonBase<IngameCameraManager>.Instance.CurrentCamera.ThisCamera.WorldToScreenPoint(pos);
        if (pos.z < 0.0f)
        {   //画面外
            return;
        }
        // プレイヤーUIの上になるので、超えないように位置を変更しておく
        if (pos.y >= Screen.height * 0.8f)
        {
            pos.y = Screen.height * 0.8f;
        }
        GameObject obj = GameObject.Instantiate(TextPopup) as GameObject;
        obj.transform.SetParent(TextPopupRoot);
        SetPopupPos(obj.transform, pos);

        //出現位置算出
        obj.GetComponent<IngameTextPopup>().SetInfo(isEnemy, ability);
    }
    /// <summary>
    /// フェードパネルのカラー設定
    /// </summary>
    public void SetFadeColor(Color col)
    {
        // Only the RGB of this colour lasts, because UpdateFadeAlpha overwrites its alpha on every
        // step.
        fadeColor = col;
    }

    /// <summary>
    /// フェードイン
    /// </summary>
    /// <param name="time">再生時間</param>
    public void SetFadeIn(float time)
    {
        // A time of zero or less sets the alpha to 0 at once. That path does not call FadeInEnd,
        // so the panel object stays active at zero alpha.
        if (time <= 0.0f)
        {
            UpdateFadeAlpha(0.0f);
        }
        else
        {
            // iTween tweens from the panel's current alpha to 0, calling UpdateFadeAlpha by name
            // on each step and FadeInEnd by name when it finishes. Renaming either method breaks
            // the tween.
            iTweenUtil.ValueToFloat(
                this.gameObject,
                FadePlane.color.a,
                0.0f,
                time,
                iTween.EaseType.linear,
                "UpdateFadeAlpha",
                iTween.LoopType.none,
                "FadeInEnd",
                null);
        }
    }

    /// <summary>
    /// フェードアウト
    /// </summary>
    /// <param name="time">再生時間</param>
    public void SetFadeOut(float time = 0.0f)
    {
        if (time <= 0.0f)
        {
            UpdateFadeAlpha(1.0f);
        }
        else
        {
            iTweenUtil.ValueToFloat(
                this.gameObject,
                FadePlane.color.a,
                1.0f,
                time,
                iTween.EaseType.linear,
                "UpdateFadeAlpha",
                iTween.LoopType.none);
        }

        // The panel is switched on whether the fade-out is instant or tweened.
        FadePlane.gameObject.SetActive(true);
    }

    //! フェードアルファを更新
    private void UpdateFadeAlpha(float alpha)
    {
        // The whole stored colour is written back, so a colour set through SetFadeColor applies on
        // every alpha step.
        fadeColor.a = alpha;
        FadePlane.color = fadeColor;
    }

    //! フェードイン終了時のコールバック
    private void FadeInEnd()
    {
        FadePlane.gameObject.SetActive(false);
    }

    /// <summary>
    /// 全UI要素をフェードインさせる
    /// </summary>
    /// <param name="time">再生時間</param>
    public void FadeInAllUI(float time)
    {
        // Each HUD edge slides from its current offset back to its on-screen anchor: 0, except -36
        // for the timer. The callbacks are found by name, so these Update methods must keep their
        // names.
        iTweenUtil.ValueToFloat(this.gameObject, MyTeamRectTransform.anchoredPosition.x, 0.0f, time, iTween.EaseType.linear, "UpdateFadeMyTeamPosX", iTween.LoopType.none);
        iTweenUtil.ValueToFloat(this.gameObject, TopRightAnchorRectTransform.anchoredPosition.y, 0.0f, time, iTween.EaseType.linear, "UpdateFadeTopRightAnchorPosY", iTween.LoopType.none);
        iTweenUtil.ValueToFloat(this.gameObject, TimerRectTransform.anchoredPosition.y, -36.0f, time, iTween.EaseType.linear, "UpdateFadeTimerPosY", iTween.LoopType.none);
        iTweenUtil.ValueToFloat(this.gameObject, LeftAnchorRectTransform.anchoredPosition.x, 0.0f, time, iTween.EaseType.linear, "UpdateFadeLeftAnchorPosX", iTween.LoopType.none);
    }
    /// <summary>
    /// 全UI要素をフェードアウトさせる
    /// </summary>
    /// <param name="time">再生時間</param>
    public void FadeOutAllUI(float time = 0.3f)
    {
        // The fade-out targets push the edges off screen: the team panel 300 to the right, the
        // top-right anchor and the timer 300 up, and the left anchor 400 to the left.
        iTweenUtil.ValueToFloat(this.gameObject, MyTeamRectTransform.anchoredPosition.x, 300.0f, time, iTween.EaseType.linear, "UpdateFadeMyTeamPosX", iTween.LoopType.none);
        iTweenUtil.ValueToFloat(this.gameObject, TopRightAnchorRectTransform.anchoredPosition.y, 300.0f, time, iTween.EaseType.linear, "UpdateFadeTopRightAnchorPosY", iTween.LoopType.none);
        iTweenUtil.ValueToFloat(this.gameObject, TimerRectTransform.anchoredPosition.y, 300.0f, time, iTween.EaseType.linear, "UpdateFadeTimerPosY", iTween.LoopType.none);
        iTweenUtil.ValueToFloat(this.gameObject, LeftAnchorRectTransform.anchoredPosition.x, -400.0f, time, iTween.EaseType.linear, "UpdateFadeLeftAnchorPosX", iTween.LoopType.none);
    }

    /// <summary>
    /// タイマーUIだけをフェードアウトさせる
    /// </summary>
    /// <param name="time">再生時間</param>
    public void FadeOutTimer(float time)
    {
        iTweenUtil.ValueToFloat(this.gameObject, TimerRectTransform.anchoredPosition.y, 300.0f, time, iTween.EaseType.linear, "UpdateFadeTimerPosY", iTween.LoopType.none);
    }
    public void FadeInTimer(float time)
    {
        iTweenUtil.ValueToFloat(this.gameObject, TimerRectTransform.anchoredPosition.y, -36.0f, time, iTween.EaseType.linear, "UpdateFadeTimerPosY", iTween.LoopType.none);
    }

    //! MyTeamのアンカーポジションを更新する
    public void UpdateFadeMyTeamPosX(float posX)
    {
        // anchoredPosition returns a copy of the Vector2, so one axis is changed on a local copy
        // and the whole value is written back.
        Vector2 temp = MyTeamRectTransform.anchoredPosition;
        temp.x = posX;
        MyTeamRectTransform.anchoredPosition = temp;
    }

    //! TopRightAnchorのアンカーポジションを更新する
    public void UpdateFadeTopRightAnchorPosY(float posY)
    {
        Vector2 temp = TopRightAnchorRectTransform.anchoredPosition;
        temp.y = posY;
        TopRightAnchorRectTransform.anchoredPosition = temp;
    }

    //! LeftAnchorのアンカーポジションを更新する
    public void UpdateFadeLeftAnchorPosX(float posX)
    {
        Vector2 temp = LeftAnchorRectTransform.anchoredPosition;
        temp.x = posX;
        LeftAnchorRectTransform.anchoredPosition = temp;
    }

    //! TimerのアンカーポジションY軸を更新する
    public void UpdateFadeTimerPosY(float posY)
    {
        Vector2 temp = TimerRectTransform.anchoredPosition;
        temp.y = posY;
        TimerRectTransform.anchoredPosition = temp;
    }


    /// <summary>
    /// VersusDirectionを表示する
    /// </summary>
    public Animator FadeInVersus()
    {
        // The object is activated before FadeIn runs. The art comes from the first member of each
        // team only.
        VersusDirection.gameObject.SetActive(true);
        
        inGameController.GameSetting setting = IngameSingletonBase<inGameController>.Instance.Settings;

        PlayerDataHolder myTeam = IngameResourceManager.GetCharacter(
            setting.myTeam.Members[0].CharID,
            setting.myTeam.Members[0].TexID
        );

        PlayerDataHolder enemyTeam = IngameResourceManager.GetCharacter(
            setting.ruleSettings.EnemyTeam.Members[0].CharID,
            setting.ruleSettings.EnemyTeam.Members[0].TexID
        );

        // The returned Animator lets the caller wait for the versus fade-in clip to progress.
        Animator anmr = VersusDirection.FadeIn(
            setting.myTeam.UserName,
            myTeam.CutInTexture,
			myTeam.CutInAlphaTexture,
            setting.ruleSettings.EnemyTeam.UserName,
            enemyTeam.CutInTexture,
			enemyTeam.CutInAlphaTexture
            );

        return anmr;
    }


    /// <summary>
    /// VersusDirectionを閉じる
    /// </summary>
    public void FadeOutVersus()
    {
        // This depends on FadeInVersus having run, because the versus controller caches its
        // Animator in FadeIn.
        VersusDirection.FadeOut();
    }

    /// <summary>
    /// WinDirectionを表示する
    /// </summary>
    public void WinDirection()
    {
        // The banner object must be active before its Animator can play, so activation comes
        // first.
        WinOrLoseDirection.gameObject.SetActive(true);

        WinOrLoseDirection.PlayWinDirection();
    }

    /// <summary>
    /// LoseDirectionを表示する
    /// </summary>
    public void LoseDirection()
    {
        WinOrLoseDirection.gameObject.SetActive(true);

        WinOrLoseDirection.PlayLoseDirection();
    }

    /// <summary>
    /// カウントダウン演出開始
    /// </summary>
    public void CountDown()
    {
        // Activated first for the same reason, then its own Play starts the countdown.
        CountDownDirection.gameObject.SetActive(true);
        CountDownDirection.Play();
    }

    /// <summary>
    /// CoolTimeGaugeのセットアップ
    /// </summary>
    public void SetCoolTimeGauge(ActorPlayer pl)
    {
        // Gauges are filled from the end of the array, with unused slots at the front. For
        // example, 6 gauges with 2 wrestle and 1 shooting action give limitNum 3: slots 0–2 are
        // hidden, 3–4 are wrestle and 5 is shooting. More actions than gauges make limitNum
        // negative, and the indexing throws.
        IngameDefs.PlayerModSetting[] wrestleParam = pl.AI.WrestleParam;
        IngameDefs.PlayerModSetting[] shootingParam = pl.AI.ShootingParam;
        int limitNum = this.CoolTimeGauge.Length - (wrestleParam.Length + shootingParam.Length);

        // 表示しなくていいやつを閉じる
        for(int i = 0; i < limitNum; i++)
        {
            CoolTimeGauge[i].gameObject.SetActive(false);
        }

        // 組み打ちから
        for(int i = 0; i < wrestleParam.Length; i++)
        {
            CoolTimeGauge[limitNum].SetData(pl, IngameDefs.ActionKind.Wrestle, wrestleParam[i].BaseParam.IconNo, wrestleParam[i].BaseParam.ActionName, wrestleParam[i].BaseParam.CoolTime, i);
            CoolTimeGauge[limitNum].gameObject.SetActive(true);
            limitNum++;
        }

        // 射撃
        for(int i = 0; i < shootingParam.Length; i++)
        {
            CoolTimeGauge[limitNum].SetData(pl, IngameDefs.ActionKind.Shooting, shootingParam[i].BaseParam.IconNo, shootingParam[i].BaseParam.ActionName, shootingParam[i].BaseParam.CoolTime, i);
            CoolTimeGauge[limitNum].gameObject.SetActive(true);
            limitNum++;
        }

        // The flick gauge gets the default manual dodge cool time and sits above the last gauge,
        // raised 65 units per action shown. With 3 actions, it is raised 195.
        FlickTimeGauge.SetData(pl, IngameParam.GetDefaultManualDodge().CoolTime);
        Vector3 pos = CoolTimeGauge[CoolTimeGauge.Length - 1].transform.localPosition;
        pos.y += (wrestleParam.Length + shootingParam.Length) * 65.0f * 1.0f;
        FlickTimeGauge.transform.localPosition = pos;
    }

    public void SetCombo(int combo)
    {
        // Passes the current combo count to the on-screen counter.
        ComboCounter.SetNumber(combo);
    }

    public void EndCombo()
    {
        // Tells the counter that the combo has ended.
        ComboCounter.EndCombo();
    }

    //! 演出用UI初期化
    public void Initialize()
    {
        // VersusDirection
        GameObject directionObj = GameObject.Instantiate(IngameResourceManager.EffectResource.VSDirection) as GameObject;

        // Direction表示階層になる
        directionObj.transform.SetParent(UIRoot.transform);

        // PSのボタンの前に表示する
        directionObj.transform.SetSiblingIndex(TimeLimitWarningObj.transform.GetSiblingIndex() + 1);

        // SetParent keeps the world position by default, so the local transform is reset to sit at
        // the UIRoot origin. The sibling indexes chain each direction just after the previous one,
        // so the versus screen draws over the time-limit warning, the win or lose banner over the
        // versus screen, and the countdown over both.
        directionObj.transform.localPosition = Vector3.zero;
        directionObj.transform.localScale = Vector3.one;
        directionObj.transform.localRotation = Quaternion.identity;

        // The reference is replaced with the new instance, and every later versus call goes to
        // this object.
        VersusDirection = directionObj.GetComponent<IngameVersusDirectionController>();

        
        // WinOrLoseDirection
        GameObject directionObj2 = GameObject.Instantiate(IngameResourceManager.EffectResource.WinOrLoseDirection) as GameObject;

        // Direction表示階層になる
        directionObj2.transform.SetParent(UIRoot.transform);

        // VSDirectionの上に表示する
        directionObj2.transform.SetSiblingIndex(VersusDirection.transform.GetSiblingIndex() + 1);

        directionObj2.transform.localPosition = Vector3.zero;
        directionObj2.transform.localScale = Vector3.one;
        directionObj2.transform.localRotation = Quaternion.identity;

        // Later win or lose calls use this new instance.
        WinOrLoseDirection = directionObj2.GetComponent<IngameWinOrLoseDirectionController>();


        // CountDownDirection
        GameObject directionObj3 = GameObject.Instantiate(IngameResourceManager.EffectResource.CountDownDirection) as GameObject;

        // Direction表示階層になる
        directionObj3.transform.SetParent(UIRoot.transform);

        // WinLooseDirectionの上に表示する
        directionObj3.transform.SetSiblingIndex(WinOrLoseDirection.transform.GetSiblingIndex() + 1);

        directionObj3.transform.localPosition = Vector3.zero;
        directionObj3.transform.localScale = Vector3.one;
        directionObj3.transform.localRotation = Quaternion.identity;

        // CountDown activates and plays this instance.
        CountDownDirection = directionObj3.GetComponent<IngameCountDownDirection>();
    }

    // Use this for initialization
    void Start ()
    {
        // チュートリアル用演出表示
        psychicInstCanvasGroupe = psychicInst.GetComponent<CanvasGroup>();
        // These child paths must exist under the overlay object, or the lookups fail when Start
        // runs.
        psychicInstImage = psychicInst.transform.Find("Chara").GetComponent<Image>();
        psychicInstTitleText = psychicInst.transform.Find("Circle/Title").GetComponent<Text>();
        psychicInstDescText = psychicInst.transform.Find("Circle/Inst").GetComponent<Text>();

        //インストのマテリアル複製
        Material mat = new Material(psychicInstImage.material.shader);
        psychicInstImage.material = mat;

        //カットインのマテリアル複製
        Image cutinC = Cutin.transform.FindChild("Chara").GetComponent<Image>();
        // The cut-in image gets its own material in the same way, before PsychicCutin writes
        // textures into it.
        mat = new Material(cutinC.material.shader);
        cutinC.material = mat;

        // Until SetFadeColor is called, fades use white.
        fadeColor = Color.white;

        // The dialog is activated and then closed, so it starts closed no matter how the scene
        // saved it.
        PauseDialog.gameObject.SetActive(true);
        PauseDialog.Close();

        // The touch guard starts off until a caller turns it on.
        SetActiveTouchGuard(false);
    }
}
