/*
 * Drives a footer bar that slides in and out, shows the button set for the current scene, and
 * starts scene changes from its buttons. Each button handler returns early unless
 * EventSystemUtil.CheckTapAvailable(0.1f) allows the tap. It then blocks scenes whose required
 * tutorials are uncleared, stores any selection in GlobalGameData and asks SceneChangeManager to
 * load the target. Start must run before CheckScene, which picks the Home, Town or Shop buttons
 * and hides the tutorial step images. ShowTutorialPopup then turns on the images for each
 * uncleared step and animates the arrow of only the earliest one.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonFooter : UIBase
{
    /// <summary>
    /// These are the local y targets of the tweens: Show ends at -400 and Hide at -800.
    /// </summary>
    private int _ShowFooterPosY = -400;
    private int _HideFooterPosY = -800;


    /// <summary>
    /// Captured in Start. Show and Hide snap relative to this y before tweening.
    /// </summary>
    private Vector3 _orgPos;
    private GameObject _HomeButtons;
    private GameObject _TownButtons;
    private GameObject _ShopButtons;
    private GameObject _ButtonEffect;

    // チュートリアル用画像
    [SerializeField] private GameObject _tutorial;
    [SerializeField] private GameObject _step1;
    [SerializeField] private GameObject _step2;
    [SerializeField] private GameObject _step3;
    [SerializeField] private GameObject _step4;
    [SerializeField] private StepArrowAnimation _step1Arrow;
    [SerializeField] private StepArrowAnimation _step2Arrow;
    [SerializeField] private StepArrowAnimation _step3Arrow;
    [SerializeField] private StepArrowAnimation _step4Arrow;
    [SerializeField] private GameObject _step1Light;
    [SerializeField] private GameObject _step2Light;
    [SerializeField] private GameObject _step3Light;
    [SerializeField] private GameObject _step4Light;


    protected override void Start() {
        // These child paths must exist under this transform, or the .gameObject access throws.
        _HomeButtons = transform.FindChild("Buttons/Home").gameObject;
        _TownButtons = transform.FindChild("Buttons/Town").gameObject;
        _ShopButtons = transform.FindChild("Buttons/Shop").gameObject;
        _ButtonEffect = transform.FindChild("Buttons/home_ef").gameObject;
        _orgPos = this.gameObject.transform.localPosition;
    }


	// ボタン押下　シーン切り替え
	public void OnclickButton_ChangeScene(string sceneName) {
        // 超短時間２回押しを禁止する。
        if (!EventSystemUtil.CheckTapAvailable(0.1f)) return;
        
        // プレイヤー編成ボタン
		if (sceneName == "DollList" || sceneName == "DollTeamEdit" || sceneName == "PartsList" || sceneName == "Encyclopedia")
		{
			// The team-building scenes require the GACHA tutorial (Step1) to be cleared. Otherwise
			// a warning dialog opens and no scene change is requested.
			if(!TutorialManager.checkEndTutorial(TutorialFlg.GACHA))
			{
				SystemDialog.Instance.OpenWarning("<color=#ef0000>CAUTION!</color>", "Step1を先にクリアしてください。");
				return;
			}
		}
		// 街へ帰る
		if (sceneName == "town_map") {
			// The town map needs both the GACHA and PUZZLE tutorials cleared.
			if(!TutorialManager.checkEndTutorial(TutorialFlg.GACHA) || !TutorialManager.checkEndTutorial(TutorialFlg.PUZZLE))
			{
				SystemDialog.Instance.OpenWarning("<color=#ef0000>CAUTION!</color>", "Step1とStep2を先にクリアしてください。");
				return;
			}
		}
		// Every allowed change clears the stored town stage id and saves the game data before the
		// scene is requested.
		ModelManager.UserDataModel.townStageId = 0;	// アドベンチャーステージid消去
		GameDataManager.Save(GlobalGameData.gData);

		// ホームへ帰る
		if (sceneName == "RootMenu") {
			// Going home uses the Default loading type with true as the third argument; every
			// other scene uses the Image loading type with false.
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene(sceneName, SceneChangeManager.LoadingType.Default, true, true);
		} else {
			SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene(sceneName, SceneChangeManager.LoadingType.Image, false, true);
		}
				
	}

	public void OnclickButton_DollList_ChangeScene(int index)
	{
        // 超短時間２回押しを禁止する。
        if (!EventSystemUtil.CheckTapAvailable(0.1f)) return;
        
        // Index 0 opens the doll list with its page reset to 1 and its selection reset to 0. Any
        // other index is kept in i_dollListID and opens team editing instead.
        if(index == 0)
		{
			GlobalGameData.i_dollListID = 0;
			GlobalGameData.i_PuzzleSelectPage = 1;                  // 表示しているドールリストのページ番号
			GlobalGameData.i_PuzzleSelectDollID =  0;               // 選択人形のuserDollデータ番号
            SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollListMenu", SceneChangeManager.LoadingType.Image, false, true);
			return;
		}

		GlobalGameData.i_dollListID = index;
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollTeamEdit", SceneChangeManager.LoadingType.Image, false, true);

	}

	public void OnclickButton_Develop_ChangeScene(int index)
	{
        // 超短時間２回押しを禁止する。
        if (!EventSystemUtil.CheckTapAvailable(0.1f)) return;
        
        // The index reaches DevelopMenu only through GlobalGameData.
        GlobalGameData.i_developID = index;
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DevelopMenu", SceneChangeManager.LoadingType.Image, false, true);
	}



	public void Show(float time) {
		// Snaps 400 units below the captured y, then eases to local y -400. If the captured y is
		// -400, the slide starts at -800 and rises 400 units.
		transform.localPosition = new Vector2(transform.localPosition.x, _orgPos.y - 400);
        iTween.MoveTo(gameObject, iTween.Hash("y", _ShowFooterPosY, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutSine));
        // The tutorial root follows the footer's visibility; the step images inside it are set
        // separately.
        if(_tutorial)
        {
            _tutorial.SetActive(true);
        }
    }

	public void Hide(float time){
        // Snaps back to the captured y, then eases down to -800.
        transform.localPosition = new Vector2(transform.localPosition.x, _orgPos.y);
        iTween.MoveTo(gameObject, iTween.Hash("y", _HideFooterPosY, "islocal", true, "time", time, "easetype", iTween.EaseType.easeInSine));
        if (_tutorial)
        {
            _tutorial.SetActive(false);
        }
	}


    public void CheckScene(string scenName)
    {
        // Every branch calls inactiveTutorial, so any scene switch hides the step images and
        // lights. ShowTutorialPopup has to be called afterwards to show them again.
        switch (scenName)
        {
            //正式名称
            case "RootMenu":
                _HomeButtons.SetActive(true);
                _TownButtons.SetActive(false);
                _ShopButtons.SetActive(false);
                _ButtonEffect.SetActive(true);
                inactiveTutorial();
                break;
            case "ShopTop":
                _HomeButtons.SetActive(false);
                _TownButtons.SetActive(false);
                _ShopButtons.SetActive(true);
                _ButtonEffect.SetActive(true);
                inactiveTutorial();
                break;
            case "town_map":
                _HomeButtons.SetActive(false);
                _TownButtons.SetActive(true);
                _ShopButtons.SetActive(false);
                _ButtonEffect.SetActive(true);
                inactiveTutorial();
                break;
            // Any other scene name hides all three button sets and the effect.
            default:
                _HomeButtons.SetActive(false);
                _TownButtons.SetActive(false);
                _ShopButtons.SetActive(false);
                _ButtonEffect.SetActive(false);
                inactiveTutorial();
                break;
        }
    }
    
    // チュートリアル不可仕様
    private void inactiveTutorial()
    {
        // ステップ別の画像
        if (_step1)
        {
            // Each reference is checked first so unassigned steps are skipped. Arrow components
            // are not touched here.
            _step1.SetActive(false);
        }
        if(_step2)
        {
            _step2.SetActive(false);
        }
        if(_step3)
        {
            _step3.SetActive(false);
        }
        if(_step4)
        {
            _step4.SetActive(false);
        }
        // 光源
        if(_step1Light)
        {
            _step1Light.SetActive(false);
        }
        if(_step2Light)
        {
            _step2Light.SetActive(false);
        }
        if(_step3Light)
        {
            _step3Light.SetActive(false);
        }
        if(_step4Light)
        {
            _step4Light.SetActive(false);
        }
    }

    public void ShowTutorialPopup()
    {
        // Stays true until the first uncleared step is found, so only that step's arrow animates.
        // If GACHA is cleared but PUZZLE and INGAME are not, Step2's arrow animates and Step3's
        // shows a full, stopped circle. Cleared steps are not hidden here.
        bool enableChecked = true;

        // Step1未クリアの場合はStep1表示
        if (!TutorialManager.checkEndTutorial(TutorialFlg.GACHA))
        {
            if (_step1)
            {
                _step1.SetActive(true);
                // 矢印（サークル）アニメーション有効
                setActiveArrowAnimation(_step1Arrow, enableChecked);

            }
            // 光源オン
            if (_step1Light)
            {
                _step1Light.SetActive(true);
            }
            enableChecked = false;
        }
        // Step2未クリアの場合はStep2表示
        if (!TutorialManager.checkEndTutorial(TutorialFlg.PUZZLE))
        {
            if (_step2)
            {
                _step2.SetActive(true);
                // 矢印（サークル）アニメーション有効
                setActiveArrowAnimation(_step2Arrow, enableChecked);
            }
            // 光源オン
            if (_step2Light)
            {
                _step2Light.SetActive(true);
            }
            enableChecked = false;
        }
        // Step3未クリアの場合はStep3表示
        if (!TutorialManager.checkEndTutorial(TutorialFlg.INGAME))
        {
            if (_step3)
            {
                _step3.SetActive(true);
                // 矢印（サークル）アニメーション有効
                setActiveArrowAnimation(_step3Arrow, enableChecked);
            }
            // 光源オン
            if (_step3Light)
            {
                _step3Light.SetActive(true);
            }
            enableChecked = false;
        }
        // Step4未クリアの場合はStep4表示（Step4解放情報がONの場合）
        if (!TutorialManager.checkEndTutorial(TutorialFlg.SECOND) && TutorialManager.SecondTutorial)
        {
            // Step4 appears only when its tutorial is uncleared and TutorialManager.SecondTutorial
            // is set.
            if (_step4)
            {
                _step4.SetActive(true);
                // 矢印（サークル）アニメーション有効
                setActiveArrowAnimation(_step4Arrow, enableChecked);
            }
            // 光源オン
            if (_step4Light)
            {
                _step4Light.SetActive(true);
            }
            enableChecked = false;
        }
    }

    //-----------------------------------------------------------------------
    // 内容  ：矢印（サークル）アニメーションの有効／無効切り替え
    // 引数１ ：区分（矢印アニメーション情報）
    // 引数２ ：有効
    //-----------------------------------------------------------------------
    private void setActiveArrowAnimation(StepArrowAnimation animation, bool active)
    {
        // 矢印（サークル）アニメーションがnullの場合は何もしない
        if (!animation)
        {
            // An unassigned arrow is left untouched. When active, the script is enabled and any
            // iTween on the same object is set running again. When inactive, the Image fill is set
            // to 1 (a full circle) and the script is disabled, so the arrow object needs an Image
            // component.
            return;
        }
        // 有効の場合
        if (active)
        {
            // スクリプトをTrue
            animation.enabled = true;
            // iTweenを取得
            iTween iTween = animation.GetComponent<iTween>();
            // iTweenが存在する場合
            if (iTween)
            {
                // iTween.runningをTrue（止めていたアニメーション再開）
                iTween.isRunning = true;
            }
        } else
        {
            // 画像をImage.amount=1（一周した状態）にして
            animation.GetComponent<Image>().fillAmount = 1f;
            // スクリプトをFalseにして停止
            animation.enabled = false;
        }
    }
}
