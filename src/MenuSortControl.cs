/*
 * Keeps working copies of the doll and parts master lists beside lists of integer positions, and
 * orders a position list with a family of parts comparators rather than reordering the parts.
 * initSortList, or the two _init calls, must run first: each rebuilds its data list from
 * GlobalGameData and fills the matching index list with 0..n-1. Every parts comparator takes two
 * values from the list being sorted, uses each as a position in sortPartsIndexList, and reads the
 * part at that index of sort_PartsList. The _functionPartsSortParam overloads pick either one key
 * or a chain built through _compareIfCheck, and sort the given list in place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MenuSortControl : UIBase {

	public int m_SortPartsTypeID;
	public List< SO_PartsBaseParam > sort_PartsList = new List<SO_PartsBaseParam>();
	public List< int > sortPartsIndexList = new List<int>();
	public List<SO_DollBoardParams > sort_DollList = new List<SO_DollBoardParams>();
	public List< int > sortDollIndexList = new List<int>();
	public int m_FilterPartsTypeID = -1;
	public int m_FilterRarelityID = -1;

	// true: equal keys fall back to master ID
	// false: equal keys stay equal
	bool EQsort = true;

  ////////////////////////////////////////
  #region sort
  	////////////////////////////
	public virtual void initSortList()
	{
		// Dolls are rebuilt before parts, but the two rebuilds touch separate lists, so either
		// order leaves the same state.
		_initDollList();
		_initPartsList();
	}

	public void _initDollList()
	{
		// Both lists are cleared together so the index list has the same length as the data list
		// and holds i at position i; any earlier sort order is discarded.
		sort_DollList.Clear();
		sortDollIndexList.Clear();
		// The count is read from GlobalGameData on every pass; when it is zero both lists stay
		// empty and _getDoll returns null for any non-negative index.
		for(int i=0; i<GlobalGameData.GetBaseDollNum(); i++)
		{
			sort_DollList.Add( GlobalGameData.GetBaseDollParam(i) );
			sortDollIndexList.Add(i);
		}
	}

	public void _initPartsList()
	{
       	// Same rebuild as _initDollList, reading l_PartsList directly; afterwards
       	// sortPartsIndexList is 0..Count-1 and any previous parts sort is lost.
       	sort_PartsList.Clear();
       	sortPartsIndexList.Clear();
				for(int i=0; i<GlobalGameData.gData.m_gmdata.l_PartsList.Count; i++)
				{
					sort_PartsList.Add( GlobalGameData.gData.m_gmdata.l_PartsList[i] );
					sortPartsIndexList.Add(i);
				}
	}

	/// <summary>
	/// The count comes from the data list, not the index list; the two match only while both are
	/// filled by _initPartsList.
	/// </summary>
	public int _getNumParts()
	{
		return sort_PartsList.Count;
	}

	public SO_PartsBaseParam _getParts( int idx )
	{
		// Only the upper bound is checked: an index at or past Count gives null, while a negative
		// index reaches the List indexer, which throws ArgumentOutOfRangeException. Once
		// sortPartsIndexList is sorted, position 0 here returns the first part in sorted order.
		if( idx >= sort_PartsList.Count ) return null;
		return sort_PartsList[  sortPartsIndexList[idx] ];
	}

	public int _getNumDoll()
	{
		return sort_DollList.Count;
	}

	public SO_DollBoardParams _getDoll( int idx )
	{
		// Same lookup as _getParts for dolls: null at or past Count, an exception on a negative
		// index, otherwise the doll whose index sits at position idx of sortDollIndexList.
		if( idx >= sort_DollList.Count ) return null;
		return sort_DollList[ sortDollIndexList[idx] ];
	}

	// sort : defautl
	protected int _comparePartsByDefault(int a, int b)
	{
		// The default order is plain ascending i_type with no master-ID tiebreak, and List.Sort is
		// not stable, so parts of the same type can come out in any order.
		return _comparePartsByType_UP(a, b);
	}

	// sort : shape ascending
	protected int _comparePartsBySize_UP(int a, int b)
	{
		// Ties on shape_id return 0 whatever EQsort holds.
		SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
		SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if(
			aa.shape_id > bb.shape_id )
		{
			return 1;	
		}
		else if(
			aa.shape_id < bb.shape_id )
		{
			return -1;	
		}
		return 0;
	}

	// sort : type ascending
	protected int _comparePartsByType_UP(int a, int b)
	{
		// Same key as _comparePartsByType, but ties always return 0 here and EQsort is never
		// consulted.
		SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
		SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if(
			aa.i_type > bb.i_type )
		{
			return 1;	
		}
		else if(
			aa.i_type < bb.i_type )
		{
			return -1;	
		}
		return 0;
	}

	/// <summary>
	/// Final tiebreak for most comparators below: ascending i_masterID, returning 0 only when both
	/// parts share a master ID.
	/// </summary>
	protected int _comparePartsByMasterID(int a, int b)
	{
		SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
		SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.i_masterID > bb.i_masterID )
		{
			return 1;	
		}
		else if( aa.i_masterID < bb.i_masterID )
		{
			return -1;	
		}
		return 0;
	}

	/// <summary>
	/// Ascending id, falling back to ascending master ID whenever ids are equal, regardless of
	/// EQsort.
	/// </summary>
	protected int _comparePartsByUserID(int a, int b)
	{
		SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
		SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.id > bb.id )
		{
			return 1;	
		}
		else if( aa.id < bb.id )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
	}

	/// <summary>
	/// Mirror of _comparePartsByUserID with the id tests flipped for descending order; the
	/// master-ID fallback stays ascending, so equal ids still put the lower master ID first.
	/// </summary>
	protected int _comparePartsByUserID_R(int a, int b)
	{
		SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
		SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.id < bb.id )
		{
			return 1;	
		}
		else if( aa.id > bb.id )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
	}

	// sort : name
	protected int _comparePartsByName(int a, int b)
	{
		SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
		SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		// String.Compare here is culture-sensitive and may return any signed int, not only -1, 0
		// or 1; there is no master-ID fallback, so equal names compare as 0.
		return String.Compare(aa.s_PartsName, bb.s_PartsName);
	}

	// sort : rarity
	protected int _comparePartsByRarity(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		// Ascending i_Rare; on a tie the EQsort flag decides whether master ID breaks it or the
		// pair stays equal.
		if( aa.i_Rare > bb.i_Rare )
		{
        	return 1;	
		}
		else if( aa.i_Rare < bb.i_Rare )
		{
			return -1;	
		}
		if( EQsort ) return _comparePartsByMasterID(a, b);
		return 0;
	}
	// sort : rarity
	protected int _comparePartsByRarity_R(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		// Descending i_Rare: a part with i_Rare 5 against one with 3 fails the first test and
		// returns -1, so the 5 comes first. The tiebreak is ascending master ID, only while EQsort
		// is true.
		if( aa.i_Rare < bb.i_Rare )
		{
        	return 1;	
		}
		else if( aa.i_Rare > bb.i_Rare )
		{
			return -1;	
		}
		if( EQsort ) return _comparePartsByMasterID(a, b);
		return 0;
	}

	// sort : type
	protected int _comparePartsByType(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		// Same key as _comparePartsByType_UP, but ties go on to master ID while EQsort is true.
		if( aa.i_type > bb.i_type )
		{
        	return 1;	
		}
		if( aa.i_type < bb.i_type )
		{
			return -1;	
		}
		if( EQsort ) return _comparePartsByMasterID(a, b);
		return 0;
	}

	// sort : shape
	protected int _comparePartsByShape(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.shape_id > bb.shape_id )
		{
        	return 1;	
		}
		if( aa.shape_id < bb.shape_id )
		{
			return -1;	
		}
		if( EQsort ) return _comparePartsByMasterID(a, b);
		return 0;
	}

	// sort : shapeEx
	protected int _comparePartsByShapeEx(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		// shape_id 2 is given the key 3, so shapes 2 and 3 compare as equal: ids 1, 2, 3, 4 become
		// keys 1, 3, 3, 4, and a 2 against a 3 is then settled by master ID only while EQsort is
		// true, otherwise left at 0.
		int aShape = ( aa.shape_id == 2 ? 3 : aa.shape_id );
		int bShape = ( bb.shape_id == 2 ? 3 : bb.shape_id );
		if( aShape > bShape )
		{
        	return 1;	
		}
		if( aShape < bShape )
		{
			return -1;	
		}
		if( EQsort ) return _comparePartsByMasterID(a, b);
		return 0;
	}

	// sort : total
	protected int _comparePartsByTotal(int a, int b)
	{
      	SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
       	SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		// Ascending total with an unconditional master-ID tiebreak; this single comparator is the
		// whole Total sort.
		if( aa.total > bb.total )
		{
	       	return 1;	
		}
		if( aa.total < bb.total )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
 	}

	// sort : 4-item combined
	protected int _comparePartsByMix(int a, int b)
	{
		// Keys in order are type, shape, name, then rarity with its result flipped, each consulted
		// only when all earlier ones returned 0. With EQsort true, type and shape ties already
		// fall to master ID, so name and rarity are reached only for parts sharing a master ID.
		int ret;

		// type
		ret = _comparePartsByType( a, b );
		if( ret == 0 ) 
		{
			// shape
			ret = _comparePartsByShape( a, b );
			if( ret == 0 ) 
			{
				// name
				ret = _comparePartsByName( a, b );
				if( ret == 0 ) 
				{
		            // _comparePartsByRarity returns only 1, -1 or 0, so the flip yields descending
		            // rarity, and its master-ID fallback is flipped to descending as well.
		            ret = _comparePartsByRarity( a, b );
				    return _compareReverse( ret );
				}
				else return ret;
			}
			else return ret;
		}
		else return ret;
	}
	////////////////////////////
	// compare parts : HP
	protected int _comparePartsByHp(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		// HP and the stat comparators after it share one shape: ascending in the plain form,
		// descending in the _R form, and ascending master ID on ties no matter what EQsort holds.
		if( aa.i_Hp > bb.i_Hp )
		{
           	return 1;	
		}
		if( aa.i_Hp < bb.i_Hp )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
	}
	////////////////////////////
	// compare parts : HP Descending
	protected int _comparePartsByHp_R(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.i_Hp < bb.i_Hp )
		{
           	return 1;	
		}
		if( aa.i_Hp > bb.i_Hp )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
	}

	// compare parts : Ability
	protected int _comparePartsByAbility(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.ability > bb.ability )
		{
           	return 1;	
		}
		if( aa.ability < bb.ability )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
	}

	// compare parts : Ability Descending
	protected int _comparePartsByAbility_R(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.ability < bb.ability )
		{
           	return 1;	
		}
		if( aa.ability > bb.ability )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
	}

	// compare parts : Melee
	protected int _comparePartsByMelee(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.melee > bb.melee )
		{
           	return 1;	
		}
		if( aa.melee < bb.melee )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
	}

	// compare parts : Melee Descending
	protected int _comparePartsByMelee_R(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.melee < bb.melee )
		{
           	return 1;	
		}
		if( aa.melee > bb.melee )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
	}

	// compare parts : Shot
	protected int _comparePartsByShot(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.shot > bb.shot )
		{
           	return 1;	
		}
		if( aa.shot < bb.shot )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
	}

	// compare parts : Shot Descending
	protected int _comparePartsByShot_R(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.shot < bb.shot )
		{
           	return 1;	
		}
		if( aa.shot > bb.shot )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
	}

	// compare parts : Speed
	protected int _comparePartsBySpeed(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.speed > bb.speed )
		{
           	return 1;	
		}
		if( aa.speed < bb.speed )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
	}
	// compare parts : Speed Descending
	protected int _comparePartsBySpeed_R(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.speed < bb.speed )
		{
           	return 1;	
		}
		if( aa.speed > bb.speed )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
	}

	// sort : defence
	protected int _comparePartsByDefence(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.defence > bb.defence )
		{
           	return 1;	
		}
		if( aa.defence < bb.defence )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
	}

	// sort : defence Descending
	protected int _comparePartsByDefence_R(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.defence < bb.defence )
		{
           	return 1;	
		}
		if( aa.defence > bb.defence )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
	}

	// sort : level
	protected int _comparePartsByLevel(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.i_nowLevel > bb.i_nowLevel )
		{
           	return 1;	
		}
		if( aa.i_nowLevel < bb.i_nowLevel )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
	}
	// sort : level Descending
	protected int _comparePartsByLevel_R(int a, int b)
	{
        SO_PartsBaseParam aa = sort_PartsList[sortPartsIndexList[a]];
        SO_PartsBaseParam bb = sort_PartsList[sortPartsIndexList[b]];
		if( aa.i_nowLevel < bb.i_nowLevel )
		{
           	return 1;	
		}
		if( aa.i_nowLevel > bb.i_nowLevel )
		{
			return -1;	
		}
		return _comparePartsByMasterID(a, b);
	}

	// sort : reverse
	protected int _compareReverse(int ret)
	{
		// Only exact 1 and -1 are swapped; any other value, including larger magnitudes such as
		// String.Compare may return, becomes 0, which would turn a real ordering into a tie.
		if( ret == 1 ) return -1;
		if( ret == -1 ) return 1;
		return 0;
	}

	protected int _comparePartsMix_ByName(int a, int b)
	{
		// Type, then shape with shapes 2 and 3 merged, then name, then master ID; under the enum
		// overload EQsort is false, so type and shape ties really do reach the name step.
		Func< int, int, int > callback01 = _comparePartsByType;
		Func< int, int, int > callback02 = _comparePartsByShapeEx;
		Func< int, int, int > callback03 = _comparePartsByName;
		Func< int, int, int > callback04 = _comparePartsByMasterID;
		return _compareIfCheck( a,b, callback01, callback02, callback03, callback04 );
	}
	// sort : userID ASC
	protected int _comparePartsMix_ByUserIdASC(int a, int b)
	{
		// _comparePartsByUserID already falls back to master ID, so descending rarity is reached
		// only when both id and master ID match; the third and fourth steps are the same master-ID
		// comparison.
		Func< int, int, int > callback01 = _comparePartsByUserID;
		Func< int, int, int > callback02 = _comparePartsByRarity_R;
		Func< int, int, int > callback03 = _comparePartsByMasterID;
		Func< int, int, int > callback04 = _comparePartsByMasterID;
		return _compareIfCheck( a,b, callback01, callback02, callback03, callback04 );
	}
	// sort : userID DESC
	protected int _comparePartsMix_ByUserIdDESC(int a, int b)
	{
		Func< int, int, int > callback01 = _comparePartsByUserID_R;
		Func< int, int, int > callback02 = _comparePartsByRarity_R;
		Func< int, int, int > callback03 = _comparePartsByMasterID;
		Func< int, int, int > callback04 = _comparePartsByMasterID;
		return _compareIfCheck( a,b, callback01, callback02, callback03, callback04 );
	}
	// sort : rarity
	protected int _comparePartsMix_ByRarity(int a, int b)
	{
		// Rarity descending, then type, then shape, then master ID; the middle steps are reachable
		// only because EQsort is false, since otherwise the rarity step would settle every tie by
		// master ID itself.
		Func< int, int, int > callback01 = _comparePartsByRarity_R;
		Func< int, int, int > callback02 = _comparePartsByType;
		Func< int, int, int > callback03 = _comparePartsByShape;
		Func< int, int, int > callback04 = _comparePartsByMasterID;
		return _compareIfCheck( a,b, callback01, callback02, callback03, callback04 );
	}
	// sort : level
	protected int _comparePartsMix_ByLevel(int a, int b)
	{
		// As in the HP, ability, speed, melee, shot and defence chains below, the first comparator
		// already breaks ties by master ID, so the rarity step matters only for parts whose master
		// IDs are also equal.
		Func< int, int, int > callback01 = _comparePartsByLevel_R;
		Func< int, int, int > callback02 = _comparePartsByRarity_R;
		Func< int, int, int > callback03 = _comparePartsByMasterID;
		Func< int, int, int > callback04 = _comparePartsByMasterID;
		return _compareIfCheck( a,b, callback01, callback02, callback03, callback04 );
	}
	// sort : hp
	protected int _comparePartsMix_ByHP(int a, int b)
	{
		Func< int, int, int > callback01 = _comparePartsByHp_R;
		Func< int, int, int > callback02 = _comparePartsByRarity_R;
		Func< int, int, int > callback03 = _comparePartsByMasterID;
		Func< int, int, int > callback04 = _comparePartsByMasterID;
		return _compareIfCheck( a,b, callback01, callback02, callback03, callback04 );
	}
	// sort : ability
	protected int _comparePartsMix_ByAbility(int a, int b)
	{
		Func< int, int, int > callback01 = _comparePartsByAbility_R;
		Func< int, int, int > callback02 = _comparePartsByRarity_R;
		Func< int, int, int > callback03 = _comparePartsByMasterID;
		Func< int, int, int > callback04 = _comparePartsByMasterID;
		return _compareIfCheck( a,b, callback01, callback02, callback03, callback04 );
	}
	// sort : speed
	protected int _comparePartsMix_BySpeed(int a, int b)
	{
		Func< int, int, int > callback01 = _comparePartsBySpeed_R;
		Func< int, int, int > callback02 = _comparePartsByRarity_R;
		Func< int, int, int > callback03 = _comparePartsByMasterID;
		Func< int, int, int > callback04 = _comparePartsByMasterID;
		return _compareIfCheck( a,b, callback01, callback02, callback03, callback04 );
	}
	// sort : melee
	protected int _comparePartsMix_ByMelee(int a, int b)
	{
		Func< int, int, int > callback01 = _comparePartsByMelee_R;
		Func< int, int, int > callback02 = _comparePartsByRarity_R;
		Func< int, int, int > callback03 = _comparePartsByMasterID;
		Func< int, int, int > callback04 = _comparePartsByMasterID;
		return _compareIfCheck( a,b, callback01, callback02, callback03, callback04 );
	}
	// sort : shot
	protected int _comparePartsMix_ByShot(int a, int b)
	{
		Func< int, int, int > callback01 = _comparePartsByShot_R;
		Func< int, int, int > callback02 = _comparePartsByRarity_R;
		Func< int, int, int > callback03 = _comparePartsByMasterID;
		Func< int, int, int > callback04 = _comparePartsByMasterID;
		return _compareIfCheck( a,b, callback01, callback02, callback03, callback04 );
	}
	// sort : defence
	protected int _comparePartsMix_ByDefence(int a, int b)
	{
		Func< int, int, int > callback01 = _comparePartsByDefence_R;
		Func< int, int, int > callback02 = _comparePartsByRarity_R;
		Func< int, int, int > callback03 = _comparePartsByMasterID;
		Func< int, int, int > callback04 = _comparePartsByMasterID;
		return _compareIfCheck( a,b, callback01, callback02, callback03, callback04 );
	}
	// common
	int _compareIfCheck( int a, int b, Func< int, int, int > callback01, Func< int, int, int > callback02, Func< int, int, int > callback03, Func< int, int, int > callback04 )
	{
		int ret;

		// Each callback runs only while every earlier one returned 0; the first nonzero result is
		// returned unchanged, and the fourth callback's result is returned even when it is 0.
		ret = callback01( a, b );
		if( ret == 0 ) 
		{
			ret = callback02( a, b );
			if( ret == 0 ) 
			{
	            ret = callback03( a, b );
				if( ret == 0 ) 
				{
					ret = callback04( a, b );
				    return ret;
				}
				else return ret;
			}
			else return ret;
		}
		else return ret;
	}

	// set sort type
	public void _functionPartsSortParam( ref List< int > idxList, int sortID )
	{
		// Sorts idxList in place by a numeric ID: 22 and 6 both give ascending i_type, 10 gives
		// ascending shape_id, and any other ID leaves the list untouched. EQsort is not changed
		// here.
		switch( sortID )
		{
		case 22:
			// default sort (type)
			idxList.Sort(_comparePartsByDefault);
			break;
		case 6:
			idxList.Sort(_comparePartsByType_UP);
			break;
		case 10:	// size sort
			idxList.Sort(_comparePartsBySize_UP);
			break;
		}
	}

	public void _functionPartsSortParam( ref List< int > idxList, Defs.NodeListSortType sortType )
	{
		// EQsort is set false here and nothing shown sets it back, so after this overload first
		// runs, the rarity, type, shape and shape-ex comparators leave ties at 0 for every later
		// comparison.
		EQsort = false;

		switch( sortType )
		{
		case Defs.NodeListSortType.UserIdASC:
			idxList.Sort(_comparePartsMix_ByUserIdASC);
			break;
		case Defs.NodeListSortType.UserIdDESC:
			idxList.Sort(_comparePartsMix_ByUserIdDESC);
			break;
		case Defs.NodeListSortType.MasterId:
			idxList.Sort(_comparePartsByMasterID);
			break;
		case Defs.NodeListSortType.Name:
			idxList.Sort(_comparePartsMix_ByName);
			break;
		case Defs.NodeListSortType.Rarity:
			idxList.Sort(_comparePartsMix_ByRarity);
			break;
		case Defs.NodeListSortType.PartsType:
			// With EQsort false, parts of equal type compare as 0 and keep no defined order under
			// the unstable List.Sort.
			idxList.Sort(_comparePartsByType);
			break;
		case Defs.NodeListSortType.Total:
			// Total orders by the total value.
			idxList.Sort(_comparePartsByTotal);
			break;
		case Defs.NodeListSortType.Hp:
			idxList.Sort(_comparePartsMix_ByHP);
			break;
		case Defs.NodeListSortType.Ability:
			idxList.Sort(_comparePartsMix_ByAbility);
			break;
		case Defs.NodeListSortType.Melee:
			idxList.Sort(_comparePartsMix_ByMelee);
			break;
		case Defs.NodeListSortType.Shot:
			idxList.Sort(_comparePartsMix_ByShot);
			break;
		case Defs.NodeListSortType.Speed:
			idxList.Sort(_comparePartsMix_BySpeed);
			break;
		case Defs.NodeListSortType.Defence:
			idxList.Sort(_comparePartsMix_ByDefence);
			break;
		case Defs.NodeListSortType.PartsLevel:
			idxList.Sort(_comparePartsMix_ByLevel);
			break;
		default:
			// Any value not listed above falls back to ascending type with no tiebreak.
			idxList.Sort(_comparePartsByDefault);
			break;
		}
	}
  #endregion
  	////////////////////////////
}
