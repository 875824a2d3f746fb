/*
 * Holds sprite lists for doll icons and returns a colour or sprite per doll; each getter ignores
 * its idx argument.
 */
using UnityEngine;
using System.Collections.Generic;
///////////////////////////////////////////////////////////////////////////////////////
//どんなときのDollList
// ・顔アイコン
// ・メーカーアイコン
// ・真空管アイコン

public class DollIconImageList : MonoBehaviour
{
    const int cc_Normal = 0;
    const int cc_Rare = 1;
    const int cc_SR = 2;
    const int cc_SSR = 3;

    [SerializeField]
    [Tooltip ( "顔アイコンのスプライトリスト" )]
    public List<Sprite> m_FaceImage = new List<Sprite>();

    [SerializeField]
    [Tooltip("メーカーロゴのスプライトリスト")]
    public List<Sprite> m_LogoImage = new List<Sprite>();

    [SerializeField]
    [Tooltip ( "真空管タイプのアイコンリスト" )]
    public List<Sprite> m_TypeImage = new List<Sprite> ();

    [SerializeField]
    [Tooltip("顔アイコンのファイル名リスト")]
    public List<string> m_FaceStrings = new List<string>();

    public Color getDollIcon_BaseColor ( int idx )
    {
        Color c_Normal = Color.grey;
        Color c_Rare = Color.white;
        Color c_SR = new Color(1.0f, 0.49803922f, 0.15294118f);
        Color c_SSR = Color.yellow;

        // rarity is fixed at 0 instead of coming from idx, so the switch returns c_Normal (grey);
        // the default label also maps unknown values to grey.
        int rarity = 0;

        switch ( rarity )
        {
            case cc_Normal:
            default:
                return c_Normal;
            case cc_Rare:
                return c_Rare;
            case cc_SR:
                return c_SR;
            case cc_SSR:
                return c_SSR;
        }
    }

    public Sprite getDollIcon_MakerLogo ( int idx )
    {
        //使われていないので想定外の値を指定して再リリース時にエラー
        int logoIndex = 0;
        // Always returns the first logo, so m_LogoImage needs at least one entry or the indexer
        // throws.
        return m_LogoImage[logoIndex];
    }


    public Sprite getDollIcon_SKDType ( int idx )
    {
        //値にバラつきがあるので0に
        idx = 0;
        // idx is overwritten with 0, so the first type sprite comes back for every doll, and
        // m_TypeImage must not be empty.
        return m_TypeImage [ idx ];
    }
}
