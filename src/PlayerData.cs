using System.IO;

/// <summary>
/// One player of the match as the lobby knows it: id, name, local controller, chosen head and
/// colour, and whether this player hosts. Sent over the network as Photon custom type 0.
/// </summary>
public class PlayerData
{
    public string Id { get; set; }
    public string Nickname { get; set; }
    public int ControllerId { get; set; }
    public string HeadId { get; set; }
    public int ColorId { get; set; }
    public bool IsHost { get; set; }

    public PlayerData(string id, string nickname, int controllerId)
    {
        Id = id;
        Nickname = nickname;
        ControllerId = controllerId;
    }

    /// <summary>
    /// Byte layout, in order: Id, Nickname, ControllerId, HeadId, ColorId, IsHost. A string is a
    /// presence flag followed by the BinaryWriter string (length-prefixed UTF-8) when present.
    /// </summary>
    public static byte[] Serialize(object customObject)
    {
        PlayerData data = (PlayerData)customObject;
        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            WriteString(writer, data.Id);
            WriteString(writer, data.Nickname);
            writer.Write(data.ControllerId);
            WriteString(writer, data.HeadId);
            writer.Write(data.ColorId);
            writer.Write(data.IsHost);
            writer.Flush();
            return stream.ToArray();
        }
    }

    public static object Deserialize(byte[] bytes)
    {
        using (MemoryStream stream = new MemoryStream(bytes))
        using (BinaryReader reader = new BinaryReader(stream))
        {
            string id = ReadString(reader);
            string nickname = ReadString(reader);
            int controllerId = reader.ReadInt32();
            PlayerData data = new PlayerData(id, nickname, controllerId);
            data.HeadId = ReadString(reader);
            data.ColorId = reader.ReadInt32();
            data.IsHost = reader.ReadBoolean();
            return data;
        }
    }

    static void WriteString(BinaryWriter writer, string value)
    {
        writer.Write(value != null);
        if (value != null) writer.Write(value);
    }

    static string ReadString(BinaryReader reader)
    {
        return reader.ReadBoolean() ? reader.ReadString() : null;
    }
}
