using UnityEngine;

/// <summary>
/// With ExecuteInEditMode, Start also runs in the editor; it has no body.
/// </summary>
[ExecuteInEditMode]
public class LoadCharacters : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }
}
