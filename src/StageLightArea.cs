using UnityEngine;

/// <summary>
/// Colour value for a lighting area, set in the inspector.
/// </summary>
public class StageLightArea : MonoBehaviour 
{
	[SerializeField]
	Color _lightColor;
	public Color LightColor
	{
		get{ return _lightColor; }
	}
}
