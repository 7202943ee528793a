using UnityEngine;

/// <summary>
/// The game's tuning values (Resources "GameValues"), loaded by LoopManager into Instance. Each
/// GameValue picks its number by player count and accessibility mode when read as a float or
/// an int.
/// </summary>
public class GameValues : ScriptableObject
{
    public static GameValues Instance;

    [Header("Colors")]
    public Color lightStripOnColor;
    public Color lightStripOffColor;
    /// <summary>The off color as it blinks; LoopManager animates it during the match.</summary>
    public Color lightStripOffCurrentColor;
    public Color highlightColorGrabobject;

    [Header("Players")]
    public GameValue HungerMax;
    /// <summary>Share of HungerMax (0 to 1) above which hunger counts as critical.</summary>
    public GameValue HungerCritical;
    public GameValue DirtinessIncreasePerCheck;
    public GameValue FatigueBonusPerCouch;
    public GameValue LowFatigueReduction;
    public GameValue MediumFatigueReduction;
    public GameValue HighFatigueReduction;
    public GameValue nightstandRecoverMultiplier;
    public GameValue plantRecoversFatiguePerSecond;
    public GameValue FruitEatTime;
    public GameValue FruitHungerRecovery;
    public GameValue ChickenHungerRecovery;
    public GameValue SaladHungerRecovery;
    public GameValue PizzaHungerRecovery;
    public GameValue portraitBuffToPlayer;
    public GameValue portraitRecoveryToOtherPlayers;
    public GameValue SprayPlayersQuarantineTime;
    public GameValue InitialCredits;

    [Header("Aliens")]
    public GameValue alienMoveSpeed;
    public GameValue alienFlyingSpeed;
    public GameValue alienFleeSpeed;
    public GameValue FleeDistance;
    public GameValue FleeAngleVariation;
    public GameValue PatrolDistance;
    public GameValue PatrolWaitTimer;
    public GameValue HideAnimationTimer;
    /// <summary>Added to an alien's speed factor in a lit room; negative slows it down.</summary>
    public GameValue LampReduceAlienSpeedMultiplier;
    public GameValue MaxAliensPerRoom;
    public GameValue InitialMaxAliensPerRoom;
    public GameValue IncreaseAliensPerMinute;
    public GameValue WaveSizeStart;
    /// <summary>A plain float: it is multiplied by the room count, and a GameValue times an int
    /// would be converted to int first, losing a fraction like 0.5.</summary>
    public float WaveSizeIncreasePerRoom;
    public GameValue WaveSizeIncreaseAmount;
    public GameValue WaveTimeBetween;
    /// <summary>Time to the next wave after one starts, never below WaveMinimumTime.</summary>
    public GameValue WaveTimeBetweenIncrease;
    public GameValue WaveMinimumTime;
    public GameValue DirtThreshold;
    /// <summary>Seconds an egg takes to hatch.</summary>
    public GameValue eggSpawnTimer;
    /// <summary>Seconds between egg spawns in a dirty room.</summary>
    public GameValue eggSpawnCooldown;

    [Header("Tension")]
    public GameValue eggExplodesTension;
    public GameValue alienEliminatedTension;
    public GameValue roomIsDeactivatedTension;
    public GameValue roomIsActivatedTension;
    public GameValue roomHasBatteryTension;
    public GameValue roomLosesBatteryTension;
    public GameValue powerCoreGetsDirtyTension;
    public GameValue playerRestsTension;
    public GameValue playerFallsHungerDirtTension;

    [Header("Ship and modules")]
    public GameValue DoorHoldTimeToOpen;
    public GameValue DoorHoldTimeToClose;
    public GameValue DoorClosePreviewDuration;
    public GameValue DoorClosingTimeSingleplayer;
    public GameValue DoorClosingTimeMultiplayer;
    public GameValue RoomDeactivateTime;
    public GameValue TimeToSpawnDirtInactiveRoom;
    public GameValue HortaProcessTime;
    public GameValue MixerFruitsNeeded;
    public GameValue roombaMaxEnergy;
    public GameValue roombaEnergySpentPerSecond;
    public GameValue roombaRechargePerSecond;
    public GameValue cellsToTrashBags;
    public GameValue trashDecreaseFactor;

    public float GetEggSpawnTimer()
    {
        return eggSpawnTimer;
    }

    public float GetEggSpawnCooldown()
    {
        return eggSpawnCooldown;
    }
}
