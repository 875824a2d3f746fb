using UnityEngine;

/// <summary>
/// Story chapter asset. Its quest steps live in subStorys as separate SubStoryData assets, so each
/// one must be created and linked on its own.
/// </summary>
public class SO_MasterStoryData : ScriptableObject {
    
    /// <summary>
    /// クエストID
    /// </summary>
    public int id;

    /// <summary>
    /// クエストタイトル文字列
    /// </summary>
    public string title;

    /// <summary>
    /// 説明文
    /// </summary>
    public string description;
    
    /// <summary>
    /// メインストーリーだし、使わないのに残してある☆
    /// </summary>
    public int chapter;
    /// <summary>
    /// ｎ章
    /// </summary>
    public int section;
    /// <summary>
    /// ｎ章の何番目のお話しか？
    /// </summary>
    public int subsection;
    
    /// <summary>
    /// クエストの中のｎクエスト
    /// </summary>
    public SO_MasterSubStoryData[] subStorys;
}

/// <summary>
/// A single step inside a story chapter. It repeats the quest fields for rounds, runners, rule and
/// missions, so both copies must be kept in agreement by hand.
/// </summary>
public class SO_MasterSubStoryData : ScriptableObject
{
    /// <summary>
    /// ｎクエストのタイトル文字列
    /// </summary>
    public string title;

    /// <summary>
    /// ゲーム上で使うタイプ
    /// </summary>
    public int type;// 0:story 1:RaceX or 1on1 2:Puzzle

    /// <summary>
    /// ステージID
    /// </summary>
    public int stageID;

    /// <summary>
    /// (仮)属性
    /// </summary>
    public int[] attribute;

    /// <summary>
    /// ラウンド数
    /// </summary>
    public int numRound;

    /// <summary>
    /// 必要ランナー数
    /// </summary>
    public int numRunner;

    /// <summary>
    /// ルール
    /// </summary>
    public int ruleType;

    /// <summary>
    /// ミッション項目1
    /// </summary>
    public int missionChk1;

    /// <summary>
    /// ミッション項目2
    /// </summary>
    public int missionChk2;

    /// <summary>
    /// ミッション項目3
    /// </summary>
    public int missionChk3;
}
