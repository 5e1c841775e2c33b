/*
 * Moves this object down at moveSpeed each step after the game's start event until the finish
 * event. In tutorial mode scrolling pauses once y passes 13 and gravity is turned on for the
 * player; EndTutorial resumes it and saves a flag so later runs skip the tutorial.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraScroll : MonoBehaviour {

    public tk2dCamera mCamera;
    private float bottomBorder;
    private float dist;
    public float moveSpeed;
    /// <summary>
    /// When set, scrolling starts on PreStartGameEvent instead of StartGameEvent.
    /// </summary>
    public bool startOnPre;
    private bool GameOver;
    public bool OnPause;
    private bool Tutorial;
    /// <summary>
    /// Clears both flags, hides the safety floor and saves TutorialDisabled so later runs skip the
    /// tutorial.
    /// </summary>
    public void EndTutorial() {
        Tutorial = false;
        OnPause = false;
        GameManager.instance.SafeFloor.SetActive(false);
        PlayerPrefs.SetInt("TutorialDisabled", 1);
    }
    void Awake() {
    }
    // Use this for initialization
    IEnumerator  Start() {
        // Only the key's presence matters; any stored value disables the tutorial.
        Tutorial = !PlayerPrefs.HasKey("TutorialDisabled");
        while (GameManager.instance == null) {
            yield return null;
        }
        if (!startOnPre) { GameManager.instance.StartGameEvent += StartCameraMove; } 
        else { GameManager.instance.PreStartGameEvent += StartCameraMove; }
        GameManager.instance.FinishGameEvent += ondisablechange;
    }

    void StartCameraMove() {
        StartCoroutine(Scroll());
    }

    void onenablechange() {
        // dist is the z gap from the main camera, used to map the viewport's bottom edge to a
        // world y.
        dist = (transform.position - Camera.main.transform.position).z;
        bottomBorder = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, dist)).y;
        StartCoroutine(Scroll());
    }

    void ondisablechange() {
        // Stops Scroll at its next step; nothing here resets it, so scrolling does not restart on
        // this object.
        GameOver = true;        
    }

    IEnumerator Scroll() {

        while (!GameOver) {

            if (Tutorial) {
                // Checked every step: past y 13 scrolling pauses and the player gets gravity 1 and
                // its start flag. The pause holds until EndTutorial clears OnPause.
                if (transform.position.y > 13) {
                    OnPause = true;
                    PlayerController.instance.GetComponent<Rigidbody2D>().gravityScale = 1;
                    PlayerController.instance.start = true;
                }
            }
            if (!OnPause) {
                // Moves against the object's local up by moveSpeed times deltaTime each step.
                transform.position += transform.up * -1.0f * (moveSpeed * Time.deltaTime);
            }
            
            yield return new WaitForFixedUpdate();
        }
    }
}
