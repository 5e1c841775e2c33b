/*
 * Pauses gameplay by setting Time.timeScale to 0 and disabling the GameManager and
 * PlayerController components. It resumes play after an on-screen countdown that re-enables both,
 * and the WithoutMenu pair does the same with no screen or countdown. Pause and UnPause share the
 * held countdown coroutine so only one runs at a time. InitUI sets each settings button sprite
 * from PlayerPrefs, and each toggle method flips its key and swaps the sprite the button shows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PauseManager : MonoBehaviour
{

	/// <summary>
	/// Set by the first instance to run Start; later instances leave it unchanged.
	/// </summary>
	public static PauseManager instance;

	//Pause objects
	public GameObject PauseScreen;
	public Button PauseButton;
	public Image PauseImage;
	public Text _countDown;
	public GameObject _pausePanel;
	Sprite DeactiveSprite;
	Sprite ActiveSprite;

	//Pause event
	public delegate void PauseEvent();

	public PauseEvent OnPauseEnter;
	public PauseEvent OnPauseExit;

	//Settings variables
	public bool settingsMusic;
	public bool settingsFx;
	public bool swapControls;
	public bool swapFriends;

	//Settings Images
	public Sprite _offSprite;
	public Sprite _onSprite;

	public Sprite _onControls;
	public Sprite _offControls;

	//Settings buttons
	public Button bttMusic, bttFx, bttControls, bttFriends;


	// Use this for initialization
	void Start()
	{
		if (instance == null)
		{			
			instance = this;
		}

		// The pause icon uses the button's disabled sprite while paused and its pressed sprite
		// once the countdown ends.
		DeactiveSprite = PauseButton.spriteState.disabledSprite;
		ActiveSprite = PauseButton.spriteState.pressedSprite;	

		_pauseCourutine = null;
		InitUI();

	}

	public void InitUI()
	{		

		// Friend scores default to on: a missing key is written as 1, which reads back as
		// swapFriends true.
		if (!PlayerPrefs.HasKey("FRIEND_SCORES"))
		{
			PlayerPrefs.SetInt("FRIEND_SCORES", 1);
		}


		// A missing FX or MUSIC key reads as 0, so both settings show as on until a 1 is stored.
		settingsFx = PlayerPrefs.GetInt("FX") == 1 ? false : true;

		settingsMusic = PlayerPrefs.GetInt("MUSIC") == 1 ? false : true;

		if (PlayerPrefs.HasKey("PlayerDirection"))
		{
			swapControls = PlayerPrefs.GetInt("PlayerDirection") == 1 ? false : true;
		}
		else
		{			
			swapControls = true;
		}


		swapFriends = PlayerPrefs.GetInt("FRIEND_SCORES") == 1 ? true : false;


		if (swapFriends)
		{
			bttFriends.GetComponent<Image>().sprite = _onControls;
		}
		else
		{
			bttFriends.GetComponent<Image>().sprite = _offControls;
		}

		if (settingsFx)
		{
			bttFx.GetComponent<Image>().sprite = _onSprite;
		}
		else
		{
			bttFx.GetComponent<Image>().sprite = _offSprite;
		}

		if (settingsMusic)
		{
			bttMusic.GetComponent<Image>().sprite = _onSprite;
		}
		else
		{
			bttMusic.GetComponent<Image>().sprite = _offSprite;
		}

		if (swapControls)
		{
			bttControls.GetComponent<Image>().sprite = _onControls;
		}
		else
		{
			bttControls.GetComponent<Image>().sprite = _offControls;
		}
	}


	// Toogle pause and unpause
	public void TooglePause()
	{
		// Ignored until GameManager reports startGrav; because of the exact 1 and 0 checks, any
		// other time scale leaves the state unchanged.
		if (GameManager.instance.startGrav)
		{
			if (Time.timeScale == 1)
			{
				InitUI();

				AnalyticsManager.instance.LogEvent("Paused game", null);

				Pause();

			}
			else if (Time.timeScale == 0)
			{
				UnPause();
			}
		}
	}

	public void SetPause(bool State)
	{
		if (State)
		{
			Pause();
		}
		else
		{
			UnPause();
		}
	}

	void Pause()
	{
		_pausePanel.SetActive(true);
		Time.timeScale = 0;
		PauseScreen.gameObject.SetActive(true);
		GameManager.instance.enabled = false;
		PlayerController.instance.enabled = false;
		PauseImage.sprite = DeactiveSprite;
		// Pausing during the resume countdown cancels it, so time stays frozen and the next
		// UnPause starts a fresh countdown.
		if (_pauseCourutine != null)
		{
			StopCoroutine(_pauseCourutine);
			_pauseCourutine = null;
		}
	}

	public void PuseWithoutMenu()
	{
		Time.timeScale = 0;
		GameManager.instance.enabled = false;
		PlayerController.instance.enabled = false;
	}

	public void UnPauseWithoutMenu()
	{
		Time.timeScale = 1;
		PlayerController.instance.enabled = true;
		GameManager.instance.enabled = true;
	}

	void UnPause()
	{
		_pausePanel.SetActive(false);

		// The null check keeps repeated UnPause calls from stacking countdowns; only Pause clears
		// the reference.
		if (_pauseCourutine == null)
		{
			_pauseCourutine = UnPauseCountdown(3);
			StartCoroutine(_pauseCourutine);
		}
	}

	public IEnumerator _pauseCourutine;
	IEnumerator UnPauseCountdown(int time)
	{


		_countDown.text = time.ToString();
		// For time 3 the label shows 3, 2 and 1, with a WaitForRealTime(.5f) wait after each,
		// before the time scale and components are restored.
		for (int i = 0; i < time; i++)
		{
			_countDown.text = (time - i).ToString();
			yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(.5f));

		}

		Time.timeScale = 1;
		PauseScreen.gameObject.SetActive(false);
		PlayerController.instance.enabled = true;
		GameManager.instance.enabled = true;
		PauseImage.sprite = ActiveSprite;
	}

	public void ToggleSwapController()
	{
		//Swap and store the user's preference in playerpref "PlayerDirection"
		if (!PlayerPrefs.HasKey("PlayerDirection"))
		{
			PlayerPrefs.SetInt("PlayerDirection", 1);
			PlayerController.instance.inverted = true;
		}
		else
		{
			PlayerPrefs.SetInt("PlayerDirection", PlayerPrefs.GetInt("PlayerDirection") == 1 ? 0 : 1);
			PlayerController.instance.inverted = !PlayerController.instance.inverted;

		}

		//Set the proper sprite on the settings button
		if (bttControls.GetComponent<Image>().sprite == _offControls)
		{
			bttControls.GetComponent<Image>().sprite = _onControls;

		}
		else
		{
			bttControls.GetComponent<Image>().sprite = _offControls;
		}

	}

	public void ToggleSwapFX()
	{


		// _swap is the new stored value: 1 unmutes sound effects and 0 mutes them.
		int _swap = PlayerPrefs.GetInt("FX") == 1 ? 0 : 1;

		if (_swap == 1)
		{
			AudioManager.instance.Muted = false;
			PlayerPrefs.SetInt("FX", _swap);
		}
		else
		{
			AudioManager.instance.Muted = true;
			PlayerPrefs.SetInt("FX", _swap);

		}



		//Set the proper sprite on the settings button
		if (bttFx.GetComponent<Image>().sprite == _offSprite)
		{
			bttFx.GetComponent<Image>().sprite = _onSprite;

		}
		else
		{
			bttFx.GetComponent<Image>().sprite = _offSprite;
		}

	}


	public void ToogleFriendMarks()
	{
		int _swap = PlayerPrefs.GetInt("FRIEND_SCORES") == 1 ? 0 : 1;

		//Toggle the save the preference of the friend scores
		PlayerPrefs.SetInt("FRIEND_SCORES", _swap);

		//Set the proper sprite on the settings button
		if (bttFriends.GetComponent<Image>().sprite == _offControls)
		{
			bttFriends.GetComponent<Image>().sprite = _onControls;

		}
		else
		{

			bttFriends.GetComponent<Image>().sprite = _offControls;
		}

	}

	public void ToggleSwapMusic()
	{
		int _swap = PlayerPrefs.GetInt("MUSIC") == 1 ? 0 : 1;

		// When the stored value becomes 0, the music volume is restored and the game music
		// restarts; when it becomes 1, MuteMusic is called.
		if (_swap == 0)
		{
			AudioManager.instance.MusicMuted = true;
			PlayerPrefs.SetInt("MUSIC", _swap);
			AudioManager.instance.RestoreMusicVolume();
			MusicManager.Instance.PlayGameMusic();
		}
		else
		{
			AudioManager.instance.MusicMuted = false;
			PlayerPrefs.SetInt("MUSIC", _swap);
			AudioManager.instance.MuteMusic();

		}


		//Set the proper sprite on the settings button
		if (bttMusic.GetComponent<Image>().sprite == _offSprite)
		{
			bttMusic.GetComponent<Image>().sprite = _onSprite;

		}
		else
		{
			bttMusic.GetComponent<Image>().sprite = _offSprite;
		}

	}

	

}
