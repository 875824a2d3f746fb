using UnityEngine;

/// <summary>
/// チュートリアルデータ
/// </summary>
public class TutorialAdvData
{
    /// <summary> 次のシーンがロードウィンドウかどうか </summary>
    public bool isLoadingWait = false;
    /// <summary> ロードウィンドウタイプ </summary>
    public SceneChangeManager.LoadingType loadingType = SceneChangeManager.LoadingType.Default;

    /// <summary>コンストラクタ</summary>
    public TutorialAdvData()
    {
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="_checkFlg">チュートリアルチェックフラグ</param>
    /// <param name="_loadText">読み込みシナリオ</param>
    /// <param name="_nextSceneName">次のシーン名</param>
    public TutorialAdvData(TutorialADVFlg _checkFlg, string _loadText, string _nextSceneName = "")
    {
        m_checkFlg = _checkFlg;
        loadScenario = _loadText;
        nextSceneName = _nextSceneName;
    }

    /// <summary>
    /// チェックフラグのプロパティ
    /// </summary>
    public TutorialADVFlg m_checkFlg { get; private set; }

    /// <summary>
    /// 読み込みシナリオのプロパティ
    /// </summary>
    public string loadScenario { get; private set; }

    /// <summary>
    /// 次のシーンのプロパティ
    /// </summary>
    public string nextSceneName { get; private set; }

    /// <summary>
    /// チェックフラグのチェックメソッド
    /// </summary>
    /// <param name="flg"></param>
    /// <returns>フラグ有無bool</returns>
    public bool CheckFlg(TutorialADVFlg flg)
    {
        // True when every bit of m_checkFlg is also set in flg. When m_checkFlg has no bits set,
        // any flg returns true.
        return ((flg & m_checkFlg) == m_checkFlg) ? true : false;
    }

    /// <summary>
    /// 次のシーンのセットメソッド
    /// </summary>
    /// <param name="name">シーン名</param>
    /// <param name="overWriteFlg">上書きフラグ</param>
    public void setNextSceneName(string name, bool overWriteFlg = false)
    {
        // The first non-empty name wins unless overWriteFlg is set. Passing an empty name with
        // overWriteFlg set clears the name.
        if (string.IsNullOrEmpty(nextSceneName) || overWriteFlg)
        {
            nextSceneName = name;
        }
    }

    /// <summary>
    /// クローンメソッド
    /// </summary>
    /// <param name="_tData">チュートリアルデータ</param>
    public void clone(TutorialAdvData _tData)
    {
        // Copies all five fields, including loadingType and isLoadingWait, which the
        // three-argument constructor leaves at their defaults.
        m_checkFlg = _tData.m_checkFlg;
        loadScenario = _tData.loadScenario;
        nextSceneName = _tData.nextSceneName;
        loadingType = _tData.loadingType;
        isLoadingWait = _tData.isLoadingWait;
    }
}

/// <summary>
/// チュートリアル進行管理クラス
/// </summary>
public class TutorialProgress
{
    /// <summary>チュートリアルADVフラグ</summary>
    public TutorialADVFlg progressFlg;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public TutorialProgress()
    {

    }
}
