/*
 * Plays fxAudioClip through AudioManager each time GameManager raises TutorialTapEvent.
 */
using UnityEngine;

public class PlayAudioTutorial : MonoBehaviour
{
	public AudioClip fxAudioClip;

	// Use this for initialization
	void Start()
	{
		GameManager.instance.TutorialTapEvent += PlayClip;
	}

	private void PlayClip()
	{
		AudioManager.instance.Play(fxAudioClip);
	}
}
