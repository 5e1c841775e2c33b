/*
 * Dest destroys the GameObject that this component is attached to.
 */
using UnityEngine;

public class Destroy : MonoBehaviour {

	void Start () {
	
	}

    //Call to destroy!!!
    public void Dest()
    {
        Destroy(gameObject);
    }
}
