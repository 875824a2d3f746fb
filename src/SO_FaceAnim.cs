/*
 * Lists facial animations: each AnimSetting ties a FacialAnim value to the shape keys it changes
 * and a cheek colour strength. No lookup is provided, so readers scan animSettings themselves.
 */
using System;
using UnityEngine;

public class SO_FaceAnim : ScriptableObject
{
    // メンバ変数
    // ----------
    public AnimSetting[] animSettings;


    // 内部クラス
    // ------------------
    /// <summary>
    /// アニメの設定
    /// </summary>
    [Serializable]
    public class AnimSetting
    {
        [SerializeField]
        public IngameDefs.FacialAnim anim;      // アニメ名
        [SerializeField]
        public string[] shapeName;              // 変化するシェイプキー名
        [SerializeField]
        public float cheekAlpha;                // 頬の発色度合い
    }
}
