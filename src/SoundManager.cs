/*
 * Plays sound effects and background music from a serialized table of AudioData, one per
 * SoundIndex. Each entry builds its own child AudioSources on Awake. Effects rotate through those
 * sources and are throttled by a minimum interval. BGM always uses the first source and loops. BGM
 * fades in, fades out and tint changes are run by decorator objects that SoundManager.Update ticks
 * each frame and drops once they report they are done. Application focus and pause events pause
 * every playing source and later resume exactly those sources.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AudioData
{
	public AudioClip m_audioClip;
	public bool m_bBGM;
	public float m_fAdjustVolumeRatio = 1.0f;

	public float m_fPlayInterval = 0.1f;

	private int m_nListPlayPos = 0;
	private float m_fPrevPlayTime = 0;
	/// <summary>
	/// Number of AudioSources to create. Effects rotate through them so overlapping plays do not
	/// cut each other off.
	/// </summary>
	public int m_nAudioSourceCount = 1;

	private List<AudioSource> m_lstSource = new List<AudioSource>();

	/// <summary>
	/// Extra volume factor applied on top of the clip and settings ratios. A tint decorator sets it
	/// when its fade ends.
	/// </summary>
	private float m_fTintVolume = 1.0f;

	public void LoadAudioSource(GameObject parentObject)
	{
		// Returns at once if sources already exist, so calling it again never creates duplicates.
		if (m_lstSource.Count > 0)
			return;

		for (int ii = 0; ii < m_nAudioSourceCount; ii++)
		{
			GameObject newObject = new GameObject(m_audioClip.name + "[" + ii + "]");

			AudioSource audioSource = newObject.AddComponent<AudioSource>();
			audioSource.clip = m_audioClip;

			GameUtil.TransformSetParent(parentObject.transform, newObject.transform);

			m_lstSource.Add(audioSource);
		}
	}

	public List<AudioSource> GetSourceList()
	{
		return m_lstSource;
	}

	public int sourceCount
	{
		get
		{
			return m_lstSource.Count;
		}
	}
	public float prevPlayTime
	{
		get
		{
			return m_fPrevPlayTime;
		}
		set
		{
			m_fPrevPlayTime = value;
		}
	}
	public int listPlayPos
	{
		get
		{
			return m_nListPlayPos;
		}
		set
		{
			m_nListPlayPos = value;
		}
	}
	public float tintVolume
	{
		get
		{
			return m_fTintVolume;
		}
		set
		{
			m_fTintVolume = value;
		}
	}
}

// 실시간 볼륨 조정 데코레이터
public abstract class BGMVolumeDeco
{
	protected AudioData m_audioData;
	public bool m_bLive;

	public BGMVolumeDeco(AudioData audioData)
	{
		m_audioData = audioData;
		m_bLive = true;
	}

	public abstract void Update(float fDTime);
}
// 실시간 볼륨 조정 데코레이터 - 재생에 따라 볼륨 페이드 인
public class BGMPlayVolumeDeco : BGMVolumeDeco
{
	float m_fRemainFadeTime;
	float m_fBaseFadeTime;
	float m_fTargetVolume;

	public BGMPlayVolumeDeco(AudioData audioData, float fFadeTime = 1.0f)
	:base(audioData)
	{
		m_fBaseFadeTime = m_fRemainFadeTime = fFadeTime;

		// The volume PlaySound just set becomes the fade target, and the source starts at silence.
		// Ratio is 1 - remaining/base: with a 1 s fade and 0.25 s elapsed, the volume is 0.25 of
		// the target.
		m_fTargetVolume = m_audioData.GetSourceList()[0].volume;
		m_audioData.GetSourceList()[0].volume = 0.0f;
	}

	public override void Update(float fDTime)
	{
		if (m_fRemainFadeTime > 0)
		{
			m_fRemainFadeTime -= fDTime;
			float fVolumeRatio = 1 - m_fRemainFadeTime / m_fBaseFadeTime;
			fVolumeRatio = Mathf.Min(1.0f, fVolumeRatio);

			m_audioData.GetSourceList()[0].volume = m_fTargetVolume * fVolumeRatio;
		}
		else
			m_bLive = false;
	}
}
// 실시간 볼륨 조정 데코레이터 - 볼륨틴트에 따라 볼륨 조정
public class BGMTintVolumeDeco : BGMVolumeDeco
{
	float m_fRemainFadeTime;
	float m_fBaseFadeTime;
	float m_fCurrentVolume;
	float m_fTargetVolume;
	float m_fTintRatio;

	public BGMTintVolumeDeco(AudioData audioData, float fTintRatio, float fFadeTime = 1.0f)
	:base(audioData)
	{
		m_fBaseFadeTime = m_fRemainFadeTime = fFadeTime;

		m_fCurrentVolume = m_audioData.GetSourceList()[0].volume;
		// The current volume is divided by the old tint to get the untinted level, and the new
		// tint is applied to that. For example, current 0.4 with tint 0.5 gives a base of 0.8, and
		// a tint of 0.25 gives a target of 0.2. With a tint of 0, the base is rebuilt from the
		// settings.
		m_fTargetVolume = (audioData.tintVolume > 0 ? m_fCurrentVolume / audioData.tintVolume : audioData.m_fAdjustVolumeRatio * GameOption.GetInstance().backgroundSoundRatio) * fTintRatio;
		m_fTintRatio = fTintRatio;
	}

	public override void Update(float fDTime)
	{
		if (m_fRemainFadeTime > 0)
		{
			m_fRemainFadeTime -= fDTime;
			float fVolumeRatio = 1 - m_fRemainFadeTime / m_fBaseFadeTime;
			fVolumeRatio = Mathf.Min(1.0f, fVolumeRatio);

			m_audioData.GetSourceList()[0].volume = m_fCurrentVolume + (m_fTargetVolume - m_fCurrentVolume) * fVolumeRatio;
		}
		else
		{
			// Stored only when the fade ends, so plays or volume changes during the fade still use
			// the old tint.
			m_audioData.tintVolume = m_fTintRatio;
			m_bLive = false;
		}
	}
}
// 실시간 볼륨 조정 데코레이터 - 재생정지에 따라 볼륨 페이드 아웃
public class BGMStopVolumeDeco : BGMVolumeDeco
{
	float m_fRemainFadeTime;
	float m_fBaseFadeTime;
	float m_fCurrentVolume;

	public BGMStopVolumeDeco(AudioData audioData, float fFadeTime = 1.0f)
	:base(audioData)
	{
		m_fBaseFadeTime = m_fRemainFadeTime = fFadeTime;

		m_fCurrentVolume = m_audioData.GetSourceList()[0].volume;
	}

	public override void Update(float fDTime)
	{
		if (m_fRemainFadeTime > 0)
		{
			m_fRemainFadeTime -= fDTime;
			// Falls linearly from the starting volume to 0. The source is stopped one tick after
			// the time runs out.
			float fVolumeRatio = m_fRemainFadeTime / m_fBaseFadeTime;
			fVolumeRatio = Mathf.Max(0.0f, fVolumeRatio);

			m_audioData.GetSourceList()[0].volume = m_fCurrentVolume * fVolumeRatio;
		}
		else
		{
			m_audioData.GetSourceList()[0].Stop();
			m_bLive = false;
		}
	}
}

/// <summary>
/// 소리의 재생/중지 담당
/// </summary>
public class SoundManager : MonoBehaviour
{
	private static SoundManager m_instance = null;

	/// <summary>
	/// One entry per SoundIndex, and each entry must be assigned in the inspector, because Awake
	/// calls into all of them.
	/// </summary>
	public AudioData[] m_arrAudioData = new AudioData[(int)SoundIndex.SoundIndex_Count];

	float m_fElapsedTime;
	bool m_bPaused;
	List<AudioSource> m_lstPausedAudioSource = new List<AudioSource>();

	// 볼륨 디코 리스트
	List<BGMVolumeDeco> m_lstVolumeDeco = new List<BGMVolumeDeco>();

	// Constructor
	public SoundManager() { }
	public static SoundManager GetInstance()
	{
		if (m_instance == null)
			m_instance = GameObject.Find("SoundManager").GetComponent<SoundManager>();
		return m_instance;
	}

	// Use this for initialization
	void Awake()
	{
		for (int ii = 0; ii < m_arrAudioData.Length; ii++)
		{
			m_arrAudioData[ii].LoadAudioSource(gameObject);
		}
	}

	void Start()
	{
	}

	void Update()
	{
		m_fElapsedTime += Time.deltaTime;

		// 볼륨 디코레이터 업데이트
		for(int ii=0; ii<m_lstVolumeDeco.Count; ii++)
		{
			m_lstVolumeDeco[ii].Update(Time.deltaTime);
			if(m_lstVolumeDeco[ii].m_bLive == false)
			{
				// Stepping the index back keeps the element that shifted into this slot from being
				// skipped.
				m_lstVolumeDeco.RemoveAt(ii);
				ii--;
			}
		}
    }

    void OnApplicationFocus(bool isFocus)
	{
		if (isFocus)
			OnResume();
		else
			OnPause();
	}

	void OnApplicationPause(bool isPause)
	{
		if (isPause)
			OnPause();
		else
			OnResume();
	}

	private void OnPause()
	{
		// Focus and pause events can both fire for one switch. Without this guard, a second
		// PauseAllSound would clear the list, find nothing still playing, and leave nothing to
		// resume.
		if(!m_bPaused)
		{
			PauseAllSound();
			m_bPaused = true;
		}
	}
	private void OnResume()
	{
		if(m_bPaused)
		{
			ResumeAllSound();
			m_bPaused = false;
		}
	}

	private void PauseAllSound()
	{
		m_lstPausedAudioSource.Clear();
		for(int ii=0; ii<m_arrAudioData.Length; ii++)
		{
			List<AudioSource> lstAudioSource = m_arrAudioData[ii].GetSourceList();
			for(int jj=0; jj<lstAudioSource.Count; jj++)
			{
				// Only sources that were actually playing are recorded, so resuming never starts
				// idle ones.
				if(lstAudioSource[jj].isPlaying)
				{
					m_lstPausedAudioSource.Add(lstAudioSource[jj]);
					lstAudioSource[jj].Pause();
				}
			}
		}
	}

	private void ResumeAllSound()
	{
		for(int ii=0; ii<m_lstPausedAudioSource.Count; ii++)
		{
			m_lstPausedAudioSource[ii].UnPause();
		}
		m_lstPausedAudioSource.Clear();
	}

	// 정지
	public bool StopBgmSound(AudioData playNode)
	{
		// Only source 0 is checked, the one BGM plays on. The fade-out decorator stops the source
		// once the fade ends.
		if (playNode == null || playNode.GetSourceList()[0].isPlaying == false)
			return false;

		m_lstVolumeDeco.Add(new BGMStopVolumeDeco(playNode));
		return true;
	}
	// 지속해서 틴트레이트 적용
	// BGM에만 적용된다.
	public bool SetBgmTintVolume(SoundIndex soundIndex, float fTintRatio)
	{
		AudioData playNode = m_arrAudioData[(int)soundIndex];
		if(playNode == null || playNode.GetSourceList()[0].isPlaying == false)
			return false;

		m_lstVolumeDeco.Add(new BGMTintVolumeDeco(playNode, fTintRatio));
		return true;
	}

	public void StopBgmSound(SoundIndex soundIndex)
	{
		StopBgmSound(m_arrAudioData[(int)soundIndex]);
	}

	// 재생
	public AudioData PlaySound(SoundIndex soundIndex)
	{
		bool bLoop = false;
		float fVolume = 1.0f;
		AudioSource playSource = null;

		AudioData playNode = m_arrAudioData[(int)soundIndex];
		if(playNode.sourceCount == 0)
			return null;

		if (playNode.m_bBGM)
		{
			// BGM은 중복 재생하지 않는다.
			if (playNode.GetSourceList()[0].isPlaying)
				return null;

			bLoop = true;

			// While IsMusicPlaying reports true, the BGM starts at volume 0. The fade-in decorator
			// then targets 0 as well.
			if (Util_Platform.IsMusicPlaying())
				fVolume = 0.0f;
			else
				fVolume = playNode.m_fAdjustVolumeRatio * GameOption.GetInstance().backgroundSoundRatio * playNode.tintVolume;

			playSource = playNode.GetSourceList()[0];
		}
		else
		{
			// Throttles repeats of one effect. With the default 0.1 s, a request 0.06 s after the
			// last play returns null. Time is the sum of frame delta times.
			if((m_fElapsedTime - playNode.prevPlayTime) < playNode.m_fPlayInterval)
				return null;

			bLoop = false;

			fVolume = playNode.m_fAdjustVolumeRatio * GameOption.GetInstance().effectSoundRatio * playNode.tintVolume;
			playSource = playNode.GetSourceList()[playNode.listPlayPos];

			// Round robin: with 3 sources at position 2, source 2 plays and the position wraps to
			// 0.
			playNode.listPlayPos++;
			if (playNode.listPlayPos >= playNode.GetSourceList().Count)
				playNode.listPlayPos = 0;
		}

		if(playSource != null)
		{
			playSource.volume = fVolume;
			playSource.loop = bLoop;
			playNode.prevPlayTime = m_fElapsedTime;

			playSource.Play();

			if(playNode.m_bBGM)
				m_lstVolumeDeco.Add(new BGMPlayVolumeDeco(playNode));
		}

		return playNode;
	}

	public void BGMVolumeModified()
	{
		// Reapplies the settings volume straight to playing BGM sources, with no fade. Decorators
		// already running keep writing their own values.
		for(int ii=0; ii<m_arrAudioData.Length; ii++)
		{
			if(m_arrAudioData[ii].m_bBGM)
			{
				List<AudioSource> lstSource = m_arrAudioData[ii].GetSourceList();
				for(int jj=0; jj<lstSource.Count; jj++)
				{
					if(lstSource[jj].isPlaying)
					{
						if (Util_Platform.IsMusicPlaying())
							lstSource[jj].volume = 0.0f;
						else
							lstSource[jj].volume = m_arrAudioData[ii].m_fAdjustVolumeRatio * GameOption.GetInstance().backgroundSoundRatio * m_arrAudioData[ii].tintVolume;
					}
				}
			}
		}
	}

	public void EFMVolumeModified()
	{
	}
}
