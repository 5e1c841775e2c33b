/*
 * Moves a background tile once per physics step after the game starts. When the tile scrolls out
 * of view below the camera, it jumps to 18.9 units above the ChainObject tile. When the
 * GameManager signals space mode, the tile swaps to the space sprite once: immediately if it is
 * off-screen, otherwise the next time it becomes invisible.
 */
using UnityEngine;
using System.Collections;

public class BGParallax : MonoBehaviour {

    public Vector3 MovementVector = Vector3.zero;
    private float dist;
    public Transform ChainObject;
    private Camera mainCamera;

    private bool hasSpaceOverlay = false;
    private bool spaceSkinSet = false;

    public SpriteRenderer mRenderer;

	private IEnumerator Start () {
        dist = (transform.position - Camera.main.transform.position).z;
        mainCamera = Camera.main;

        mRenderer = GetComponent<SpriteRenderer>();

        while (GameManager.instance == null)
        {
            yield return null;
        }

        // Subscribes only after polling for the GameManager singleton, because Start may run
        // before that singleton exists.
        GameManager.instance.SpaceStartEvent += SetSpaceSkin;
    }

    private void SetSpaceSkin()
    {
        // Only an off-screen tile switches sprite on the event, so no sprite visibly changes.
        // Visible tiles wait for OnBecameInvisible instead.
        if (!mRenderer.isVisible)
        {            
            if (!spaceSkinSet)
            {
                spaceSkinSet = true;

                Sprite s = GameManager.instance.GetSpaceSprite();

                if (s != null)
                {
                    GetComponent<SpriteRenderer>().sprite = s;
                }

            }
        }
    }

    void OnBecameInvisible()
    {
        if (mainCamera != null)
        {
            if (transform.position.y < mainCamera.transform.position.y)
            {
                // Only tiles below the camera wrap. New y = ChainObject.y + 18.9; for example, a
                // chain at 10 puts this tile at 28.9.
                transform.position = new Vector3(transform.position.x, ChainObject.position.y + 18.9f, transform.position.z);
            }

            if (GameManager.instance != null && !spaceSkinSet && GameManager.instance.isSpaceEnabled  )
            {
                spaceSkinSet = true;

                Sprite s = GameManager.instance.GetSpaceSprite();

                if(s != null)
                {
                    GetComponent<SpriteRenderer>().sprite = s;
                }
                
            }
           
        }
    }

    void FixedUpdate()
    {
        if (GameManager.instance != null)
        {
            if (GameManager.instance.start)
            {
                // Translate defaults to local space, so the vector is applied along the tile's own
                // axes.
                transform.Translate(MovementVector);
            }
        }
    }

}
