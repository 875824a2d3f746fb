/*
 * Forwards each sound event on this level-up object to the matching PlaySE method of
 * DollCompositionAnim, so both objects play the same effects.
 */
using UnityEngine;


public class DollCompositionLevelup : MonoBehaviour
{
	public DollCompositionAnim _DollCompositionAnim;

    #region SE
	public void PlaySE01()
    {
        this._DollCompositionAnim.PlaySE01();
    }
    public void PlaySE02()
    {
        this._DollCompositionAnim.PlaySE02();
    }
    public void PlaySE03()
    {
        this._DollCompositionAnim.PlaySE03();
    }
    public void PlaySE04()
    {
        this._DollCompositionAnim.PlaySE04();
    }
    public void PlaySE05()
    {
        this._DollCompositionAnim.PlaySE05();
    }
    #endregion
}
