using UnityEngine;

public class SettingsManager : MonoBehaviour
{
    //Shown while the purchases are being restored
    public GameObject _restorePanel;

    public void EndRestore()
    {
        _restorePanel.SetActive(false);
    }
}
