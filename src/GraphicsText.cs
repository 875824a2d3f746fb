/*
 * Draws a string as a row of Image children, one per character, using sprites looked up from a
 * character table that Start turns into a dictionary. UpdateView runs three steps in order: it
 * grows the pooled child list to the text length, assigns or hides sprites, and then sets anchored
 * x positions. Positions use either a fixed pitch or each glyph's own width. The pool only grows,
 * so surplus children stay hidden, and characters without a sprite are hidden too. Layout skips
 * hidden children, so those characters leave no gap.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Linq;

public class GraphicsText : MonoBehaviour
{
	[SerializeField]
	private bool SetNativeSize;

	[SerializeField]
	private TextAlignment Aligment;

	[SerializeField]
	private bool IsMonoSpace;

	[SerializeField]
	private float SpaceWidth;

	/// <summary>
	/// Start converts this with ToDictionary, which throws if two entries share a character.
	/// </summary>
	[SerializeField]
	private CharacterData[] CharData;

	private Dictionary<char, CharacterData> CharacterDictionary = new Dictionary<char, CharacterData>();

	/// <summary>
	/// Reused across calls and never shrunk; child i shows character i of the latest text.
	/// </summary>
	private List<CharacterObjct> CharacterObjctList = new List<CharacterObjct>();

	[Serializable]
	private class CharacterData
	{
		[SerializeField]
		private char _Character;

		public char Character
		{
			get
			{
				return _Character;
			}
		}

		[SerializeField]
		private Sprite _CharacterSprite;

		public Sprite CharacterSprite
		{
			get
			{
				return _CharacterSprite;
			}
		}

		~CharacterData()
		{
			_CharacterSprite = null;
		}
	}

	private class CharacterObjct
	{
		private Image CharImage;

		private RectTransform CharRectTranform;

		public CharacterObjct(Image _charImage)
		{
			CharImage = _charImage;

			CharRectTranform = CharImage.GetComponent<RectTransform>();
		}

		public bool Enabled
		{
			get
			{
				return CharImage.enabled;
			}
			set
			{
				CharImage.enabled = value;
			}
		}

		public Sprite ImageSprite
		{
			get { return CharImage.sprite; }
			set { CharImage.sprite = value; }
		}

		public Vector2 SizeDelta
		{
			get { return CharRectTranform.sizeDelta; }
			set { CharRectTranform.sizeDelta = value; }
		}

		public Vector2 Position
		{
			get { return CharRectTranform.anchoredPosition; }
			set { CharRectTranform.anchoredPosition = value; }
		}

		~CharacterObjct()
		{
			CharImage = null;
			CharRectTranform = null;
		}

		public void SetNativeSize()
		{
			CharImage.SetNativeSize();
		}
	}

	/// <summary>
	/// Order matters: the line-up reads SizeDelta, which SetUpSprite may have just changed by
	/// native sizing.
	/// </summary>
	public void UpdateView(string _text)
	{
		CreateImageObject(_text.Length);

		SetUpSprite(_text);

		if (IsMonoSpace == true)
		{
			MonoSpaceLineUp();
		}
		else
		{
			ProportionalLineUp();
		}
	}

	private void CreateImageObject(int _charCount)
	{
		// Example: with 3 pooled children and 5 characters, only indices 3 and 4 are created
		// below.
		if (_charCount <= CharacterObjctList.Count)
		{
			return;
		}

		for (int count = 0; count < _charCount; count++)
		{
			if (count >= CharacterObjctList.Count)
			{
				GameObject charObj = new GameObject();
				charObj.transform.SetParent(transform);
				charObj.transform.localPosition = Vector3.zero;
				charObj.transform.localScale = Vector3.one;
				charObj.transform.localRotation = Quaternion.identity;
				charObj.name = "Char";
				Image charImage = charObj.AddComponent<Image>();
				CharacterObjctList.Add(new CharacterObjct(charImage));
			}
		}
	}

	private void SetUpSprite(string _text)
	{
		for (int objctCount = 0; objctCount < CharacterObjctList.Count; objctCount++)
		{
			if (objctCount >= _text.Length)
			{
				CharacterObjctList[objctCount].Enabled = false;
				continue;
			}

			if (CharacterDictionary.ContainsKey(_text[objctCount]))
			{
				CharacterObjctList[objctCount].ImageSprite = CharacterDictionary[_text[objctCount]].CharacterSprite;
				CharacterObjctList[objctCount].Enabled = true;
			}
			else
			{
				CharacterObjctList[objctCount].Enabled = false;
			}

			if (SetNativeSize == true)
			{
				// Gives the child its sprite's pixel size before the line-up reads it.
				CharacterObjctList[objctCount].SetNativeSize();
			}
		}
	}

	private void MonoSpaceLineUp()
	{
		// Hidden children are filtered out, so unmapped characters leave no gap in the row.
		List<CharacterObjct> objctList = CharacterObjctList.Where(obj => obj.Enabled == true).ToList();

		// posX becomes -(n-1) × SpaceWidth, the span between the first and last centers; 3 glyphs
		// at a SpaceWidth of 10 give -20.
		float posX = 0;

		//一番したが全体の中心になるので引いていく
		for (int count = 1; count < objctList.Count; count++)
		{
			posX -= SpaceWidth;
		}

		switch (Aligment)
		{
			//中央寄せ
			case TextAlignment.Center:
				{
					// Halved to -10, the centers land at -10, 0 and 10.
					posX /= 2;
				}
				break;

			//左詰め
			case TextAlignment.Left:
				{
					if (objctList.Count > 0)
					{
						// The last glyph's right edge ends at x=0; with glyphs 8 wide, -24 gives
						// centers at -24, -14 and -4.
						posX -= objctList[objctList.Count - 1].SizeDelta.x / 2;
					}
				}
				break;

			//右詰め
			case TextAlignment.Right:
				{
					if (objctList.Count > 0)
					{
						// The first glyph's left edge starts at x=0 and the row runs rightward.
						posX = objctList[0].SizeDelta.x / 2;
					}
				}
				break;
		}

		for (int objctCount = 0; objctCount < objctList.Count; objctCount++)
		{
			objctList[objctCount].Position = new Vector2(posX, 0);

			posX += SpaceWidth;
		}
	}

	private void ProportionalLineUp()
	{
		List<CharacterObjct> objctList = CharacterObjctList.Where(obj => obj.Enabled == true).ToList();

		// posX becomes minus the summed widths; widths 10 and 20 give -30.
		float posX = 0;

		//一番右側が全体の中心になるように引いていく
		for (int count = 0; count < objctList.Count; count++)
		{
			posX -= objctList[count].SizeDelta.x;
		}

		switch (Aligment)
		{
			//中央寄せ
			case TextAlignment.Center:
				{
					// Halved to -15, the loop places centers at -10 and 5, so the row spans -15 to
					// 15.
					posX /= 2;
				}
				break;

			//左詰め
			case TextAlignment.Left:
				{
					// Left keeps -30, so the row's right edge ends at x=0.
					posX *= 1;
				}
				break;

			//右詰め
			case TextAlignment.Right:
				{
					// The row's left edge starts at x=0.
					posX = 0;
				}
				break;
		}

		for (int objctCount = 0; objctCount < objctList.Count; objctCount++)
		{
			//celSizeを足してセンターに合わせる
			posX += objctList[objctCount].SizeDelta.x / 2;

			objctList[objctCount].Position = new Vector2(posX, 0);

			//celSizeを足して次のセンターに見合った位置にする
			posX += objctList[objctCount].SizeDelta.x / 2;
		}
	}

	private void Start()
	{
		// Until this runs, the dictionary is the empty one from the field initializer, so
		// UpdateView hides every character.
		CharacterDictionary = CharData.ToDictionary(data => data.Character);
	}

	private void OnDestroy()
	{
		CharData = null;

		CharacterDictionary.Clear();
		CharacterDictionary = null;

		CharacterObjctList.Clear();
		CharacterObjctList = null;
	}
}
