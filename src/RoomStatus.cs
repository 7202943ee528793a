/// <summary>
/// State of a ship room: safe while its core runs, disabled otherwise.
/// </summary>
public enum RoomStatus
{
    Safe,
    Disabled
}
