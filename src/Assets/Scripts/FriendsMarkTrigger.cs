using UnityEngine;
using UnityEngine.UI;

public class FriendsMarkTrigger : MonoBehaviour
{
    public Text _nameText;

    //Labels the mark with the friend's name
    public void SetText(string name, Color color)
    {
        _nameText.text = name;
        _nameText.color = color;
    }
}
