using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public partial class DollCompositionAssetLoader : MonoBehaviour
{
    [SerializeField]
    [Header("【合成するドールの個数(アニメ確認用)】")]
    [Range(1, 10)]
    public Int32 doll_count;

    [Header("----------------------------以下プレハブ設定用----------------------------")]
    [Space(10f)]

    /// <summary>
    /// ドール合成画面全体の親を取得
    /// </summary>
    public DollCompositionAnim _DollCompositionAnim;

    [SerializeField]
    [Header("カットイン用スプライト")]
    private UnityEngine.UI.Image _Cutin;

    [SerializeField]
    [Header("カットイン用スプライトその2")]
    private UnityEngine.UI.Image _Cutin2;

    [SerializeField]
    [Header("合成元のアイコン達")]
    private GameObject[] _Icons;

    [Header("EventSystem(単体再生用)")]
    [SerializeField]
    private GameObject _EventSystem;

    [Header("レアのアイコン")]
    public Sprite[] rares;

    [Header("ＳＥ確認用のＳＥ")]
    public AudioClip[] Ses;

    [Header("audioSource")]
    public AudioSource audioSource;

    public AudioListener _AudioListener;

    [HideInInspector]
    public UserDataModel.DollParam _baseDoll;

    [HideInInspector]
    public UserDataModel.DollParam _afterDoll;

    [HideInInspector]
    public UserDataModel.DollParam[] _compositionDolls;

    [HideInInspector]
    public Dictionary<String, UnityEngine.Sprite> _Chara_Icons = new Dictionary<string, Sprite>();
    [HideInInspector]
    public Dictionary<String, UnityEngine.Sprite> _Chara_Keys = new Dictionary<string, Sprite>();

    [HideInInspector]
    public AudioClip CompositionVoice;
    [HideInInspector]
    public Boolean IsAnimTest = false;

    private String VoiceNo = "_006";

    [HideInInspector]
    public Int32 MaxDollCount = 10;

    // ロード時
    void Awake()
    {
        // A "Common" object means the scene was entered normally. The standalone EventSystem would
        // duplicate the shared one.
        if (GameObject.Find("Common") != null)
        {
            Destroy(this._EventSystem);
        }

        // If any cache key is missing or has the wrong type, the exception drops into
        // animation-test mode using the inspector's doll_count.
        try
        {
            this._baseDoll = (UserDataModel.DollParam)SingletonMonoBehaviour<CacheManager>.Instance.GetGroupCache("CompositionBeforeDoll", true);
            this._afterDoll = (UserDataModel.DollParam)SingletonMonoBehaviour<CacheManager>.Instance.GetGroupCache("CompositionAfterDoll", true);
            this._compositionDolls = (UserDataModel.DollParam[])SingletonMonoBehaviour<CacheManager>.Instance.GetGroupCache("CompositionUseDoll", true);

			StartCoroutine(LoadCompositionAssets(() =>
				{
	                // カメラ停止
					this._AudioListener.enabled = false;

					// シーン設定完了
					SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading();

					// ドール合成全体表示
					this._DollCompositionAnim.gameObject.SetActive(true);
				}));
        }
        catch (Exception)
        {
            this.IsAnimTest = true;
            // Assumes _Icons holds at least MaxDollCount (10) entries.
            for (int i = 0; i < this.MaxDollCount; i++)
            {
                this._Icons[i].SetActive(false);
            }
            for (int i = 0; i < this.doll_count; i++)
            {
                this._Icons[i].SetActive(true);
            }
            // ドール合成全体表示
            this._DollCompositionAnim.gameObject.SetActive(true);
        }
    }
}
