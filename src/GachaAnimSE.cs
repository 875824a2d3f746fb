/*
 * Plays the numbered gacha sound effects. PlaySE02 loops and the others play once.
 */
using UnityEngine;

public class GachaAnimSE : MonoBehaviour
{
    public int Rarity = 1;

    public void PlaySE02()
    {
        SoundManager.PlaySE(SeNo.SKD_Gacha_SE02, 0f, 1f, false, isLoop:true);
    }

    public void PlaySE03()
    {
        SoundManager.PlaySE(SeNo.SKD_Gacha_SE03, 0f, 1f, false, isLoop:false);
    }

    public void PlaySE04()
    {
        SoundManager.PlaySE(SeNo.SKD_Gacha_SE04, 0f, 1f, false, isLoop:false);
    }

    public void PlaySE05()
    {
        SoundManager.PlaySE(SeNo.SKD_Gacha_SE05, 0f, 1f, false, isLoop:false);
    }

    /// <summary>
    /// Chooses the variant from Rarity, which GachaAnimResult sets for each result. TYPE_THREE uses
    /// 06b, TYPE_FOUR uses 06c and anything else uses 06a.
    /// </summary>
    public void PlaySE06()
    {
        if (Rarity == (int)Defs.ExchangeRarity.TYPE_THREE)
        {
            SoundManager.PlaySE(SeNo.SKD_Gacha_SE06b, 0f, 1f, false, isLoop:false);
        }
        else if (Rarity == (int)Defs.ExchangeRarity.TYPE_FOUR)
        {
            SoundManager.PlaySE(SeNo.SKD_Gacha_SE06c, 0f, 1f, false, isLoop:false);
        }
        else
        {
            SoundManager.PlaySE(SeNo.SKD_Gacha_SE06a, 0f, 1f, false, isLoop:false);
        }
    }
}
