/*
 * Exposes one public method that loads a scene by the name it is given.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    public void LoadSceneFunc(string sceneName)
    {
        Application.LoadLevel(sceneName);
    }
}
