/*
 * Plays the two Animator-driven match banners: the opening versus screen with both characters'
 * cut-in art and names, and the win or lose banner. IngameVersusDirectionController.FadeIn builds
 * the character materials, sets both names in the shared default font, starts the fade-in clip and
 * caches the Animator, so FadeOut works only after FadeIn has run. Both controllers hide their own
 * GameObject on their first frame, and the owning UI manager activates them again just before
 * playing a clip.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

//! 対戦開始時のVS演出に使用
public class IngameVersusDirectionController : MonoBehaviour
{
    //! プレイヤーのキャラ用オブジェクト
    [SerializeField]
    private GameObject PlayerImageObj;

    //! 敵のキャラ用オブジェクト
    [SerializeField]
    private GameObject EnemyImageObj;

    //! 影用のプレイヤーCガゾウ
    [SerializeField]
    private GameObject PlayerImageObjBr;

    //! 影用の敵のCガゾウ
    [SerializeField]
    private GameObject EnemyImageObjBr;

    //! 「Versus」の画像用オブジェクト
    [SerializeField]
    private GameObject VersusImageObj;

    //! プレイヤーの名前
    [SerializeField]
    private UnityEngine.UI.Text PlayerNameText;

    //! 敵の名前
    [SerializeField]
    private UnityEngine.UI.Text EnemyNameText;

    //! プレイヤーのイメージコンポーネント
    private Image PlayerImage;

    //! 敵のイメージコンポーネント
    private Image EnemyImage;


    //! プレイヤーの影のImageコンポーネント
    private Image PlayerImageBr;

    //! 敵の影のImageコンポーネント
    private Image EnemyImageBr;


    //! 自身のアニメーターコンポーネント取得用変数
    private Animator DirectionAnimator;

    /// <summary>
    /// データ初期化
    /// </summary>
    /// <param name="_playerName">プレイヤーの名前</param>
    /// <param name="_texPlayerC">プレイヤーのカラーテクスチャ</param>
    /// <param name="_texPlayerA">プレイヤーのアルファテクスチャ</param>
    /// <param name="_enemyName">敵の名前</param>
    /// <param name="_texEnemyC">敵のカラーテクスチャ</param>
    /// <param name="_texEnemyA">敵のアルファテクスチャ</param>
    public Animator FadeIn(string _playerName, Texture _texPlayerC, Texture _texPlayerA, 
                string _enemyName, Texture _texEnemyC, Texture _texEnemyA)
    {
        //各キャラの画像定義
        PlayerImage = PlayerImageObj.GetComponent<Image>();
        // Each Image gets a fresh Material on the shader it already uses, so writing the textures
        // never changes a material that other Images might share. The colour texture goes in
        // mainTexture and the alpha texture in the shader's "_SubTex" slot.
        Material mat1 = new Material(PlayerImage.material.shader);     //  マテリアル作って
        mat1.mainTexture = _texPlayerC;                                 //  テクスチャセットして

        mat1.SetTexture("_SubTex", _texPlayerA);                        // アルファのテクスチャセットして

        PlayerImage.material = mat1;                                    //  イメージにセットして！

        EnemyImage = EnemyImageObj.GetComponent<Image>();
        mat1 = new Material(EnemyImage.material.shader);
        mat1.mainTexture = _texEnemyC;
        mat1.SetTexture("_SubTex", _texEnemyA);
        EnemyImage.material = mat1;

        // 影テクスチャのセット
        //  マテリアル作って
        PlayerImageBr = PlayerImageObjBr.GetComponent<Image>();
        // PlayerImage.material is now the new material from above, but it keeps the same shader,
        // so the shadow image uses the same shader and textures in a material of its own.
        mat1 = new Material(PlayerImage.material.shader);
        //  テクスチャセットして
        mat1.mainTexture = _texPlayerC;
        // アルファのテクスチャセットして
        mat1.SetTexture("_SubTex", _texPlayerA);
        //  イメージにセットして！
        PlayerImageBr.material = mat1;

        EnemyImageBr = EnemyImageObjBr.GetComponent<Image>();
        mat1 = new Material(EnemyImage.material.shader);
        mat1.mainTexture = _texEnemyC;
        mat1.SetTexture("_SubTex", _texEnemyA);
        EnemyImageBr.material = mat1;

        //アニメーター取得
        DirectionAnimator = GetComponent<Animator>();

        //名前の表示
        PlayerNameText.font = IngameResourceManager.DefaultFont;
        PlayerNameText.text = _playerName;

        EnemyNameText.font = IngameResourceManager.DefaultFont;
        EnemyNameText.text = _enemyName;

        //アニメーション再生
        DirectionAnimator.Play("VSDFadeIn");

        // The Animator is returned so the caller can track the fade-in clip's progress.
        return DirectionAnimator;
    }

    /// <summary>
    /// DirectionAnimator is assigned only in FadeIn, so calling this first would dereference null.
    /// </summary>
    public void FadeOut()
    {
        //アニメーション再生
        DirectionAnimator.Play("VSDFadeOut");
    }

    /// <summary>
    /// Unity calls Start once per component, before its first frame, so the object is hidden right
    /// after it is created. When the manager later calls SetActive(true), Start does not run again
    /// to undo it.
    /// </summary>
    IEnumerator Start()
    {
        // 非アクティブにしておく
        gameObject.SetActive(false);
        yield break;
    }

    void Update()
    {
    }
}

//! 勝敗演出に使用
public class IngameWinOrLoseDirectionController : MonoBehaviour
{
    //! 自身のアニメーターコンポーネント取得用変数
    private Animator DirectionAnimator;

    /// <summary>
    /// Win演出再生
    /// </summary>
    public void PlayWinDirection()
    {
        // The Animator is looked up on every call, so either method works without any earlier
        // setup.
        DirectionAnimator = GetComponent<Animator>();

        //アニメーション再生
        DirectionAnimator.Play("Win");
    }

    /// <summary>
    /// Lose演出再生
    /// </summary>
    public void PlayLoseDirection()
    {
        DirectionAnimator = GetComponent<Animator>();

        //アニメーション再生
        DirectionAnimator.Play("Lose");
    }

    IEnumerator Start()
    {
        // 非アクティブにしておく
        gameObject.SetActive(false);
        yield break;
    }
}
