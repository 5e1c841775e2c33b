using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{

    #region Declarations

    public delegate void PlayerEvent();
    public delegate void ContactEvent(Vector3 contactPoint);

    public event ContactEvent ExplodeEvent;
    public event ContactEvent WallHitEvent;
    public event ContactEvent WaterfallHitEvent;
    public event ContactEvent CoinCollectEvent;
    public event ContactEvent ColliderContactEvent;
    public event PlayerEvent DieEvent;
    public event PlayerEvent FlipEvent;
    public event PlayerEvent BlowEvent;
    public event PlayerEvent MoveEvent;

    //Controls
    [Tooltip("Controls")]
    public bool inverted = true;

    public static PlayerController instance;

    //Air
    [Tooltip("Air")]
    public GameObject _air;
    public Vector3 _airOffSet;
    public bool _hideAir;

    //Movement    
	public bool PlayerLocked;
    [Tooltip("Movement")]
    public float jumpForceX;
    public float jumpForceY;
    private Vector2 jumpForce;

    //Skin
    [Tooltip("Skin")]
    public string _skinName;

    //FX
    [Tooltip("FX")]
    public AudioClip fxChoque;
    public AudioClip fxCollectCoin;
    private AudioClip[] _blowsFX;
    private AudioClip fxExplode;

    //Player Anim variables
    [Tooltip("Animation Variables")]
    public bool _splash;
    public int _x;
    public int _y;
    public LayerMask _layerLevels;
    [HideInInspector]
    public bool facingLeft;
    [HideInInspector]
    public bool die;
    public bool _firstDead;
    public bool _invincible;

    //UI
    [HideInInspector]
    public Text bestScoreTextEG;

    [HideInInspector]
    public bool start;

    private bool audioClipPlaying;

    private bool fxCoinCollectPlaying;
    private bool coinClipPlaying;
    private bool inWaterfall;

    [HideInInspector]
    public Animator animator;

    private AudioSource _stopAudAio;
    #endregion

    //Componentes
    private GameObject _water;
    private GameObject _string;

    #region Update Methods
    // Use this for initialization
    void Start()
    {
        InitVariables();
        InitAir();
        InitString();
        InitSounds();
        InitPlayerPrefs();

    }

    // Update is called once per frame
    void Update()
    {
        if (GameManager.instance != null && GameManager.instance._gameState == GameState.MainMenu) return;

        if (!PlayerLocked)
        {
            PlayerMovement();
        }

#if UNITY_EDITOR
        if (Input.GetKeyDown("space"))
        {
            Explode(Vector3.zero);
        }
#endif
    }

	private void PlayerMovement()
	{
		if (Input.GetMouseButtonDown(0))
		{
			if (Input.mousePosition.x < Screen.width / 2)
			{
				Move(inverted);
			}
			else
			{
				Move(!inverted);
			}
		}
		if (Input.GetKeyDown("right"))
		{
			//Right move
			Move(!inverted);
		}
		else if (Input.GetKeyDown("left"))
		{
			//Left move
			Move(inverted);
		}
	}

	AudioSource _stopAudio;
	public void PlayCoinAnimation()
	{
		//Coin animation
		animator.SetTrigger("Coin");

		//Play some sound
		if (_stopAudio == null)
		{
			_stopAudio = AudioManager.instance.Play(fxCollectCoin, false, gameObject);
		}
		else
		{
			_stopAudio.clip = fxCollectCoin;
			_stopAudio.Stop();
			_stopAudio.Play();
		}


		//Wait to prevent sound spam
		if (!coinClipPlaying)
		{
			audioClipPlaying = true;
			coinClipPlaying = true;
			StartCoroutine(waitForClip(fxCollectCoin));
		}
	}

	void OnTriggerEnter2D(Collider2D other)
    {
        if (!die)
        {
            //Spikes
            if (other.CompareTag("Spikes"))
            {
                Debug.Log("Death by: " + other.name);

                PlayerPrefs.SetInt("Spikes", PlayerPrefs.GetInt("Spikes") + 1);
                Explode(other.transform.position);

                if (PlayerPrefs.GetInt("Spikes") >= 50)
                {
                    AchievementHandler.instance.CheckAchiev(eAchievements.Spiked);
                }
            }
            //Dart
            else if (other.CompareTag("Dart"))
            {
                PlayerPrefs.SetInt("Dart", PlayerPrefs.GetInt("Dart") + 1);
                Explode(other.transform.position);

                if (_skinName == "012Bee")
                {
                    AchievementHandler.instance.CheckAchiev(eAchievements.DrBeeees);
                }

                if (PlayerPrefs.GetInt("Dart") > 50)
                {
                    AchievementHandler.instance.CheckAchiev(eAchievements.ThatHurts);
                }
            }
            //Void
            else if (other.CompareTag("Void"))
            {
                Explode(other.transform.position);

                PlayerPrefs.SetInt("Void", PlayerPrefs.GetInt("Void") + 1);

                if (PlayerPrefs.GetInt("Void") > 9)
                {
                    AchievementHandler.instance.CheckAchiev(eAchievements.LearnToFly);
                }
            }

            //CoinCollect
            if (other.CompareTag("Coin"))
            {
                other.enabled = false;
                other.GetComponent<Animator>().Play("Shine");
                PlayCoinAnimation();
            }

            if (other.CompareTag("Coin"))
            {
                other.enabled = false;
                PlayCoinAnimation();
                other.GetComponent<Animator>().Play("Shine");
                if (CoinCollectEvent != null)
                    CoinCollectEvent((other.transform.position - transform.position).normalized);
            }
            //Waterfall
            else if (other.CompareTag("Waterfall"))
            {                           
                GetComponent<Rigidbody2D>().gravityScale = 2.5f;
                _water.SetActive(true);
                inWaterfall = true;

                if (WaterfallHitEvent != null)
                    WaterfallHitEvent((other.transform.position - transform.position).normalized);

            }
            //Prop
            else if (other.CompareTag("Prop"))
            {

            }
            //Hit sound
            else
            {
                if (!audioClipPlaying)
                {
                    audioClipPlaying = true;
                    AudioManager.instance.Play(fxChoque, 0.65f, 0.7f);
                    StartCoroutine(waitForClip(fxChoque));
                }
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("Waterfall"))
        {           
            GetComponent<Rigidbody2D>().gravityScale = 1f;
            _water.SetActive(false);
            inWaterfall = false;
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        //Change the position of the Wall hit effect
        if (!die)
        {
            if (ColliderContactEvent != null)
            {
                ColliderContactEvent(collision.contacts[0].point);
            }

            if (collision.gameObject.CompareTag("Spikes"))
            {
                Debug.Log("Death by: " + collision.gameObject.name);
                PlayerPrefs.SetInt("Spikes", PlayerPrefs.GetInt("Spikes") + 1);
                Explode(collision.gameObject.transform.position);

                if (PlayerPrefs.GetInt("Spikes") >= 50)
                {
                    AchievementHandler.instance.CheckAchiev(eAchievements.Spiked);
                }
            }

            else if (collision.gameObject.CompareTag("Dart"))
            {
                Explode(collision.gameObject.transform.position);

                PlayerPrefs.SetInt("Dart", PlayerPrefs.GetInt("Dart") + 1);

                if (_skinName == "012Bee")
                {
                    AchievementHandler.instance.CheckAchiev(eAchievements.DrBeeees);
                }

                if (PlayerPrefs.GetInt("Dart") > 50)
                {
                    AchievementHandler.instance.CheckAchiev(eAchievements.ThatHurts);
                }
            }

            else if (collision.gameObject.CompareTag("Void"))
            {
                Explode(collision.gameObject.transform.position);

                PlayerPrefs.SetInt("Void", PlayerPrefs.GetInt("Void") + 1);

                if (PlayerPrefs.GetInt("Void") > 9)
                {
                    AchievementHandler.instance.CheckAchiev(eAchievements.LearnToFly);
                }
            }
        }
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        animator.SetFloat("x", 0f);
        animator.SetFloat("y", 0f);
    }
    #endregion
    #region Inits
    //Initialize all variables
    public void InitVariables()
    {
		animator = GetComponent<Animator>();
        instance = this;
        start = false;
        facingLeft = true;
        die = false;
        _firstDead = false;
        _invincible = false;
        inWaterfall = false;

        audioClipPlaying = false;
        fxCoinCollectPlaying = false;
        coinClipPlaying = false;
    }

    //Initialize Air
    public void InitAir()
    {
        var tmp = _air.transform.localScale;
        tmp.x = 1;
        _air.transform.localScale = tmp;

    }

    //Initialize the string and water objects
    public void InitString()
    {
        _string = transform.Find("String").gameObject;

        _water = transform.Find("water").gameObject;

        _water.SetActive(false);

        _string.SetActive(false);
    }

    //Initialize sounds
    public void InitSounds()
    {
        _blowsFX = Resources.LoadAll<AudioClip>("FX/" + _skinName);
        fxExplode = _blowsFX[_blowsFX.Length - 1];
    }

    //Initialize player prefs
    public void InitPlayerPrefs()
    {

        if (!PlayerPrefs.HasKey("PlayerDirection"))
        {
            PlayerPrefs.SetInt("PlayerDirection", 1);
        }
        if (!PlayerPrefs.HasKey("Spikes"))
        {
            PlayerPrefs.SetInt("Spikes", 0);
        }
        if (!PlayerPrefs.HasKey("Dart"))
        {
            PlayerPrefs.SetInt("Dart", 0);
        }
        if (!PlayerPrefs.HasKey("Void"))
        {
            PlayerPrefs.SetInt("Void", 0);
        }


        inverted = PlayerPrefs.GetInt("PlayerDirection") == 1 ? false : true;
    }
    #endregion


    //Move methods
    public void Blow()
    {
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Blow"))
        {
            animator.Play("Blow", -1, 0f);
        }
        else
        {
            animator.SetTrigger("Blow");
        }

        var blowFX = _blowsFX[UnityEngine.Random.Range(0, _blowsFX.Length - 2)];

        AudioManager.instance.Play(blowFX, .9f, 1f, 0.9f, 1f);

        _string.GetComponent<Animator>().Play("Blow");

        if (BlowEvent != null)
            BlowEvent();
    }

    public void WallHit(Vector3 tmp)
    {
        //Wall hit animation
        if (WallHitEvent != null)
        {
            //Pass the position of the hit
            WallHitEvent(tmp);
        }
    }

    public void ForceStartFlag()
    {
        start = true;
    }

    public void Move(bool right)
    {
        if (!die && start)
        {
            //Make some noise                
            if (!inWaterfall)
            {
                Blow();
            }
            if (right)
            {
                //Add a force to the right   
                jumpForce = new Vector2(jumpForceX, jumpForceY);
                GetComponent<Rigidbody2D>().AddForce(jumpForce);

                //Flip
                if (facingLeft)
                {
                    Flip();
                }

            }
            else
            {
                //Add a force to the left
                jumpForce = new Vector2(-jumpForceX, jumpForceY);
                GetComponent<Rigidbody2D>().AddForce(jumpForce);

                if (!facingLeft)
                {
                    Flip();
                }
            }

            //Air wave
            if (!_hideAir && !die)
            {
                if (facingLeft)
                {
                    Vector3 _pos = new Vector3(transform.position.x + _airOffSet.x, transform.position.y + _airOffSet.y, 0f);
                    _air.Spawn(_pos);
                }
                else
                {
                    Vector3 _pos = new Vector3(transform.position.x + (_airOffSet.x * -1), transform.position.y + _airOffSet.y, 0f);
                    _air.Spawn(_pos);
                }
            }

            //Additional events           

            if (MoveEvent != null)
                MoveEvent();
        }
    }

    private void Flip()
    {
        facingLeft = !facingLeft;

        Vector3 temp = transform.localScale;
        temp.x *= -1;
        transform.localScale = temp;

        temp = _air.transform.localScale;
        temp.x *= -1;
        _air.transform.localScale = temp;

        if (FlipEvent != null)
            FlipEvent();
    }

    public void DeactivateColliders()
    {
        CircleCollider2D[] _cols = gameObject.transform.GetComponents<CircleCollider2D>();
        foreach (var _cl in _cols)
        {
            _cl.enabled = false;
        }
    }

    public void ActivateColliders()
    {
        CircleCollider2D[] _cols = gameObject.transform.GetComponents<CircleCollider2D>();
        foreach (var _cl in _cols)
        {
            _cl.enabled = true;
        }
    }

    IEnumerator Invincible(float delay)
    {
        _invincible = true;
        LevelManager.instance.RemoveNearLevels();
        yield return new WaitForSeconds(delay);
        _invincible = false;
    }

    public void ContinueFromThisPoint()
    {
        var invincibleDuration = 3f;
        //Temporal invincibility        
        GetComponent<Rigidbody2D>().gravityScale = 1f;
        _water.SetActive(false);
        inWaterfall = false;
        StartCoroutine(Invincible(invincibleDuration));
        StartCoroutine(BlinkAlpha(invincibleDuration, .1f));
    }

    IEnumerator BlinkAlpha(float duration, float speed)
    {
        Color normal = gameObject.GetComponent<SpriteRenderer>().color;
        Color semiTransparent = gameObject.GetComponent<SpriteRenderer>().color;
        semiTransparent.a = 0.2f;

        var _increment = speed * 2f;
        var _i = 0f;
        while (duration > _i)
        {
            gameObject.GetComponent<SpriteRenderer>().color = semiTransparent;
            yield return new WaitForSeconds(speed);
            gameObject.GetComponent<SpriteRenderer>().color = normal;
            yield return new WaitForSeconds(speed);

            _i += _increment;
        }
    }

    public void Explode(Vector3 contactPoint)
    {

        //Check for a revive
        GameManager.instance.SetCoinsToContinue();

        int _coins = PlayerPrefs.GetInt("Coins");
        int _minCoinsToContinue = GameManager.instance._coinsToContinue;

        bool _scoreHighEnough = false;
        int _currentScore = GameManager.instance.score;

        if (GameManager.instance.EasyMode)
        {
            if (_currentScore >= 50)
            {
                _scoreHighEnough = true;
            }
        }
        else
        {
            if (_currentScore >= 30)
            {
                _scoreHighEnough = true;
            }
        }

        if (!_firstDead && _coins >= _minCoinsToContinue && !_invincible && _scoreHighEnough)
        {
            //show option to continue spending gold
            GameManager.instance.ShowContinuePanel();
            _firstDead = true;
        }

        else
        {
            //Chick for not do it more then one time and get an error since it gets destroyed
            if (!die && !_invincible)
            {
                _string.GetComponent<SpriteRenderer>().sortingLayerName = "Player";

                audioClipPlaying = false;

                //Additional explode event
                if (ExplodeEvent != null)
                    ExplodeEvent((contactPoint - transform.position).normalized);

                //Explode sound
                if (!audioClipPlaying && !die)
                {
                    audioClipPlaying = true;
                    AudioManager.instance.Play(fxExplode);
                    StartCoroutine(waitForClip(fxExplode));
                }

                die = true;
                animator.SetTrigger("Explode");

                _string.GetComponent<Animator>().Play("Explode");

                StartCoroutine(Die());
            }
        }
    }

    //Add a dead to the counter
    void AddDead()
    {

        if (PlayerPrefs.HasKey("Deads"))
        {
            int tmp = PlayerPrefs.GetInt("Deads");
            PlayerPrefs.SetInt("Deads", tmp + 1);

            if (tmp > 1000)
            {
                Debug.Log("Deaths: " + tmp);
                AchievementHandler.instance.CheckAchiev(eAchievements.DeadNoPls);
            }

            if (tmp > 100)
            {
                AchievementHandler.instance.CheckAchiev(eAchievements.FlyYouFool);
            }
        }
        else
        {
            PlayerPrefs.SetInt("Deads", 1);
        }
    }

    IEnumerator Die()
    {

        AddDead();

        float tmp = animator.GetCurrentAnimatorStateInfo(0).length;
        tmp = .5f;
        yield return new WaitForSeconds(tmp);

        if (DieEvent != null)
            DieEvent();

        Destroy(this.gameObject);
    }

    public void StartBlink()
    {
        StartCoroutine(Blink());

        StartCoroutine(CheckScore());
    }

    void FixedUpdate()
    {
        if (Camera.main != null && Vector2.Distance(Camera.main.transform.position, transform.position) > 30f)
        {
            Explode(transform.position);
        }
    }

    IEnumerator CheckScore()
    {

        int LastYPosition = (int)transform.position.y;
        while (true)
        {
            Debug.DrawLine(new Vector3(-100, LastYPosition), new Vector3(-100, LastYPosition));
            yield return new WaitForFixedUpdate();

            if (transform.position.y > LastYPosition + 2)
            {
                GameManager.instance.AddScore(1);
                LastYPosition = (int)transform.position.y;
            }
        }
    }

    IEnumerator Blink()
    {
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 3));
            animator.SetTrigger("Blink");
        }
    }

    IEnumerator waitForClip(AudioClip waitFor)
    {
        yield return new WaitForSeconds(waitFor.length);
        audioClipPlaying = false;
        coinClipPlaying = false;
    }

    void OnDrawGizmos()
    {
        BoxCollider2D[] _boxColliders = GetComponents<BoxCollider2D>();
        CircleCollider2D[] _circleColliders = GetComponents<CircleCollider2D>();
        Gizmos.color = Color.yellow;

        Gizmos.color = Color.green;
        if (_boxColliders.Length > 0)
        {
            foreach (var _col in _boxColliders)
            {
                Gizmos.DrawWireCube(_col.bounds.center, _col.bounds.size);
            }
        }
        if (_circleColliders.Length > 0)
        {
            foreach (var _col in _circleColliders)
            {
                var _greatestScale = Math.Max(gameObject.transform.localScale.x, Math.Max(gameObject.transform.localScale.y, gameObject.transform.localScale.z));
                Gizmos.DrawWireSphere(_col.bounds.center, _col.radius * _greatestScale);
            }
        }

        //Air offset
        Gizmos.color = Color.red;
        Vector3 _airPos = new Vector3(transform.position.x + _airOffSet.x, transform.position.y + _airOffSet.y, 0f);
        Gizmos.DrawWireSphere(_airPos, 0.1f);
    }
}
