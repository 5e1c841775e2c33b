//The kind of chunk the LevelManager spawns next (Easy is 0).
public enum eChunkType
{
    Easy,
    Normal,
    Hard,
    Insane,
    Gifty
}
