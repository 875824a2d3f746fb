using UnityEngine;

/// <summary>
/// Quest master record edited as a Unity asset. Fields left at -1 mean the option is unused; plain
/// ints default to 0, so a zero there is a real value, not "none".
/// </summary>
public class SO_MasterQuestBaseData : ScriptableObject {

    /// <summary>
    /// クエストID
    /// </summary>
    [SerializeField, Tooltip("クエストID")]
    public int id;

    /// <summary>
    /// クエストタイトル文字列
    /// </summary>
    [SerializeField, Tooltip("クエストタイトル文字列")]
    public string title;

    /// <summary>
    /// 説明文
    /// </summary>
    [SerializeField, Tooltip("説明文")]
    public string description;

    /// <summary>
    /// クエストタイプ(メイン、サブ、イベントのどれかを管理するためのID)
    /// </summary>
    [SerializeField, Tooltip("クエストタイプ(メイン、サブ、イベント等)")]
    public int questTypeID;

    /// <summary>
    /// (親)対戦方法ID
    /// 0:ストーリー対戦
    /// 1:レース
    /// 2:組み立て
    /// </summary>
    [SerializeField, Tooltip("対戦方法(ストーリー、レース、組み立て等)")]
    public int battleTypeID;

    /// <summary>
    /// (親)属性(仮)
    /// だけどもしかしたら無くなるかもしれない･･･
    /// ちょっと微妙な扱いで持て余し気味（ーT
    /// </summary>
    [SerializeField, Tooltip("属性(仮)だけどもしかしたら無くなるかもしれない･･･\nちょっと微妙な扱いで持て余し気味（ーT")]
    public int[] attribute;

    /// <summary>
    /// ラウンド数
    /// </summary>
    [SerializeField, Tooltip("ラウンド数")]
    public int numRound;

    /// <summary>
    /// 必要ランナー数
    /// </summary>
    [SerializeField, Tooltip("必要ランナー数")]
    public int numRunner;

    /// <summary>
    /// ルールID
    /// 0:通常
    /// 1:ゴールまでいける、いけないを判定できり
    /// 2:制限時間を超えた、超えないを判定できる
    /// 3:与えたダメージを受けたダメージを比較できる
    /// 4:ボス戦とか？　強制敗北とか？
    /// </summary>
    [SerializeField, Tooltip("ルール(ゴール、ボス戦等)")]
    public int ruleType;
    /// <summary>
    /// Unlike the fields above, these carry no Tooltip or summary, so they appear in the Inspector
    /// with bare names. They mirror the three mission checks of a sub-story.
    /// </summary>
    public int missionChk1;
    public int missionChk2;
    public int missionChk3;

    /// <summary>
    /// マップのどの辺りに出現するかID
    /// </summary>
    [SerializeField, Tooltip("マップのどの辺りに出現するかID")]
    public int mapPosID;

    /// <summary>
    /// マップ上のアイコン情報ID(仮)
    /// </summary>
    [SerializeField, Tooltip("マップ上のアイコン情報")]
    public int mapIconID;

    /// <summary>
    /// 前に戻る場合のクエストID
    /// 戻らない場合は-1とか設定してね
    /// </summary>
    [SerializeField, Tooltip("前に戻る場合のクエストID")]
    public int prevQuestID;

    /// <summary>
    /// 次に繋がる場合のクエストID
    /// 戻らない場合は-1とか設定してね
    /// </summary>
    [SerializeField, Tooltip("次に繋がる場合のクエストID")]
    public int nextQuestID;

    /// <summary>
    /// アドベンチャーパートID
    /// </summary>
    [SerializeField, Tooltip("アドベンチャーパートID")]
    public int advPartID = -1;

    /// <summary>
    /// クエストタイプがレースの場合だけ使用する
    /// 使わなければ-1
    /// ステージID
    /// </summary>
    [SerializeField, Tooltip("レースの場合のステージID")]
    public int stageID = -1;

    /// <summary>
    /// クエストタイプが組み立てイベントの場合だけ使用する
    /// 使わなければ-1
    /// パズルID(仮)
    /// </summary>
    [SerializeField, Tooltip("組み立てイベントの場合のID(仮)")]
    public int puzzleID = -1;

    /// <summary>
    /// クエスト後にアドベンチャーパートがある場合のID
    /// </summary>
    [SerializeField, Tooltip("クエスト後にアドベンチャーパートがある場合のID")]
    public int afterAdvPartID = -1;

    /// <summary>
    /// ｎシーズンに発動
    /// </summary>
    [SerializeField, Tooltip("ｎシーズンに発動")]
    public int seasonID = -1;

    /// <summary>
    /// ｎ週目に発動
    /// </summary>
    [SerializeField, Tooltip("ｎ週目に発動")]
    public int weekID = -1;

    /// <summary>
    /// 月火水木金土日のどの日に登場か？
    /// </summary>
    [SerializeField, Tooltip("月火水木金土日のどの日に登場か？")]
    public int dayID = -1;

    /// <summary>
    /// 天候条件
    /// </summary>
    [SerializeField, Tooltip("天候条件")]
    public int weather = -1;
}
