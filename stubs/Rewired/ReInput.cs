// Stand-in for Rewired.ReInput: the input players 0-3 and the system player, answering from StandIn.Pads.
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        public const int SystemPlayerId = 9999999;

        static PlayerHelper helper = new PlayerHelper();

        public static PlayerHelper players { get { return helper; } }

        internal static void ResetPlayers()
        {
            helper = new PlayerHelper();
        }

        public class PlayerHelper
        {
            readonly List<Player> players = new List<Player>();
            readonly List<Player> allPlayers = new List<Player>();
            readonly Player systemPlayer;

            internal PlayerHelper()
            {
                // There are always exactly four game players, with ids 0 to 3, each reading its
                // own pad. Rewired builds its player list from the Input Manager configuration
                // instead.
                for (int i = 0; i < 4; i++) players.Add(new Player(i, false));
                systemPlayer = new Player(SystemPlayerId, true);
                allPlayers.AddRange(players);
                allPlayers.Add(systemPlayer);
            }

            // The four game players.
            public IList<Player> Players { get { return players; } }

            // The game players and the system player.
            public IList<Player> AllPlayers { get { return allPlayers; } }

            public Player GetPlayer(int playerId)
            {
                if (playerId == SystemPlayerId) return systemPlayer;
                return playerId >= 0 && playerId < players.Count ? players[playerId] : null;
            }

            public Player GetSystemPlayer()
            {
                return systemPlayer;
            }
        }
    }
}
