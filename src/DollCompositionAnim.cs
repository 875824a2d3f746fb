/*
 * Plays the result sequence after a composition, driven by animation events on the Animator.
 * PlaySE02 starts a repeating tick that plays one sound per material doll. When the tick count
 * equals the number of materials, the tick stops and the whiteout state plays. A later event or a
 * skip tap leads to OnAnimEnd, which shows the result state, voice, buttons and stat preview. All
 * data comes from DollCompositionAssetLoader; when its IsAnimTest is set, sounds come from its
 * local AudioSource and clip list, and the doll count comes from its inspector value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DollCompositionAnim : MonoBehaviour
{
    public DollCompositionAssetLoader _DollCompositionAssetLoader;

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private CanvasScaler _animeCanvasScaler;

    [SerializeField]
    private DollCompositionPreview _DollCompositionPreview;

    [SerializeField]
    private GameObject _Buttons;

    [SerializeField]
    private GameObject _Preview;

    [SerializeField]
    private GameObject _LevelUp;

    /// <summary>
    /// Animator state names passed to Animator.Play.
    /// </summary>
    private const String ResultAnimation = "Synthesis_result";
    private const String WhiteoutAnimation = "Synthesis_2";
    private const Int32 TapToPlayStatus = 1;
    private const Int32 AnimationStatus = 2;

    private Int32 _status;

    /// <summary>スキップしたかどうか</summary>
    private Boolean _skip = false;

    /// <summary>
    /// Number of material ticks played so far by _soundPlay.
    /// </summary>
    [HideInInspector]
    public Int32 CompositionCount;

    /// <summary>
    /// Guards PlaySE02 so the repeating tick is started only once, even if the event fires again.
    /// </summary>
    private Boolean play;

    /// <summary>排他制御用のフラグ</summary>
    private Boolean _exclusiveFlag = true;

    IEnumerator Start()
    {
        this._exclusiveFlag = true;
        this._status = TapToPlayStatus;
        this._exclusiveFlag = false;
        yield break;
    }

    /// <summary>
    /// スキップタッチ
    /// </summary>
    public void OnSkipTouch()
    {
        // A skip cancels the pending material ticks and stops sound effects before jumping
        // straight to the result.
        if (this._exclusiveFlag)
            return;

        this._exclusiveFlag = true;
        this._skip = true;
        this.CancelInvoke("_soundPlay");
        if (!this._DollCompositionAssetLoader.IsAnimTest)
        {
            SoundManager.SEStopAll();
        }
        this.OnAnimEnd();
    }

    /// <summary>
    /// 合成アニメ終了
    /// </summary>
    public void OnCompositionAnimEnd()
    {
        this._exclusiveFlag = true;
        if (!this._DollCompositionAssetLoader.IsAnimTest)
        {
            SoundManager.SEStopAll();
        }
        this.OnAnimEnd();
    }

    /// <summary>
    /// レベルのスライドが終了したタイミングで動かす
    /// </summary>
    public void OnSlideEnd()
    {
        // In test mode the level-up effect always shows; otherwise it shows only when the returned
        // doll's limit-over count exceeds the pre-composition one.
        if (this._DollCompositionAssetLoader.IsAnimTest)
        {
            this._LevelUp.SetActive(true);
        }
        else
        {
            if (this._DollCompositionAssetLoader._afterDoll.limit_over_count > this._DollCompositionAssetLoader._baseDoll.limit_over_count)
            {
                this._LevelUp.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 演出終了
    /// </summary>
    public void OnAnimEnd()
    {
        // Reached from either a skip or the animation's own end event.
        this._animator.Play(ResultAnimation);

        // ドール合成のヴォイス再生トリガ
        if (this._DollCompositionAssetLoader.CompositionVoice != null)
        {
            SoundManager.PlayVoice(0, this._DollCompositionAssetLoader.CompositionVoice);
        }

        // ドール合成ボタンとパラメータプレビューを表示する
        this._Buttons.SetActive(true);
        this._Preview.SetActive(true);

        // The preview is filled from the cached before and after dolls; test mode has no such
        // data, so this step is skipped.
        if (!this._DollCompositionAssetLoader.IsAnimTest)
        {
            this._DollCompositionPreview.SetBaseDollData(this._DollCompositionAssetLoader._baseDoll);
            this._DollCompositionPreview.SetAfterDollParameter(this._DollCompositionAssetLoader._afterDoll, true);
        }
    }

    public void OnAnimWhiteout()
    {
        this._animator.Play(WhiteoutAnimation);
    }

    /// <summary>
    /// ドール一覧へ遷移するタッチ
    /// </summary>
    public void ClickDollListButton()
    {
        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollList", SceneChangeManager.LoadingType.Image);
    }

    /// <summary>
    /// ドール強化メニューへ遷移するタッチ
    /// </summary>
    public void ClickDollPowerupButton()
    {
        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollPowerupMenu", SceneChangeManager.LoadingType.Image);
    }
    #region SE

    public void PlaySE01()
    {
        if (!this._DollCompositionAssetLoader.IsAnimTest) SoundManager.PlaySE(SeNo.se025);
        else this._DollCompositionAssetLoader.audioSource.PlayOneShot(this._DollCompositionAssetLoader.Ses[0]);
    }
    public void PlaySE02()
    {
        if (!this._DollCompositionAssetLoader.IsAnimTest)
        {
            if (!this.play)
            {
                this.play = true;
                // Ticks are 0.14 s apart plus 0.01 s per unused slot; for example, with
                // MaxDollCount 10 and 3 materials the interval is 0.14 + 0.07 = 0.21 s.
                float pitch = (this._DollCompositionAssetLoader.MaxDollCount - this._DollCompositionAssetLoader._compositionDolls.Length) * 0.01f;
                InvokeRepeating("_soundPlay", 0, 0.14f + pitch);
            }
        }
        else
        {
            if (!this.play)
            {
                this.play = true;
                float pitch = (this._DollCompositionAssetLoader.MaxDollCount - this._DollCompositionAssetLoader.doll_count) * 0.01f;
                InvokeRepeating("_soundPlay", 0, 0.14f + pitch);
            }
        }
    }

    public void PlaySE03()
    {
        if (!this._DollCompositionAssetLoader.IsAnimTest) SoundManager.PlaySE(SeNo.se027);
        else this._DollCompositionAssetLoader.audioSource.PlayOneShot(this._DollCompositionAssetLoader.Ses[2]);
    }
    public void PlaySE04()
    {
        if (!this._DollCompositionAssetLoader.IsAnimTest) SoundManager.PlaySE(SeNo.se028);
        else this._DollCompositionAssetLoader.audioSource.PlayOneShot(this._DollCompositionAssetLoader.Ses[3]);
    }
    public void PlaySE05()
    {
        if (!this._DollCompositionAssetLoader.IsAnimTest) SoundManager.PlaySE(SeNo.se029);
        else this._DollCompositionAssetLoader.audioSource.PlayOneShot(this._DollCompositionAssetLoader.Ses[4]);
    }

    private void _soundPlay()
    {
        // Each tick plays one material sound; after the tick for the last material, the repetition
        // is cancelled and the whiteout state plays.
        CompositionCount++;
        if (!this._DollCompositionAssetLoader.IsAnimTest)
        {
            SoundManager.PlaySE(SeNo.se026, 0f, 1f, false, false, 1);
            if (CompositionCount == this._DollCompositionAssetLoader._compositionDolls.Length)
            {
                this.CancelInvoke("_soundPlay");
                this.OnAnimWhiteout();
            }
        }
        else
        {
            this._DollCompositionAssetLoader.audioSource.PlayOneShot(this._DollCompositionAssetLoader.Ses[1]);
            if (CompositionCount == this._DollCompositionAssetLoader.doll_count)
            {
                this.CancelInvoke("_soundPlay");
                this.OnAnimWhiteout();
            }
        }
    }
    #endregion
}
