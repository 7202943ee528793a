// Stand-in for the Photon.Pun.UtilityScripts namespace: imported by the game, no member used.
namespace Photon.Pun.UtilityScripts
{
    internal class UtilityScriptsPlaceholder
    {
    }
}
