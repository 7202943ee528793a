/*
 * Adds no behaviour to Module; Update only calls the base.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class ModulePortraits : Module
{
    protected override void Update()
    {
        base.Update();
    }
}
