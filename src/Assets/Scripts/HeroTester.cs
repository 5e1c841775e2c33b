/*
 * Declares a serializable Hero record that holds a name and four flags, and a component that keeps
 * Hero values in a single field, an array and a list, next to Vector3 fields, so the editor
 * serializes them. The component does nothing at runtime.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Hero
{
    public string _name;
    public bool _free;
    public bool _android;
    public bool _iOS;
    public bool _gold;

    public Hero(string name, bool free = false, bool android = true, bool iOS = true, bool gold = false)
    {
        _name = name;
        _free = free;
        _android = android;
        _iOS = iOS;
        _gold = gold;
    }

    /// <summary>
    /// Returns the index of the first hero whose name matches exactly, case-sensitive, or -1 when
    /// none matches or the list is empty.
    /// </summary>
    public static int IndexOf(List<Hero> arr, string value)
    {
        for (int a = 0; a < arr.Count; a++)
        {
            if (arr[a]._name == value)
                return a;
        }
        return -1;
    }
}

public class HeroTester : MonoBehaviour
{
    /*Serializable object tester`|¯¯¯¯¯\`|¯  */
    /*Serializable from arrays ¯|,____,\|¯`*/
    public Hero _hero;

    /// <summary>
    /// Hidden in the Inspector but still serialized, because the field is public.
    /// </summary>
    [HideInInspector] public Hero[] _heroesArr;

    [HideInInspector] public List<Hero> _heroesList;

    /*--------- Default Serializeable types ------*/
    public Vector3 _vector;
    public Vector3[] _vectors;
    /*--------------------------------------------*/

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
