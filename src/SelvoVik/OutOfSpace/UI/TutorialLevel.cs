using UnityEngine;

namespace SelvoVik.OutOfSpace.UI
{
    /// <summary>
    /// The tutorial level's hint panel, shown by LoopManager when the ship is the tutorial.
    /// </summary>
    public class TutorialLevel : MonoBehaviour
    {
    }
}
