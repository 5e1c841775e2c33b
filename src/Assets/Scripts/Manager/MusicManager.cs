using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public static MusicManager _instance;

    public static MusicManager Instance
    {
        get { return _instance; }
    }

    public AudioClip menuMusic;
    public AudioClip gameMusic;

    void Awake()
    {
        _instance = this;
    }

    public void PlayMenuMusic()
    {
        AudioManager.instance.PlayMusic(menuMusic);
    }

    public void PlayGameMusic()
    {
        AudioManager.instance.PlayMusic(gameMusic);
    }
}
