/*
 * Keeps a dictionary of named string commands that scripts use to pass values to each other
 * through the static instance set in Start. A key keeps its first value, and reading a key removes
 * it, so each command can be read only once.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataHolder : MonoBehaviour
{
    /// <summary>
    /// The first DataHolder to run Start claims this slot, and later ones leave it unchanged.
    /// </summary>
    public static DataHolder instance;

    Dictionary<string, string> CommandList = new Dictionary<string, string>();

    // Use this for initialization
    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void SetCommand(string Key, string Value)
    {
        // A duplicate key is ignored, so the earlier value stays until GetCommand removes it.
        if (!CommandList.ContainsKey(Key))
        {
            CommandList.Add(Key, Value);
        }
    }

    public string GetCommand(string Command)
    {
        string ReturnVal = null;
        if (CommandList.ContainsKey(Command) && CommandList[Command] != null)
        {
            ReturnVal = CommandList[Command];
            // Reading a command removes it, so a second GetCommand for the same key returns null.
            CommandList.Remove(Command);
            return ReturnVal;
        }
        else
        {
            return null;
        }
    }
}
