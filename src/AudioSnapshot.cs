/// <summary>
/// Mixer snapshots set with AudioManager.ChangeSnapshot.
/// </summary>
public enum AudioSnapshot
{
    MainMenu,
    Loading,
    Gameplay
}
