[System.Serializable]
public class Gifty
{
    //The text of the gifty notification
    public string Message;
}
