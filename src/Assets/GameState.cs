//The state of a round, kept by GameManager._gameState.
public enum GameState
{
    NotReady,
    MainMenu,
    Tutorial,
    Game,
    GameOver
}
