namespace SelvoVik.OutOfSpace.UI
{
    /// <summary>
    /// Shown when every room core is on.
    /// </summary>
    public class VictoryUI : MatchEndUI
    {
    }
}
