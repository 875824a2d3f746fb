/*
 * Plays character voice lines for in-game events, choosing a random clip from each request's list.
 * Each player has one voice channel, and a request interrupts a playing line only when its
 * priority is higher than the one stored in priorityInfo for that channel.
 */
using UnityEngine;
using System.Collections.Generic;

public class IngameVoiceManager : IngameSingletonBase<IngameVoiceManager>
{
	public enum IngameVoiceReq
	{
		DamageS,
		DamageL,
		Down,
		PsychicDamage,
		PsychicWeaken,
		PsychicReinforce,
		Attack,
		Ability,
		Avoid,
		Win,
		Lose,
		BattleStart,
		Change,
		/// <summary>
		/// Max has no entry in voiceDic, so passing it throws KeyNotFoundException.
		/// </summary>
		Max
	}

	public class IngameVoiceSetting
	{
		public List<IngameDefs.IngameVoiceNo> voiceList;

		//高いものが優先される
		public int priority;

		public IngameVoiceSetting( List<IngameDefs.IngameVoiceNo> _list, int _priority )
		{
			voiceList = _list;
			priority = _priority;
		}
	}

	/// <summary>
	/// Maps each request to its candidate voice numbers and a priority from 0 to 50.
	/// </summary>
	readonly Dictionary<IngameVoiceReq, IngameVoiceSetting> voiceDic = new Dictionary<IngameVoiceReq, IngameVoiceSetting>(){
		{IngameVoiceReq.DamageS, new IngameVoiceSetting(new List<IngameDefs.IngameVoiceNo>(){IngameDefs.IngameVoiceNo.Start,IngameDefs.IngameVoiceNo.Voice028},0)},
		{IngameVoiceReq.DamageL, new IngameVoiceSetting(new List<IngameDefs.IngameVoiceNo>(){IngameDefs.IngameVoiceNo.Voice029,IngameDefs.IngameVoiceNo.Voice030},10)},
		{IngameVoiceReq.Down,    new IngameVoiceSetting(new List<IngameDefs.IngameVoiceNo>(){IngameDefs.IngameVoiceNo.Voice031},20)},
		{IngameVoiceReq.PsychicDamage,   new IngameVoiceSetting(new List<IngameDefs.IngameVoiceNo>(){IngameDefs.IngameVoiceNo.Voice032},40)},
		{IngameVoiceReq.PsychicWeaken,   new IngameVoiceSetting(new List<IngameDefs.IngameVoiceNo>(){IngameDefs.IngameVoiceNo.Voice033},40)},
		{IngameVoiceReq.PsychicReinforce,   new IngameVoiceSetting(new List<IngameDefs.IngameVoiceNo>(){IngameDefs.IngameVoiceNo.Voice034},40)},
		{IngameVoiceReq.Attack,  new IngameVoiceSetting(new List<IngameDefs.IngameVoiceNo>(){IngameDefs.IngameVoiceNo.Voice035,IngameDefs.IngameVoiceNo.Voice036},0)},
		{IngameVoiceReq.Ability, new IngameVoiceSetting(new List<IngameDefs.IngameVoiceNo>(){IngameDefs.IngameVoiceNo.Voice037,IngameDefs.IngameVoiceNo.Voice038,IngameDefs.IngameVoiceNo.Voice039},0)},
		{IngameVoiceReq.Avoid,   new IngameVoiceSetting(new List<IngameDefs.IngameVoiceNo>(){IngameDefs.IngameVoiceNo.Voice040,IngameDefs.IngameVoiceNo.Voice041},0)},
		{IngameVoiceReq.Win,    new IngameVoiceSetting(new List<IngameDefs.IngameVoiceNo>(){IngameDefs.IngameVoiceNo.Voice042},50)},
		{IngameVoiceReq.Lose,   new IngameVoiceSetting(new List<IngameDefs.IngameVoiceNo>(){IngameDefs.IngameVoiceNo.Voice043},50)},
		{IngameVoiceReq.BattleStart,   new IngameVoiceSetting(new List<IngameDefs.IngameVoiceNo>(){IngameDefs.IngameVoiceNo.Voice044},0)},
		{IngameVoiceReq.Change,   new IngameVoiceSetting(new List<IngameDefs.IngameVoiceNo>(){IngameDefs.IngameVoiceNo.Voice045},0)},
		
	};

	//プレイヤー数 * 2
	private int[] priorityInfo = new int[ 6 ];


	/// <summary>
	/// Random.Range excludes its upper bound, so any list entry can be chosen. The channel is
	/// TeamIndex * 3 + MyIndex, so team 1, index 2 uses channel 5. A playing line is replaced only
	/// by a strictly higher priority, so Lose does not cut off Win, but any request plays once the
	/// channel is idle. No clip means nothing happens.
	/// </summary>
	private void PlayVoiceInternal( ActorPlayer pl, IngameVoiceReq voice )
	{
		IngameVoiceSetting setting = voiceDic[ voice ];
		List<IngameDefs.IngameVoiceNo> list = setting.voiceList;
		IngameDefs.IngameVoiceNo choice = list.Count > 1 ? list[ UnityEngine.Random.Range( 0, list.Count ) ] : list[ 0 ];
		AudioClip clip = IngameResourceManager.GetVoice( pl.MyCharacterID, choice );

		if( clip != null )
		{
			int priority = setting.priority;
			int voiceLine = pl.MyTeam.TeamIndex * 3 + pl.MyIndex;
			bool isPlaying = SoundManager.IsPlayingVoice( voiceLine );

			if( !isPlaying || priorityInfo[ voiceLine ] < priority  )
			{
				SoundManager.VoiceStop( voiceLine );
				SoundManager.PlayVoice( voiceLine, clip, 1 );
				priorityInfo[ voiceLine ] = priority;
			}
		}
	}

	/// <summary>
	/// Static entry point that goes through the singleton instance.
	/// </summary>
	public static void PlayVoice( ActorPlayer pl, IngameVoiceReq voice )
	{
		IngameVoiceManager.Instance.PlayVoiceInternal( pl, voice );
	}

}
