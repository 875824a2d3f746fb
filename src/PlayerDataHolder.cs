/*
 * Serialized asset holding one player's model texture, actor prefab, cut-in texture and cut-in
 * alpha texture, and icon sprite. Each is set in the Unity inspector and read through its
 * property.
 */
using UnityEngine;

public class PlayerDataHolder : ScriptableObject
{
    [SerializeField]
    Texture _modelTexture;
    [SerializeField]
    GameObject _actorObject;
    [SerializeField]
    Texture _cutInTexture;
    [SerializeField]
    Texture _cutInAlphaTexture;

    [SerializeField]
    Sprite _iconSprite;

    public Texture ModelTexture
    { get { return _modelTexture; } }
    public GameObject ActorObject
    { get { return _actorObject; } }
    public Texture CutInTexture
    {
        get { return _cutInTexture; }
        set { }
    }
    public Texture CutInAlphaTexture
    { get { return _cutInAlphaTexture; } }
    public Sprite IconSprite
    { get { return _iconSprite; } }


}
