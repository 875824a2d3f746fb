/*
 * Base component that caches its GameObject and Transform on first access and can find a
 * descendant Transform by name.
 */
using UnityEngine;

public class MonoBehaviourBase : MonoBehaviour
{
	/// <summary>
	/// Filled lazily by MyGameObject; MyTransform below does the same for the Transform.
	/// </summary>
	private GameObject __object  = null;
	[HideInInspector]
	public  GameObject MyGameObject
	{
		get
		{
			if (__object == null)
			{
				__object = gameObject;
			}
			
			return __object;
		}
	}
	
	private Transform  __MyTransform = null;
	[HideInInspector]
	public Transform  MyTransform
	{
		get
		{
			if (__MyTransform == null)
			{
				__MyTransform = transform;
			}
			
			return __MyTransform;
		}
	}
	
	/// <summary>
	/// 自分の子を名前で検索
	/// </summary>
	public Transform GetChildTransform(string _targetName)
	{
		return GetChildTransform(MyTransform, _targetName);
	}
	
	/// <summary>
	/// Checks children in order and searches a non-matching child's whole subtree before its next
	/// sibling, so the first match in depth-first order wins; returns null when nothing matches.
	/// </summary>
	public Transform GetChildTransform(Transform _targetTransform, string _targetName)
	{
		Transform retTransform = null;
		for(int i = 0; i < _targetTransform.childCount; ++i)
		{
			if(_targetTransform.GetChild(i).name == _targetName)
			{
				retTransform = _targetTransform.GetChild(i);
				break;
			}
			else
			{
				if(_targetTransform.GetChild(i).childCount > 0)
				{
					retTransform = GetChildTransform(_targetTransform.GetChild(i), _targetName);
					if(retTransform != null)
					{
						break;
					}
				}
			}
		}
		return retTransform;
	}
}
