/*
 * Each frame, shows a rest-boost effect on the nightstand while any bed or couch in its room has a
 * user, and destroys it otherwise.
 */
using UnityEngine;

public class ModuleNightstand : Module
{
    GameObject effect;
    protected override void Update()
    {
        base.Update();

        bool isSleeping = false;

        if (currentRoom != null)
        {
            // Stops at the first occupied bed or couch; with no room assigned the effect is always
            // removed.
            foreach (Constructable constructable in currentRoom.constructablesInRoom)
            {
                if(constructable is ModuleBed || constructable is ModuleCouch)
                {
                    if (((Module)constructable).WhoIsUsing != null)
                    {
                        isSleeping = true;
                        break;
                    }
                }
            }
        }

        if (isSleeping)
        {
            if (effect == null)
            {
                // Created only once while sleeping lasts, parented to modelReference and loaded by
                // resource name.
                effect = Instantiate(Resources.Load<GameObject>("FX_Passive_RestBoost_Nightstand"), modelReference);
                effect.transform.localPosition = Vector3.zero;
                effect.transform.localScale = Vector3.one;
                effect.transform.rotation = Quaternion.identity;
            }
        }
        else
        {
            if (effect != null)
                Destroy(effect);
        }
    }
}
