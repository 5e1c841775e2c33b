/*
 * Runs a character-selection menu. Start filters the Hero list, waits for DataHolder, then reads
 * commands that decide whether to play an unlock celebration (BFD) or switch to list mode for
 * buying. currentIndex is the cursor that everything shares. Characters are shown either as a grid
 * of 20 per page or one at a time, and ChangeCharacter refreshes the large face, the name and the
 * buttons from PlayerPrefs flags keyed by the uppercased hero name. Purchases go through
 * AndroidPlayManager, and StartPurchaseBalloon or FailedPurchaseBalloon clear the isBuying guard.
 * Sharing captures a screenshot while some objects are swapped out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class CharacterSelectionController : MonoBehaviour
{
    public GameObject player;
    private AudioClip _defaultFx;
    public AudioClip _BFDfx;
    public Text playerName;
    public GameObject bttPurchase;
    public GameObject bttPurchaseCoin;
    public GameObject freeCoins;
    public bool freeCoinsBool;
    public GameObject bttSelect;
    public GameObject bttShare;
    public GameObject _buyMePlz;
    public GameObject _BonusCoinsSprite;
    public bool BonusCoins;
    public GameObject _doubleCoins;
    public GameObject _goldenGifty;

    /// <summary>
    /// Index into players, and the grid page is derived from it: index 27 is cell 7 on page 1.
    /// </summary>
    public int currentIndex;
    public string selectedPlayer;

    [HideInInspector]
    public List<Hero> players;

    /// <summary>
    /// Chooses whether MoveNext and MovePrev turn grid pages or step through characters one at a
    /// time.
    /// </summary>
    public bool _gridActive = true;
    //Black and sun BFD
    public GameObject _blackBFD;
    public GameObject _sunBFD;
    public GameObject _awesomeBFD;
    /// <summary>
    /// True while the BFD coroutine runs; CheckCommandsBeforeGame waits for it to become false.
    /// </summary>
    public bool _hasBFD;
    public GameObject _BuyingPanel;
    //Grid View
    [Header("Grid View")]
    public GameObject _gridPanel;
    public GameObject _listPanel;
    public Text _textUnlucked;
    public int _unlucked;
    public int _total;
    public GameObject _grid;//grid con todos los personajes
    /// <summary>
    /// Zero-based page, with 20 cells per page.
    /// </summary>
    public int _gridPage;//page que se muestra actualmente
    public GameObject _indicators;
    public Sprite _indicatorOn;
    public Sprite _indicatorOff;
    public GameObject _selector;
    public GameObject _selectorGold;

    [Header("SocialShareObjects")]
    public GameObject PauseShare;
    public GameObject[] ObjectsToHide;
    public GameObject[] ObjectsToShow;

    // Expresion regular para eliminar los primeros digitos
    private string pattern;
    private string replacement;
    private Regex rgx;

    /// <summary>
    /// Blocks repeated purchase requests until a purchase callback clears it.
    /// </summary>
    private bool isBuying;

    private IEnumerator Start()
    {
        //Expresion regular para eliminar los primeros digitos.
        pattern = @"^\d+";
        replacement = string.Empty;
        rgx = new Regex(pattern);

        // Must run before anything indexes players, because it removes entries from the list.
        InitPlayers();
        //WaitFor Data Holder
        while (DataHolder.instance == null)
        {
            // Yields one frame at a time until a DataHolder has claimed its instance.
            yield return null;
        }
        //Overide data to send to analytics comparing with buying from shop
        DataHolder.instance.SetCommand("MENU-PlayerSelection1", "MENU-PlayerSelection1");

        // Reading GAME_SCENE also removes that command from DataHolder.
        string gameScene = DataHolder.instance.GetCommand("GAME_SCENE");

        currentIndex = 0;
        selectedPlayer = string.Empty;
        bttShare.SetActive(false);
        ShowGrid();
        InitGrid();

        //Adding for buying from shop
        StartCoroutine(CheckCommandsBeforeGame());

        // ChangeCharacter later replaces this text with either "???" or the current character's
        // name.
        playerName.text = rgx.Replace(players[0]._name.ToUpper(), replacement);
        bttPurchase.SetActive(false);
        bttPurchaseCoin.SetActive(false);
        bttSelect.SetActive(false);
        freeCoins.SetActive(false);
        _blackBFD.SetActive(false);
        _sunBFD.SetActive(false);
        _awesomeBFD.SetActive(false);
        _buyMePlz.SetActive(false);
        _doubleCoins.SetActive(false);
        _goldenGifty.SetActive(false);
        StartCoroutine(ShowBuyMePlz());
        ChangeCharacter();
        InitUnlucked();

    }

    public void SetSelectedPLayer()
    {
        // An empty, single-space or null selection falls back to the second entry and saves it as
        // PLAYER.
        if (selectedPlayer == string.Empty || selectedPlayer == " " || selectedPlayer == null)
        {
            PlayerPrefs.SetString("PLAYER", players[1]._name);
            selectedPlayer = players[1]._name;
        }
        currentIndex = Hero.IndexOf(players, selectedPlayer);
        Debug.Log("CurrentIndex: " + currentIndex);

        // A negative index means the saved name was not found, so the second entry is used
        // instead.
        if (currentIndex < 0)
        {
            currentIndex = 1;
        }
    }

    public void InitPlayers()
    {
        // These two keys are always marked unlocked before the list is filtered.
        PlayerPrefs.SetInt("000RANDOM", 1);
        PlayerPrefs.SetInt("001MAGENTA", 1);
        for (int i = 0; i < players.Count; i++)
        {
            if (!players[i]._android)
            {
                players.RemoveAt(i);
                // Steps back so that the element shifted into slot i is checked too.
                i--;
            }
        }
        for (int i = 0; i < players.Count; i++)
        {
            // Once 002BLUE is unlocked, every hero marked _free is unlocked as well.
            if (PlayerPrefs.GetInt("002BLUE") == 1 && players[i]._free)
            {
                PlayerPrefs.SetInt(players[i]._name.ToUpper(), 1);
            }
        }
    }

    public void InitUnlucked()
    {
        // One entry is left out of the total.
        _total = players.Count - 1; //Sin Random
        // Counting starts at -1, so the shown count is one less than the number of unlocked
        // entries: 5 unlocked out of 21 players shows "4 / 20".
        _unlucked = -1;
        for (int i = 0; i < players.Count; i++)
        {
            if (PlayerPrefs.GetInt(players[i]._name.ToUpper()) == 1)
            {
                _unlucked++;
            }
        }
        _textUnlucked.text = _unlucked + " / " + _total;
    }

    // methods that control the grid character selector
    public void InitGrid()
    {
        Sprite currentCharacter = null;

        // Get regular firts index of page
        int initialIndex = 20 * _gridPage;

        // Get the selector controller if the index exist in the page
        int indexGrid = currentIndex - initialIndex;

        Debug.Log("Grid size: " + _grid.transform.childCount + " Grid Page: " + _gridPage + " J: " + initialIndex + " IndexGrid: " + indexGrid + " CurrentIndex: " + currentIndex);

        // The selectors are shown only when the current character is on the visible page. For
        // example, page 1 with currentIndex 27 puts them under cell 7.
        if (indexGrid >= 0 && indexGrid < 20)
        {
            _selector.SetActive(true);
            _selector.transform.SetParent(_grid.transform.GetChild(indexGrid), false);

            _selectorGold.transform.SetParent(_grid.transform.GetChild(indexGrid), false);

            if (players[currentIndex]._gold)
            {
                _selectorGold.SetActive(true);
            }
            else
            {
                _selectorGold.SetActive(false);
            }
        }
        else
        {
            _selector.SetActive(false);
            _selectorGold.SetActive(false);
        }

        // Activate on indications dots in the lower left
        for (int i = 0; i < _indicators.transform.childCount; i++)
        {
            // Every dot is turned off, then only the current page's dot is turned on, so each page
            // needs a matching indicator child.
            _indicators.transform.GetChild(i).gameObject.GetComponent<Image>().sprite = _indicatorOff;
        }

        _indicators.transform.GetChild(_gridPage).gameObject.GetComponent<Image>().sprite = _indicatorOn;


        for (int i = 0; i < _grid.transform.childCount; i++)
        {
            int playerlength = players.Count;
            if (initialIndex + i < playerlength)
            {
                // Unlocked heroes get their normal small face; locked ones get the "Dark" variant.
                if (PlayerPrefs.GetInt(players[initialIndex + i]._name.ToUpper()) == 1)
                {
                    currentCharacter = Resources.Load<Sprite>("SmallFaces/" + players[initialIndex + i]._name);
                }
                else
                {
                    currentCharacter = Resources.Load<Sprite>("SmallFaces/" + players[initialIndex + i]._name + "Dark");
                }

                // If no sprite loads, the cell keeps its previous image, name and state.
                if (currentCharacter != null)
                {
                    _grid.transform.GetChild(i).GetComponent<Button>().interactable = true;
                    _grid.transform.GetChild(i).GetComponent<Image>().sprite = currentCharacter;
                    Color currentColor = _grid.transform.GetChild(i).GetComponent<Image>().color;
                    currentColor.a = 1;
                    _grid.transform.GetChild(i).GetComponent<Image>().color = currentColor;
                    // The cell is renamed to its hero's name each time the page is drawn.
                    _grid.transform.GetChild(i).name = players[initialIndex + i]._name;
                }
            }
            else
            {
                // Cells past the end of the list are made transparent and can't be clicked.
                Color currentColor = _grid.transform.GetChild(i).GetComponent<Image>().color;
                _grid.transform.GetChild(i).GetComponent<Button>().interactable = false;
                currentColor.a = 0;
                _grid.transform.GetChild(i).GetComponent<Image>().color = currentColor;
            }
        }
    }

    public void UpdateCurrentIndexOnGrid(int indexOfChild)
    {
        // Converts a cell on the current page into a list index: cell 3 on page 2 gives 43.
        currentIndex = 20 * _gridPage + indexOfChild;
        // ChangeCharacter recomputes the page and calls InitGrid, which also positions the
        // selectors.
        ChangeCharacter();

        // Get the selector controller if the index exist in the page
        int indexGrid = currentIndex - 20 * _gridPage;
        if (currentIndex < (_gridPage * 20) + 20)
        {
            _selector.SetActive(true);
            _selector.transform.SetParent(_grid.transform.GetChild(indexGrid), false);
        }
        else
        {
            _selector.SetActive(false);
        }

    }

    public void SetBuyingPanel(bool iState)
    {
        _BuyingPanel.SetActive(iState);
    }

    public void StartPurchaseBalloon(string balloon)
    {
        // The balloon argument is ignored; the character at currentIndex is the one unlocked.
        PurchaseCharacter();
        isBuying = false;
    }

    public void FailedPurchaseBalloon(string failedballoon)
    {
        isBuying = false;
    }

    IEnumerator CheckCommandsBeforeGame()
    {
        // Both commands are removed from DataHolder as they are read, so they only take effect
        // once.
        string BFDPlayer = DataHolder.instance.GetCommand("CMD_BFD");
        string BUYTRY = DataHolder.instance.GetCommand("CMD_BUYTRY");

        //If the command for a new Player was specified
        if (BFDPlayer != null && BFDPlayer != string.Empty)
        {
            _hasBFD = true;
            //Initialize the game the player
            currentIndex = Hero.IndexOf(players, BFDPlayer);
            selectedPlayer = BFDPlayer;
            PlayerPrefs.SetString("PLAYER", BFDPlayer);

            StartCoroutine(BFD(0.2f));
            //Wait for option screen
            while (_hasBFD)
            {
                // Waits until BFD finishes and sets _hasBFD back to false.
                yield return null;
            }
        }
        else
        {
            MusicManager._instance.PlayMenuMusic();
            selectedPlayer = PlayerPrefs.GetString("PLAYER");
            SetSelectedPLayer();
        }
        // Check if we have to use buying mode
        if (BUYTRY != null && BUYTRY != string.Empty)
        {
            // Buying mode switches to the one-at-a-time list and enables the bonus and free-coin
            // displays that ChangeCharacter reads.
            BonusCoins = true;
            currentIndex = Hero.IndexOf(players, BUYTRY);
            HideGrid();
            freeCoinsBool = true;
        }
        else
        {
            //Continue with normal flow without Data Holder
            selectedPlayer = PlayerPrefs.GetString("PLAYER");
            SetSelectedPLayer();

            freeCoinsBool = false;
        }
    }

    IEnumerator ShowBuyMePlz()
    {
        while (true)
        {
            // The int overload of Random.Range excludes its upper bound, so the wait is 1 to 4
            // seconds.
            yield return new WaitForSeconds(Random.Range(1, 5));
            // The hint shows for 2 seconds only while the current character is locked, not gold,
            // and bonus mode is off.
            if (currentIndex != players.Count && PlayerPrefs.GetInt(players[currentIndex]._name.ToUpper()) != 1 && !players[currentIndex]._gold && !BonusCoins)
            {
                _buyMePlz.SetActive(true);
                yield return new WaitForSeconds(2f);
                _buyMePlz.SetActive(false);
            }
        }
    }

    public void MoveNext()
    {
        // Modo grid
        if (_gridActive)
        {
            // The last page is (Count - 1) / 20. With 45 players that is page 2, which wraps to 0.
            if (_gridPage == (players.Count - 1) / 20)
            {
                _gridPage = 0;
            }
            else
            {
                _gridPage++;
            }

            InitGrid();
        }
        else
        {
            //Ordinary scroll
            if (currentIndex == players.Count - 1)
            {
                currentIndex = 0;
            }
            else
            {
                currentIndex++;
            }
            ChangeCharacter();
        }
    }

    private void SetCharacterSelectinOnName(string name)
    {
        for (int i = 0; i < players.Count; i++)
        {
            // If several names match, the last match wins; if none match, currentIndex stays as it
            // was.
            if (players[i]._name == name)
            {
                Debug.Log("Name: " + name + " - " + players[i]._name);
                currentIndex = i;
            }
        }

        ChangeCharacter();
    }

    public void MovePrev()
    {
        if (_gridActive)
        {
            if (_gridPage == 0)
            {
                _gridPage = (players.Count - 1) / 20;
            }
            else
            {
                _gridPage--;
            }

            InitGrid();
        }
        else
        {
            if (currentIndex == 0)
            {
                currentIndex = players.Count - 1;
            }
            else
            {
                currentIndex--;
            }
            ChangeCharacter();
        }
    }

    public void ChangeCharacter()
    {
        Sprite currentCharacter = null;
        // Every button and hint is reset first, so only the ones set below end up visible.
        bttPurchase.SetActive(false);
        bttPurchaseCoin.SetActive(false);
        bttSelect.SetActive(false);
        _doubleCoins.SetActive(false);
        _goldenGifty.SetActive(false);
        _buyMePlz.SetActive(false);
        bttShare.SetActive(false);
        freeCoins.SetActive(false);
        _BonusCoinsSprite.SetActive(false);
        playerName.text = "???";

        // Keeps the grid page in step with a selection made in list mode.
        _gridPage = currentIndex / 20;
        InitGrid();

        Debug.Log("CurrentIndex: " + currentIndex);

        if (!PlayerPrefs.HasKey("UnlockedAll"))
        {
            // Adds the key with 0 when it is missing, so the comparison below has a stored value
            // to read.
            PlayerPrefs.SetInt("UnlockedAll", 0);
        }

        // When UnlockedAll holds this exact value, every character is shown unlocked with only
        // Select enabled; the name stays "???" and Share stays hidden.
        if (PlayerPrefs.GetInt("UnlockedAll") != 110388)
        {
            Debug.Log("CurrentIndex: " + currentIndex);

            //States: locked and unlocked
            if (PlayerPrefs.GetInt(players[currentIndex]._name.ToUpper()) != 1)
            {
                //Locked
                currentCharacter = Resources.Load<Sprite>("BigFaces/" + players[currentIndex]._name + "Dark");
                // Locked names containing COIN or GOLDEN use the coin purchase button with their
                // own promo art, and any other locked hero uses the regular purchase button.
                if (players[currentIndex]._name.ToUpper().Contains("COIN"))
                {
                    bttPurchaseCoin.SetActive(true);
                    _doubleCoins.SetActive(true);
                }
                else if (players[currentIndex]._name.ToUpper().Contains("GOLDEN"))
                {
                    bttPurchaseCoin.SetActive(true);
                    _goldenGifty.SetActive(true);
                }
                else
                {
                    bttPurchase.SetActive(true);
                    //If comming from buy command, allows test buy
                    if (freeCoinsBool) { freeCoins.SetActive(true); }
                    if (players[currentIndex]._free)
                    {
                        // Free heroes show a purchase button that can't be pressed.
                        bttPurchase.GetComponent<Button>().interactable = false;
                    }
                    else
                    {
                        bttPurchase.GetComponent<Button>().interactable = true;
                        if (BonusCoins) { _BonusCoinsSprite.SetActive(true); }
                    }
                }
            }
            else
            {
                currentCharacter = Resources.Load<Sprite>("BigFaces/" + players[currentIndex]._name);
                bttSelect.SetActive(true);
                bttShare.SetActive(true);
                playerName.text = rgx.Replace(players[currentIndex]._name.ToUpper(), replacement);
            }
        }
        else
        {
            currentCharacter = Resources.Load<Sprite>("BigFaces/" + players[currentIndex]._name);
            bttSelect.SetActive(true);
        }

        // Resources.Load returns null for a missing sprite, so the image is left empty in that
        // case.
        player.GetComponent<Image>().sprite = currentCharacter;
    }

    public void SelectCharacter()
    {
        PlayerPrefs.SetString("PLAYER", players[currentIndex]._name);
        Application.LoadLevel("Game");
        Debug.Log("Player: " + players[currentIndex]._name);

        // The last clip found under FX/<name> is used; if none is found, _defaultFx keeps its
        // previous value.
        var Fx = Resources.LoadAll<AudioClip>("FX/" + players[currentIndex]._name);
        if (Fx.Length > 0)
        {
            _defaultFx = Fx[Fx.Length - 1];
        }
        AudioManager.instance.Play(_defaultFx, false, null);
    }

    public void TryPurchaseCharacter()
    {
        if (!isBuying)
        {
            isBuying = true;
            // isBuying stays true until StartPurchaseBalloon or FailedPurchaseBalloon is called.
            AndroidPlayManager.instance.TryBuyBallon(players[currentIndex]._name, BonusCoins);
        }
    }

    public void PurchaseCharacter()
    {
        PlayerPrefs.SetInt(players[currentIndex]._name.ToUpper(), 1);
        bttPurchase.SetActive(false);
        freeCoins.SetActive(false);
        bttPurchaseCoin.SetActive(false);
        bttSelect.SetActive(true);
        // Refreshes the face, name and buttons now that the unlock flag is set.
        ChangeCharacter();
        StartCoroutine(BFD(0.2f));

        bool achiev = true;

        PlayerPrefs.SetInt("001MAGENTA", 1); //Remove this line if you add the pink balloon to the store

        Debug.Log("PlayersLength: " + players.Count);
        // Checks every entry except the last two, and stops at the first locked one. With 22
        // players, indices 0 to 19 are checked.
        for (int i = 0; i < players.Count - 2; i++)
        {
            //We have to consider Random Gold too
            Debug.Log(players[i]._name + " unlucked: " + PlayerPrefs.GetInt(players[i]._name.ToUpper()));
            if (PlayerPrefs.GetInt(players[i]._name.ToUpper()) != 1)
            {
                achiev = false;
                break;
            }
        }

        if (achiev)
        {
            AchievementHandler.instance.CheckAchiev(eAchievements.BalloonParty);
        }

        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams.Add("Character", players[currentIndex]._name);
        AnalyticsManager.instance.LogEvent("Purchased character", eventParams);
        // A separate key records that this character was bought, apart from its unlock flag.
        PlayerPrefs.SetInt("PURCHASED_" + players[currentIndex]._name.ToUpper(), 1);
        InitGrid();
        InitUnlucked();

        Debug.Log("Purchased_" + players[currentIndex]._name);
    }

    public void ShareCharacter()
    {
        StartCoroutine(PlayerPostSocialImage());
    }

    /// <summary>
    /// Passing false hides ObjectsToHide and shows ObjectsToShow, and passing true reverses that;
    /// null entries are skipped.
    /// </summary>
    private void SetHideObjects(bool Status)
    {
        for (int i = 0; i < ObjectsToHide.Length; i++)
        {
            if (ObjectsToHide[i] != null)
            {
                ObjectsToHide[i].SetActive(Status);
            }
        }
        for (int i = 0; i < ObjectsToShow.Length; i++)
        {
            if (ObjectsToShow[i] != null)
            {
                ObjectsToShow[i].SetActive(!Status);
            }
        }
    }

    IEnumerator PlayerPostSocialImage()
    {
        Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        SetHideObjects(false);
        yield return new WaitForSeconds(0.2f);
        // Waiting for end of frame lets the frame render without the hidden objects before
        // ReadPixels copies the screen.
        yield return new WaitForEndOfFrame();
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        // PauseShare is turned on only after the capture, so it does not appear in the image.
        PauseShare.SetActive(true);
        // Apply uploads the copied pixels to the texture before it is passed to the share call.
        tex.Apply();
        yield return null;
        string nameShare = rgx.Replace(players[currentIndex]._name.ToUpper(), replacement);
        string ShareMessage = "Look it's " + nameShare + "! Get it here: www.game-site.example/install #TheBalloons";
        Debug.Log("Share: " + ShareMessage);

        AnalyticsManager.instance.LogEvent("Share character selection", null);
        AndroidSocialGate.StartShareIntent("#TheBalloons!", ShareMessage, tex, string.Empty);
        Destroy(tex);

        SetHideObjects(true);
        // Objects are restored straight away, but PauseShare stays visible for another 5 seconds.
        yield return new WaitForSeconds(5f);
        PauseShare.SetActive(false);
    }

    /// <summary>
    /// Plays the unlock celebration. With wait 0.2 it lasts about 3.4 seconds: black screen, then
    /// sound with the sun and banner, and Exit triggers after 2 seconds. It ends by clearing
    /// _hasBFD, which releases CheckCommandsBeforeGame.
    /// </summary>
    IEnumerator BFD(float wait)
    {
        HideGrid();

        Debug.Log("BFD");
        AudioManager.instance.PauseMusic();
        yield return new WaitForSeconds(wait);
        _blackBFD.SetActive(true);
        yield return new WaitForSeconds(wait);
        AudioManager.instance.Play(_BFDfx, 0.3f, 0.3f, 1f, 1f, false, null);
        _sunBFD.SetActive(true);
        _awesomeBFD.SetActive(true);

        yield return new WaitForSeconds(2f);
        _awesomeBFD.SetActive(false);

        _sunBFD.GetComponent<Animator>().SetTrigger("Exit");
        _blackBFD.GetComponent<Animator>().SetTrigger("Exit");
        yield return new WaitForSeconds(1f);
        MusicManager._instance.PlayMenuMusic();
        _blackBFD.SetActive(false);
        _sunBFD.SetActive(false);
        _hasBFD = false;
    }

    public void HideGrid()
    {
        _gridPanel.SetActive(false);
        _listPanel.SetActive(true);

        _gridActive = false;
    }

    public void ShowGrid()
    {
        _gridPanel.SetActive(true);
        _listPanel.SetActive(false);

        _gridActive = true;
    }
}
