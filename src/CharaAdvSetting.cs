/*
 * Prepares a character model for adventure scenes: it adds an AnimBase, turns off every ChainBone
 * below it, and lets callers retexture all its skinned meshes.
 */
using UnityEngine;

public class CharaAdvSetting : MonoBehaviour {

	private SkinnedMeshRenderer[] _textures;

	//　初期化
	void Awake() 
	{
		base.gameObject.AddComponent<AnimBase>();
		
		ChainBone[] bones = this.transform.GetComponentsInChildren<ChainBone>();
		foreach (ChainBone _bone in bones)
		{
			_bone.enabled = false;
		}

		_textures = this.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
	}

	public Texture texture 
	{
		set
		{
			// Each renderer's material also switches to this shader.
			Shader _shader = Shader.Find("Custom/UnlitMaskColorBlender");

			foreach (SkinnedMeshRenderer mesh in _textures) {
				mesh.material.shader = _shader;
				mesh.material.mainTexture = (Texture)value;
			}
		}
	}
}
