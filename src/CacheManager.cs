using UnityEngine;
using System.Collections.Generic;

// 画面をまたいで使い回すためのデータを持つバッファマネージャー
public class CacheManager : SingletonMonoBehaviour<CacheManager>
{
	/// <summary>
	/// Holds one value handed from one screen to the next; cleared on Awake and by default on read.
	/// </summary>
	private object        _unitCache;
	private Dictionary< string, object > _groupCache;

	protected override void initOnAwake ()
	{
		ClearCache();
	}

	/// <summary>
	/// Sets the unit cache.
	/// </summary>
	/// <param name="cacheData">Cache data.</param>
	public void SetUnitCache ( object cacheData )
	{
		if ( cacheData == null )
		{
			return;
		}

		_unitCache = cacheData;
	}

	/// <summary>
	/// Gets the unit cache.
	/// </summary>
	/// <returns>The unit cache.</returns>
	/// <param name="isClear">If set to <c>true</c> is clear.</param>
	public object GetUnitCache ( bool isClear = true )
	{
		// Returns a deep copy, so callers can change the result without touching the stored value;
		// a null store gives whatever DeepCopy makes of null.
		object cache = DeepCopyUtils.DeepCopy( _unitCache );

		if ( isClear )
		{
			_unitCache = null;
		}

		return cache;
	}

	/// <summary>
	/// Sets the group cache.
	/// </summary>
	/// <param name="cacheGroup">Cache group.</param>
	/// <param name="cacheData">Cache data.</param>
	public void SetGroupCache ( string cacheGroup, object cacheData )
	{
		// A null group name is not rejected here and would throw in the dictionary; empty names
		// and null data are ignored, leaving any earlier entry in place.
		if ( cacheGroup == string.Empty || cacheData == null )
		{
			return;
		}

		_groupCache[cacheGroup] = cacheData;
	}

	/// <summary>
	/// Gets the group cache.
	/// </summary>
	/// <returns>The group cache.</returns>
	/// <param name="cacheGroup">Cache group.</param>
	/// <param name="isClear">If set to <c>true</c> is clear.</param>
	public object GetGroupCache ( string cacheGroup, bool isClear = true )
	{
		// Missing groups return null, the same as a cleared one, so callers cannot tell them
		// apart.
		if(_groupCache.ContainsKey (cacheGroup))
		{
			object cache = DeepCopyUtils.DeepCopy( _groupCache[cacheGroup] );
			
			if ( isClear )
			{
				_groupCache[cacheGroup] = null;
				_groupCache.Remove( cacheGroup );
			}
			
			return cache;
		}
		else
		{
			return null;
		}
	}

	public void ClearCache ()
	{
		_unitCache  = null;
		// A fresh dictionary drops every group at once, including ones other screens have not yet
		// read.
		_groupCache = new Dictionary<string, object>();
	}
	
	T parseObject < T > ( object data )
	{
		T temp = default( T );
		var cacheData = ( T ) data;

		if ( cacheData != null )
			temp = ( T ) DeepCopyUtils.DeepCopy( cacheData );

		return temp;
	}
}
