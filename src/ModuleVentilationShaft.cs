/// <summary>
/// Ventilation shaft in a room wall; listed in its room's shafts and never targeted by aliens.
/// </summary>
public class ModuleVentilationShaft : Module
{
    protected override void Start()
    {
        base.Start();
        if (currentRoom != null && !currentRoom.shafts.Contains(this))
        {
            currentRoom.shafts.Add(this);
        }
    }
}
