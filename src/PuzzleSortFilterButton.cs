/*
 * Holds an inspector-configured sort or filter button's kind, filter type and sort type, and shows
 * its on or off state by tinting its image and label.
 */
using UnityEngine;
using UnityEngine.UI;

public class PuzzleSortFilterButton : MonoBehaviour
{
    public enum ButtonTypes { Sort, Filter }

	[SerializeField]
	private Image _ButtonImage;

	[SerializeField]
	private Text _ButtonText;


	[SerializeField]
	private ButtonTypes _ButtonType;

	[SerializeField]
	private Defs.NodeListFilterType _FilterType;

	[SerializeField]
	private Defs.NodeListSortType _SortType;

	private bool _Highlighted;

	public Image ButtonImage { get { return _ButtonImage; } }

	public Text ButtonText { get { return _ButtonText; } }

	public ButtonTypes ButtonType { get { return _ButtonType; } }
  
	public Defs.NodeListFilterType FilterType { get { return _FilterType; } }

	public Defs.NodeListSortType SortType { get { return _SortType; } }
	
	public bool Highlighted 
	{
		get { return _Highlighted; }
		set
		{
			// Image and label are both optional; each one present is tinted white when highlighted
			// and gray otherwise.
			_Highlighted = value;

			if( ButtonImage != null )
			{
				ButtonImage.color = value ? Color.white : Color.gray;
			}

			if( ButtonText != null )
			{
				ButtonText.color = value ? Color.white : Color.gray;
			}
		}
	}
}
