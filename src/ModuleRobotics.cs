/// <summary>
/// Robotics workstation; counts as automation for the tension level while powered.
/// </summary>
public class ModuleRobotics : Module
{
}
