/*
 * Moves the object along its own right axis every frame once it is enabled. When its x is no
 * longer more than ten units left of the camera's right viewport edge, it hands the object to
 * Recycle.
 */
using UnityEngine;
using System.Collections;

public class HorizontalScroll : MonoBehaviour
{
    public float moveSpeed;
    private float rightBorder;
    private float dist;

    void OnEnable()
    {
        // This is the depth from the camera, so the viewport edge below is measured in the
        // object's plane.
        dist = (transform.position - Camera.main.transform.position).z;
        rightBorder = Camera.main.ViewportToWorldPoint(new Vector3(1, 0, dist)).x;
        StartCoroutine(Scroll());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator Scroll()
    {
        while (transform.position.x > rightBorder - 10)
        {
            transform.position += transform.right * (moveSpeed * Time.deltaTime);
            yield return 0;
        }
        gameObject.Recycle();

    }
}
