using UnityEngine;

namespace SelvoVik.OutOfSpace.UI
{
    /// <summary>
    /// The refrigerator's recipe panel.
    /// </summary>
    public class RefrigeratorManagerUI : MonoBehaviour
    {
    }
}
