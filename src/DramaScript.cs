/*
 * Serializable data for one drama script, with one Order per script row. DramaSystem fills it from
 * XML with the root element "Dramascript" and reads ScriptOrders in array order.
 */
using UnityEngine;

[System.Serializable]
public class DramaScript
{
	/// <summary>
	/// One row: i_id chooses the command in DramaSystem.GetCommand, i_category_id groups rows, and
	/// the string fields hold message, background, sound, effect and left/center/right character
	/// settings as raw text.
	/// </summary>
	[System.Serializable]
	public struct Order
	{
		public int i_id;
		
		public int i_category_id;
		
		public string s_chara_name;
		
		public string s_message;
		
		public string s_tsize;
		
		public string s_talign;
		
		public string s_topen;
		
		public string s_bg;
		
		public string s_bgm;
		
		public string s_se;
		
		public string s_effect;
		
		public string s_effect_sec;
		
		public string s_fade;
		
		public float f_exclusive_sec;
		
		public string s_voice;
		
		public string s_left_model;
		
		public string s_left_effect;
		
		public string s_left_face;
		
		public string s_left_anim;
		
		public string s_left_pos;
		
		public string s_center_model;
		
		public string s_center_effect;
		
		public string s_center_face;
		
		public string s_center_anim;
		
		public string s_center_pos;
		
		public string s_right_model;
		
		public string s_right_effect;
		
		public string s_right_face;
		
		public string s_right_anim;
		
		public string s_right_pos;
		
		public string s_talk;
		
		public string s_window;
	}

	public DramaScript.Order[] ScriptOrders;
}
