using UnityEngine;
using System.Collections.Generic;

public static class ObjectPool
{
    //Inactive instances by prefab, and the prefab of every spawned instance
    static Dictionary<GameObject, List<GameObject>> pooledObjects = new Dictionary<GameObject, List<GameObject>>();
    static Dictionary<GameObject, GameObject> spawnedObjects = new Dictionary<GameObject, GameObject>();

    public static GameObject Spawn(this GameObject prefab, Vector3 position)
    {
        return Spawn(prefab, null, position);
    }

    public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 position)
    {
        GameObject obj = null;
        List<GameObject> list;
        if (pooledObjects.TryGetValue(prefab, out list))
        {
            while (obj == null && list.Count > 0)
            {
                obj = list[0];
                list.RemoveAt(0);
            }
        }
        if (obj == null)
        {
            obj = Object.Instantiate(prefab);
        }
        obj.transform.parent = parent;
        obj.transform.position = position;
        obj.SetActive(true);
        spawnedObjects[obj] = prefab;
        return obj;
    }

    public static void Recycle(this GameObject obj)
    {
        GameObject prefab;
        if (spawnedObjects.TryGetValue(obj, out prefab))
        {
            spawnedObjects.Remove(obj);
            obj.SetActive(false);
            if (!pooledObjects.ContainsKey(prefab))
            {
                pooledObjects.Add(prefab, new List<GameObject>());
            }
            pooledObjects[prefab].Add(obj);
        }
        else
        {
            Object.Destroy(obj);
        }
    }

    public static void ResetPools()
    {
        pooledObjects.Clear();
        spawnedObjects.Clear();
    }
}
