/*
 * A list node that shows selection and working overlays and reports clicks. OnClick sets the node
 * as its manager's Selectednode and then sets Selected to true. The Selected setter shows the mask
 * and icon, disables the Button, calls the manager's OnCharaSelect, and sends the registered
 * message to the target set by SetOnClickMethod. Selected and Working share SelectedMask and the
 * Button's interactable state, so whichever setter runs last decides them.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollNode : MonoBehaviour {


	
	#region Variable

	/// <summary>
	/// The three images must be assigned in the inspector, because the icon setters dereference
	/// them without checks.
	/// </summary>
	[SerializeField] public Image SelectedMask;
	[SerializeField] public Image SelectedIcon;
	[SerializeField] public Image WorkingIcon;
	protected ScrollNodeManager _nodeManager;
	protected object _customObject;
	/// <summary>
	/// Stays -1 until CustomId is assigned.
	/// </summary>
	protected int _customId = -1;
	protected bool _isSelect;
	protected bool _isWorking;
	protected GameObject _onClickSender;
	protected string _onClickMethod;
	
	#endregion

	#region Methods

	/// <summary>
	/// 上に被るフレームが表示状態になっているかを設定する
	/// </summary>
	public bool Working{
		get{ return _isWorking;}
		set{
			_isWorking = value;
			SetWorkingIcon(_isWorking);
		}
	}
	/// <summary>
	/// 上に被るフレームが表示状態になっているかを設定する
	/// </summary>
	public bool Selected{
		get{ return _isSelect;}
		set{ 
			_isSelect = value;
			SetSelectedIcon(_isSelect);

			// Notification happens only when selecting. Setting false just hides the overlay and
			// re-enables the button.
			if(_isSelect){
				if(_nodeManager!=null){
					_nodeManager.OnCharaSelect(this);
				}

				// _onClickMethod stays null until SetOnClickMethod is called, so this line checks
				// for null as well as empty.
				if(!string.IsNullOrEmpty(_onClickMethod) && _onClickSender!=null){
					// SendMessage passes this node's GameObject as the argument, so the target
					// method must accept a GameObject or take no parameter.
					_onClickSender.SendMessage(_onClickMethod,this.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// 所属しているノードマネージャを取得または設定する
	/// </summary>
	public ScrollNodeManager NodeManager{
		get{ return _nodeManager; }
		set{ _nodeManager = value;}
	}

	/// <summary>
	/// 独自Idを取得または設定する
	/// </summary>
	public int CustomId{
		get{ return _customId;}
		set{ _customId = value; }
	}

	/// <summary>
	/// 任意のオブジェクトを設定する
	/// </summary>
	public object CustomObject{
		get{ return _customObject;}
		set{ _customObject = value; }
	}

	/// <summary>
	/// Nodeの画像を設定する
	/// </summary>
	public Sprite NodeImage{
		set{
			this.GetComponent<Image>().sprite = value;
		}
	}

	public void SetOnClickMethod( GameObject sendTarget, string sendMethod){
		_onClickSender = sendTarget;
		_onClickMethod = sendMethod;
	}

	#endregion

	public void OnClick(){
		if (NodeManager != null) {
			// The manager is told first, so its Selectednode already points here when
			// OnCharaSelect runs from the Selected setter.
			NodeManager.Selectednode = this;
		}
		else {
			Debug.Log ("==SKD  Node Manager Not Found!!");
		}
		Selected = true;
		
	}
	// Use this for initialization
	void Start () {
	
	}

	void SetSelectedIcon(bool active){
		SelectedMask.gameObject.SetActive(active);
		SelectedIcon.gameObject.SetActive(active);
		if(active){
			SetButtonEnable(false);
		}else{
			SetButtonEnable(true);
		}
	}
	
	void SetWorkingIcon(bool active){
		SelectedMask.gameObject.SetActive(active);
		WorkingIcon.gameObject.SetActive(active);
		if(active){
			SetButtonEnable(false);
		}else{
			SetButtonEnable(true);
		}
	}

	/// <summary>
	/// Nodes without a Button component are skipped, and only the overlays change.
	/// </summary>
	void SetButtonEnable(bool active){
		Button but = this.GetComponent<Button>();
		if(but!=null){
			but.interactable = active;
		}
	}
	
}
