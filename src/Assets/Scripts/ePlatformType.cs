//The axis a MovablePlatform moves on.
public enum ePlatformType
{
    X,
    Y
}
