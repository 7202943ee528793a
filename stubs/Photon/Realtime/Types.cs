// Stand-in for Photon.Realtime's small types: AuthenticationValues, RaiseEventOptions, ReceiverGroup, DisconnectCause, RegionHandler.
using System.Collections.Generic;

namespace Photon.Realtime
{
    public class AuthenticationValues
    {
        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; set; }
    }

    public enum ReceiverGroup : byte
    {
        Others = 0,
        All = 1,
        MasterClient = 2
    }

    public class RaiseEventOptions
    {
        public ReceiverGroup Receivers;
    }

    public enum DisconnectCause
    {
        None,
        ExceptionOnConnect,
        Exception,
        ServerTimeout,
        ClientTimeout,
        DisconnectByServerLogic,
        DisconnectByServerReasonUnknown,
        InvalidAuthentication,
        CustomAuthenticationFailed,
        AuthenticationTicketExpired,
        MaxCcuReached,
        InvalidRegion,
        OperationNotAllowedInCurrentState,
        DisconnectByClientLogic
    }

    public class Region
    {
        public Region(string code, int ping)
        {
            Code = code;
            Ping = ping;
        }

        public string Code { get; private set; }

        public int Ping { get; set; }
    }

    // The stand-in's region list: the lowest ping is the best region.
    public class RegionHandler
    {
        public List<Region> EnabledRegions { get; private set; } = new List<Region>();

        public Region BestRegion
        {
            get
            {
                Region best = null;
                foreach (Region r in EnabledRegions)
                    if (best == null || r.Ping < best.Ping)
                        best = r;
                return best;
            }
        }
    }
}
