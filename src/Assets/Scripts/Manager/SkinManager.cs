using UnityEngine;

public class SkinManager : MonoBehaviour
{
    public static SkinManager Instance;

    public string[] charactersSkins;

    void Awake()
    {
        Instance = this;
    }
}
