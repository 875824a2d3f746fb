/*
 * Start runs GlobalGameData.Initialize, calls dispUpdate and sets m_isStart; the Update override
 * does no per-frame work, and checkUpdate returns false.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonMapHeader : UIBase {
	[Tooltip("シーズン用テキストのGameObject")]
	[SerializeField] GameObject m_seasonTextObject = null;
	[Tooltip("週を表示する用テキストのGameObject")]
	[SerializeField] GameObject m_weekTextObject = null;
	[Tooltip("曜日を表示する用テキストのGameObject")]
	[SerializeField] GameObject m_daysTextObject = null;
	
	private int		m_seasonID				= 0;
	private int		m_weekID				= 0;
	private int		m_daysID		        = 0;

	private bool	m_isStart				= false;
	private string[] m_StrDays = null;



	// Use this for initialization
	protected override void Start(){
		GlobalGameData.Initialize();

		dispUpdate();
		m_isStart=true;
	}

	protected override void Update(){
	}

	private bool checkUpdate(){

		return false;
	}

	private void dispUpdate(){
	}

}
