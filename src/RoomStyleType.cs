/// <summary>
/// Layout style of a ship room; corridors get no fresh dirt or fog of their own. Room is the default.
/// </summary>
public enum RoomStyleType
{
    Room,
    Corridor
}
