// Stand-in for ExitGames.Client.Photon's PhotonPeer, EventData and SendOptions: no wire, custom types are only kept.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public delegate byte[] SerializeMethod(object customObject);

    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    public class PhotonPeer
    {
        private class CustomType
        {
            public Type Type;
            public byte Code;
            public SerializeMethod Serialize;
            public DeserializeMethod Deserialize;
        }

        private static readonly List<CustomType> customTypes = new List<CustomType>();

        // Like Photon: false when the type or the code is registered already.
        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            if (customType == null || serializeMethod == null || constructor == null)
                return false;
            foreach (CustomType t in customTypes)
                if (t.Type == customType || t.Code == code)
                    return false;
            customTypes.Add(new CustomType { Type = customType, Code = code, Serialize = serializeMethod, Deserialize = constructor });
            return true;
        }

        internal static void ClearRegisteredTypes()
        {
            customTypes.Clear();
        }
    }

    public class EventData
    {
        public byte Code;

        public object CustomData { get; set; }

        // Actor number of the player who raised the event.
        public int Sender { get; set; }
    }

    public struct SendOptions
    {
        public bool Reliability { get; set; }
    }
}
