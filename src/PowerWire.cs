using UnityEngine;

/// <summary>
/// Wire segment that lights up while its energy core is on.
/// </summary>
public class PowerWire : MonoBehaviour
{
    public ModuleEnergyCore core;
    public bool isOn;

    public void SetState(bool on)
    {
        isOn = on;
        if (GameValues.Instance == null) return;
        Color color = on ? GameValues.Instance.lightStripOnColor : GameValues.Instance.lightStripOffColor;
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.material.SetColor("_EmissionColor", color);
        }
    }
}
