//The direction a MovablePlatform is moving in.
public enum eDirection
{
    Up,
    Right,
    Down,
    Left
}
