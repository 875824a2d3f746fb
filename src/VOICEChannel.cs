using System;
using System.Collections;
using UnityEngine;

public class VOICEChannel : MonoBehaviour
{
	private void Awake()
	{
		// Keeps the pool alive across scene loads, so channel numbers stay valid between scenes.
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		this.sources = new AudioSource[10];
		for (int i = 0; i < 10; i++)
		{
			this.sources[i] = base.gameObject.AddComponent<AudioSource>();
		}
		// Parallel to sources: each channel's pending replay, so a stop also cancels the repeats.
		this.playIds = new int[this.sources.Length];
	}

	private void Update()
	{
		foreach (AudioSource audioSource in this.sources)
		{
			if (audioSource.clip && !audioSource.isPlaying)
			{
				audioSource.clip = null;
			}
		}
	}

	private void OnDestroy()
	{
		this.VoiceStop();
	}

	/// <summary>
	/// Plays on the main channel (0), which the home, story and menu screens speak on. The count is
	/// the total number of plays, as for SE.
	/// </summary>
	public void VoicePlay(AudioClip _clip, float _volume, float _pan, float _pitch, bool _LoopFlag = false, int count = 1)
	{
		this.Play(this.MainChannel, _clip, _volume, _pan, _pitch, _LoopFlag, count);
	}

	/// <summary>
	/// Plays on the given channel, replacing whatever it was saying. The battle gives each player a
	/// channel of its own.
	/// </summary>
	public void VoicePlay(int _channel, AudioClip _clip, float _volume)
	{
		this.Play(_channel, _clip, _volume, 0f, 1f, false, 1);
	}

	private void Play(int _channel, AudioClip _clip, float _volume, float _pan, float _pitch, bool _LoopFlag, int count)
	{
		if (_clip == null)
		{
			return;
		}
		AudioSource source = this.sources[_channel];
		this.playIds[_channel]++;
		source.Stop();
		source.clip = null;
		source.volume = _volume * SoundManager.MasterVoiceVolume;
		source.panStereo = _pan;
		source.pitch = _pitch;
		source.loop = _LoopFlag;
		source.clip = _clip;
		source.Play();
		if (count <= 1)
		{
			return;
		}
		count--;
		SoundManager.SetCoroutine(this.WaitAudioSourceCoroutine(_channel, this.playIds[_channel], _clip.length, _clip, _volume, _pan, _pitch, _LoopFlag, count));
	}

	private IEnumerator WaitAudioSourceCoroutine(int _channel, int _playId, float _waitTime, AudioClip _clip, float _volume, float _pan, float _pitch, bool _LoopFlag, int count)
	{
		yield return new WaitForSeconds(_waitTime);
		yield return null;
		// A stop or another voice on this channel since then cancels the repeat.
		if (_playId != this.playIds[_channel])
		{
			yield break;
		}
		this.Play(_channel, _clip, _volume, _pan, _pitch, _LoopFlag, count);
		yield break;
	}

	public bool IsPlaying(int _channel)
	{
		return this.sources[_channel].isPlaying;
	}

	public void VoiceStopMain()
	{
		this.VoiceStop(this.MainChannel);
	}

	/// <summary>
	/// Stops every channel but the main one.
	/// </summary>
	public void VoiceStopSub()
	{
		for (int i = 0; i < this.sources.Length; i++)
		{
			if (i != this.MainChannel)
			{
				this.VoiceStop(i);
			}
		}
	}

	public void VoiceStop()
	{
		for (int i = 0; i < this.sources.Length; i++)
		{
			this.VoiceStop(i);
		}
	}

	public void VoiceStop(int _channel)
	{
		AudioSource audioSource = this.sources[_channel];
		this.playIds[_channel]++;
		audioSource.Stop();
		audioSource.clip = null;
	}

	private AudioSource[] sources;

	private int[] playIds;

	private int MainChannel = 0;
}
