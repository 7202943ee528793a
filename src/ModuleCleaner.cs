/// <summary>
/// Station that holds buckets.
/// </summary>
public class ModuleCleaner : Module
{
}
