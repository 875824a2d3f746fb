/*
 * Searches this transform and all its descendants, inactive ones if asked, returning the first
 * exact name match or null.
 */
using UnityEngine;
					
public static class TransformExtensions
{
	public static Transform FindDeep(this Transform _self,string _name, bool _includeInactive = false)
	{
		var transforms = _self.GetComponentsInChildren<Transform>(_includeInactive);
		foreach(Transform tf in transforms) {
			if(tf.name == _name) {
				return tf;
			}
		}
				
		return null;
	}
}
