/*
 * Drives a room's power core, which counts as on while it holds a stored item, the battery. Each
 * frame Update compares that with isOn and runs TurnOn or TurnOff when the two differ. Those
 * methods switch every registered PowerWire and the animator, and play a sound, a short-lived
 * effect and a tension change. Emission color on the core's renderers follows the same state.
 * Awake ties the core to the room named in its network instantiation data, and OnInitialize
 * gathers the wires it controls.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModuleEnergyCore : Module
{
    public bool isOn, isInDanger;

    public GameObject powerOnFX;
    public GameObject powerOffFX;

    public List<PowerWire> powerWires = new List<PowerWire>();

    int energyLevel;
    bool firstPowerOn;

    bool setOnColor;

    void Awake()
    {
        // The first instantiation datum must be the name of the room's GameObject; that room takes
        // this object as its roomCore and as one of its constructables.
        currentRoom = GameObject.Find((string)photonView.InstantiationData[0]).GetComponent<ShipRoom>();
        currentRoom.roomCore = this;
        transform.parent = currentRoom.transform;
        currentRoom.constructablesInRoom.Add(this);
        firstPowerOn = false;
        ModuleManager.Instance.Modules.Add(this);
        base.Awake();
    }

    public override ShipRoom[] GetCurrentRoom() { return new ShipRoom[] { currentRoom }; }

    public override void OnInitialize()
    {
        Transform outlets = currentRoom.transform.Find("Generator and Outlets");

        if (outlets)
        {
            // Wires under the room's "Generator and Outlets" child, plus the core's own child
            // wires, replace the serialized list; without that child the serialized list is kept
            // as is.
            powerWires = new List<PowerWire>(outlets.GetComponentsInChildren<PowerWire>());
            powerWires.AddRange(GetComponentsInChildren<PowerWire>());
        }

        foreach (PowerWire powerWire in powerWires)
        {
            powerWire.core = this;
        }
        // This is set opposite to the battery state, so the first CheckForBattery runs the full
        // TurnOn when a battery is present, or TurnOff when not.
        isOn = !hasStoredItem;
    }

    public override int Priority()
    {
        return 1;
    }

    protected override void Update()
    {
        base.Update();

        // During the first two seconds of a match, emission is forced to white and every wire is
        // held to the core's state; a core that is on sets its on color again below.
        if (LoopManager.Instance.matchTime < 2f)
        {
            foreach (Renderer renderer in renderers)
            {
                renderer.material.SetColor("_EmissionColor", Color.white);
            }
            setOnColor = false;

            foreach (PowerWire powerWire in powerWires)
            {
                powerWire.SetState(isOn);
            }
        }

        CheckForBattery();

        if (!isOn)
        {
            // Clearing setOnColor lets the on color be applied again the next time the core comes
            // on.
            if (setOnColor)
            {
                setOnColor = false;
            }

            // The off color is written every frame, but only in rooms that have a fog of war
            // component that is not active.
            if (currentRoom.fogofWar && !currentRoom.fogofWar.fogofWarActive)
            {
                foreach (Renderer renderer in renderers)
                {
                    renderer.material.SetColor("_EmissionColor", GameValues.Instance.lightStripOffCurrentColor);
                }
            }

        }
        else if (!setOnColor)
        {
            // The on color is written once per switch-on, not every frame.
            setOnColor = true;
            foreach (Renderer renderer in renderers)
            {
                renderer.material.SetColor("_EmissionColor", GameValues.Instance.lightStripOnColor);
            }
        }
    }

    void CheckForBattery()
    {
        if (!isOn && hasStoredItem)
        {
            TurnOn();
        }
        else if (isOn && !hasStoredItem)
        {
            TurnOff();
        }
    }

    void TurnOn()
    {
        isOn = true;
        animator.SetBool("isOn", true);

        foreach (PowerWire powerWire in powerWires)
        {
            powerWire.SetState(true);
        }

        AudioManager.PlayOneShot("event:/02_UI/01_General_UI/energy_on", thisTransform.position);

        // The spawned effect is destroyed after 3 seconds.
        Destroy(Instantiate(powerOnFX, transform.position, transform.rotation), 3);

        LoopManager.Instance.AddTensionLevel(GameValues.Instance.roomHasBatteryTension);

        // firstPowerOn is reset only in Awake, so each core counts toward the achievement once per
        // lifetime.
        if (!firstPowerOn)
        {
            firstPowerOn = true;
            AchievementsManager.Instance.AddValueAchievement("ActivateRooms", 1);
        }

        // Powering any room other than the entrance moves music progression from 0 to 1; higher
        // values are left alone.
        if(!currentRoom.isSpaceshipEntrance && AudioManager.GetMusicParameter("Progression") == 0)
        {
            AudioManager.SetMusicParameter("Progression", 1);
        }
    }

    void TurnOff()
    {
        isOn = false;
        animator.SetBool("isOn", false);

        foreach (PowerWire powerWire in powerWires)
        {
            powerWire.SetState(false);
        }

        AudioManager.PlayOneShot("event:/02_UI/01_General_UI/energy_off", thisTransform.position);

        Destroy(Instantiate(powerOffFX, transform.position, transform.rotation), 3);

        LoopManager.Instance.AddTensionLevel(GameValues.Instance.roomLosesBatteryTension);
    }

    public override void OnClean(bool clean)
    {
        base.OnClean(clean);

        // Dirtying the core expels its stored items; if that leaves hasStoredItem false, the next
        // CheckForBattery turns the core off.
        if (!clean)
        {
            LoopManager.Instance.AddTensionLevel(GameValues.Instance.powerCoreGetsDirtyTension);
            ExpurgeStoredItems();
        }
    }
}
