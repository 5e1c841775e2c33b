/*
 * On each left mouse press, casts a ray from the main camera through the cursor and logs the name,
 * tag, hit point and object position of the first 3D collider it hits.
 */
using UnityEngine;

public class InputDebug : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
            Debug.Log("TEST");
            

            RaycastHit rayHit;
            // Only 3D physics colliders are hit, so when the ray misses, nothing but TEST is
            // logged.
            if (Physics.Raycast(r, out rayHit))
            {
                Debug.Log("Name = " + rayHit.collider.name);
                Debug.Log("Tag = " + rayHit.collider.tag);
                Debug.Log("Hit Point = " + rayHit.point);
                Debug.Log("Object position = " + rayHit.collider.gameObject.transform.position);
                Debug.Log("--------------");
            }
        }
    }

}
