using UnityEngine;

/// <summary>
/// Blueprint master record. It holds the crafting cost (i_money plus five material counts) and the
/// selling return (i_sellMoney plus five material counts).
/// </summary>
public class SO_RecipeBaseParam : ScriptableObject {

    /// <summary>
    /// 設計図名文字列
    /// </summary>
    [SerializeField, Tooltip("設計図名文字列")]
    public string s_RecipeName;

    /// <summary>
    /// リソースデータ名文字列
    /// </summary>
    [SerializeField, Tooltip("リソースデータ名文字列")]
    public string s_ResourceName;

    /// <summary>
    /// 説明文
    /// </summary>
    [SerializeField, Tooltip("設計図の説明文")]
    public string s_text; // TEXT☆

    /// <summary>
    /// 設計図ＩＤ
    /// </summary>
    [SerializeField, Tooltip("設計図のID")]
    public int i_idx;

    /// <summary>
    /// 設計図のタイプ(0=CPU、1=ｺﾝﾄﾛｰﾙ、2=電源  )
    /// </summary>
    [SerializeField, Tooltip("タイプ：CPU,電源など")]
    public int i_type;// TYPE☆

    /// <summary>
    /// 設計図の代金
    /// </summary>
    [SerializeField, Tooltip("売却価格")]
    public int i_Price;

    /// <summary>
    /// 設計図のレア度
    /// </summary>
    [SerializeField, Tooltip("レアリティ")]
    public int i_Rare;

    /// <summary>
    /// 作成時に使用する設計図代金
    /// </summary>
    [SerializeField, Tooltip("作成時の消費金額")]
    public int i_money;

    /// <summary>
    /// 作成時に使用する素材０
    /// </summary>
    [SerializeField, Tooltip("作成時に必要な素材00")]
    public int i_useSozai00;

    /// <summary>
    /// 作成時に使用する素材１
    /// </summary>
    [SerializeField, Tooltip("作成時に必要な素材01")]
    public int i_useSozai01;

    /// <summary>
    /// 作成時に使用する素材２
    /// </summary>
    [SerializeField, Tooltip("作成時に必要な素材02")]
    public int i_useSozai02;

    /// <summary>
    /// 作成時に使用する素材３
    /// </summary>
    [SerializeField, Tooltip("作成時に必要な素材03")]
    public int i_useSozai03;

    /// <summary>
    /// 作成時に使用する素材４
    /// </summary>
    [SerializeField, Tooltip("作成時に必要な素材04")]
    public int i_useSozai04;

    /// <summary>
    /// ＣＰＵタイプのレアリティテーブル
    /// </summary>
    public float f_rare00 = 0.05f;	// 小
    /// <summary>
    /// The five rarity weights sum to 1.0 (0.05+0.05+0.2+0.3+0.4). Keep that sum when changing any
    /// of them if they are used as probabilities.
    /// </summary>
    public float f_rare01 = 0.05f;	// 小
    /// <summary>
    /// Medium tier, together with f_rare03.
    /// </summary>
    public float f_rare02 = 0.2f;	// 中
    public float f_rare03 = 0.3f;	// 中
    /// <summary>
    /// The largest weight, 0.4, has the comment "large".
    /// </summary>
    public float f_rare04 = 0.4f;	// 大

    /// <summary>
    /// 設計図売却時に得られるコイン代金
    /// </summary>
    [SerializeField, Tooltip("売却時の取得金額")]
    public int i_sellMoney;

    /// <summary>
    /// 設計図売却時に得られる素材０
    /// </summary>
    [SerializeField, Tooltip("売却時に取得する素材00")]
    public int i_sellSozai00;

    /// <summary>
    /// 設計図売却時に得られる素材１
    /// </summary>
    [SerializeField, Tooltip("売却時に取得する素材01")]
    public int i_sellSozai01;

    /// <summary>
    /// 設計図売却時に得られる素材２
    /// </summary>
    [SerializeField, Tooltip("売却時に取得する素材02")]
    public int i_sellSozai02;

    /// <summary>
    /// 設計図売却時に得られる素材３
    /// </summary>
    [SerializeField, Tooltip("売却時に取得する素材03")]
    public int i_sellSozai03;

    /// <summary>
    /// 設計図売却時に得られる素材４
    /// </summary>
    [SerializeField, Tooltip("売却時に取得する素材04")]
    public int i_sellSozai04;
}
