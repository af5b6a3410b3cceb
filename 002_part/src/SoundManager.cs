using System.Collections.Generic;
using UnityEngine;

public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
	private const string m_SaveSoundBgm = "config_sound_bgm";

	private const string m_SaveSoundEffect = "config_sound_effect";

	public List<GameObject> m_SoundList = new List<GameObject>();

	private AudioListener m_Listener;

	private AudioSource m_BGM;

	private AudioSource m_Sound;

	private AudioSource m_OneShot;

	public GameObject m_OneShotObject;

	private int m_ListNumber;

	private List<AudioSource> m_PauseSoundList = new List<AudioSource>();

	private bool m_Mute;

	private bool m_isPlayAlreay;

	private void Start()
	{
		if (!m_OneShotObject)
		{
			m_OneShotObject = new GameObject("OneShotSound");
		}
		m_OneShotObject.transform.parent = base.transform;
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
		m_Listener = base.gameObject.GetComponent<AudioListener>();
		if (m_Listener == null)
		{
			m_Listener = base.gameObject.AddComponent<AudioListener>();
		}
		if (!m_Listener.enabled)
		{
			m_Listener.enabled = true;
		}
	}

	public void PlayOneShot(string fileName = "UI/Button_Touch")
	{
		CheckListener();
		if (m_OneShotObject == null)
		{
			m_OneShotObject = new GameObject("OneShotSound");
			m_OneShotObject.transform.parent = base.transform;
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
		if (!(m_Listener != null) || !m_Listener.enabled || !EnableSoundEffect)
		{
			return;
		}
		m_OneShot.volume = PlayerPrefs.GetFloat("config_sound_effect", 1f);
		m_OneShot.PlayOneShot(clip);
	}

	public AudioSource FindAudioSource(string fileName, bool loop = false)
	{
		CheckListener();
		m_isPlayAlreay = false;
		if (m_Sound == null)
		{
			if (m_SoundList == null || m_SoundList.Count <= 0)
			{
				GameObject gameObject = new GameObject("Sound" + m_ListNumber);
				m_ListNumber++;
				gameObject.transform.parent = base.transform;
				m_SoundList.Add(gameObject);
				AudioSource audioSource = gameObject.AddComponent<AudioSource>();
				m_Sound = audioSource;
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
				if (!(m_SoundList[i].GetComponent<AudioSource>() != null))
				{
					continue;
				}
				if (m_SoundList[i].GetComponent<AudioSource>().clip != null)
				{
					if (m_SoundList[i].GetComponent<AudioSource>().clip.name == System.IO.Path.GetFileName(fileName))
					{
						m_Sound = m_SoundList[i].GetComponent<AudioSource>();
						m_isPlayAlreay = true;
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
					m_isPlayAlreay = true;
					break;
				}
			}
			if (!m_isPlayAlreay)
			{
				GameObject gameObject2 = new GameObject("Sound" + m_ListNumber);
				m_ListNumber++;
				gameObject2.transform.parent = base.transform;
				m_SoundList.Add(gameObject2);
				AudioSource audioSource2 = gameObject2.AddComponent<AudioSource>();
				m_Sound = audioSource2;
			}
			m_Sound.clip = audioClip;
			if (loop)
			{
				m_Sound.loop = true;
			}
			else
			{
				m_Sound.loop = false;
			}
			m_Sound.volume = PlayerPrefs.GetFloat("config_sound_effect", 1f);
		}
		else
		{
			m_Sound.volume = 0f;
		}
		return m_Sound;
	}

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
				source.volume = PlayerPrefs.GetFloat("config_sound_effect", 1f);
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

	public void StopAllLoopSound()
	{
		if (m_SoundList == null || m_SoundList.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < m_SoundList.Count; i++)
		{
			if (!(m_SoundList[i] != null))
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

	public void Pause()
	{
		if (m_SoundList == null || m_SoundList.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < m_SoundList.Count; i++)
		{
			if (!(m_SoundList[i] != null))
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
					if (audioSource != null && (bool)audioSource)
					{
						audioSource.Play();
					}
				}
			}
		}
		m_PauseSoundList.Clear();
	}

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
			GameObject gameObject = new GameObject("Sound" + m_ListNumber);
			m_ListNumber++;
			gameObject.transform.parent = base.transform;
			gameObject.AddComponent<AudioSource>();
			m_SoundList.Add(gameObject);
		}
	}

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
				m_BGM = base.gameObject.AddComponent<AudioSource>();
			}
			if (audioClip != null)
			{
				m_BGM.clip = audioClip;
				m_BGM.loop = true;
				m_BGM.volume = PlayerPrefs.GetFloat("config_sound_bgm", 1f);
				m_BGM.Play();
			}
			return m_BGM;
		}
		return null;
	}

	public void SetVolumeAll(float volume)
	{
		SetBGMVolume(volume);
		PlayerPrefs.SetFloat("config_sound_bgm", volume);
		SetVolume(volume);
		PlayerPrefs.SetFloat("config_sound_effect", volume);
	}

	public float GetEffectVolume()
	{
		return PlayerPrefs.GetFloat("config_sound_effect", 1f);
	}

	public float GetBGMVolume()
	{
		return PlayerPrefs.GetFloat("config_sound_bgm", 1f);
	}

	public void SetBGMVolume(float volume)
	{
		if (m_Listener != null && m_Listener.enabled && m_BGM != null)
		{
			m_BGM.volume = volume;
		}
	}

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
			float @float = PlayerPrefs.GetFloat("config_sound_bgm", 1f);
			if (@float != 0f && !m_Mute)
			{
				return true;
			}
			return false;
		}
		set
		{
			if (!value)
			{
				PlayerPrefs.SetFloat("config_sound_bgm", 0f);
				PlayerPrefs.Save();
			}
			else
			{
				PlayerPrefs.SetFloat("config_sound_bgm", 1f);
				PlayerPrefs.Save();
			}
			float @float = PlayerPrefs.GetFloat("config_sound_bgm", 1f);
			if (!(m_BGM != null))
			{
				return;
			}
			if (@float > 0f)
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

	public void SetMuteBGM(bool mute)
	{
		float @float = PlayerPrefs.GetFloat("config_sound_bgm", 1f);
		if (!(m_BGM != null) || !(@float > 0f))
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

	public bool EnableSoundEffect
	{
		get
		{
			float @float = PlayerPrefs.GetFloat("config_sound_effect", 1f);
			if (@float == 0f)
			{
				return false;
			}
			return true;
		}
	}
}
