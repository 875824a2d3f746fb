/*
 * Formats unlocked stories as one bullet line each for the unlock dialog. If the text runs past
 * nine lines, a ContentSizeFitter is enabled so the text can grow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class QuestUnlockGeneralDialog : GeneralDialog
{
	[SerializeField]
	[Header("サブタイトル")]
	private	Text			_subText;

	[Header("コンテンツテキスト")]
	[SerializeField]
	private Text _contentText;
	[SerializeField]
	[Header("コンテンツ内容")]
	private GameObject _movableContent;
	
	public void SetSubText(string subtext)
	{
		_subText.text = subtext;
	}

	public void CheckTextContentFitter()
	{
		// Lines are counted by splitting on the platform newline. More than nine lines enables the
		// fitter, and nothing here turns it off again.
		int content_count = _contentText.text.Split(new string[]{Environment.NewLine},StringSplitOptions.None).Count();
		if(content_count > 9){
			_contentText.gameObject.GetComponent<ContentSizeFitter>().enabled = true;
		}
	}

	public string getFormattedOpenStoryString(UserDataModel.OpenStory[] open_story)
	{
		List<string> resultStr = new List<string>();
		if(open_story.Length > 0){
			foreach (UserDataModel.OpenStory unlock_stories in open_story)
			{
				Defs.GameType event_type = (Defs.GameType)unlock_stories.event_type;
				switch(event_type){
					case Defs.GameType.MAIN_STORY:
					// Chapter and episode are padded to three digits, so chapter 3, episode 12
					// gives "・メインシナリオ003章 012話".
					resultStr.Add("・" + "メインシナリオ" + unlock_stories.chapter.ToString("000") + "章 " + unlock_stories.episode.ToString("000") + "話");
					break;
					case Defs.GameType.SIDE_STORY:
					resultStr.Add("・" + "EP." + unlock_stories.episode.ToString("000") + " " + unlock_stories.title);
					break;
					case Defs.GameType.EVENT_FOR:
					case Defs.GameType.EVENT:
					case Defs.GameType.EVENT_1:
					case Defs.GameType.EVENT_2:
					case Defs.GameType.FREE:
					// Event types, free quests and any type not listed add no line.
					default:
					break;
				}
			}
		}
		// Lines are joined with CRLF, and an empty array yields an empty string.
		return string.Join("\r\n", resultStr.ToArray());
	}
}
