using System.Collections.Generic;

/// <summary>
/// Open storage surface that keeps up to maxItems items.
/// </summary>
public class ModuleTable : StorageModule
{
    public List<GrabObject> storedObjects { get { return items; } }
}
