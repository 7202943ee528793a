// Stand-in for namespaces the scripts import but never use: one empty type each so the using lines compile.
namespace DesignPatterns
{
    internal static class DesignPatternsPlaceholder { }
}

namespace HedgehogTeam.EasyTouch
{
    internal static class EasyTouchPlaceholder { }
}

namespace Barmetler.RoomSystem
{
    internal static class RoomSystemPlaceholder { }
}

namespace BehaviorDesigner.Runtime
{
    internal static class BehaviorDesignerPlaceholder { }
}

namespace Rewired.Utils
{
    internal static class RewiredUtilsPlaceholder { }
}

namespace Photon.Pun.UtilityScripts
{
    internal static class UtilityScriptsPlaceholder { }
}
