/*
 * Shows a full-screen big-face overlay whenever the GameManager raises its BFD event. Awake hides
 * every overlay piece, and a coroutine waits for the GameManager singleton before subscribing
 * StartBFD. StartBFD chooses the character image and the Gifty or Awesome variant from the event's
 * name. BFDRoutine then runs a timed sequence of about 3.3 seconds: it reveals the pieces, plays a
 * sound, triggers exit animations, hides everything and calls GameManager.EndBFD.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;



public class BFDManager : MonoBehaviour {

    public GameObject _bfdDark;
    public GameObject _bfdSun;
    public GameObject _bfdAwesome;
    public GameObject _bfdGifty;
    public GameObject _bfdCharacter;
    public AudioClip _BFDfx;

    public bool _isGifty = false;

    void Awake () {
        _bfdDark.SetActive(false);
        _bfdSun.SetActive(false);
        _bfdAwesome.SetActive(false);
        _bfdCharacter.SetActive(false);
        _bfdGifty.SetActive(false);

        _isGifty = false;

        StartCoroutine(SubscribeToEvents());
    }

    // Update is called once per frame
    void Update () {
    
    }

    /// <summary>
    /// Polls once per frame because the GameManager may not have set its instance yet when this
    /// Awake runs.
    /// </summary>
    IEnumerator SubscribeToEvents()
    {
        while (GameManager.instance == null)
        {
            yield return null;
        }

        GameManager.instance.BFDEvent += StartBFD;
    }

    public void StartBFD(string name)
    {
        // The match ignores case, so any name containing gifty in any casing selects the Gifty
        // panel instead of Awesome.
        _isGifty = name.ToUpper().Contains( "GIFTY" );

        // The sprite is loaded from Resources/BigFaces by its exact name. If nothing is found, the
        // character image keeps its previous sprite.
        Sprite s = Resources.Load<Sprite>("BigFaces/" + name);

        if (s != null)
        {
            _bfdCharacter.GetComponent<Image>().sprite = s;
        }

        StartCoroutine(BFDRoutine(0.5f));
    }

    IEnumerator BFDRoutine(float wait)
    {
        // The parent container is activated first; otherwise its children would stay hidden even
        // when set active.
        _bfdDark.transform.parent.gameObject.SetActive(true);
        _bfdDark.SetActive(true);
        AudioManager.instance.PauseMusic();

        yield return new WaitForSeconds(wait);

        _bfdSun.SetActive(true);
        _bfdCharacter.SetActive(true);
        AudioManager.instance.Play(_BFDfx, 0.3f, 0.3f, 1.0f, 1.0f, false, null);

        if (_isGifty)
        {
            _bfdGifty.SetActive(true);
        }
        else
        {
           _bfdAwesome.SetActive(true);
        }

        yield return new WaitForSeconds(2f);

        if (_isGifty)
        {
            _bfdGifty.SetActive(false);            
        }

        _bfdCharacter.SetActive(false);

        // The exit animations get 0.8 seconds before their objects are deactivated. Total
        // timeline: 0.5 + 2 + 0.8 = 3.3 seconds before EndBFD.
        _bfdSun.GetComponent<Animator>().SetTrigger("Exit");
        _bfdDark.GetComponent<Animator>().SetTrigger("Exit");
        
        _bfdGifty.SetActive(false);
        _bfdAwesome.SetActive(false);

        yield return new WaitForSeconds(0.8f);

        _bfdDark.SetActive(false);
        _bfdSun.SetActive(false);

        GameManager.instance.EndBFD();
    }
}
