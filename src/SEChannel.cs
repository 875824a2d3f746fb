/*
 * Runs a fixed pool of sound-effect AudioSources on one GameObject that survives scene loads, one
 * source per channel. Playback calls pick or index a source, set its volume from an unscaled value
 * times SoundManager.MasterSEVolume and SEVolumeLimit, and start fades, pans and repeats as
 * coroutines through SoundManager.SetCoroutine. A source whose clip is null counts as a free
 * channel, and Update frees a source once it stops playing. Channel -1 means every channel in
 * SEStop, SEFadeOut and waitSE, and stopping a channel also unloads any clip recorded for it in
 * clips.
 */
using System;
using System.Collections;
using UnityEngine;

public class SEChannel : MonoBehaviour
{
	private void Awake()
	{
		// Keeps the pool alive across scene changes so effects are not cut off by a load.
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		this.sources = new AudioSource[Defs.SEChannelMax];
		for (int i = 0; i < Defs.SEChannelMax; i++)
		{
			this.sources[i] = base.gameObject.AddComponent<AudioSource>();
		}
		// Both arrays run parallel to sources and are indexed by channel number.
		this.clips = new AudioClip[this.sources.Length];
		this.coroutines = new Coroutine[this.sources.Length];
	}

	private void Update()
	{
		foreach (AudioSource audioSource in this.sources)
		{
			// Clearing the clip marks the channel free for GetUseSource and drops it from the name
			// lookups.
			if (audioSource.clip && !audioSource.isPlaying)
			{
				audioSource.clip = null;
			}
		}
	}

	private void OnDestroy()
	{
		this.SEStop(-1);
	}

	private IEnumerator SEFadeCoroutine(AudioSource _source, float _fadeTime, float _fadeStartVolume, float _fadeFinalVolume)
	{
		float timecounter = 0f;
		float deltaVol = _fadeFinalVolume - _fadeStartVolume;
		// Rate of change per second: start 1, final 0 over 2 seconds gives -0.5, so after 0.5
		// seconds the unscaled volume is 0.75. With _fadeTime 0 the loop never runs and the volume
		// is left as it was.
		float fadePitch = deltaVol / _fadeTime;
		while (timecounter < _fadeTime)
		{
			timecounter += Time.deltaTime;
			// The fade works in unscaled volume and applies the master and limit factors every
			// frame, so a master change during a fade takes effect at once.
			_source.volume = (_fadeStartVolume + fadePitch * timecounter) * SoundManager.MasterSEVolume * this.SEVolumeLimit;
			yield return null;
		}
		yield break;
	}

	public IEnumerator SEFade(int channelNo, float _fadeTime, float _volume)
	{
		AudioSource source = this.sources[channelNo];
		if (!source.isPlaying)
		{
			yield break;
		}
		float scale = SoundManager.MasterSEVolume * this.SEVolumeLimit;
		// Turns the source's current volume back into unscaled units so the fade starts where the
		// sound is: 0.35 with master 1 and limit 0.7 gives 0.5. A zero scale gives 0 instead of
		// dividing by zero.
		float startVolume = (scale > 0f) ? (source.volume / scale) : 0f;
		yield return SoundManager.SetCoroutine(this.SEFadeCoroutine(source, _fadeTime, startVolume, _volume));
		yield break;
	}

	public IEnumerator SEFadeOut(int _channelNo, float _fadeTime)
	{
		float scale = SoundManager.MasterSEVolume * this.SEVolumeLimit;
		if (_channelNo == -1)
		{
			for (int i = 0; i < this.sources.Length; i++)
			{
				// Every fade starts in the same frame, and each handle is stored so waitSE can
				// wait on it.
				this.coroutines[i] = SoundManager.SetCoroutine(this.SEFadeCoroutine(this.sources[i], _fadeTime, (scale > 0f) ? (this.sources[i].volume / scale) : 0f, 0f));
			}
			for (int j = 0; j < this.sources.Length; j++)
			{
				// The fades run side by side, so waiting on them in turn takes about one fade time
				// overall.
				yield return this.coroutines[j];
				this.sources[j].Stop();
				this.sources[j].clip = null;
				if (this.clips[j] != null)
				{
					Resources.UnloadAsset(this.clips[j]);
					this.clips[j] = null;
				}
			}
		}
		else
		{
			AudioSource source = this.sources[_channelNo];
			// A channel that is not playing returns here without being stopped or having its clip
			// unloaded.
			if (!source.isPlaying)
			{
				yield break;
			}
			yield return SoundManager.SetCoroutine(this.SEFadeCoroutine(source, _fadeTime, (scale > 0f) ? (source.volume / scale) : 0f, 0f));
			source.Stop();
			source.clip = null;
			if (this.clips[_channelNo] != null)
			{
				Resources.UnloadAsset(this.clips[_channelNo]);
				this.clips[_channelNo] = null;
			}
		}
		yield break;
	}

	public void SEPan(int _channelNo, float _fadeTime, float _Pan)
	{
		AudioSource source = this.sources[_channelNo];
		if (!source.isPlaying)
		{
			return;
		}
		// The pan moves from its current value, so repeated calls continue from wherever the last
		// one stopped.
		SoundManager.SetCoroutine(this.PanFade(source, _fadeTime, source.panStereo, _Pan));
	}

	private IEnumerator PanFade(AudioSource _source, float _fadeTime, float _StartPanValue, float _EndPanValue)
	{
		float timecounter = 0f;
		float deltaVol = _EndPanValue - _StartPanValue;
		float fadePitch = deltaVol / _fadeTime;
		while (timecounter < _fadeTime)
		{
			timecounter += Time.deltaTime;
			_source.panStereo = _StartPanValue + fadePitch * timecounter;
			yield return null;
		}
		yield break;
	}

	public void SEStop(int _channelNo)
	{
		if (_channelNo == -1)
		{
			for (int i = 0; i < this.sources.Length; i++)
			{
				AudioSource audioSource = this.sources[i];
				audioSource.Stop();
				audioSource.clip = null;
				if (this.clips[i] != null)
				{
					Resources.UnloadAsset(this.clips[i]);
					this.clips[i] = null;
				}
			}
		}
		else
		{
			AudioSource audioSource2 = this.sources[_channelNo];
			audioSource2.Stop();
			audioSource2.clip = null;
			if (this.clips[_channelNo] != null)
			{
				Resources.UnloadAsset(this.clips[_channelNo]);
				this.clips[_channelNo] = null;
			}
		}
	}

	public IEnumerator waitSE(int _channelNo)
	{
		// For -1, null entries are skipped. For a single channel the stored entry is yielded as
		// is, and a null entry only waits one frame.
		if (_channelNo == -1)
		{
			foreach (Coroutine fadeCoroutine in this.coroutines)
			{
				if (fadeCoroutine == null)
				{
					continue;
				}
				yield return fadeCoroutine;
			}
		}
		else
		{
			yield return this.coroutines[_channelNo];
		}
		yield break;
	}

	public bool IsExistSE(int _channelNo)
	{
		AudioSource audioSource = this.sources[_channelNo];
		return audioSource.isPlaying;
	}

	public bool IsSEPlayingName(string seName)
	{
		for (int i = 0; i < this.sources.Length; i++)
		{
			// Unlike GetSEPlayingIndex, this also requires the source to be playing.
			if (this.sources[i].clip && this.sources[i].clip.name == seName && this.sources[i].isPlaying)
			{
				return true;
			}
		}
		return false;
	}

	public bool StopSEByName(string seName)
	{
		int num = this.GetSEPlayingIndex(seName);
		if (num == -1)
		{
			return false;
		}
		this.SEStop(num);
		return true;
	}

	/// <summary>
	/// Returns the first channel whose clip name matches, playing or not.
	/// </summary>
	public int GetSEPlayingIndex(string seName)
	{
		for (int i = 0; i < this.sources.Length; i++)
		{
			if (this.sources[i].clip && this.sources[i].clip.name == seName)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// With duplication, a free source wins over one already holding a clip of the same name.
	/// Without it, the same-named source wins so the sound restarts rather than stacks. force falls
	/// back to the first source.
	/// </summary>
	public AudioSource GetUseSource(AudioClip same_clip = null, bool duplication = false, bool force = false)
	{
		AudioSource audioSource = null;
		if (duplication)
		{
			foreach (AudioSource audioSource2 in this.sources)
			{
				if (audioSource2.clip == null)
				{
					audioSource = audioSource2;
					break;
				}
			}
			if (audioSource == null)
			{
				foreach (AudioSource audioSource3 in this.sources)
				{
					if (audioSource3.clip && same_clip && audioSource3.clip.name == same_clip.name)
					{
						audioSource = audioSource3;
						break;
					}
				}
			}
		}
		else
		{
			foreach (AudioSource audioSource4 in this.sources)
			{
				if (audioSource4.clip && same_clip && audioSource4.clip.name == same_clip.name)
				{
					audioSource = audioSource4;
					break;
				}
			}
			if (audioSource == null)
			{
				foreach (AudioSource audioSource5 in this.sources)
				{
					if (audioSource5.clip == null)
					{
						audioSource = audioSource5;
						break;
					}
				}
			}
		}
		if (force && audioSource == null)
		{
			// With every channel busy, this takes sources[0] and overrides whatever it plays.
			foreach (AudioSource audioSource6 in this.sources)
			{
				audioSource = audioSource6;
				break;
			}
		}
		return audioSource;
	}

	public void PlaySE(AudioClip _clip, float _volume, float _pan, float _pitch, bool _LoopFlag = false, bool _duplicationFlag = false, int count = 1)
	{
		if (_clip == null)
		{
			return;
		}
		AudioSource useSource = this.GetUseSource(_clip, _duplicationFlag, true);
		if (useSource == null)
		{
			return;
		}
		// Stops the same-named sound so it restarts on this source.
		if (!_duplicationFlag && useSource.clip && useSource.clip.name == _clip.name)
		{
			useSource.Stop();
			useSource.clip = null;
		}
		useSource.volume = _volume * SoundManager.MasterSEVolume * this.SEVolumeLimit;
		useSource.panStereo = _pan;
		useSource.pitch = _pitch;
		useSource.loop = _LoopFlag;
		useSource.clip = _clip;
		useSource.Play();
		// Repeats are chained: count 3 plays now, then twice more, each after one clip length and
		// one extra frame.
		if (count <= 1)
		{
			return;
		}
		count--;
		SoundManager.SetCoroutine(this.WaitAudioSourceCoroutine(_clip.length, _clip, _volume, _pan, _pitch, _LoopFlag, _duplicationFlag, count));
	}

	private IEnumerator WaitAudioSourceCoroutine(float _waitTime, AudioClip _clip, float _volume, float _pan, float _pitch, bool _LoopFlag = false, bool _duplicationFlag = false, int count = 1)
	{
		yield return new WaitForSeconds(_waitTime);
		yield return null;
		this.PlaySE(_clip, _volume, _pan, _pitch, _LoopFlag, _duplicationFlag, count);
		yield break;
	}

	/// <summary>
	/// Stops the source after _killTime, then unloads _clip one frame later if one was given.
	/// </summary>
	private IEnumerator KillAudioSourceCoroutine(AudioSource _source, AudioClip _clip, float _killTime)
	{
		yield return new WaitForSeconds(_killTime);
		yield return null;
		if (_source.clip)
		{
			_source.Stop();
			_source.clip = null;
		}
		yield return null;
		if (_clip != null)
		{
			Resources.UnloadAsset(_clip);
		}
		yield break;
	}

	public void FadePlaySE(int _channelNum, AudioClip _clip, float _fadeTime, float _fadeStartVolume, float _fadeFinalVolume, float _pan, float _pitch, bool _LoopFlag, bool _duplicationFlag)
	{
		if (_clip == null)
		{
			return;
		}
		AudioSource audioSource = this.sources[_channelNum];
		// Clearing a same-named clip here depends on _duplicationFlag being true.
		if (_duplicationFlag && audioSource.clip && audioSource.clip.name == _clip.name)
		{
			audioSource.Stop();
			audioSource.clip = null;
		}
		audioSource.volume = _fadeStartVolume * SoundManager.MasterSEVolume * this.SEVolumeLimit;
		audioSource.panStereo = _pan;
		audioSource.pitch = _pitch;
		audioSource.loop = _LoopFlag;
		SoundManager.SetCoroutine(this.SEFadeCoroutine(audioSource, _fadeTime, _fadeStartVolume, _fadeFinalVolume));
		// PlayOneShot leaves the source's clip unset, so the channel still counts as free for
		// GetUseSource and the name lookups.
		if (!_LoopFlag)
		{
			audioSource.PlayOneShot(_clip);
			return;
		}
		audioSource.clip = _clip;
		audioSource.Play();
		// A looping clip is stopped after one clip length. Passing null means nothing is unloaded.
		SoundManager.SetCoroutine(this.KillAudioSourceCoroutine(audioSource, null, _clip.length));
	}

	private AudioSource[] sources;

	private AudioClip[] clips;

	private Coroutine[] coroutines;

	/// <summary>
	/// Caps every effect volume at 0.7 of the master volume.
	/// </summary>
	private float SEVolumeLimit = 0.7f;
}
