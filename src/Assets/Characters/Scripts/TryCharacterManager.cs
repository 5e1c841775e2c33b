using UnityEngine;

public class TryCharacterManager : MonoBehaviour
{
    public static TryCharacterManager instance;

    void Awake()
    {
        instance = this;
    }
}
