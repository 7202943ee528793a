using UnityEngine;

/// <summary>
/// Keeps the fog level of one fog object (full, half or none). Nothing is drawn here, so the
/// state is only kept.
/// </summary>
public class FogMaskManager : MonoBehaviour
{
    public enum States
    {
        Full,
        Half,
        None
    }

    public States state = States.None;

    public void ChangeFog(States newState)
    {
        state = newState;
    }
}
