// Stand-in for UnityEngine.UI.Toggle: an on/off state.
namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public bool isOn;
    }
}
