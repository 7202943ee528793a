using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registry of the modules placed in the ship. Doors and energy cores add themselves in their own
/// Awake; the other modules are added by the Module base.
/// </summary>
public class ModuleManager : Singleton<ModuleManager>
{
    public List<Module> Modules = new List<Module>();
}
