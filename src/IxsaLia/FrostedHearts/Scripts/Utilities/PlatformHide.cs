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
		gameObject.SetActive(false);

		switch (_showOnPlatform)
		{
			case Platform.iOS:
				break;
			case Platform.Android:
				gameObject.SetActive(true);
				break;
			case Platform.Editor:
				break;
			default:
				gameObject.SetActive(false);
				break;
		}


	}
}
