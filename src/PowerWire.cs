using UnityEngine;

/// <summary>
/// Wire segment that lights up while its energy core is on.
/// </summary>
public class PowerWire : MonoBehaviour
{
    public ModuleEnergyCore core;

    public void SetState(bool on)
    {
        Color color = on ? GameValues.Instance.lightStripOnColor : GameValues.Instance.lightStripOffColor;
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.material.SetColor("_EmissionColor", color);
        }
    }
}
