using UnityEngine;

public class UIManager : MonoBehaviour
{
    public static UIManager Instance;

    //World borders of the main camera's view
    public float topBorder;
    public float bottomBorder;

    void Awake()
    {
        Instance = this;
        float dist = (transform.position - Camera.main.transform.position).z;
        topBorder = Camera.main.ViewportToWorldPoint(new Vector3(0, 1, dist)).y;
        bottomBorder = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, dist)).y;
    }
}
