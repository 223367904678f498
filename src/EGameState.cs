/// <summary>
/// Состояние игры. Menu is the state at launch.
/// </summary>
public enum EGameState
{
    Menu,
    Game,
    Pause,
    GameOver,
    Tutorial,
    Ads,
    Help
}
