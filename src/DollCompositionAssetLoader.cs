/*
 * Prepares the composition animation scene. It reads the base doll, the returned doll and the
 * material dolls cached by the composition screen. It then loads the base doll's cut-in, one icon
 * per material and the composition voice, ends the loading screen and activates the
 * DollCompositionAnim root. If reading the cache throws, it enters a test mode instead: it shows
 * doll_count icons and activates the animation at once. DollCompositionAnim checks that mode
 * through IsAnimTest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public partial class DollCompositionAssetLoader : MonoBehaviour
{
    /// <summary>
    /// Used only in test mode, as the number of icons to show and ticks to play.
    /// </summary>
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

    /// <summary>
    /// Rarity frame sprites, indexed by rarity minus one.
    /// </summary>
    [Header("レアのアイコン")]
    public Sprite[] rares;

    /// <summary>
    /// Clips played through audioSource in test mode, indexed by the PlaySE number minus one.
    /// </summary>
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

    /// <summary>
    /// Icons keyed by prefab name, so a doll type shared by several materials is loaded once;
    /// _Chara_Keys maps each material's id string to its icon.
    /// </summary>
    [HideInInspector]
    public Dictionary<String, UnityEngine.Sprite> _Chara_Icons = new Dictionary<string, Sprite>();
    [HideInInspector]
    public Dictionary<String, UnityEngine.Sprite> _Chara_Keys = new Dictionary<string, Sprite>();

    [HideInInspector]
    public AudioClip CompositionVoice;
    [HideInInspector]
    public Boolean IsAnimTest = false;

    private String VoiceNo = "_006";

    /// <summary>
    /// Number of icon slots; both loops index _Icons up to this count.
    /// </summary>
    [HideInInspector]
    public Int32 MaxDollCount = 10;

    // ロード時
    void Awake()
    {
        // When the shared "Common" object exists, the scene runs inside the app, so the local
        // EventSystem is removed.
        if (GameObject.Find("Common") != null)
        {
            Destroy(this._EventSystem);
        }

        // A missing cache entry or a failed cast throws here, which is what switches the scene
        // into test mode.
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

    /// <summary>
    /// 合成演出のアセット読み込み。ベースドールのカットイン、素材ドールのアイコン(最大MaxDollCount個、
    /// レア枠付き)、合成ボイス(プレハブ名 + "_006")を読み込み、終わったら onDone を呼ぶ。
    /// </summary>
    private IEnumerator LoadCompositionAssets(Action onDone)
    {
        // カットイン(ベースドール)
        String basePrefab = ModelManager.MasterDataModel.GetDollPrefab(this._baseDoll.doll_id);
        yield return StartCoroutine(LoadAssetBundleManager.Instance.LoadScriptableObject("ingame/chara/" + basePrefab, basePrefab, (sobj) =>
        {
            var pdh = sobj as PlayerDataHolder;
            var tex = pdh != null ? pdh.CutInTexture as Texture2D : null;
            // Without a cut-in texture, both cut-in images keep their current sprite and material.
            if (tex == null)
            {
                return;
            }
            foreach (var cutin in new UnityEngine.UI.Image[] { this._Cutin, this._Cutin2 })
            {
                // 画像ごとにマテリアルを作り、アルファ用テクスチャを _SubTex に渡す
                var mat = new Material(cutin.material.shader);
                mat.mainTexture = tex;
                mat.SetTexture("_SubTex", pdh.CutInAlphaTexture);
                cutin.material = mat;
                // The sprite covers the whole texture, with its pivot at the bottom-left corner.
                cutin.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
            }
        }));

        // 素材ドールのアイコン。使わない枠は非表示
        for (int i = 0; i < this.MaxDollCount; i++)
        {
            bool isUse = i < this._compositionDolls.Length;
            this._Icons[i].SetActive(isUse);
            if (!isUse)
            {
                continue;
            }

            var doll = this._compositionDolls[i];
            String prefab = ModelManager.MasterDataModel.GetDollPrefab(doll.doll_id);
            // 同じドールのアイコンは一度だけ読み込む
            if (!this._Chara_Icons.ContainsKey(prefab))
            {
                yield return StartCoroutine(LoadAssetBundleManager.Instance.LoadCharaIcon(prefab, (res) =>
                {
                    this._Chara_Icons[prefab] = res;
                }));
            }
            this._Chara_Keys[doll.id.ToString()] = this._Chara_Icons[prefab];

            // アイコン本体はレア枠の子 "chara_icon"、レア枠(rarity は 1 始まり)はアイコンの Image
            this._Icons[i].transform.FindChild("chara_icon").GetComponent<UnityEngine.UI.Image>().sprite = this._Chara_Icons[prefab];
            this._Icons[i].GetComponent<UnityEngine.UI.Image>().sprite = this.rares[doll.rarity - 1];
        }

        // 合成ボイス。ボイスのアセットバンドルはプレハブ名の最初の "_" より前
        String voiceName = basePrefab.Split('_')[0];
        yield return StartCoroutine(LoadAssetBundleManager.Instance.LoadAudioClip("voices/" + voiceName, voiceName + this.VoiceNo, (clip) =>
        {
            this.CompositionVoice = clip;
        }));

        // Each load above is awaited in turn, so onDone runs only after the cut-in, icons and
        // voice have been requested and returned.
        if (onDone != null)
        {
            onDone();
        }
    }
}
