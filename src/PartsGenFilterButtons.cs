/*
 * Keeps the parts list filter as one of four FilterTypes values and keeps the filter buttons'
 * sprites, text colors and clickability in line with it. Bit 0 selects the second generation, and
 * bit 1 selects connector-base mode over all parts. The two press handlers change one bit each and
 * assign FilterType. A change through the setter redraws the buttons, re-runs the sort dialog's
 * filter and rebuilds the sort items.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartsGenFilterButtons : MonoBehaviour
{
	/// <summary>
	/// The handlers combine these values bitwise, so their numbers must stay 0 to 3 with these bit
	/// meanings.
	/// </summary>
	public enum FilterTypes
	{
		All_Gen1 = 0,
		All_Gen2 = 1,
		Gen1 = 2,
		Gen2 = 3,
	}


	#region member field
	[SerializeField] private PuzzleMenu _PzlMenu;
	public PuzzleMenu PzlMenu{ get { return _PzlMenu; } }


	[SerializeField] private Color _ActiveTextColor;
	public Color ActiveTextColor{ get { return _ActiveTextColor; } }
	[SerializeField] private Color _InactiveTextColor;
	public Color InactiveTextColor{ get { return _InactiveTextColor; } }

	[SerializeField] private Sprite _ActiveButtonSprite;
	public Sprite ActiveButtonSprite{ get { return _ActiveButtonSprite; } }
	[SerializeField] private Sprite _InactiveButtonSprite;
	public Sprite InactiveButtonSprite{ get { return _InactiveButtonSprite; } }

	[SerializeField] private Image _AllButtonImage;
	public Image AllButtonImage{ get { return _AllButtonImage; } }
	[SerializeField] private Text _AllButtonText;
	public Text AllButtonText{ get { return _AllButtonText; } }

	[SerializeField] private Image _ConnectorBaseButtonImage;
	public Image ConnectorBaseButtonImage{ get { return _ConnectorBaseButtonImage; } }
	[SerializeField] private Text _ConnectorBaseButtonText;
	public Text ConnectorBaseButtonText{ get { return _ConnectorBaseButtonText; } }

	[SerializeField] private Button _ConnectorGenSwitchButton;
	public Button ConnectorGenSwitchButton{ get { return _ConnectorGenSwitchButton; } }
	[SerializeField] private Image _ConnectorGenSwitchImage;
	public Image ConnectorGenSwitchImage{ get { return _ConnectorGenSwitchImage; } }

	[SerializeField] private Image _ConnectorGen1ButtonImage;
	public Image ConnectorGen1ButtonImage{ get { return _ConnectorGen1ButtonImage; } }
	[SerializeField] private Text _ConnectorGen1ButtonText;
	public Text ConnectorGen1ButtonText{ get { return _ConnectorGen1ButtonText; } }

	[SerializeField] private Image _ConnectorGen2ButtonImage;
	public Image ConnectorGen2ButtonImage{ get { return _ConnectorGen2ButtonImage; } }
	[SerializeField] private Text _ConnectorGen2ButtonText;
	public Text ConnectorGen2ButtonText{ get { return _ConnectorGen2ButtonText; } }




	/// <summary>
	/// Writing this public field directly skips the setter, so the buttons are not redrawn and the
	/// list is not re-filtered.
	/// </summary>
	public FilterTypes _FilterType = FilterTypes.All_Gen1;
	public FilterTypes FilterType
	{
		get { return _FilterType; }

		set
		{
			// Assigning the current value returns early, so no redraw or re-sort occurs.
			if ( _FilterType == value )
			{
				return;
			}
			_FilterType = value;

			// Images are updated first, then the filter is run, then the sort items are rebuilt.
			UpdateChildrenImages();

			PzlMenu._PuzzleSortControl.SortDialog.ExecuteSortAndFilter();
			PzlMenu.initSortItems();
		}
	}
	#endregion	// member field


	#region event handler

	/// <summary>
	/// ジェネレーションフィルターボタンが押されたときに呼ばれます
	/// </summary> 
	public void OnPressedGenFilterButton()
	{
		EventSystemUtil.DisableEventSystemForAWhile();

		// Flips bit 0 and keeps bit 1. For example, Gen1 (2) becomes Gen2 (3) and Gen2 (3) becomes
		// Gen1 (2); All_Gen1 and All_Gen2 swap the same way.
		FilterTypes nextGenFilter = ( ( FilterType & FilterTypes.All_Gen2 ) == FilterTypes.All_Gen2 ) ? FilterTypes.All_Gen1 : FilterTypes.All_Gen2;
		nextGenFilter = ( FilterType & FilterTypes.Gen1 ) | nextGenFilter;

		FilterType = nextGenFilter;
	}

	//All or BasePartsBoth
	public void ONPressedAllorGenFilterButton( bool _genFilter )
	{
		EventSystemUtil.DisableEventSystemForAWhile();

		// & binds tighter than |, so the generation bit is kept and bit 1 is taken from the
		// argument. For example, All_Gen2 (1) with true becomes Gen2 (3), and Gen1 (2) with false
		// becomes All_Gen1 (0).
		FilterTypes nextAllGenFilter = ( FilterTypes )( ( int )FilterType & 0x01 | ( _genFilter ? 0x02 : 0x00 ) );
		FilterType = nextAllGenFilter;
	}

	#endregion	// event handler


	/// <summary>
	/// In the All modes the generation switch button is disabled and its image stops receiving
	/// raycasts, so it cannot be clicked. The Gen1 or Gen2 indicator images still show the current
	/// generation in every mode.
	/// </summary>
	private void UpdateChildrenImages()
	{
		switch ( FilterType )
		{
			case FilterTypes.All_Gen1:
				AllButtonImage.sprite = ActiveButtonSprite;
				AllButtonText.color = ActiveTextColor;
				ConnectorBaseButtonImage.sprite = InactiveButtonSprite;
				ConnectorBaseButtonText.color = InactiveTextColor;
				
				ConnectorGenSwitchButton.enabled = false;
				ConnectorGenSwitchImage.raycastTarget = false;

				ConnectorGen1ButtonImage.enabled = true;
				ConnectorGen1ButtonText.color = ActiveTextColor;
				ConnectorGen2ButtonImage.enabled = false;
				ConnectorGen2ButtonText.color = InactiveTextColor;
				break;

			case FilterTypes.All_Gen2:
				AllButtonImage.sprite = ActiveButtonSprite;
				AllButtonText.color = ActiveTextColor;
				ConnectorBaseButtonImage.sprite = InactiveButtonSprite;
				ConnectorBaseButtonText.color = InactiveTextColor;
				
				ConnectorGenSwitchButton.enabled = false;
				ConnectorGenSwitchImage.raycastTarget = false;

				ConnectorGen1ButtonImage.enabled = false;
				ConnectorGen1ButtonText.color = InactiveTextColor;
				ConnectorGen2ButtonImage.enabled = true;
				ConnectorGen2ButtonText.color = ActiveTextColor;
				break;

			case FilterTypes.Gen1:
				AllButtonImage.sprite = InactiveButtonSprite;
				AllButtonText.color = InactiveTextColor;
				ConnectorBaseButtonImage.sprite = ActiveButtonSprite;
				ConnectorBaseButtonText.color = ActiveTextColor;

				ConnectorGenSwitchButton.enabled = true;
				ConnectorGenSwitchImage.raycastTarget = true;
				
				ConnectorGen1ButtonImage.enabled = true;
				ConnectorGen1ButtonText.color = ActiveTextColor;
				ConnectorGen2ButtonImage.enabled = false;
				ConnectorGen2ButtonText.color = InactiveTextColor;
				break;

			case FilterTypes.Gen2:
				AllButtonImage.sprite = InactiveButtonSprite;
				AllButtonText.color = InactiveTextColor;
				ConnectorBaseButtonImage.sprite = ActiveButtonSprite;
				ConnectorBaseButtonText.color = ActiveTextColor;

				ConnectorGenSwitchButton.enabled = true;
				ConnectorGenSwitchImage.raycastTarget = true;

				ConnectorGen1ButtonImage.enabled = false;
				ConnectorGen1ButtonText.color = InactiveTextColor;
				ConnectorGen2ButtonImage.enabled = true;
				ConnectorGen2ButtonText.color = ActiveTextColor;
				break;

			// No current enum value reaches this case, and it leaves the buttons unchanged.
			default:
				break;
		}
	}
}
