/*
 * Fills the dropdown with five fixed entries, Fragment 1 to Fragment 5, when the component starts,
 * and selects the fifth.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 過去クエスト選択ダイアログ
/// </summary>
public class PastQuestFilterGeneralDialog : GeneralDialog
{

	//タウンへのスクロール
	[Header("タウン")]
	public Town _town;

	[Header("ドロップダウン")]
	public Dropdown dropdown;

	//選択項目
	void Start(){
		// Clearing first replaces any options set in the inspector.
		dropdown.options.Clear();
		Dropdown.OptionData optionData = new Dropdown.OptionData();
		optionData.text = "Fragment 1";
		dropdown.options.Add(optionData);
		optionData = new Dropdown.OptionData();
		optionData.text = "Fragment 2";
		dropdown.options.Add(optionData);
		optionData = new Dropdown.OptionData();
		optionData.text = "Fragment 3";
		dropdown.options.Add(optionData);
		optionData = new Dropdown.OptionData();
		optionData.text = "Fragment 4";
		dropdown.options.Add(optionData);
		optionData = new Dropdown.OptionData();
		optionData.text = "Fragment 5";
		dropdown.options.Add(optionData);
		//選択項目の初期化　4は5番目のみオープンのテスト用
		dropdown.value = 4;
	}
}
