/*
 * Gathers in one asset the references that in-game presentation needs: direction prefabs, the
 * effect database, four material arrays and three per-attribute aura prefab arrays. Every member
 * is a get-only property over an Inspector-assigned field. Arrays come back as the stored array
 * itself, so writing an element changes the shared data.
 */
using UnityEngine;

/// <summary>
/// エフェクト向け参照項目DB
/// </summary>
public class SO_IngameEffectResource : ScriptableObject {
	public GameObject	VSDirection{ get{ return _vsDirection; } }
	[SerializeField] private GameObject _vsDirection;

	public GameObject	WinOrLoseDirection{ get{ return _winOrLoseDirection; } }
	[SerializeField] private GameObject _winOrLoseDirection;

	public GameObject	CountDownDirection{ get{ return _countDownDirection; } }
	[SerializeField] private GameObject _countDownDirection;

	public GameObject	DirectionWorld{ get{ return _directionWorld; } }
	[SerializeField] private GameObject _directionWorld;

	/// <summary>
	/// The referenced SO_IngameEffect still needs its Prepare called before its Get can be used;
	/// nothing here does that.
	/// </summary>
	public SO_IngameEffect	IngameEffect{ get{ return _ingameEffect; } }
	[SerializeField] private SO_IngameEffect _ingameEffect;
	
	public Material[]	AdditiveMaterials{ get{ return _additiveMaterials; } }
	[SerializeField] private Material[]	_additiveMaterials;

	public Material[]	AdditiveColMaterials{ get{ return _additiveColMaterials; } }
	[SerializeField] private Material[]	_additiveColMaterials;

	public Material[]	AdditiveMultiplyMaterials{ get{ return _additiveMultiplyMaterials; } }
	[SerializeField] private Material[]	_additiveMultiplyMaterials;

	public Material[]	TransparentMaskMaterials{ get{ return _transparentMaskMaterials; } }
	[SerializeField] private Material[]	_transparentMaskMaterials;

	/// <summary>
	/// Heat, Pulse and Blow each have an aura array, matching the non-None attributes handled by
	/// EffectSetting.GetEffect.
	/// </summary>
	public GameObject[]	HeatAuraEffects{ get{ return _HeatAuraEffects; } }
	[SerializeField] private GameObject[]	_HeatAuraEffects;
	
	public GameObject[]	PulseAuraEffects{ get{ return _PulseAuraEffects; } }
	[SerializeField] private GameObject[]	_PulseAuraEffects;
	
	public GameObject[]	BlowAuraEffects{ get{ return _BlowAuraEffects; } }
	[SerializeField] private GameObject[]	_BlowAuraEffects;
}
