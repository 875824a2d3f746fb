 /*
  * GameObject helpers that search the hierarchy for a name and set a layer on an object and all
  * its descendants.
  */
 using UnityEngine;
 
 public static class GameObjectExtensions
 {
 	public static GameObject FindDeep(this GameObject _self, string _name, bool _includeInactive = false)
 	{
 		// The list includes the object itself, in depth-first order, so the first match wins.
 		var list = _self.GetComponentsInChildren<Transform>(_includeInactive);
 		foreach (var it in list)
 		{
 			if (it.name == _name)
 				return it.gameObject;
 		}
 		return null;
 	}
 
 
 	//レイヤー変更
 	public static void SetLayerRecursively(this GameObject self, int layer)
 	{
 		self.layer = layer;
 		foreach (Transform n in self.transform)
 			SetLayerRecursively(n.gameObject, layer);
 	}
 	public static void SetLayerRecursively(this GameObject self, string layerName)
 	{
 		// NameToLayer gives -1 for an unknown name, which is passed on as is.
 		SetLayerRecursively(self, LayerMask.NameToLayer(layerName));
 	}
 }
