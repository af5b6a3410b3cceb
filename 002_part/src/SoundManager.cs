/*
 * Plays background music, one-shot effects and pooled effect sources. Volumes are stored in
 * PlayerPrefs under one key for music and one for effects. Start creates the one-shot object,
 * makes sure an enabled AudioListener sits on this object and builds a pool of three Sound
 * children. FindAudioSource chooses or creates a pooled source and loads a clip into it, and Play,
 * Stop, Pause and Resum act only on pooled sources. Effects are off only when the stored effect
 * volume is exactly 0; music uses m_BGM, an AudioSource added to this object on the first PlayBGM.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
	private const string m_SaveSoundBgm = "config_sound_bgm";

	private const string m_SaveSoundEffect = "config_sound_effect";

	/// <summary>
	/// Pool of child objects, each expected to carry one AudioSource and named Sound plus
	/// m_ListNumber.
	/// </summary>
	public List<GameObject> m_SoundList = new List<GameObject>();

	private AudioListener m_Listener;

	private AudioSource m_BGM;

	/// <summary>
	/// Current pooled source, returned by FindAudioSource. Start points it at the one-shot object's
	/// source, the same component that m_OneShot later fetches.
	/// </summary>
	private AudioSource m_Sound;

	private AudioSource m_OneShot;

	public GameObject m_OneShotObject;

	private int m_ListNumber;

	/// <summary>
	/// Sources paused by Pause; Resum plays them and then clears this list.
	/// </summary>
	private List<AudioSource> m_PauseSoundList = new List<AudioSource>();

	/// <summary>
	/// Set by SetMuteBGM. EnableSoundBGM reports false while it is true.
	/// </summary>
	private bool m_Mute;

	private bool m_FoundSource;

	private void Start()
	{
		if (!m_OneShotObject)
		{
			m_OneShotObject = new GameObject("OneShotSound");
		}
		m_OneShotObject.transform.parent = transform;
		m_Sound = m_OneShotObject.GetComponent<AudioSource>();
		if (m_Sound == null)
		{
			m_Sound = m_OneShotObject.AddComponent<AudioSource>();
		}
		CheckListener();
		ClearSoundList();
	}

	private void CheckListener()
	{
		m_Listener = gameObject.GetComponent<AudioListener>();
		if (m_Listener == null)
		{
			m_Listener = gameObject.AddComponent<AudioListener>();
		}
		if (!m_Listener.enabled)
		{
			m_Listener.enabled = true;
		}
	}

	public void PlayOneShot(string fileName = "UI/Button_Touch")
	{
		// The clip is loaded even when effects are off.
		CheckListener();
		if (m_OneShotObject == null)
		{
			m_OneShotObject = new GameObject("OneShotSound");
			m_OneShotObject.transform.parent = transform;
		}
		if (m_OneShot == null)
		{
			m_OneShot = m_OneShotObject.GetComponent<AudioSource>();
		}
		if (m_OneShot == null)
		{
			m_OneShot = m_OneShotObject.AddComponent<AudioSource>();
		}
		AudioClip clip = (AudioClip)Resources.Load("Audio/" + fileName);
		if (m_Listener == null || !m_Listener.enabled || !EnableSoundEffect)
		{
			return;
		}
		// Volume is reread on every call, so a value set by SetVolume on m_OneShot lasts only
		// until the next one-shot.
		m_OneShot.volume = PlayerPrefs.GetFloat(m_SaveSoundEffect, 1f);
		m_OneShot.PlayOneShot(clip);
	}

	/// <summary>
	/// Search order: first a pooled source whose clip name equals the path's last segment
	/// (Button_Touch for UI/Button_Touch), then the first source with no clip, then a new pooled
	/// object. The chosen source gets the clip, loop flag and effect volume but is not started.
	/// </summary>
	public AudioSource FindAudioSource(string fileName, bool loop = false)
	{
		CheckListener();
		m_FoundSource = false;
		// When no current source exists, it falls back to the first pooled source, or to a new one
		// if the pool is empty.
		if (m_Sound == null)
		{
			if (m_SoundList == null || m_SoundList.Count <= 0)
			{
				GameObject soundObject = new GameObject("Sound" + m_ListNumber);
				m_ListNumber++;
				soundObject.transform.parent = transform;
				m_SoundList.Add(soundObject);
				m_Sound = soundObject.AddComponent<AudioSource>();
			}
			else
			{
				m_Sound = m_SoundList[0].GetComponent<AudioSource>();
			}
		}
		AudioClip audioClip = (AudioClip)Resources.Load("Audio/" + fileName);
		if (m_Listener != null && m_Listener.enabled)
		{
			for (int i = 0; i < m_SoundList.Count; i++)
			{
				if (m_SoundList[i].GetComponent<AudioSource>() == null)
				{
					m_SoundList[i].AddComponent<AudioSource>();
				}
				if (m_SoundList[i].GetComponent<AudioSource>() == null)
				{
					continue;
				}
				if (m_SoundList[i].GetComponent<AudioSource>().clip != null)
				{
					// Only the clip name is compared, so two paths ending in the same segment
					// share one source.
					if (m_SoundList[i].GetComponent<AudioSource>().clip.name == System.IO.Path.GetFileName(fileName))
					{
						m_Sound = m_SoundList[i].GetComponent<AudioSource>();
						m_FoundSource = true;
						break;
					}
				}
				else
				{
					m_Sound = m_SoundList[i].GetComponent<AudioSource>();
					if (m_Sound == null)
					{
						m_SoundList[i].AddComponent<AudioSource>();
					}
					m_FoundSource = true;
					break;
				}
			}
			if (!m_FoundSource)
			{
				GameObject soundObject = new GameObject("Sound" + m_ListNumber);
				m_ListNumber++;
				soundObject.transform.parent = transform;
				m_SoundList.Add(soundObject);
				m_Sound = soundObject.AddComponent<AudioSource>();
			}
			m_Sound.clip = audioClip;
			m_Sound.loop = loop;
			m_Sound.volume = PlayerPrefs.GetFloat(m_SaveSoundEffect, 1f);
		}
		else
		{
			// Without an enabled listener, the current source is silenced and returned without a
			// new clip.
			m_Sound.volume = 0f;
		}
		return m_Sound;
	}

	/// <summary>
	/// Ignores sources outside the pool and does nothing while effects are off. Volume is reapplied
	/// from PlayerPrefs before playing.
	/// </summary>
	public void Play(AudioSource source)
	{
		if (!EnableSoundEffect || m_SoundList == null || m_SoundList.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < m_SoundList.Count; i++)
		{
			if (m_SoundList[i].GetComponent<AudioSource>() != null && m_SoundList[i].GetComponent<AudioSource>() == source)
			{
				source.volume = PlayerPrefs.GetFloat(m_SaveSoundEffect, 1f);
				source.Play();
			}
		}
	}

	public void Stop(AudioSource source)
	{
		if (m_SoundList == null || m_SoundList.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < m_SoundList.Count; i++)
		{
			if (m_SoundList[i].GetComponent<AudioSource>() != null && m_SoundList[i].GetComponent<AudioSource>() == source)
			{
				source.Stop();
			}
		}
	}

	/// <summary>
	/// Stops only looping sources and leaves non-looping ones running.
	/// </summary>
	public void StopAllLoopSound()
	{
		if (m_SoundList == null || m_SoundList.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < m_SoundList.Count; i++)
		{
			if (m_SoundList[i] == null)
			{
				continue;
			}
			AudioSource audioSource = m_SoundList[i].GetComponent<AudioSource>();
			if (audioSource != null && audioSource.loop)
			{
				audioSource.Stop();
			}
		}
	}

	public void StopAllSound()
	{
		if (m_SoundList == null || m_SoundList.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < m_SoundList.Count; i++)
		{
			if (m_SoundList[i] != null)
			{
				AudioSource component = m_SoundList[i].GetComponent<AudioSource>();
				if (component != null)
				{
					component.Stop();
				}
			}
		}
	}

	/// <summary>
	/// Records only sources that are playing, so Resum restarts just those.
	/// </summary>
	public void Pause()
	{
		if (m_SoundList == null || m_SoundList.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < m_SoundList.Count; i++)
		{
			if (m_SoundList[i] == null)
			{
				continue;
			}
			AudioSource component = m_SoundList[i].GetComponent<AudioSource>();
			if (component != null && component.isPlaying)
			{
				component.Pause();
				m_PauseSoundList.Add(component);
			}
		}
	}

	public void Resum()
	{
		if (m_SoundList != null && m_SoundList.Count > 0 && m_PauseSoundList.Count > 0)
		{
			for (int i = 0; i < m_PauseSoundList.Count; i++)
			{
				if (m_PauseSoundList[i] != null)
				{
					AudioSource audioSource = m_PauseSoundList[i].GetComponent<AudioSource>();
					if (audioSource != null)
					{
						audioSource.Play();
					}
				}
			}
		}
		// The record is cleared even when the pool is empty.
		m_PauseSoundList.Clear();
	}

	/// <summary>
	/// Destroys every pooled object immediately, then rebuilds createObjectCount fresh Sound
	/// objects numbered from 0. The paused record is cleared because its sources were in the
	/// destroyed pool.
	/// </summary>
	public void ClearSoundList(int createObjectCount = 3)
	{
		if (m_SoundList != null && m_SoundList.Count > 0)
		{
			for (int i = 0; i < m_SoundList.Count; i++)
			{
				Object.DestroyImmediate(m_SoundList[i]);
			}
		}
		m_PauseSoundList.Clear();
		m_SoundList.Clear();
		m_ListNumber = 0;
		for (int j = 0; j < createObjectCount; j++)
		{
			GameObject soundObject = new GameObject("Sound" + m_ListNumber);
			m_ListNumber++;
			soundObject.transform.parent = transform;
			soundObject.AddComponent<AudioSource>();
			m_SoundList.Add(soundObject);
		}
	}

	/// <summary>
	/// Covers pooled sources and the one-shot source but not music. Nothing is saved, so later Play
	/// and FindAudioSource calls restore the stored volume.
	/// </summary>
	public void SetVolume(float volume)
	{
		if (m_SoundList != null && m_SoundList.Count > 0)
		{
			for (int i = 0; i < m_SoundList.Count; i++)
			{
				if (m_SoundList[i].GetComponent<AudioSource>() != null)
				{
					m_SoundList[i].GetComponent<AudioSource>().volume = volume;
				}
			}
		}
		if (m_OneShot != null)
		{
			m_OneShot.volume = volume;
		}
	}

	/// <summary>
	/// Returns null for a null name or when no listener is enabled. If the clip fails to load, the
	/// current music keeps playing and m_BGM is still returned.
	/// </summary>
	public AudioSource PlayBGM(string fileName)
	{
		if (fileName == null)
		{
			return null;
		}
		AudioClip audioClip = (AudioClip)Resources.Load("Audio/" + fileName);
		CheckListener();
		if (m_Listener != null && m_Listener.enabled)
		{
			if (m_BGM == null)
			{
				m_BGM = gameObject.AddComponent<AudioSource>();
			}
			if (audioClip != null)
			{
				m_BGM.clip = audioClip;
				m_BGM.loop = true;
				m_BGM.volume = PlayerPrefs.GetFloat(m_SaveSoundBgm, 1f);
				m_BGM.Play();
			}
			return m_BGM;
		}
		return null;
	}

	/// <summary>
	/// Applies one volume to music and effects and stores it under both keys.
	/// </summary>
	public void SetVolumeAll(float volume)
	{
		SetBGMVolume(volume);
		PlayerPrefs.SetFloat(m_SaveSoundBgm, volume);
		SetVolume(volume);
		PlayerPrefs.SetFloat(m_SaveSoundEffect, volume);
	}

	public float GetEffectVolume()
	{
		return PlayerPrefs.GetFloat(m_SaveSoundEffect, 1f);
	}

	public float GetBGMVolume()
	{
		return PlayerPrefs.GetFloat(m_SaveSoundBgm, 1f);
	}

	public void SetBGMVolume(float volume)
	{
		if (m_Listener != null && m_Listener.enabled && m_BGM != null)
		{
			m_BGM.volume = volume;
		}
	}

	/// <summary>
	/// Returns the stopped clip's name, or an empty string when there is no music or clip.
	/// </summary>
	public string StopBGM()
	{
		if (m_BGM != null)
		{
			m_BGM.Stop();
			return (m_BGM.clip != null) ? m_BGM.clip.name : string.Empty;
		}
		return string.Empty;
	}

	public bool EnableSoundBGM
	{
		get
		{
			float bgmVolume = PlayerPrefs.GetFloat(m_SaveSoundBgm, 1f);
			if (bgmVolume != 0f && !m_Mute)
			{
				return true;
			}
			return false;
		}
		// Stores 0 or 1 and saves at once, so enabling replaces a partial volume: 0.4 becomes 1.
		set
		{
			if (!value)
			{
				PlayerPrefs.SetFloat(m_SaveSoundBgm, 0f);
				PlayerPrefs.Save();
			}
			else
			{
				PlayerPrefs.SetFloat(m_SaveSoundBgm, 1f);
				PlayerPrefs.Save();
			}
			float bgmVolume = PlayerPrefs.GetFloat(m_SaveSoundBgm, 1f);
			if (m_BGM == null)
			{
				return;
			}
			if (bgmVolume > 0f)
			{
				if (!m_BGM.isPlaying)
				{
					m_BGM.Play();
				}
			}
			else
			{
				m_BGM.Stop();
			}
		}
	}

	/// <summary>
	/// Ignored when there is no music or its stored volume is 0, and m_Mute then keeps its old
	/// value.
	/// </summary>
	public void SetMuteBGM(bool mute)
	{
		float bgmVolume = PlayerPrefs.GetFloat(m_SaveSoundBgm, 1f);
		if (m_BGM == null || !(bgmVolume > 0f))
		{
			return;
		}
		m_Mute = mute;
		m_BGM.mute = mute;
		if (mute)
		{
			m_BGM.Stop();
		}
		else
		{
			m_BGM.Play();
		}
	}

	/// <summary>
	/// Read-only. Effects turn off only through a stored volume of exactly 0, such as after
	/// SetVolumeAll(0).
	/// </summary>
	public bool EnableSoundEffect
	{
		get
		{
			float effectVolume = PlayerPrefs.GetFloat(m_SaveSoundEffect, 1f);
			if (effectVolume == 0f)
			{
				return false;
			}
			return true;
		}
	}
}
