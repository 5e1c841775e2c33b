using UnityEngine;

public class AchievementHandler : MonoBehaviour
{
    public static AchievementHandler instance;

    public delegate void AchievementEvent(eAchievements achiev);
    public event AchievementEvent AchievUnlocked;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    //Unlocks the achievement the first time only
    public void CheckAchiev(eAchievements achiev)
    {
        string key = "ACHIEV_" + achiev.ToString();
        if (PlayerPrefs.GetInt(key) == 1)
        {
            return;
        }
        PlayerPrefs.SetInt(key, 1);

        if (AchievUnlocked != null)
        {
            AchievUnlocked(achiev);
        }
    }
}
