/*
 * One stat line showing a current value and, after an arrow, a preview value. An empty preview
 * hides the arrow, and the preview turns orange when it differs from the current value and green
 * when it matches.
 */
using UnityEngine;
using UnityEngine.UI;

public class DollCompositionParam : MonoBehaviour
{
	[SerializeField]
	private Text _param;

	[SerializeField]
	private GameObject _arrow;

	[SerializeField]
	private Text _previewParam;

	public string Param
	{
		get
		{
			return _param.text;
		}
		set
		{
			_param.text = value;
		}
	}

	public string PreviewParam
	{
		get
		{
			return _previewParam.text;
		}
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				_arrow.SetActive(false);
			}
			else if (!_arrow.activeSelf)
			{
				_arrow.SetActive(true);
			}
			_previewParam.text = value;
			// The colour compares against the current Param, so Param must be set first for the
			// colour to be right.
			if (Param != value)
			{
				_previewParam.color = _afterColor;
			}
			else
			{
				_previewParam.color = _beforeColor;
			}
		}
	}

	private Color _beforeColor
	{
		get
		{
			return new Color(29f / 255f, 172f / 255f, 58f / 255f);
		}
	}

	private Color _afterColor
	{
		get
		{
			return new Color(1f, 148f / 255f, 0f);
		}
	}

	private void Awake()
	{
		Param = string.Empty;
		PreviewParam = string.Empty;
	}
}
