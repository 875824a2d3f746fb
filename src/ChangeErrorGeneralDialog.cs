/*
 * A GeneralDialog variant that writes the caller's error message straight into its serialized Text
 * field.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeErrorGeneralDialog : GeneralDialog {

	[SerializeField]
	private Text _ErrorText;


	public void SetErrorMessage( string error_message )
	{
		_ErrorText.text = error_message;
	}

}
