// Part of the SDK stand-ins (not any SDK's code): the one lookup their singletons share — the existing
// component of that type, or a new object that keeps it across level loads.
using UnityEngine;

internal static class SdkSingletons
{
    internal static T FindOrCreate<T>() where T : MonoBehaviour
    {
        T found = Object.FindObjectOfType<T>();
        if (found != null)
            return found;
        GameObject go = new GameObject(typeof(T).Name);
        Object.DontDestroyOnLoad(go);
        return go.AddComponent<T>();
    }
}
