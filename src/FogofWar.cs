/*
 * Covers a ship room with fog when its core is switched off, nobody is inside and no door is open,
 * and lifts the fog otherwise. Start adds a FogMaskManager and registers this component with the
 * parent ShipRoom. Update rechecks the room about every tenth of a second and sets the mask to
 * Full, Half or None. Switching the fog on or off also changes the loop's tension, and lifting it
 * tells RoomManager the room was opened.
 */
using UnityEngine;

public class FogofWar : MonoBehaviour
{
    ShipRoom room;
    Renderer renderer;

    public bool fogofWarActive;
    FogMaskManager fogMaskManager;
    float timer;

    float updateTimer;

    bool isRoom;
    bool isPlayerInside;
    bool isRoomDisabled;
    bool isDoorOpen;

    bool balloonsHidden = false;

    private void Start()
    {
        fogMaskManager = gameObject.AddComponent<FogMaskManager>();

        room = GetComponentInParent<ShipRoom>();
        renderer = GetComponent<Renderer>();

        if (room != null)
            room.fogofWar = this;
    }

    // Update is called once per frame
    void Update()
    {
        // Need to use this to create a "timer" since in the first seconds, the variables are still being initiated and all the conditions are fulfilled, as false
        if (updateTimer > 0.1f)
            updateTimer = 0;
        else
        {
            updateTimer += Time.deltaTime;
            return;
        }

        isRoom = room != null;
        isRoomDisabled = false;
        isPlayerInside = false;
        isDoorOpen = false;

        if (isRoom)
        {
            // Corridors never count as disabled, and neither does a room with no core.
            isRoomDisabled = room.styleType != RoomStyleType.Corridor && room.roomCore != null && !room.roomCore.isOn;
            isPlayerInside = room.HasAnyPlayerInside();
            isDoorOpen = room.spaceshipDoors.Exists(obj => obj.IsOpened) || (room.isSpaceshipEntrance && room.entranceDoor.IsOpened);
        }

        bool shouldBlockView = isRoom && isRoomDisabled && !isPlayerInside && !isDoorOpen;

        if (shouldBlockView)
        {
            // The countdown drops only on throttled passes, each time by a single frame's
            // deltaTime, so the 0.5 set below takes many passes to run out. Any pass where the
            // view is not blocked restarts it.
            timer -= Time.deltaTime;
            if (timer < 0)
            {
                if (!fogofWarActive)
                {
                    fogofWarActive = true;
                    LoopManager.Instance.AddTensionLevel(GameValues.Instance.roomIsDeactivatedTension);
                }
            }
        }
        else
        {
            // Tension and RoomOpened fire only on the change from active to inactive, not on every
            // pass.
            if (fogofWarActive)
            {
                RoomManager.Instance.RoomOpened(room);
                LoopManager.Instance.AddTensionLevel(GameValues.Instance.roomIsActivatedTension);
            }
            fogofWarActive = false;
            timer = 0.5f;
        }

        if (fogofWarActive)
        {
            fogMaskManager.ChangeFog(FogMaskManager.States.Full);
            HideEveryBalloonInRoom();
        }

        else if (room != null && room.roomCore != null && !room.roomCore.isOn)
        {
            // Half covers a room whose core is off but which stays visible, such as one with a
            // player inside, an open door, or a corridor. Clearing balloonsHidden lets the next
            // Full state hide the balloons again.
            fogMaskManager.ChangeFog(FogMaskManager.States.Half);
            balloonsHidden = false;
        }
        else
        {
            fogMaskManager.ChangeFog(FogMaskManager.States.None);
            balloonsHidden = false;
        }

    }

    private void HideEveryBalloonInRoom()
    {
        if (balloonsHidden)
            return;

        balloonsHidden = true;

        // Only constructables that are Modules have their balloons hidden. The balloonsHidden flag
        // makes this run once for each Full period.
        foreach(var constructable in room.constructablesInRoom)
        {
            if(constructable is Module)
            {
                Module module = constructable as Module;
                module.HideAllBalloons();
            }
        }
    }
}
