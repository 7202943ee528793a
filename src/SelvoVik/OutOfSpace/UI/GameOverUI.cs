namespace SelvoVik.OutOfSpace.UI
{
    /// <summary>
    /// Shown when every player has fainted.
    /// </summary>
    public class GameOverUI : MatchEndUI
    {
    }
}
