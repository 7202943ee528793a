// Stand-in for Sirenix.OdinInspector.SerializedMonoBehaviour: a MonoBehaviour whose fields Odin would serialize.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : MonoBehaviour
    {
    }
}
