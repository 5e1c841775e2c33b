/*
 * Shows its GameObject only on the platform chosen in _showOnPlatform and hides it on every other
 * platform, checked once in Start.
 */
using UnityEngine;

public class PlatformHide : MonoBehaviour
{
	public enum Platform
	{
		iOS,
		Android,
		Editor,
	}

	public Platform _showOnPlatform;

	// Use this for initialization
	void Start()
	{
		// The object starts hidden, so an unmatched case leaves it inactive.
		gameObject.SetActive(false);

		switch (_showOnPlatform)
		{
			case Platform.iOS:
				gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
				break;
			case Platform.Android:
				gameObject.SetActive(Application.platform == RuntimePlatform.Android);
				break;
			case Platform.Editor:
				gameObject.SetActive(Application.isEditor);
				break;
			default:
				gameObject.SetActive(false);
				break;
		}


	}
}
