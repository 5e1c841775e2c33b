// Stand-in for the NoodleNews cross-promotion SDK (not its code): "more games" opens the promotion page.
using UnityEngine;

public static class NoodleNews
{
    // host-side: the page OpenMoreGames opens (an example address, no real host)
    public const string MoreGamesUrl = "https://noodlenews.example/more-games";

    public static void OpenMoreGames() => Application.OpenURL(MoreGamesUrl);
}
