/*
 * Drives one worker slot in a shop UI: Awake finds four child objects by name, and two flags,
 * working and repairing, share one mask image and one button. While either flag is set the mask
 * shows and the button is disabled; both are restored only when the last flag clears. A click
 * forwards a chosen value to another object by method name through SendMessage.
 */
using UnityEngine;
using UnityEngine.UI;

public class NodeShopWorker : MonoBehaviour
{
	////////////////////////////
	#region define params
		public enum SEND_PARAM_TYPE
		{
			NONE = 0,
			GAMEOBJECT,
			CLASS_OBJECT,
			CHARA_ID
		}
	#endregion
	////////////////////////////

	////////////////////////////
	#region inspector params
		[SerializeField]
		public Text compText;
		[SerializeField]
		public RawImage compImageChara;
		[SerializeField]
		public GameObject OnClickSender;
		[SerializeField]
		public string ParamSendMethod;
		[SerializeField]
		public SEND_PARAM_TYPE SendParamType;
	#endregion
	////////////////////////////
	
	////////////////////////////
	#region params
		GameObject _ImageMask;
		GameObject _ImageRepairIcon;
		GameObject _ImageWorkerIcon;
		Button _button;
		
		bool _isWorking = false;
		bool _isRepair = false;
		int _chraId = -1;
	#endregion
	////////////////////////////
	
	////////////////////////////
	#region properties
		public int  CharaId{ get{ return _chraId; } set{ _chraId = value; } }
		public bool isWorking{ get{ return _isWorking; } set{ _isWorking = value; } }
		public bool isRepair { get{ return _isRepair; } set{ _isRepair = value; } }
		public string Text { get{ return compText.text; } set{ compText.text = value; } }
		public Texture ImageChara { get{ return compImageChara.texture; } set{ compImageChara.texture = value; } }
	#endregion
	////////////////////////////
	
	////////////////////////////
	#region unity events
		void Awake()
		{
			// The children must exist under exactly these names; a missing one makes FindChild
			// return null and the following .gameObject throws.
			_ImageWorkerIcon = transform.FindChild("ImageWorkerIcon").gameObject;
			_ImageRepairIcon = transform.FindChild("ImageRepairIcon").gameObject;
			_ImageMask       = transform.FindChild("ImageMask").gameObject;
			_button          = transform.FindChild("Button").gameObject.GetComponent<Button>();

			// The field starts at -1, so from Awake on CharaId reads 1 until something sets it.
			CharaId= 1;
		}
		
		// Use this for initialization
		void Start ()
		{
			// Start runs after Awake and clears both flags, so a SetWorking(true) or
			// SetRepair(true) made between the two is undone.
			SetWorking( false );
			SetRepair( false );
		}
	#endregion
	////////////////////////////
	
	////////////////////////////
	#region public methods
	////////////////////////////
		public void SetWorking( bool active )
		{
			if( active )
			{
				_ImageWorkerIcon.SetActive( true );
				isWorking = true;
				_ImageMask.SetActive( true );
				_button.enabled = false;
			}
			else
			{
				_ImageWorkerIcon.SetActive( false );
				isWorking = false;
				// The mask stays while repairing: SetRepair(true), SetWorking(true),
				// SetWorking(false) leaves the mask shown and the button disabled until
				// SetRepair(false).
				if( isRepair == false )
				{
					_ImageMask.SetActive( false );
					_button.enabled = true;
				}
			}
		}
		////////////////////////////
		public void SetRepair( bool active )
		{
			if( active )
			{
				_ImageRepairIcon.SetActive( true );
				isRepair = true;
				_ImageMask.SetActive( true );
				_button.enabled = false;
			}
			else
			{
				_ImageRepairIcon.SetActive( false );
				isRepair = false;
				if( isWorking == false )
				{
					_ImageMask.SetActive( false );
					_button.enabled = true;
				}
			}
		}
		////////////////////////////
		public void OnClick()
		{
			// param stays a boxed -1 for NONE or any unlisted type, so the receiver always gets an
			// argument.
			object param = -1;
			switch( SendParamType )
			{
			case SEND_PARAM_TYPE.GAMEOBJECT:
				param = gameObject;
				break;
			case SEND_PARAM_TYPE.CLASS_OBJECT:
				param = GetComponent< NodeShopWorker >();
				break;
			case SEND_PARAM_TYPE.CHARA_ID:
				param = CharaId;
				break;
			default:
				break;
			}

			OnClickSender.SendMessage( ParamSendMethod, param );
		}
	#endregion
	////////////////////////////
}
