[System.Serializable]
public class IdDataPair
{
    //The character's name and its store id
    public string ID;
    public string GameData;
}
