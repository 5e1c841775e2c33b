/*
 * Plays clips through AudioManager: a fixed clip on GameManager's tutorial tap event or when
 * called, and a looping clip that StopSound ends.
 */
using UnityEngine;

public class PlayAudio : MonoBehaviour
{
	public AudioClip fxAudioClip;

	AudioSource _stopAudio;

	// Use this for initialization
	void Start()
	{
		if (GameManager.instance != null)        
			GameManager.instance.TutorialTapEvent += PlaySound;
	}

	public void PlaySound()
	{
		AudioManager.instance.Play(fxAudioClip);
	}

	public void PlaySoundParameter(AudioClip ac)
	{
		AudioManager.instance.Play(ac);
	}

	public void PlaySoundLoop(AudioClip ac)
	{
		_stopAudio = AudioManager.instance.Play(ac, 0.6f, 0.6f, 0.9f, 1.1f, true, gameObject);
	}

	public void StopSound()
	{
		// Hands the source from the last PlaySoundLoop call to AudioManager.RecycleSource.
		AudioManager.instance.RecycleSource(_stopAudio);
	}
}
