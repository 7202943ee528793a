using UnityEngine;
using static Start.SceneKit;

namespace Start
{
    /// <summary>
    /// What the "1_Game" scene holds.
    /// </summary>
    public static class GameScene
    {
        public static void Build()
        {
        }
    }
}
