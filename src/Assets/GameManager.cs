/*
 * Runs one game scene as a singleton MonoBehaviour. Start loads the character prefabs, spawns the
 * saved balloon, skins the level from per-character assets, reads the mode and best score from
 * PlayerPrefs, and reveals the menu after a short delay. A coroutine checks input on every physics
 * step until a drag touches the CheckMask layer. That drag calls PreStartGame, which runs
 * NormalStart (the optional tutorial) and then StartGame, whose event starts background spawning
 * and stops the input polling. The player's DieEvent calls EndGame, which saves scores, logs
 * analytics and shows the end panel. Coins, scores, mode and many one-time flags live in
 * PlayerPrefs, while lockStart, lockPatch and _gameState decide whether a drag may start a run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using System.Linq;

public class GameManager: MonoBehaviour {
	//Singleton
	public static GameManager instance;
	[Header("Backgrounds")]
	//Background
	public GameObject parent1;
	/// <summary>
	/// InitBGS instantiates each prefab once, inactive, into the BGS pool; SpawnBg later moves one
	/// above the camera and reactivates it.
	/// </summary>
	public GameObject[] bgPrefabs1;
	//Control variables
	public GameState _gameState;
	[Header("Control variables")]
	public bool EasyMode = true;
	/// <summary>
	/// When set, InitPlayer picks a random unlocked non-Gifty prefab instead of the saved
	/// character.
	/// </summary>
	public bool randomCharacter;
	/// <summary>
	/// Screen position where the current press began; set back to zero on release.
	/// </summary>
	Vector2 StartDrag = Vector2.zero;
	/// <summary>
	/// World-space pointer position while the button is held, used for the overlap test against
	/// CheckMask.
	/// </summary>
	Vector2 CurrentDrag = Vector2.zero;
	[Header("Game Objects")]
	//Prefabs
	public GameObject[] players;
	public GameObject playerParent;
	public GameObject coin;

    public GameObject ScoreMark;
	public GameObject FriendMark;
    /// <summary>
    /// Prefab name of the current character; SetTextureRandomToLevel matches it against
    /// CharacterAssets.PlayerName.
    /// </summary>
    public string selectedPlayer = string.Empty;

	[Header("UI")]
	public GameObject mainMenuUI;
    public GameObject inGameUI;
    public GameObject endGameUI;
    public GameObject cutHand;
    public GameObject shareUI;
    public GameObject AdUI;
    public GameObject SuperCoinUI;

    public GameObject titleSprite;
    public GameObject lotteryButton;
	public GameObject BalloonSelectorNotification;
	//Popups
	public GameObject RateusPopUp;
	public GameObject HardModePopUp;
	public GameObject googlePlayPopUp;
	public GameObject MoreGamesAlert;
	public GameObject SlotMachineAlert;
	public GameObject _thanksCoins;
	public GameObject _pauseButton;
	public GameObject _walls;
	public GameObject LeftLabel;
	public GameObject RightLabel;

	/// <summary>
	/// Pages that ShowPatchPopUp and ContinuePatchPopUps show one after another inside PatchPopUp.
	/// </summary>
	public List<GameObject> PatchPopUps = new List<GameObject>();
	/// <summary>
	/// Used as a PlayerPrefs key; once the key exists, CheckPatchPopUp no longer shows the pages.
	/// </summary>
	string Patch = "1.2";

	[Header("PatchPopuUps")]
	public bool lockPatch;
	public GameObject PatchPopUp;
	/// <summary>
	/// Index of the visible page in PatchPopUps.
	/// </summary>
	int PatchPopIndexer;

	[Header("HardMode UI")]
	public GameObject[] HardModeObjects;
	public GameObject _gameModePanel;
	public GameObject _continuePanel;
	public Text _continueText;
	public Text _continueCoins;

	[Header("UI Text")]
	public Text scoreText;
	public Text coinsText;
	public Text bestScoreText;
	public Text scoreTextEG;
	public Text coinsTextEG;
	public Text bestScoreTextEG;
	public Text shareScore;

	[Header("FriendsRamp")]
	public Color[] FriendsRamp;

	//Control variables
	public float timer;
	public int score;
	public int coins;
	public int highscore;
	/// <summary>
	/// True from PreStartGame until EndGame. It keeps PreStartGame from running twice and gates the
	/// half-second score ticks.
	/// </summary>
	public bool start;
	/// <summary>
	/// EndGame sets this. Together with start, it stops a later drag from starting another run in
	/// the same scene.
	/// </summary>
	public bool end;
	public bool startGrav;
	/// <summary>
	/// Debounce flag for ExplodeTitle, cleared one second after the title explodes.
	/// </summary>
	public bool _explodeTitle;

	[Header("FX")]
	public AudioClip _fxPanelEnter;
	public AudioClip _fxPanelExit;
	public AudioClip _fxPopTitle;
	public AudioClip _fxEndGameTextAppearing;
	public AudioClip _fxEngGamePanelEnter;

	//delegados
    public event GameManagerEvent PreStartGameEvent;
    public event GameManagerEvent InitPlayerEvent;
    public event GameManagerEvent TutorialRoutineEvent;
    public event GameManagerEvent EndTutorialEvent;
    public event GameManagerEvent StartGameEvent;
    public event GameManagerEvent FinishGameEvent;
    public event GameManagerEvent RestartGameEvent;
	public event GameManagerEvent SpaceStartEvent;
	public event ObjectReturnEvent SpawnBgEvent;
	public event GameManagerEvent TutorialTapEvent;
	public event ScoreManagerEvent ScoreIncreased;
	/// <summary>
	/// Receives the player string taken from the CMD_BFD command in CheckCommandsBeforeGame.
	/// </summary>
	public event stringEvent BFDEvent;

	/// <summary>
	/// Handle of the running ContinueCountdown so HideContinuePanel and ExplodePlayer can stop it;
	/// ContinueCountdown sets it back to null when it finishes.
	/// </summary>
	public IEnumerator _continueRutine = null;
	public delegate void GameManagerEvent();
	public delegate void ObjectReturnEvent(GameObject obj);
	public delegate void ScoreManagerEvent(int score);
	public delegate void stringEvent(string score);
	
	//levelOBJs
	public bool isGifty;
	public Image GameOverBoard;
	public Sprite hardGOBoard;
	public Text GiftyCountDown;
	public Image GiftySprite;
	/// <summary>
	/// While true, CheckCommandsBeforeGame waits before starting music and input polling; EndBFD
	/// clears it.
	/// </summary>
	public bool hasBFD;

	/// <summary>
	/// Pool index of the background that SpawnBg activated most recently.
	/// </summary>
	public int lastBgID;

	/////////////////////

	GameObject player;
	public bool isTutorial;
	/// <summary>
	/// Holds one CheckStartRoutine instance, so FinishTutorial stops the same coroutine that
	/// CheckCommandsBeforeGame started.
	/// </summary>
	IEnumerator TutorialNumerator;
	/// <summary>
	/// Layers that the dragged pointer must overlap to start a run.
	/// </summary>
	public LayerMask CheckMask;
	bool SafeStart = false;
	bool FirstTap = false;
	public GameObject Tutorial;
	public GameObject TutorialMessage;
	/// <summary>
	/// During the tutorial it is moved to the bottom screen border; otherwise NormalStart disables
	/// it.
	/// </summary>
	public GameObject SafeFloor;

	void Awake() {
	}
	/// <summary>
	/// Round-robin cursors into SpaceBGs and SpaceParallaxSprites, wrapping to zero at the end.
	/// </summary>
	int BGSpriteIndex;
	int ParSpriteIndex;
	public Material LevelMaterial;
	public Material EdgeMaterial;

	public SpriteRenderer SkyMaterial1;
	public SpriteRenderer SkyMaterial2;
	public SpriteRenderer SkyMaterial3;
	public SpriteRenderer SkyMaterial4;
	public SpriteRenderer BaseSprite;

	/// <summary>
	/// Renderers that SelectDefaultSkin fills with one BgTextures entry each, by matching index.
	/// </summary>
	public SpriteRenderer[] BGSprites;

	[Header ("Custom Skins")]
	public LevelAssets[] LevelAssets;
	/// <summary>
	/// Per-character skin sets, matched by PlayerName.
	/// </summary>
	public LevelAssets[] CharacterAssets;

	/// <summary>
	/// Applies the first CharacterAssets entry whose PlayerName equals selectedPlayer to the level
	/// and edge materials, the base sprite, the sky sprites and the pooled backgrounds. If no entry
	/// matches, it falls back to a random default skin. Setting a texture on a Material changes it
	/// for every renderer that uses that material.
	/// </summary>
	void SetTextureRandomToLevel() {
		bool LevelSet = false;
		//The level skin is chosen by the selected player.
		for(int i = 0; i < CharacterAssets.Length; i++)
		{
			if(CharacterAssets[i].PlayerName == selectedPlayer)
			{
				LevelMaterial.SetTexture ("_MainTex", CharacterAssets[i].LevelTexture);
				// if the edge isn't null.
				if(EdgeMaterial != null) {
					EdgeMaterial.SetTexture ("_MainTex", CharacterAssets[i].Edge);
				}
				if(CharacterAssets[i].Base != null)
				{
					BaseSprite.sprite = CharacterAssets[i].Base;
				}

				SkyMaterial1.sprite = CharacterAssets[i].Sky1;
				SkyMaterial3.sprite = CharacterAssets[i].Sky1;

				SkyMaterial2.sprite = CharacterAssets[i].Sky2;
				SkyMaterial4.sprite = CharacterAssets[i].Sky2;

				// Cycles 0, 1, 2 over the pooled backgrounds; null slots are skipped without
				// advancing the index. With five backgrounds the indices run 0, 1, 2, 0, 1, so
				// BgTextures needs at least three sprites. BGS must already be filled, which Start
				// does first.
				int BG_Index=0;
				for(int j=0; j < BGS.Count ; j++)
				{
					if(BG_Index > 2){
						BG_Index=0;
					}
					if(BGS[j] != null){ 
						BGS[j].GetComponent<SpriteRenderer>().sprite = CharacterAssets[i].BgTextures[BG_Index]; 
						BG_Index++;
					}
				}
				if(CharacterAssets[i].Base != null)
				{
					BaseSprite.sprite = CharacterAssets[i].Base;
				}
				LevelSet = true;
				break;
			}
		}
		if(!LevelSet) {
			SelectDefaultSkin();
		}
	}
	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so any index of a non-empty
	/// LevelAssets is possible. The chosen entry needs at least as many BgTextures as there are
	/// BGSprites.
	/// </summary>
	void SelectDefaultSkin(){
		int RandomSkin = UnityEngine.Random.Range (0, LevelAssets.Length);
			
		LevelMaterial.SetTexture ("_MainTex", LevelAssets[RandomSkin].LevelTexture);
		SkyMaterial1.sprite= LevelAssets[RandomSkin].Sky1;
		SkyMaterial2.sprite= LevelAssets[RandomSkin].Sky2;
		for (int i = 0; i < BGSprites.Length; i++)
		{
			BGSprites[i].sprite = LevelAssets[RandomSkin].BgTextures[i];
		}
		if(EdgeMaterial!= null) {EdgeMaterial.SetTexture ("_MainTex", LevelAssets[RandomSkin].Edge);}
	}

	public float _delay;
	public bool lockStart;

	/// <summary>
	/// Runs as a coroutine so it can do its setup in order and then wait for DataHolder before
	/// reading commands. CheckEasyMode must run before InitHighScore and InitUI pick the score key.
	/// Prefabs must load before InitPlayer instantiates one. InitPlayer must set selectedPlayer
	/// before the level skin is matched to it.
	/// </summary>
	IEnumerator Start() {
		_delay = 0f;

		// Matches the lowest price tier in SetCoinsToContinue.
		_coinsToContinue = 30;
		InitBGS();
		GiftySprite.gameObject.SetActive(false);
		GiftyCountDown.gameObject.SetActive(false);

		if (instance == null) {
			
			CheckEasyMode();
			instance = this;
		} else {
			Destroy (this.gameObject);
		}

		InitHighScore ();
		LoadPrefabs ();
		InitPlayer ();
		InitBGS();
		SetTextureRandomToLevel();
		InitVaribales ();
		InitUI ();

		// The tutorial runs until some code stores a TutorialDisabled key; only the key's presence
		// counts, not its value.
		isTutorial = !PlayerPrefs.HasKey ("TutorialDisabled");

		// These subscriptions must exist before any drag, since PreStartGame, NormalStart and
		// StartGame fire these events without null checks.
		PreStartGameEvent += HideMenu;
		TutorialRoutineEvent += StartGame;
		StartGameEvent += StartGameCourutines;
		StartCoroutine(SubscribeToAdEvents());

		// Created here but started later by CheckCommandsBeforeGame, after any BFD sequence has
		// finished.
		TutorialNumerator = CheckStartRoutine();
		StartGameEvent += FinishTutorial;

		StartCoroutine (CheckCommandsBeforeGame ());
		StartCoroutine (UpdateUITimerGifty());
		StartCoroutine(SubscribeToGameEvents());

		// A stored 1 under this key turns on doubling in AddInGameCoins.
		bonuscoins = (PlayerPrefs.GetInt("999SUPER COIN") == 1) ? true : false;

		StartCoroutine(SetTopBorder());

		SetHighScore();

		CheckPatchPopUp();

		// CheckGamesWithBalloons reads DataHolder commands, so it has to wait until DataHolder
		// exists.
		while (DataHolder.instance == null)
		{
			yield return null;
		}

		CheckGamesWithBalloons();
	}

	void CheckGameMode()
	{
		if (EasyMode)
		{
			EnableEasyUI();
		}
		else
		{
			EnableHardUI();
		}
	}

	void EnableEasyUI()
	{
		EasyMode = true;
		for (int i = 0; i < HardModeObjects.Length; i++)
		{
			if (HardModeObjects[i] != null)
			{
				HardModeObjects[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Also swaps the game-over board to the hard sprite. Unlike EnableEasyUI, this loop needs
	/// every HardModeObjects entry to be assigned.
	/// </summary>
	void EnableHardUI()
	{

		EasyMode = false;
		GameOverBoard.sprite = hardGOBoard;

		for (int i = 0; i < HardModeObjects.Length; i++)
		{
			HardModeObjects[i].SetActive(true);
		}
	}

	/// <summary>
	/// Only stores the choice. EasyMode itself changes the next time CheckEasyMode runs, which
	/// happens in Start.
	/// </summary>
	public void SetModeHard()
	{
		PlayerPrefs.SetInt("EasyMode", 0);
	}
	public void SetModeNormal()
	{
		PlayerPrefs.SetInt("EasyMode", 1);
	}

	/// <summary>
	/// Loads the current mode's best score into highscore, shows it and places the markers. If the
	/// key is missing it returns early, and highscore keeps its serialized value.
	/// </summary>
	void SetHighScore()
	{
		if (!EasyMode)
		{
			if (PlayerPrefs.HasKey("BestScore"))
			{
				highscore = PlayerPrefs.GetInt("BestScore");
				scoreText.text = PlayerPrefs.GetInt("BestScore").ToString() + "m";
				CreateHighScoreMark();
			}
			else
			{
				return;
			}
		}
		else
		{
			if (PlayerPrefs.HasKey("BestNormalScore"))
			{
				highscore = PlayerPrefs.GetInt("BestNormalScore");
				scoreText.text = PlayerPrefs.GetInt("BestNormalScore").ToString() + "m";
				CreateHighScoreMark();
			}
			else
			{
				return;
			}
		}
	}

	/// <summary>
	/// On first launch the EasyMode key is missing, so it stores 1 (normal) and seeds
	/// BestNormalScore with 0 if absent. Later, a stored 1 means normal mode and any other value
	/// means hard mode.
	/// </summary>
	public void CheckEasyMode()
	{
		if (PlayerPrefs.HasKey("EasyMode"))
		{
			EasyMode = (PlayerPrefs.GetInt("EasyMode") == 1) ? true : false;
		}
		else
		{
			PlayerPrefs.SetInt("EasyMode", 1);

			if (!PlayerPrefs.HasKey("BestNormalScore"))
			{
				PlayerPrefs.SetInt("BestNormalScore", 0);
			}
			EasyMode = true;
		}
		CheckGameMode();
	}

	public void SuscribeToAdPopUp(){
		GameEvents.instance.AdPopUp += ShowAdPopUp;
	}

	/// <summary>
	/// Waits one frame and then for DataHolder, then acts on commands left for this scene. A
	/// CMD_BFD command makes the wall sprites transparent, stops music, raises BFDEvent and waits
	/// for EndBFD, then restarts music with the 0.8 s delay. Drag polling starts only after that,
	/// so no run can begin during the sequence. A CMD_VIDEOCOINS command shows the coin reward.
	/// </summary>
	IEnumerator CheckCommandsBeforeGame()
	{
		yield return null;
		while(DataHolder.instance == null) {yield return null;}
	
		string bfdPlayer = DataHolder.instance.GetCommand("CMD_BFD");
		string videoCoinsV = DataHolder.instance.GetCommand("CMD_VIDEOCOINS");

		if(bfdPlayer != null)
		{
			hasBFD = true;
			SpriteRenderer[] wallsprites= _walls.GetComponentsInChildren<SpriteRenderer>();
			for(int i =0;i <wallsprites.Length;i++)
			{
				wallsprites[i].color = new Color(1,1,1,0);
			}
			AudioManager.instance.StopMusic();
			_delay = 0.8f;
			if(BFDEvent != null)
			{
				BFDEvent(bfdPlayer);
			}
			while (hasBFD)
			{
				yield return null;
			}

			InitMusic();
		}
		if(videoCoinsV != null)
		{
			Debug.Log("VIDEO COINS THANKS!");
			StartCoroutine(ShowThanksCoins());
		}

		StartCoroutine(TutorialNumerator);

		while (GameEvents.instance == null || TryCharacterManager.instance == null) {yield return null;}
		
		string HardPopUp = DataHolder.instance.GetCommand("HARD_POP_SHOW");
		

		// EndGame stores HARD_MODE_POP after a normal-mode run above 150 m. Here the key is
		// consumed and HARD_MODE_SHOW is stored, so the offer appears once, and only while the
		// first Gifty banner and the notification prompt are both hidden.
		if(PlayerPrefs.HasKey("HARD_MODE_POP") 
			&& !GameEvents.instance.FirstGiftyBanner.activeInHierarchy
			&& !GameEvents.instance.AskNotificationsWindow.gameObject.activeInHierarchy)
		{
			PlayerPrefs.DeleteKey("HARD_MODE_POP");
			PlayerPrefs.SetInt("HARD_MODE_SHOW",1);
			while(PlayerController.instance == null) {yield return null;}
			ShowHardPopUp();
		}
		yield return null;
	}
	/// <summary>
	/// The key is written before the pages show, so any later Start skips them even if the player
	/// quits midway.
	/// </summary>
	void CheckPatchPopUp(){
		if(PatchPopUps.Count>0){
			if(Patch != string.Empty)
				if(!PlayerPrefs.HasKey(Patch)){
					PlayerPrefs.SetInt(Patch,1);
					ShowPatchPopUp();
				}
		}
	}
	public void ShowPatchPopUp(){
		lockPatch = true;
		PatchPopUp.SetActive(true);
		if(PatchPopUps.Count>0){
			PatchPopUps[0].SetActive(true);
			PatchPopIndexer = 0;
		} else {
			PatchPopUp.SetActive(false);
			lockPatch = false;
		}
	}
	/// <summary>
	/// Hides the current page and shows the next one. After the last page it closes the container
	/// and clears lockPatch, which frees drag input. With three pages, the third call closes
	/// everything. If the current page is null, nothing happens.
	/// </summary>
	public void ContinuePatchPopUps(){
		if(PatchPopUps[PatchPopIndexer] != null){
			PatchPopUps[PatchPopIndexer].SetActive(false);
			if((PatchPopIndexer+1) < PatchPopUps.Count){
				PatchPopIndexer++;
				PatchPopUps[PatchPopIndexer].SetActive(true);
			}else{
				PatchPopUp.SetActive(false);
				lockPatch = false;
			}
		}
	}
	public void EndBFD(){
		hasBFD = false;
	}

	public void EndTutorial(){
		if(EndTutorialEvent != null){
			EndTutorialEvent();
		}
	}

	public void ClearPlayerPrefs() {
		PlayerPrefs.DeleteAll();
	}

	/// <summary>
	/// Pads to two digits: 7 becomes "07", and 12 stays "12".
	/// </summary>
	string CleanTimeValue(int value) {
		return (value>9) ? value.ToString() : "0" + value.ToString();
	}
		
	/// <summary>
	/// While the super-coin panel is open, lockStart and NotReady both block drag input; closing it
	/// returns to MainMenu.
	/// </summary>
	public void SetCoinPop(bool iState) {
		
		SuperCoinUI.SetActive (iState);
		if (iState) {
			lockStart = true;
			_gameState = GameState.NotReady;
		} else {
			lockStart = false;
			_gameState = GameState.MainMenu;
		}
	}
	/// <summary>
	/// Waits for UIManager so topBorder is known, then places UpperLevelLimit 0.3 units above it.
	/// Parenting it to the main camera keeps that offset as the camera rises.
	/// </summary>
	IEnumerator SetTopBorder(){
		while(UIManager.Instance == null) {yield return null;}
		GameObject UpperLimit = GameObject.Find("UpperLevelLimit");
		if(UpperLimit != null)
		{
			UpperLimit.transform.position = new Vector3(0,UIManager.Instance.topBorder+0.3f,0);
			UpperLimit.transform.parent = Camera.main.transform;
		}
	}

	/// <summary>
	/// MinValue from GameEvents means no Gifty date is set, which leaves the icon half transparent
	/// and the timer hidden. Otherwise, until the date passes, it shows a half-transparent icon and
	/// an hours:minutes:seconds countdown each second; 1 h 2 min 5 s left reads 01:02:05. Time
	/// comes from UnbiasedTime, not directly from the device clock.
	/// </summary>
	IEnumerator UpdateUITimerGifty()
	{
		while(GameEvents.instance == null){yield return null;}
		DateTime giftydate = GameEvents.instance.GetGiftyDate();
		TimeSpan leftTime = new TimeSpan();
		
		bool GiftyEnabled = false;
		if(giftydate != DateTime.MinValue)
		{
			leftTime = (giftydate - UnbiasedTime.Instance.Now());
			GiftyCountDown.gameObject.SetActive(false);
			GiftySprite.gameObject.SetActive(false);
			// A Gifty run hides both widgets and ends the routine at once.
			if(isGifty){GiftyCountDown.gameObject.SetActive(false);GiftySprite.gameObject.SetActive(false);yield break;}
			while(true)
			{
				if(giftydate > UnbiasedTime.Instance.Now())
				{
					GiftySprite.gameObject.SetActive(true);
					GiftyCountDown.gameObject.SetActive(true);
					leftTime = (giftydate - UnbiasedTime.Instance.Now());
					GiftySprite.color = new Color(1,1,1,0.5f);
					GiftyCountDown.text = CleanTimeValue(leftTime.Hours) + ":" + CleanTimeValue(leftTime.Minutes)+ ":" + CleanTimeValue(leftTime.Seconds);
				}
				else
				{
					GiftyCountDown.gameObject.SetActive(false);
					GiftySprite.gameObject.SetActive(false);
					if(!GiftyEnabled)
					{
						GiftyEnabled = true;
						GiftySprite.color = new Color(1,1,1,1);
					}
					
					// After the date passes, both widgets stay hidden and ForceGiftyTime runs
					// about every 1.1 s for as long as the loop lives.
					yield return new WaitForSeconds(0.1f);

					GameEvents.instance.ForceGiftyTime();

				}
				yield return new WaitForSeconds(1);
			}
		}
		else {
				GiftySprite.color = new Color(1,1,1,0.5f);
				GiftyCountDown.gameObject.SetActive(false);
			}
		

	}

	/// <summary>
	/// Markers sit at y = score * 2, so a best of 40 m puts one at y = 80. Bests of 8 or less get
	/// no marker. FRIEND_SCORES defaults to 1, so friend markers are on unless something stores
	/// another value.
	/// </summary>
	public void CreateHighScoreMark()
	{
		if (highscore > 8 && ScoreMark != null)
        {
            Instantiate(ScoreMark, new Vector3(0, highscore * 2, 0), Quaternion.identity);
        }

		if (!PlayerPrefs.HasKey("FRIEND_SCORES"))
		{
			PlayerPrefs.SetInt("FRIEND_SCORES", 1);
		}

		CreateFirendHighScoreMarks();
		

    }

	/// <summary>
	/// Runs only when friend markers are enabled and leaderboard data has loaded. Each friend gets
	/// a marker at twice their score with a random FriendsRamp color; the entry keyed Me is
	/// skipped.
	/// </summary>
	public void CreateFirendHighScoreMarks()
	{
		if (PlayerPrefs.GetInt("FRIEND_SCORES") == 1)
		{
			if (AndroidPlayManager.instance.leaderboardsLoaded)
			{
				Dictionary<string, long> friendsScores = AndroidPlayManager.instance.GetFriendScores();
				if (friendsScores != null && friendsScores.Count > 0)
				{
					foreach (KeyValuePair<string,long> Score in friendsScores)
					{
						Debug.Log("------------------------------------FRIENDNAME: " + Score.Key + " SCORE: " + Score.Value);
						if(Score.Key == "Me") { continue; }
						GameObject Friend = Instantiate(FriendMark, new Vector3(0, Score.Value * 2, 0), Quaternion.identity) as GameObject;

						Color FriendColor = FriendsRamp[UnityEngine.Random.Range(0, FriendsRamp.Length)];

						Friend.GetComponent<FriendsMarkTrigger>().SetText(Score.Key, FriendColor);
					}
				}
			}
			
		}

	}
	/// <summary>
	/// Counterpart of SubscribeToPLayerEvents. ChangeCharacter calls it before spawning a new
	/// player, so EndGame is no longer wired to the previous player's DieEvent.
	/// </summary>
	public void UnsubscribeToPlayerEvents() {
		if (PlayerController.instance != null) {
			PlayerController.instance.DieEvent -= EndGame;
		}
	}

	/// <summary>
	/// Checks input once per physics step until FinishTutorial stops it when the game starts.
	/// </summary>
	IEnumerator CheckStartRoutine()
	{
		
		while(true)
		{
			CheckStartOnDrag();
			yield return new WaitForFixedUpdate();
		}
		
	}
	IEnumerator SubscribeToPLayerEvents() {
		while (PlayerController.instance == null) {
			yield return null;
		}
		PlayerController.instance.DieEvent += EndGame;
	}
	/// <summary>
	/// A watched, skipped or failed video all lead to the same ShowThanksCoins reward.
	/// </summary>
	IEnumerator SubscribeToAdEvents()
	{
		
		while (AdManager.Instance == null)
		{
			yield return null;
		}

		AdManager.Instance.VideoWatchedEvent += AddCoinsVideo;
		AdManager.Instance.VideoSkipedEvent += AddCoinsVideo;
		AdManager.Instance.VideoFailedEvent += AddCoinsVideo;
	}

	void Update() {
		if (_gameState == GameState.NotReady) {
			return;
		}
	}

	/// <summary>
	/// Doubles the amount when bonuscoins is set, then takes the absolute value, so a negative
	/// amount is added as positive; -5 with the bonus becomes -10 and then +10. Achievement checks
	/// use both the total coins and the run's GameCoins. UpdateCoinText then saves the total.
	/// </summary>
	public void AddInGameCoins(int amount) {
		if (bonuscoins) {
			amount *= 2;
		}

        amount = (amount > 0) ? amount : amount * -1;
		coins += amount;
		GameCoins += amount;
		if (coins > 50) {
			AchievementHandler.instance.CheckAchiev (eAchievements.AtLeast);
		}
		if (GameCoins > 149) {
			AchievementHandler.instance.CheckAchiev (eAchievements.AmbiciousBalloon);
		}
		if (coins > 500) {
			AchievementHandler.instance.CheckAchiev (eAchievements.WhatAreYouBuying);
		}
		if (coins > 2000) {
			AchievementHandler.instance.CheckAchiev (eAchievements.RichDude);
		}
		if (coins > 5000) {
			AchievementHandler.instance.CheckAchiev (eAchievements.MoneyHoneyMoney);
		}
		UpdateCoinText ();
	}

	/// <summary>
	/// A press over any UI element, whether the mouse pointer or any touch, returns before
	/// StartDrag is set. While the button is held, the pointer is converted to world space and a
	/// circle of radius 0.5 is tested against CheckMask. A hit starts the run, but only while
	/// neither start nor end is set and the notification prompt is closed.
	/// </summary>
	void CheckStartOnDrag() {
		if (_gameState != GameState.NotReady && !lockStart && !lockPatch)
        {
			if (Input.GetMouseButtonDown(0))
			{


				if (EventSystem.current.IsPointerOverGameObject())
				{
					return;
				}

				foreach (Touch touch in Input.touches)
				{
					if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
					{
						return;
					}
				}
				
				StartDrag = Input.mousePosition;
			}
			else if (Input.GetMouseButton(0))
			{
				
				CurrentDrag = Camera.main.ScreenToWorldPoint(Input.mousePosition);

				Collider2D col = Physics2D.OverlapCircle(CurrentDrag, 0.5f, CheckMask);
				if (col != null)
				{
					if(!start && !end)
					{
						if(!GameEvents.instance.AskNotificationsWindow.gameObject.activeInHierarchy)
						{
							PreStartGame();
							// FIRST__GAME makes the first-game analytics event fire once per
							// install.
							if(!PlayerPrefs.HasKey("FIRST__GAME"))
							{
								AnalyticsManager.instance.LogEvent("FisrtGame");
								PlayerPrefs.SetInt("FIRST__GAME",1);
							}
							if(selectedPlayer == "017Unicorn")
							{
								AchievementHandler.instance.CheckAchiev(eAchievements.Majestic);
							}
						}
                        
					}
				}
			}
			else if (Input.GetMouseButtonUp(0))
			{
				
				StartDrag = Vector2.zero;
				CurrentDrag = Vector2.zero;
				SafeStart = false;
			}
		}
    }

    void LoadPrefabs()
    {
        players = Resources.LoadAll<GameObject>("CharactersPrefabs/");
	}

    void InitMusic() {
		StartCoroutine(InitMusicRoutine(_delay));
	}

	/// <summary>
	/// Polls every 0.15 s for DataHolder, waits delay seconds, then polls for MusicManager. _delay
	/// is 0 unless the BFD command set it to 0.8 before this routine ran again.
	/// </summary>
	IEnumerator InitMusicRoutine(float delay)
	{

		while (DataHolder.instance == null)
		{
			yield return new WaitForSeconds(0.15f);
		}
		string gameScene = DataHolder.instance.GetCommand("GAME_SCENE");

		yield return new WaitForSeconds(delay);
		
		while (MusicManager._instance == null)
		{
			yield return new WaitForSeconds(0.15f);
		}
		MusicManager._instance.PlayGameMusic();
	}

	/// <summary>
	/// Reads the saved character. 998Gifty also switches level chunks to the Gifty type. An empty
	/// or single-space name falls back to the first loaded prefab and is saved. The player goes
	/// under playerParent at (0, -1.3) with gravity off until StartGame turns it on.
	/// </summary>
	void InitPlayer() {
		selectedPlayer = PlayerPrefs.GetString ("PLAYER");
		if (selectedPlayer == "998Gifty") {
			isGifty = true;
			LevelManager.instance._chunkType = eChunkType.Gifty;
		}
		LevelManager.instance.SetCurrentChunks();

		if (selectedPlayer == string.Empty || selectedPlayer == " " || selectedPlayer == null) {
			PlayerPrefs.SetString ("PLAYER", players [0].name);
			selectedPlayer = players[0].name;
			
		} 
		// Random selection applies when randomCharacter is set or the saved name contains RANDOM
		// in any letter case.
		if (randomCharacter || selectedPlayer.ToUpper().Contains("RANDOM"))
		{
			int randomIndex;
			bool isLocked;
			bool isGiftyCharacter;
			// Loops until it hits a prefab whose upper-case name is stored as 1 (unlocked) and
			// does not contain GIFTY, so at least one such prefab must exist.
			do
			{
				randomIndex = UnityEngine.Random.Range(0, players.Length);
				isLocked = (PlayerPrefs.GetInt(players[randomIndex].name.ToUpper()) != 1);
				isGiftyCharacter = players[randomIndex].name.ToUpper().Contains("GIFTY");
			} while (isLocked || isGiftyCharacter);
			player = Instantiate<GameObject>(players[randomIndex]);

			selectedPlayer = players[randomIndex].name;

		} else {
				// The saved name must exactly equal a loaded prefab's name for Array.Find to
				// return it.
				player = Instantiate<GameObject>(Array.Find(players, item => item.name == selectedPlayer));
		}
		player.transform.parent = playerParent.transform;
		player.transform.position = new Vector3 (0, -1.3f, 0);
		player.name = "Player";
		player.GetComponent<Rigidbody2D> ().gravityScale = 0;
		if(InitPlayerEvent != null) {
			InitPlayerEvent();
		}
		InitMusic();
		StartCoroutine(SubscribeToPLayerEvents());
	}

    void InitVaribales() {
		start = false;
		end = false;
		startGrav = false;
		lastBgID = 0;
		_explodeTitle = false;

	}

    /// <summary>
    /// Resets score, loads coins, shows the mode's best and hides every panel. InitUIRutine reveals
    /// the menu 0.5 s later and sets MainMenu.
    /// </summary>
    void InitUI() {
        score = 0;
		coins = PlayerPrefs.GetInt ("Coins");
		scoreText.text = "0m";

		if (!EasyMode)
		{
			bestScoreText.text = PlayerPrefs.GetInt("BestScore").ToString() + "m";
		}
		else
		{
			bestScoreText.text = PlayerPrefs.GetInt("BestNormalScore").ToString() + "m";
		}
        
		coinsTextEG.text = coins.ToString();
        endGameUI.SetActive(false);
		_pauseButton.SetActive(false);
        inGameUI.SetActive(false);
        mainMenuUI.SetActive(false);

		StartCoroutine(InitUIRutine(0.5f));

		UpdateCoinText();
    }
	IEnumerator InitUIRutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		inGameUI.SetActive(true);
		mainMenuUI.SetActive(true);


		inGameUI.SetActive(true);
        mainMenuUI.SetActive(true);
		CheckLotteryButton();
		_gameState = GameState.MainMenu;
	}

	/// <summary>
	/// With 100 or more coins, and while in the menu or not yet ready, the lottery button shines
	/// and the slot machine alert appears.
	/// </summary>
	public void CheckLotteryButton() {
		if (coins >= 100) {
			if (_gameState == GameState.MainMenu || _gameState == GameState.NotReady) {
				lotteryButton.GetComponent<Animator> ().SetTrigger ("Shine");
				SlotMachineAlert.SetActive (true);
			}
		}
	}

	public void EnableMoreGamesAlert(){
		MoreGamesAlert.SetActive(true);
	}

    /// <summary>
    /// Detaches EndGame from the current player, saves the new name and spawns again through
    /// InitPlayer, which subscribes again and restarts the music routine.
    /// </summary>
    public void ChangeCharacter(string name) {
		UnsubscribeToPlayerEvents ();
		
        PlayerPrefs.SetString("PLAYER",name);
        InitPlayer();
	}

	public void HideMenu()
	{
		mainMenuUI.SetActive (false);
		cutHand.SetActive (false);
		inGameUI.SetActive (true);
	}

	/// <summary>
	/// Runs at most once per scene. It switches to Tutorial, fires PreStartGameEvent (which hides
	/// the menu), starts NormalStart, detaches the player from its parent, shows its string and
	/// triggers its start animation. A Gifty run restores the saved character from OLDPLAYER
	/// immediately.
	/// </summary>
	public void PreStartGame() {
		if (start == false) {
			scoreText.text = "0m";
			start = true;
			_gameState = GameState.Tutorial;
			_pauseButton.SetActive(true);
			PreStartGameEvent();
			// Started by name; EndGame's StopAllCoroutines also ends it.
			StartCoroutine("NormalStart");

			StartCoroutine(CutRopeFeedback());
			player.transform.parent = null;
			player.transform.Find("String").gameObject.SetActive(true);
			player.GetComponent<Animator>().SetTrigger("Start");
			player.GetComponent<PlayerController>().StartBlink();
			if (isGifty) {
				PlayerPrefs.SetString("PLAYER", PlayerPrefs.GetString("OLDPLAYER"));
				PlayerPrefs.SetInt("GIFTYWASSTARTED",0);
			}
		}
	}

	void FinishTutorial(){
		StopCoroutine(TutorialNumerator);
	}

	IEnumerator SubscribeToGameEvents(){

		while (GameEvents.instance == null)
			{yield return null;}
	}

	float GameCoins;
	public bool bonuscoins;
	/// <summary>
	/// Flashes the player's string black for 0.05 s and plays the coin animation before switching
	/// it back to white.
	/// </summary>
	IEnumerator CutRopeFeedback() {
		player.transform.Find("String").GetComponent<SpriteRenderer>().color = Color.black;
		yield return new WaitForSeconds(0.05f);
        PlayerController.instance.PlayCoinAnimation();
		player.transform.Find("String").GetComponent<SpriteRenderer>().color = Color.white;
	}

	public void LockTutorial(bool LockState) {
		WindowLock = LockState;
	}

	public void UnlockPlayer() {
		PlayerController.instance.PlayerLocked = false;
	}

	bool WindowLock=false;
	/// <summary>
	/// Without the tutorial, the player gets an upward force of 300 and the safety floor is
	/// disabled. Jump force is cut to a quarter during the sequence (8 would become 2) and restored
	/// before TutorialRoutineEvent calls StartGame. In tutorial mode the player must tap the right
	/// half, then left, right and left; taps on the wrong half are ignored.
	/// </summary>
	IEnumerator NormalStart() {
		bool inverted = PlayerPrefs.GetInt("PlayerDirection") == 1 ? true : false;
		
		
		
		if(!isTutorial) {PlayerController.instance.GetComponent<Rigidbody2D>().AddForce(new Vector2(0, 300));}
		titleSprite.GetComponent<Animator>().SetBool("Enable", true);
		
		if(isTutorial) {
			SafeFloor.transform.position = new Vector3(SafeFloor.transform.position.x, UIManager.Instance.bottomBorder, SafeFloor.transform.position.z);
		} else {
			SafeFloor.SetActive(false);
		}
		
		yield return new WaitForSeconds(0.1f);

		bool Locked = true;

		float OriginalJumpForce = PlayerController.instance.jumpForceY;
		PlayerController.instance.jumpForceY *= 0.25f;

		yield return new WaitForSeconds(0.05f);
		PlayerController.instance.ForceStartFlag();
		bool InvertedState = inverted;
		yield return new WaitForSeconds(0.05f);
		
		if(isTutorial) {
			LeftLabel.gameObject.SetActive(true);

			while (Locked)
			{
				if (Input.GetMouseButtonDown(0))
				{
					if (Input.mousePosition.x > Screen.width / 2 )
					{
						Locked = false;
					}
				}
				yield return null;
			}
			
			if (TutorialTapEvent != null) {
                TutorialTapEvent();
            }

			LeftLabel.gameObject.SetActive(false);
			RightLabel.gameObject.SetActive(true);
			Locked = true;
			while (Locked)
			{
				if (Input.GetMouseButtonDown(0))
				{
					if (Input.mousePosition.x < Screen.width / 2 )
					{
						Locked = false;
					}
				}
				yield return null;
			}
			RightLabel.gameObject.SetActive(false);

			Locked = true;
			LeftLabel.gameObject.SetActive(true);
			while (Locked)
			{
				if (Input.GetMouseButtonDown(0))
				{
					if (Input.mousePosition.x > Screen.width / 2 )
					{
						Locked = false;
					}
				}
				yield return null;
			}
			
			if(TutorialTapEvent != null){TutorialTapEvent();}
			LeftLabel.gameObject.SetActive(false);
			Locked = true;
			RightLabel.gameObject.SetActive(true);
			while (Locked)
			{
				if (Input.GetMouseButtonDown(0))
				{
					if (Input.mousePosition.x < Screen.width / 2 )
					{
						Locked = false;
					}
				}
				yield return null;
			}
			RightLabel.gameObject.SetActive(false);
		}
		// Reached in both modes; the message shows once the tap sequence, if any, is complete.
		TutorialMessage.SetActive(true);
		RightLabel.gameObject.SetActive(false);
		PlayerController.instance.jumpForceY = OriginalJumpForce;
		if(TutorialTapEvent != null){TutorialTapEvent();}
		
		TutorialRoutineEvent();
	}

	public void ShowRateUs()
	{
		RateusPopUp.gameObject.SetActive(true);
	}

	public void HideRateUs()
	{
		RateusPopUp.gameObject.SetActive(false);
	}

	public void HideHardPopUp()
	{
		HardModePopUp.SetActive(false);
		lockStart = false;
	}

	public void ShowHardPopUp()
	{
		HardModePopUp.SetActive(true);
		lockStart = true;
	}

	/// <summary>
	/// Stores the current GameCount under LastAd, marking when the ad pop-up last appeared.
	/// </summary>
	public void ShowAdPopUp()
	{
		AdUI.SetActive(true);
		PlayerPrefs.SetInt("LastAd",PlayerPrefs.GetInt("GameCount"));
	}

	public void DisableBannerlocks()
	{
		BannerManager.instance.DisableActiveBanners();
	}

	public void HideAdPopUp()
	{
		AdUI.SetActive(false);
		instance.lockStart = false;
		AnalyticsManager.instance.LogEvent("Add pop up");
	}


	#region GAME EVENTS
    /// <summary>
    /// Turns gravity on and pushes the player up with a force of 150. StartCoins captures the coin
    /// total so EndGame can compute coins spent. StartGameEvent then starts background spawning and
    /// stops drag polling.
    /// </summary>
    void StartGame() {
		startGrav = true;
		_gameState = GameState.Game;
		_pauseButton.SetActive(true);
		if (player != null)
        {
            player.GetComponent<Rigidbody2D>().gravityScale = 1;
			player.GetComponent<PlayerController>().start = true;
			player.GetComponent<Rigidbody2D>().AddForce(new Vector2(0f, 150f));
		}
		
		StartCoins = coins;
		
		StartGameEvent();
    }
	int StartCoins;
	
	/// <summary>
	/// NO.GAMES counts consecutive starts with the same character. A missing key starts it at 0,
	/// the same character adds one, and a different character resets it to 0 and records the new
	/// LASTPLAYER. Counts of 0 to 6 follow from a fresh install, so the selector notification first
	/// shows on the seventh straight start. Arriving with the MENU-PlayerSelection1 command sets
	/// the count to 0 before this start is counted.
	/// </summary>
	private void CheckGamesWithBalloons()
    {
		if (DataHolder.instance.GetCommand("MENU-PlayerSelection1") != null)
		{
			PlayerPrefs.SetInt("NO.GAMES", 0);
		}

		string no_games = "NO.GAMES";
        string Player = "PLAYER";
        string LastPlayer = "LASTPLAYER";
		if (PlayerPrefs.HasKey(no_games))
		{
			if (!PlayerPrefs.HasKey(LastPlayer))
			{
				PlayerPrefs.SetString(LastPlayer, PlayerPrefs.GetString(Player));
			}

			if (PlayerPrefs.GetString(Player) == PlayerPrefs.GetString(LastPlayer))
			{
				PlayerPrefs.SetInt(no_games, PlayerPrefs.GetInt(no_games) + 1);
			}
			else
			{
				PlayerPrefs.SetInt(no_games, 0);
                PlayerPrefs.SetString(LastPlayer, PlayerPrefs.GetString(Player));
			}
		}
		else
		{
			PlayerPrefs.SetInt(no_games, 0);
		}

		string name = PlayerPrefs.GetString("PLAYER");
		// 009Rock counts its starts up to 10 (1 on the first); from the eleventh start on, each
		// start checks the RoughBalloon achievement.
		if(name == "009Rock")
		{
			if (PlayerPrefs.HasKey("009Rock_Count"))
			{
				int c = PlayerPrefs.GetInt("009Rock_Count");
				if (c >= 10)
				{
					AchievementHandler.instance.CheckAchiev(eAchievements.RoughBalloon);
				}else{
					PlayerPrefs.SetInt("009Rock_Count", c + 1);
				}
			}
			else{
				PlayerPrefs.SetInt("009Rock_Count", 1);
			}
		}
		if (PlayerPrefs.GetInt(no_games) > 5)
        {
            BalloonSelectorNotification.SetActive(true);
        }
		else{
			BalloonSelectorNotification.SetActive(false);
		}
    }

	/// <summary>
	/// Spawns one pooled background right away and then every 10 s.
	/// </summary>
	private void StartGameCourutines() {
		StartCoroutine(SpawnBackgroundRutine(10f));
	}

	public void ShareGame() {
        endGameUI.SetActive(false);
        shareUI.SetActive(true);
        shareScore.text = score.ToString();
    }

    public void ReloadEndGameUI() {
        shareUI.SetActive(false);
        endGameUI.SetActive(true);
    }
    #endregion
	/// <summary>
	/// Rereads coins from PlayerPrefs first, so a value saved elsewhere is included, then adds c as
	/// given. There is no doubling or sign change, so ContinueFromThisPointPlayer can pass a
	/// negative cost. It also refreshes the lottery alert.
	/// </summary>
	public void AddCoins(int c) {
		coins = PlayerPrefs.GetInt("Coins");
		coins += c;
		GameCoins += c;
		if (coins > 49 ) {
			AchievementHandler.instance.CheckAchiev (eAchievements.AtLeast);
		}
		if (GameCoins > 149 ) {
			AchievementHandler.instance.CheckAchiev (eAchievements.AmbiciousBalloon);
		}
		if (coins > 499 ) {
			AchievementHandler.instance.CheckAchiev (eAchievements.WhatAreYouBuying);
		}
		if (coins > 1999 ) {
			AchievementHandler.instance.CheckAchiev (eAchievements.RichDude);
		}
		if (coins > 4999 ) {
			AchievementHandler.instance.CheckAchiev (eAchievements.MoneyHoneyMoney);
		}
		UpdateCoinText ();
		CheckLotteryButton();
	}

	public void AddCoinsVideo()
	{
		Debug.Log("Add Coins Video");
		// Unity reports a destroyed object as null, so a video callback that arrives after this
		// manager is gone starts nothing.
		if (this != null)
		{
            StartCoroutine(ShowThanksCoins());
		}
	}

	/// <summary>
	/// The first video reward taken with fewer than 100 coins tops the total up to 100 plus a
	/// bonus. Int Random.Range excludes its maximum, so the bonus is 5–14 below 50 coins and 20–34
	/// otherwise. At 30 coins with a bonus of 10, that adds 80. Later rewards are 25. The coins are
	/// added one second after the panel appears.
	/// </summary>
	IEnumerator ShowThanksCoins()
	{
		while (_thanksCoins == null)
		{
			yield return new WaitForSeconds(0.15f);
		}
		
		int coinsToAdd =0;
		if(!PlayerPrefs.HasKey("FIRSTVIDEOADD") && coins < 100)
		{
			coinsToAdd = 100- coins;
			PlayerPrefs.SetInt("FIRSTVIDEOADD", 1);
			//add bonus
			if (coins < 50)
			{
				coinsToAdd += UnityEngine.Random.Range(5, 15);
			}
			else
			{
				coinsToAdd += UnityEngine.Random.Range(20, 35);
			}
		}
		else
		{
			coinsToAdd = 25;
		}

		Debug.Log("CoinsAdded: " + coinsToAdd);

		_thanksCoins.SetActive(true);
		AudioManager.instance.Play(_fxPanelEnter);
		_thanksCoins.transform.FindChild("CoinText").GetComponent<Text>().text = coinsToAdd.ToString();
		yield return new WaitForSeconds(1.0f);
		AudioManager.instance.Play(_fxPanelExit);
		AddCoins(coinsToAdd);

		yield return new WaitForSeconds(1.0f);
	}

	/// <summary>
	/// Submits the current score to the easy or hard leaderboard, and only while the Play services
	/// connection is up.
	/// </summary>
	void ReportHighscoreToLeaderBoard()
	{
		if (SA_Singleton<GooglePlayConnection>.Instance.IsConnected){
				if(EasyMode){
					SA_Singleton<GooglePlayManager>.Instance.SubmitScoreById(AndroidPlayManager.instance.easyleaderBoardId, score);
				}else{
					SA_Singleton<GooglePlayManager>.Instance.SubmitScoreById(AndroidPlayManager.instance.leaderBoardId, score);
				}
		}
	}


	public void UpdateOldHighscoreToLeaderBoard() {
	}

	public void ShowLeaderboards()
	{
		AndroidPlayManager.instance.ShowAndroidLeaderBoards();
	}

	public void ShowAchievs()
	{
		AnalyticsManager.instance.LogEvent("Achivements");
		if (!AndroidPlayManager.instance.isConnected)
		{
			AndroidPlayManager.instance.ConnectToPlayServices();
		}
		else
		{
			AndroidPlayManager.instance.ShowAndroidPlayCenter();
		}

	}
	void InitHighScore() {
		if (!EasyMode)
		{
			if (PlayerPrefs.GetInt("BestScore") < score)
			{
				PlayerPrefs.SetInt("BestScore", score);
				ReportHighscoreToLeaderBoard();
			}
		}
		else {
			if (PlayerPrefs.GetInt("BestNormalScore") < score)
			{
				PlayerPrefs.SetInt("BestNormalScore", score);
				ReportHighscoreToLeaderBoard();
			}
		}
	}

	/// <summary>
	/// Stores the run score as the mode's best when no best exists or the score beats it, and
	/// reports only in those cases; a tie is neither saved nor reported.
	/// </summary>
	void SaveHighScore() {
		if (!EasyMode)
		{
				if (PlayerPrefs.HasKey("BestScore"))
				{
					if (score > PlayerPrefs.GetInt("BestScore"))
					{
						PlayerPrefs.SetInt("BestScore", score);
						ReportHighscoreToLeaderBoard();
						
					}
				}
				else
				{
					PlayerPrefs.SetInt("BestScore", score);
					ReportHighscoreToLeaderBoard();
				}
				
			
		}
		else
		{
			if (PlayerPrefs.HasKey("BestNormalScore"))
			{
				if (score > PlayerPrefs.GetInt("BestNormalScore"))
				{
					PlayerPrefs.SetInt("BestNormalScore", score);
					ReportHighscoreToLeaderBoard();
				}
			}
			else
			{
				PlayerPrefs.SetInt("BestNormalScore", score);
				ReportHighscoreToLeaderBoard();
			}
		}
	}

	/// <summary>
	/// Saves the best first, so the texts further down already show the new value.
	/// StopAllCoroutines ends every coroutine on this component, including background spawning and
	/// the Gifty countdown, so EndGameUIActive has to start after it.
	/// </summary>
	public void EndGame() {
		SaveHighScore();
		FinishGameEvent();
		StopAllCoroutines();
		_gameState = GameState.GameOver;

        #region CheckEvents
        GameEvents.instance.CheckEvents();
        #endregion
		if (PlayerPrefs.GetInt("GameCount") == 1) //FISRT GAME
		{
			AnalyticsManager.instance.LogEvent("First Game finish");
		}
		if (EasyMode)
		{
			AnalyticsManager.instance.LogEvent("Normal Mode End");
		}
		else
		{
			AnalyticsManager.instance.LogEvent("Hard Mode End");
		}

		AnalyticsManager.instance.LogEvent("Used balloon", new Dictionary<string, string> {
			{ "Used Balloon", selectedPlayer }
		});
		AnalyticsManager.instance.LogEvent("Score", new Dictionary<string, string> {
			{ "Local Score", score.ToString() }
		});
		

		// Coins spent during the run, never below zero: starting at 120 and ending at 90 gives 30,
		// and a run that gained coins gives 0.
		int coinsSpend = StartCoins - coins > 0 ? StartCoins - coins : 0;
		
		// Gifty runs put the saved character back, refresh the Gifty timer and, when notifications
		// are not enabled, leave an AskNotif command for the next scene.
		if (isGifty) {
			string giftedto = PlayerPrefs.GetString("OLDPLAYER");
			if(PlayerPrefs.GetString("OLDPLAYER") == "998Gifty"){
				//Means person only played with Gifty
				PlayerPrefs.SetString("PLAYER", PlayerPrefs.GetString("001MAGENTA"));
				PlayerPrefs.SetString("OLDPLAYER", PlayerPrefs.GetString("001MAGENTA"));
			}else{
				PlayerPrefs.SetString("PLAYER", PlayerPrefs.GetString("OLDPLAYER"));
			}
			PlayerPrefs.DeleteKey("GIFTYWASSTARTED");
			GameEvents.instance.UpdateGiftyTime();
			//if we have CanNotify in 0 or if one of them is empty.
			//Ask For Notification On The Next Game
			if(PlayerPrefs.GetInt("CanNotify") == 0 || !PlayerPrefs.HasKey("CanNotify"))
			{
				DataHolder.instance.SetCommand("AskNotif","Ask");
			}
			
			AnalyticsManager.instance.LogEvent("Total Coins Gained", new Dictionary<string, string> {
				{ "Gifty" , coinsSpend.ToString()}
			});
			
		} else {
			AnalyticsManager.instance.LogEvent("Total Coins Gained", new Dictionary<string, string> {
				{ "Normal" , coinsSpend.ToString()}
			});
			DataHolder.instance.SetCommand("GAME_SCENE", "GAME_SCENE");
		}

		start = false;
		startGrav = false;
		end = true;
		StartCoroutine(EndGameUIActive(0.5f));
		inGameUI.SetActive(false);
		
		if (!EasyMode)
		{
			bestScoreText.text = PlayerPrefs.GetInt("BestScore").ToString() + "m";
			bestScoreTextEG.text = PlayerPrefs.GetInt("BestScore").ToString() + "m";
		}
		else
		{
			bestScoreText.text = PlayerPrefs.GetInt("BestNormalScore").ToString() + "m";
			bestScoreTextEG.text = PlayerPrefs.GetInt("BestNormalScore").ToString() + "m";
		}
		// Arms the one-time hard-mode offer that CheckCommandsBeforeGame shows on the next start.
		if (EasyMode && score > 150 && !PlayerPrefs.HasKey("HARD_MODE_SHOW"))
		{
			PlayerPrefs.SetInt("HARD_MODE_POP", 0);
		}

	}

	/// <summary>
	/// Shows the end panel after delay and plays its sound 0.2 s later.
	/// </summary>
	IEnumerator EndGameUIActive (float delay) {
		yield return new WaitForSeconds(delay);
		endGameUI.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		AudioManager.instance.Play(_fxEngGamePanelEnter);
	}

	/// <summary>
	/// Reloads the current scene. Because Unity treats a destroyed object as null, the reloaded
	/// manager passes the instance == null check.
	/// </summary>
	public void Restart()
    {
		Destroy(this.gameObject);
		Application.LoadLevel(Application.loadedLevel);
		if(RestartGameEvent != null){
			RestartGameEvent();
		}
    }

	/// <summary>
	/// Returns the space sprites in rotation; with three sprites the calls yield 0, 1, 2, 0. An
	/// empty array gives null.
	/// </summary>
	public Sprite GetSpaceSprite(){
		if(SpaceBGs.Length >0){
			Sprite Sp = SpaceBGs[BGSpriteIndex];
			BGSpriteIndex +=1;
			if(BGSpriteIndex >= SpaceBGs.Length) { BGSpriteIndex = 0; }
			return Sp;
		}
		return null;
	}
	public Sprite GetSpaceParrallax(){
		if(SpaceParallaxSprites.Length >0){
			Sprite Sp = SpaceParallaxSprites[ParSpriteIndex];
			ParSpriteIndex +=1;
			if(ParSpriteIndex >= SpaceParallaxSprites.Length) { ParSpriteIndex = 0; }
			return Sp;
		}
		return null;
	}
	/// <summary>
	/// Fires once, after the score reaches spaceLimit. It attaches the transition screen to the
	/// given background 18.5 units below its origin, swaps the level textures 24 s later, logs the
	/// event and raises SpaceStartEvent. isSpaceEnabled blocks repeats.
	/// </summary>
	public bool StartSpaceTransition(GameObject BG){
		if(score >= spaceLimit && !isSpaceEnabled){
			Debug.Log("SPACE LIMIT");
			if(TransitionScreen != null){
				TransitionScreen.transform.parent = BG.transform;
				TransitionScreen.transform.localPosition = new Vector3(0,-18.5f,0);
				TransitionScreen.SetActive(true);

			}
			StartCoroutine(SwitchSpaceMaterial(24));
			AnalyticsManager.instance.LogEvent("SPACE");
			
			if(SpaceStartEvent != null){SpaceStartEvent();}
			isSpaceEnabled = true;	
			return true;
		}
		return false;
	}
	IEnumerator SwitchSpaceMaterial(float delay){
		yield return new WaitForSeconds(delay);
		LevelMaterial.SetTexture ("_MainTex", spaceLevelSkin);
		EdgeMaterial.SetTexture ("_MainTex", spaceLevelEdge);
	}

	/// <summary>
	/// Score in metres at which the space transition starts.
	/// </summary>
	private float spaceLimit = 450;
	
	[Header("SpaceData")]
	public bool isSpaceEnabled;
    public GameObject TransitionScreen;
	public Sprite[] SpaceBGs;
	public Sprite[] SpaceParallaxSprites;
	public Texture spaceLevelSkin;
	public Texture spaceLevelEdge;
	/// <summary>
	/// Achievements fire only on exact values, so with steps of 1 each of 50, 100, 250 and 500 is
	/// hit.
	/// </summary>
	public void AddScore(int amount)
	{
        score += amount;
		if(score == 50 )
		{
			AchievementHandler.instance.CheckAchiev (eAchievements.Takeoff);
		}
		else if(score == 100 )
		{
			AchievementHandler.instance.CheckAchiev (eAchievements.SkyPilot);
		}
		else if(score == 250 )
		{
			AchievementHandler.instance.CheckAchiev (eAchievements.AerostaticBalloon);

		}
		else if(score == 500 )
		{
			AchievementHandler.instance.CheckAchiev (eAchievements.SPAAAAAAAAACE);
		}
		
        scoreText.text = score.ToString() + "m";
        scoreTextEG.text = score.ToString() + "m";
		// Walks the sky parallax chain from SkyMaterial1 to choose where to attach the transition.
		// If the next piece is visible, it follows visible links and takes the first invisible one
		// after them. If the next piece is not visible, or the walk passes its step cap,
		// SkyMaterial1's own piece is used.
		if(!isSpaceEnabled && score >= spaceLimit)
		{
			BGParallax SKYBG1 = SkyMaterial1.GetComponent<BGParallax>();
			BGParallax SKYBG2 = SKYBG1.ChainObject.GetComponent<BGParallax>();
			BGParallax SKYPARSTORE;
			if(SKYBG2.mRenderer.isVisible)
			{
				SKYPARSTORE = SKYBG2.ChainObject.GetComponent<BGParallax>();
				if(SKYPARSTORE.mRenderer.isVisible)
				{
					SKYBG2 = SKYPARSTORE;
					int steps = 0;
					while(SKYBG2.GetInstanceID() != SKYBG1.ChainObject.GetInstanceID())
					{
						SKYPARSTORE = SKYBG2.ChainObject.GetComponent<BGParallax>();
						if(SKYPARSTORE.mRenderer.isVisible)
						{
							SKYBG2 = SKYPARSTORE;
						}else{
							SKYBG1 = SKYPARSTORE;
							break;
						}
						if(steps>4){break;}
						steps++;
					}
				}else{
					SKYBG1 = SKYPARSTORE;
				}			
			}
			StartSpaceTransition(SKYBG1.gameObject);
		}
		
    }

	/// <summary>
	/// Adds one metre per half second of scaled time while start is set; with Time.timeScale at
	/// zero, deltaTime is zero and no metres accrue.
	/// </summary>
	IEnumerator ScoreManager() {
		while (true) {
			float timeDif = 0.5f;
			while (timeDif >= 0) {
				yield return 0;
				timeDif -= Time.deltaTime;
			}
			if (start) {
				AddScore (1);
				if(ScoreIncreased != null){ScoreIncreased(score);}
				scoreText.text = score.ToString() + "m";
				scoreTextEG.text = score.ToString() + "m";
			}
		}
	}

	List<GameObject> BGS = new List<GameObject>();
	void InitBGS(){
		for(int i =0; i < bgPrefabs1.Length; i++){
			GameObject BG = Instantiate(bgPrefabs1[i]) as GameObject;
			BG.SetActive(false);
			BGS.Add(BG);
		}
	}

	/// <summary>
	/// Picks a random inactive pooled background, retrying each physics step while the pick is
	/// active, and spawns it. It then waits pTimer seconds, or 20 s longer in the tutorial. If all
	/// backgrounds are active, it keeps retrying until one is disabled elsewhere.
	/// </summary>
	IEnumerator SpawnBackgroundRutine(float pTimer) {
		
		while (true) {
			
			int bgIndex = UnityEngine.Random.Range(0, BGS.Count);
			while (BGS[bgIndex].activeInHierarchy) {
				bgIndex = UnityEngine.Random.Range(0, BGS.Count);
				yield return new WaitForFixedUpdate();
			}
			SpawnBg(bgIndex);
			if(isTutorial) {
				yield return new WaitForSeconds(pTimer + 20f);
			} else {
				yield return new WaitForSeconds(pTimer);
			}
		}
	}
	/// <summary>
	/// Places the background 35 units above the camera so it scrolls into view from above.
	/// </summary>
	public void SpawnBg(int bgIndex) {
		
		lastBgID = bgIndex;
		GameObject BG = BGS[bgIndex];
		BG.transform.position = new Vector3(0, Camera.main.transform.position.y + 35, 0);
		BG.SetActive(true);
	}

    /// <summary>
    /// Ignores further calls for one second after triggering the explosion animation and sound.
    /// </summary>
    public void ExplodeTitle() {
		Debug.Log("Explode title");
		if (!_explodeTitle) {
			_explodeTitle = true;			
			titleSprite.GetComponent<Animator>().SetTrigger("Explode");
			AudioManager.instance.Play(_fxPopTitle);
			StartCoroutine(ChangeBoolAfterTime(1.0f));
		}		
	}
	IEnumerator ChangeBoolAfterTime(float delay) {
		yield return new WaitForSeconds(delay);
		_explodeTitle = false;
	}
	IEnumerator DisableAfterTime(GameObject obj, float delay) {
		yield return new WaitForSeconds(delay);
		obj.SetActive(false);
	}

	public void ShowGameMode() {
		_gameModePanel.SetActive(true);
		lockStart = true;
    }

    public void ShowForcedGooglePlay() {
		if (_gameState == GameState.MainMenu) {
			googlePlayPopUp.SetActive(true);
			lockStart = true;
		}
    }

    /// <summary>
    /// Logs out and clears both connection flags, saving them immediately.
    /// </summary>
    public void DisconnectGooglePlayAndHide() {
        googlePlayPopUp.SetActive(false);
        lockStart = false;
		AndroidPlayManager.instance.Logout();
		PlayerPrefs.SetInt("PLAYMENUTRYCONNECTED", 0);
		PlayerPrefs.SetInt("PLAYERDISABLEDCONNECT", 0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// When connected, shows the account pop-up and blocks drag start; otherwise it clears the
	/// connection flags and starts a new connection attempt.
	/// </summary>
	public void ShowGooglePlay() {
		if(SA_Singleton<GooglePlayConnection>.Instance.IsConnected){
        googlePlayPopUp.SetActive(true);
        lockStart = true;
		}else{
			PlayerPrefs.SetInt("PLAYMENUTRYCONNECTED", 0);
			PlayerPrefs.SetInt("PLAYERDISABLEDCONNECT", 0);
			PlayerPrefs.Save();
			AndroidPlayManager.instance.ConnectToPlayServices();
		}
    }

	public void HideGooglePlayPupOp() {
        googlePlayPopUp.SetActive(false);
        lockStart = false;
    }

	#region ContinueAPI
	public int _coinsToContinue;
	/// <summary>
	/// Pauses without the pause menu, blocks drag start and runs a 10-second countdown, keeping its
	/// handle so it can be stopped.
	/// </summary>
	public void ShowContinuePanel(){
		_continuePanel.SetActive(true);
		_continueCoins.text = "C " + _coinsToContinue.ToString();
		PauseManager.instance.PuseWithoutMenu();
		lockStart = true;
		_continueRutine = ContinueCountdown(10);
		StartCoroutine(_continueRutine);
	}
	public void ContinueFromThisPointPlayer(){
		AddCoins(-_coinsToContinue);
		player.GetComponent<PlayerController>().ContinueFromThisPoint();
		AnalyticsManager.instance.LogEvent("Continue from this Point");
	}
	public void ExplodePlayer(){
		if(_continueRutine != null){StopCoroutine(_continueRutine);}
		player.GetComponent<PlayerController>().Explode(Vector3.zero);
	}

	public void HideContinuePanel(){
		if(_continueRutine != null){StopCoroutine(_continueRutine);}
		_continuePanel.SetActive(false);
		PauseManager.instance.UnPauseWithoutMenu();
		lockStart = false;
	}

	/// <summary>
	/// Counts in real time, so the pause does not halt it. With time 10 the text reads 10 down to
	/// 1, one second each. If the panel is still open afterwards, it closes and the player
	/// explodes.
	/// </summary>
	IEnumerator ContinueCountdown(int time){
		_continueText.text = time.ToString();
		for(int i = 0; i < time; i++)
		{
			_continueText.text = (time-i).ToString();
			yield return StartCoroutine(CoroutineUtilities.WaitForRealTime(1.0f));
		}

		if(_continuePanel.active)
		{
			HideContinuePanel();
			ExplodePlayer();
		}
		_continueRutine = null;
		
	}
	
	/// <summary>
	/// Prices a continue by score band: up to 50 m costs 30, up to 150 m 50, up to 200 m 75, up to
	/// 300 m 100, up to 350 m 125, and beyond that 150. A score of 180 m costs 75.
	/// </summary>
	public void SetCoinsToContinue(){
		_coinsToContinue = 30;
		if(score <= 50)
		{_coinsToContinue = 30;return;}
		if(score <= 150)
		{_coinsToContinue = 50;return;}
		if(score <= 200)
		{_coinsToContinue = 75;return;}
		if(score <= 300)
		{_coinsToContinue = 100;return;}
		if(score <= 350)
		{_coinsToContinue = 125;return;}
		_coinsToContinue = 150;
	}
	#endregion


	/// <summary>
	/// From 1000 coins the in-game label shortens to thousands with one truncated decimal, so 2468
	/// becomes C2.4K; the end-game label keeps the full number. Every call also writes coins to
	/// PlayerPrefs, which is how coin changes persist.
	/// </summary>
	public void UpdateCoinText() {
		coinsText.text = "C" + coins.ToString();
		coinsTextEG.text = "C" + coins.ToString();
		
		
		if (coins >= 1000)
		{
			coinsText.text = "C" + (coins / 1000).ToString() + "." + ((coins / 100) % 10).ToString() + "K";
		}
		
		//Save
		PlayerPrefs.SetInt("Coins", coins);
	}
}

/// <summary>
/// One skin set, edited in the Inspector as an array element. SetTextureRandomToLevel matches it to
/// a character by PlayerName, and SelectDefaultSkin uses it as a random fallback.
/// </summary>
[Serializable]
public class LevelAssets
{
	public string PlayerName;
	public Texture LevelTexture;
	public Texture Edge;
	public Sprite[] ParallaxTextures;
	public Sprite[] BgTextures;
	public Sprite Sky1;
	public Sprite Sky2;
	public Sprite Base;
}
