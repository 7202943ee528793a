/*
 * An empty UI component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace SelvoVik.OutOfSpace.UI
{
    public class RefrigeratorManagerUI : MonoBehaviour
    {
    }
}
