/// <summary>
/// Three game phases, with Launching (0) as the default value.
/// </summary>
public enum EGamePhase
{
    Launching,
    TitleScreen,
    GameScene
}
