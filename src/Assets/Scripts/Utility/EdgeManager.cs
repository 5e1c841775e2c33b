/*
 * Moves this object up 60 units whenever it stops being rendered while below the main camera's y
 * position, so it appears again above.
 */
using UnityEngine;

public class EdgeManager : MonoBehaviour
{
    private float dist;
    private float leftBorder;
    private float rightBorder;
    public bool left;

    void Start()
    {
        dist = (transform.position - Camera.main.transform.position).z;

        leftBorder = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, dist)).x;
        rightBorder = Camera.main.ViewportToWorldPoint(new Vector3(1, 0, dist)).x;
    }

    void OnBecameInvisible()
    {
        // Camera.main returns null when no camera is tagged MainCamera, so the move is skipped
        // then.
        if (Camera.main != null)
        if (transform.position.y < Camera.main.transform.position.y)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y + 60, transform.position.z);
        }
    }

    void Update()
    {

    }
}
