/*
 * Serialized asset that holds data shared by players: an animator controller, an enemy symbol
 * prefab and an SO_FaceAnim setting. All three are set in the inspector and exposed only through
 * getters.
 */
using UnityEngine;

public class PlayerCommonDataHolder : ScriptableObject
{
    [SerializeField]
    RuntimeAnimatorController _playerAnimation;
    [SerializeField]
    GameObject _enemySymbol;
    [SerializeField]
    SO_FaceAnim _faceAnimSetting;

    public RuntimeAnimatorController PlayerAnimation
    { get { return _playerAnimation; } }
    public GameObject EnemySymbol
    { get { return _enemySymbol; } }
    public SO_FaceAnim FaceAnimSetting
    { get{ return _faceAnimSetting; } }
}
