/*
 * Shows an enemy's attribute as a textured marker and lets callers pause or hide its tween
 * animations. SetAttribute picks one of three textures and leaves the material unchanged for any
 * other attribute. SetPause toggles every scale and color tween, and SetActive toggles the
 * renderer and the color tweens' objects.
 */
using UnityEngine;

public class IngameEnemySymbol : MonoBehaviour
{
	[SerializeField]
	private Texture _heatTex;

	[SerializeField]
	private Texture _pulseTex;

	[SerializeField]
	private Texture _blowTex;

	[SerializeField]
	private Renderer _renderer;

	[SerializeField]
	private uTools.uTweenScaleTransform[] _scaleAnim;

	[SerializeField]
	private uTools.uTweenColor[] _colorAnim;

	public void SetAttribute(Defs.Attribute atr)
	{
		Texture texture = null;
		switch (atr)
		{
		case Defs.Attribute.Heat:
			texture = _heatTex;
			break;
		case Defs.Attribute.Pulse:
			texture = _pulseTex;
			break;
		case Defs.Attribute.Blow:
			texture = _blowTex;
			break;
		}

		if (texture != null)
		{
			// Each call builds a new material with this shader rather than changing the existing
			// one.
			_renderer.material = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
			_renderer.material.mainTexture = texture;
		}
	}

	public void SetPause(bool sw) {
		if( sw ){
			for( int i = 0; i < _scaleAnim.Length; i++ ) {
				_scaleAnim[i].enabled = false;
			}	
			for( int i = 0; i < _colorAnim.Length; i++ ) {
				_colorAnim[i].enabled = false;
			}
		} else {
			for( int i = 0; i < _scaleAnim.Length; i++ ) {
				_scaleAnim[i].enabled = true;
			}	
			for( int i = 0; i < _colorAnim.Length; i++ ) {
				_colorAnim[i].enabled = true;
			}
		}
	}

	public void SetActive(bool _active)
	{
		_renderer.enabled = _active;
		foreach (uTools.uTweenColor uTweenColor in _colorAnim)
		{
			uTweenColor.gameObject.SetActive(_active);
		}
	}
}
