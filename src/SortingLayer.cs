/*
 * Pushes a serialized sorting layer name and order to every Renderer on this object, in the editor
 * and at runtime. It does this on Awake and whenever inspector values change.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(Renderer))]
public class SortingLayer : MonoBehaviour
{
	[SerializeField]
	private int orderInLayer;

	private Renderer _renderer;

	[SerializeField, SortingLayer]
	private string layerName = "Default";

	void Awake()
	{
		LayerName = layerName;

		OrderInLayer = orderInLayer;
	}

	void OnValidate()
	{
		LayerName = layerName;

		OrderInLayer = orderInLayer;
	}

	public string LayerName
	{
		get 
		{
			
			return layerName; 

		}

		set 
		{
			
			layerName = value;

			// Each set stores the value, then applies it to every Renderer on this GameObject, but
			// not to its children.
			var renderers = GetComponents<Renderer>();
			foreach (var renderer in renderers) 
			{
				
				renderer.sortingLayerName = layerName;

			}

		}
	
	}

	public int OrderInLayer
	{
		get 
		{
			
			return orderInLayer;

		}

		set 
		{
			
			orderInLayer = value;

			var renderers = GetComponents<Renderer>();
			foreach (var renderer in renderers) 
			{
				
				renderer.sortingOrder = orderInLayer;

			}

		}
	
	}

}

internal class SortingLayerAttribute : PropertyAttribute 
{


}
