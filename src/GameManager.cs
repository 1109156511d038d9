/// <summary>
/// Holds the game state, starting at Menu, and the in-game state, starting at Play, in static
/// fields with setters for Loading, InGame and Play; MasterManager.CanDangersBeActive reads both.
/// </summary>
public class GameManager
{
    public enum GameState { Menu, InGame, Loading }

    public enum InGameState { Play }

    private static GameState gameState = GameState.Menu;

    private static InGameState inGameState = InGameState.Play;

    public static GameState GetGameState()
    {
        return gameState;
    }

    public static InGameState GetInGameState()
    {
        return inGameState;
    }

    public static void SetLoadingGameState()
    {
        gameState = GameState.Loading;
    }

    public static void SetPlayInGameState()
    {
        inGameState = InGameState.Play;
    }

    public static void SetGameGameState()
    {
        gameState = GameState.InGame;
    }
}
