/*
 * Opens a confirmation dialog for automatic parts placement and, on confirmation, asks the root
 * menu's PuzzleMenu to perform the placement. The dialog object is taken from the PartsDataLists
 * component on rootMenu.
 */
using UnityEngine;
using UnityEngine.Events;

public class pzButtonAutoControl : MonoBehaviour {

	//ルートキャンバスを指定する
	[TooltipAttribute("ルートメニューのGameObject"),SerializeField]
	GameObject rootMenu;

	private GeneralDialog sort_dialog;

	//自動組み込みのダイアログを表示する
	public void openAutoSetupDialog(){
		GameObject dialogObject = rootMenu.GetComponent<PartsDataLists> ().pzAutoSetupDialog;
		sort_dialog = dialogObject.GetComponent<GeneralDialog>();
		var onYes = new UnityEngine.Events.UnityAction(()=>{
			doExecAutoSetup();
			sort_dialog.Close();
		});
		var onClose = new UnityEngine.Events.UnityAction(()=>{
			sort_dialog.Close();
		});
		var goBack = new UnityEngine.Events.UnityAction(()=>{
			sort_dialog.Close();
		});
		
		sort_dialog.ShowOkButton();
		sort_dialog.Set( "おまかせ配置", string.Empty, "決定", "キャンセル", onYes, onClose, goBack);
		sort_dialog.Open( false );


	}

	//自動組み込みを実行する
	public void doExecAutoSetup(){
		rootMenu.GetComponent<PuzzleMenu> ().pushTestAutoSetup();
	}

	//自動おまかせ組み込みをキャンセルする
	public void doCancelDialog(){
	}

}
