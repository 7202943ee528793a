/*
 * While the game runs and the plant is not dirty, it ticks once per second (1 / frequency) and
 * lowers fatigue for each locally owned player in the plant's room. It keeps a regen effect on
 * every such player whose fatigue stays above zero, and a plant effect while any player effect
 * exists. Dirt or deconstruction removes all effects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class ModulePlant : Module
{
    float recoveryTimer = 0;
    GameObject effect;

    float frequency = 1f;

    Dictionary<PlayerCharacter, GameObject> effectsOnPlayers = new Dictionary<PlayerCharacter, GameObject>();

    public override void OnConstruct()
    {
        base.OnConstruct();
        // The first tick comes one interval after construction, one second with frequency 1.
        recoveryTimer = 1f / frequency;
    }
    
    public override void OnDeconstruct()
    {
        base.OnDeconstruct();
        
        StopEffects();
    }
    protected override void Update()
    {
        // Returning before base.Update halts the base module's per-frame work as well while
        // paused.
        if (LoopManager.Instance.GamePaused)
        {
            return;    
        }

        base.Update();
        if (!IsDirty)
        {
            
            recoveryTimer -= Time.deltaTime;
            if (recoveryTimer <= 0)
            {
                foreach (PlayerCharacter character in MultiplayerManager.instance.playerCharacters)
                {
                    if (currentRoom == character.lastRoom)
                    {
                        // Only the owning client changes a player's fatigue; every client still
                        // manages the effects for all players from currentFatigue.
                        if (character.photonView.IsMine)
                        {
                            character.playerStamina.UpdateFatigue(-(int)GameValues.Instance.plantRecoversFatiguePerSecond, false, true);
                        }
                        if (character.playerStamina.currentFatigue > 0)
                        {
                            if (!effectsOnPlayers.ContainsKey(character))
                            {
                                var playerEffect = Instantiate(Resources.Load<GameObject>("FX_Passive_RestRegen_Player"), character.transform);
                                playerEffect.transform.localPosition = Vector3.down;
                                playerEffect.transform.localScale = Vector3.one;
                                playerEffect.transform.rotation = Quaternion.identity;                              
                                effectsOnPlayers.Add(character, playerEffect);
                            }
                        }
                        else if(effectsOnPlayers.ContainsKey(character))
                        {
                            Destroy(effectsOnPlayers[character]);
                            effectsOnPlayers.Remove(character);
                        }
                    }
                    else if (effectsOnPlayers.ContainsKey(character))
                    {
                        Destroy(effectsOnPlayers[character]);
                        effectsOnPlayers.Remove(character);
                    }
                }
                // Reset to the full interval rather than adding it, so time by which a frame
                // overshoots zero is dropped rather than carried into the next tick.
                recoveryTimer = 1f / frequency;
            }
            
            // Checked every frame, not only on ticks, so the plant effect follows the player
            // effects as soon as the dictionary changes.
            if(effectsOnPlayers.Count > 0)
            {
                if (effect == null)
                {
                    effect = Instantiate(Resources.Load<GameObject>("FX_Passive_RestRegen_Plant"), storeTransform);
                    effect.transform.localPosition = Vector3.zero;
                    effect.transform.localScale = Vector3.one;
                    effect.transform.rotation = Quaternion.identity;                    
                }
            }
            else
            {
                if(effect != null)
                    Destroy(effect);
            }
        }
        else
        {
            StopEffects();
        }
    }

    void StopEffects()
    {
        if (effect != null)
            Destroy(effect);

        // Destroys each player effect while enumerating, then clears afterwards, since removing
        // entries inside the loop would throw.
        foreach (var item in effectsOnPlayers)
        {
            Destroy(effectsOnPlayers[item.Key]);
        }
        effectsOnPlayers.Clear();
    }
}
