/*
 * Stores and restores the puzzle-parts list's filter and sort choices under the "UserSettings"
 * key, and applies them to a PuzzleSortControl. The filter choice is saved as a single
 * '!'-separated string of highlighted filter names plus one generation token; the sort type is
 * saved as the enum value itself. LoadFilterAndSort turns the saved state back into button
 * highlights, SaveFilterAndSort writes the current highlights, and ExecuteSortAndFilter pushes the
 * highlights into the sort control and re-sorts. Button clicks only change highlights, so nothing
 * is applied until ExecuteSortAndFilter is called.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class pzSortDialog : GeneralDialog
{
	public const string SavedPuzzleFilterKey = "PuzzlePartsFilterKey";
	public const string SavedPuzzleSortTypeKey = "PuzzlePartsSortKey";

	private List<GameObject> _filterObjects = new List<GameObject>();

	[SerializeField]
	[Header("ルートメニューObject")]
	GameObject	rootMenu;    

    [SerializeField]
    private PuzzleSortControl _RootSortControl;
    public PuzzleSortControl RootSortControl { get { return _RootSortControl; } }

    [SerializeField]
    private List<PuzzleSortFilterButton> _FilterButtons;
    public List<PuzzleSortFilterButton> FilterButtons { get { return _FilterButtons; } }
    [SerializeField]
    private List<PuzzleSortFilterButton> _SortButtons;
    public List<PuzzleSortFilterButton> SortButtons { get { return _SortButtons; } }

    [SerializeField]
    private PartsGenFilterButtons _GenFilterButtons;
    public PartsGenFilterButtons GenFilterButtons { get { return _GenFilterButtons; } }


	public void LoadFilterAndSort()
	{
        Dictionary<string, object> uiSettings = new Dictionary<string, object>();
        APIManager.Instance.LoadData<Dictionary<string, object>>("UserSettings", ref uiSettings);

		// 何も保存されてない場面では、デフォルトのフィルタで表示しておく。
		if( !uiSettings.ContainsKey( SavedPuzzleFilterKey ) )
		{
			uiSettings.Add( SavedPuzzleFilterKey, string.Empty );
		}

		// An empty string means nothing has been saved yet, and the default selection is used.
		string filterSaveString = uiSettings[ SavedPuzzleFilterKey ] as string;
		if( filterSaveString != string.Empty )
		{
			// For example, "Blow!PartsEquipped!Gen1!" splits into Blow, PartsEquipped, Gen1 and a
			// trailing empty entry. The empty entry is skipped, and each of the others is tried
			// both as a filter name and as a generation token.
			string[] savedFilterStrings = filterSaveString.Split( new char[]{ '!' } );

			// パース
			List<Defs.NodeListFilterType> savedFilters = new List<Defs.NodeListFilterType>();
			foreach( var str in savedFilterStrings )
			{
				if( str == string.Empty ) continue;

                Defs.NodeListFilterType filterType = Defs.NodeListFilterType.Blow;

                if( this.TryGetFilterFromString( str, ref filterType ) )
                {
					savedFilters.Add( filterType );
				}

				// Gen1Gen2に含まれているかを調べて、含まれていたらセット
				if( str.StartsWith("Gen") )
				{
					switch( str )
					{
						case "Gen1":{ this.GenFilterButtons.FilterType = PartsGenFilterButtons.FilterTypes.Gen1; }break;
						case "Gen2":{ this.GenFilterButtons.FilterType = PartsGenFilterButtons.FilterTypes.Gen2; }break;
						case "GenAll1":{ this.GenFilterButtons.FilterType = PartsGenFilterButtons.FilterTypes.All_Gen1; }break;
						case "GenAll2":{ this.GenFilterButtons.FilterType = PartsGenFilterButtons.FilterTypes.All_Gen2; }break;
					}
				}
			}

			foreach( var filter in this.FilterButtons )
			{
				// Filter buttons whose type was not in the saved list are cleared, so the saved
				// list fully decides the highlights.
				bool highlighted = savedFilters.Contains( filter.FilterType );
				filter.Highlighted = highlighted;
			}

		}
		else
		{
			// デフォルトのフィルタ通りに設定
			foreach( var filter in this.FilterButtons )
			{
				// By default every filter is on except PartsCantEquip and PartsEquipped, and the
				// generation choice is All_Gen1.
				if( filter.FilterType == Defs.NodeListFilterType.PartsCantEquip ||
					filter.FilterType == Defs.NodeListFilterType.PartsEquipped )
				{
					filter.Highlighted = false;
				}
				else
				{
					filter.Highlighted = true;
				}
			}

			this.GenFilterButtons.FilterType = PartsGenFilterButtons.FilterTypes.All_Gen1;
		}

		// ソートタイプ
        if (!uiSettings.ContainsKey(SavedPuzzleSortTypeKey))
		{
            uiSettings.Add(SavedPuzzleSortTypeKey, Defs.NodeListSortType.Name);
		}

        // Assumes the stored value can be cast to the enum. A saved Create sort falls back to
        // Name.
        Defs.NodeListSortType sortType = (Defs.NodeListSortType)uiSettings[SavedPuzzleSortTypeKey];

        if (sortType == Defs.NodeListSortType.Create)
		{
            sortType = Defs.NodeListSortType.Name;
		}

		this.SetSort( sortType );
	}


    private bool TryGetFilterFromString(string _str, ref Defs.NodeListFilterType _filter)
    {
        // Checks the enum values 0 to 14 by name. Any token that matches none of them returns
        // false and leaves _filter unchanged.
        for (int i = 0; i < 15; i++)
        {
            if (((Defs.NodeListFilterType) i).ToString() == _str)
            {
                _filter = (Defs.NodeListFilterType)i;
                return true;
            }
        }

        return false;
    }


	public void SaveFilterAndSort()
	{
		// Starting with '!' and adding one after every name gives "!A!B!". The first character is
		// removed below, leaving "A!B!", and the trailing separator is later skipped on load as an
		// empty entry.
		string filterString = "!";	// フラグを区切り文字として使うので、最初にも「!」を付けておく。
		foreach( var ssot_filter in this.FilterButtons )
		{
			if( ssot_filter.Highlighted == true )
			{
				filterString += ssot_filter.FilterType.ToString() + "!";
			}
		}

		switch( this.GenFilterButtons.FilterType )
		{
			case PartsGenFilterButtons.FilterTypes.Gen1:{ filterString += "Gen1!"; }break;
			case PartsGenFilterButtons.FilterTypes.Gen2:{ filterString += "Gen2!"; }break;
			case PartsGenFilterButtons.FilterTypes.All_Gen1:{ filterString += "GenAll1!"; }break;
			case PartsGenFilterButtons.FilterTypes.All_Gen2:{ filterString += "GenAll2!"; }break;
		}

		// 最初に付けた「!」を取る。
		if( filterString.StartsWith("!") )
		{
			filterString = filterString.Substring( 1 );
		}


		Defs.NodeListSortType sortType = this.GetCurrentSortType();

        Dictionary<string, object> uiSettings = new Dictionary<string, object>();
        // Loads the existing settings first, so other keys in UserSettings are kept when it is
        // saved again.
        APIManager.Instance.LoadData<Dictionary<string, object>>("UserSettings", ref uiSettings);

        uiSettings[SavedPuzzleFilterKey] = filterString;
		uiSettings[SavedPuzzleSortTypeKey] = sortType;

        APIManager.Instance.SaveData<Dictionary<string, object>>("UserSettings", ref uiSettings);
	}

	void SetFilter( Defs.NodeListFilterType _filter, bool _Highlighted )
	{
		foreach( var button in this.FilterButtons )
		{
			if( button.FilterType == _filter )
			{
				button.Highlighted = _Highlighted;
				return;
			}
		}
	}


	public Defs.NodeListSortType GetCurrentSortType()
	{
		// Returns the sort type of the first highlighted sort button, or Name if none is
		// highlighted.
		Defs.NodeListSortType ret = Defs.NodeListSortType.Name;
		foreach( var button in this.SortButtons )
		{
			if( button.Highlighted )
			{
				ret = button.SortType;
				break;
			}
		}

		return ret;
	}


	public void ExecuteSortAndFilter()
	{
        this.RootSortControl.SetSortType(this.GetCurrentSortType());

		// フィルタの設定
		foreach( var filter in this.FilterButtons )
		{
            this.RootSortControl.SetFilterCondition(filter.FilterType, filter.Highlighted);
		}

		// GenフィルタはひとつのSortButtonで管理しているので、ここで自力で解を出す。
		switch( this.GenFilterButtons.FilterType )
		{
			case PartsGenFilterButtons.FilterTypes.Gen1:
			{
                this.RootSortControl.SetFilterCondition(Defs.NodeListFilterType.PartsGen1, true);
                this.RootSortControl.SetFilterCondition(Defs.NodeListFilterType.PartsGen2, false);
			}break;
			case PartsGenFilterButtons.FilterTypes.Gen2:
			{
                this.RootSortControl.SetFilterCondition(Defs.NodeListFilterType.PartsGen1, false);
                this.RootSortControl.SetFilterCondition(Defs.NodeListFilterType.PartsGen2, true);
			}break;

			case PartsGenFilterButtons.FilterTypes.All_Gen1:
			case PartsGenFilterButtons.FilterTypes.All_Gen2:
			{
                this.RootSortControl.SetFilterCondition(Defs.NodeListFilterType.PartsGen1, true);
                this.RootSortControl.SetFilterCondition(Defs.NodeListFilterType.PartsGen2, true);
			}break;
		}


		// 再ソートする
        this.RootSortControl._pickup_exec();
        this.RootSortControl._func_Sort();
	}


	/// <summary>
	/// ユーザーのタップ操作を受け付ける
	/// </summary>
	/// <param name="clickedButton"></param>
	public void OnClickFilter( PuzzleSortFilterButton clickedButton )
	{
        if( clickedButton == null ) return;

		// ハイライトの切り替えを行う
		clickedButton.Highlighted = !clickedButton.Highlighted;
	}


	/// <summary>
	/// ユーザーのタップ操作を受け付ける
	/// </summary>
	/// <param name="clickedButton"></param>
	public void OnClickSort( PuzzleSortFilterButton clickedButton )
	{
        if( clickedButton == null ) return;

		// 現在ハイライトされているオブジェクトを非ハイライト状態にする。
		// ソートボタンはタップ可能なものを一つだけ、選択可能にする。
		Defs.NodeListSortType sortType = clickedButton.SortType;
        this.SetSort(sortType);
	}


	/// <summary>
	/// Highlights every sort button whose type matches and clears the rest, so the sort buttons act
	/// as a single choice.
	/// </summary>
	public void SetSort( Defs.NodeListSortType _sort )
	{
		foreach( var b in this.SortButtons )
		{
			b.Highlighted = (b.SortType == _sort);
		}
	}


	/// <summary>
	/// ボタンの色を変更する
	/// </summary>
	/// <param name="target"></param>
	private void _changeButtonColor(GameObject target)
	{
		if(target == null) return;

		Image image = target.GetComponent<Image>();
		if(image != null)
		{
			// Switches between white and gray. Any other starting color becomes white.
			image.color = image.color == Color.white ? Color.gray : Color.white;
		}

		Transform trans = target.transform.FindChild("Text");
		if(trans != null)
		{
			Text text = trans.GetComponent<Text>();
			if(text != null)
			{
				text.color = text.color == Color.white ? Color.gray : Color.white;
			}
		}
	}

    /// <summary>
    /// Unlike the default in LoadFilterAndSort, this turns every filter on, including
    /// PartsCantEquip and PartsEquipped. The generation choice is left unchanged.
    /// </summary>
    public void ResetObjects()
    {
        // フィルタを初期状態にする。
        foreach (var filter in this.FilterButtons)
        {
            filter.Highlighted = true;
        }
        
        // ソートを初期状態にする。
        this.SetSort( Defs.NodeListSortType.Name );
    }

}
