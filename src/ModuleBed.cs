/// <summary>
/// Bed the players rest on; a nightstand in the same room shows its rest effect while it is used.
/// </summary>
public class ModuleBed : Module
{
}
