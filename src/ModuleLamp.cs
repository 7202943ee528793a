using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

/// <summary>
/// Lamp that slows and taunts aliens in its room while powered, clean and built, and gives each
/// affected alien a slow effect.
/// </summary>
public class ModuleLamp : Module
{
    GameObject effect;
    Light light;
    List<EnemyAI> aliensAffected = new List<EnemyAI>();
    Dictionary<EnemyAI, GameObject> enemiesEffects = new Dictionary<EnemyAI, GameObject>();

    public override int Priority()
    {
        return 0;
    }

    protected override void Start()
    {
        base.Start();
        light = GetComponentInChildren<Light>();
    }

    protected override void Update()
    {
        base.Update();

        if (this.isPowered && !this.isDirty && this.currentRoom != null && !isHologramMode)
        {
            light.enabled = true;

            // Check if there are enemies affected for the first time
            foreach (EnemyAI enemy in this.currentRoom.enemies)
            {
                // Each alien is buffed once on entry and tracked in aliensAffected so the next
                // frame does not buff it again.
                EnemyAI alien = enemy.GetComponent<EnemyAI>();

                if (alien != null && !aliensAffected.Contains(alien))
                {
                    alien.taunted = true;
                    alien.tauntedBy = this;
                    aliensAffected.Add(alien);
                    alien.alienBuffSpeed = GameValues.Instance.LampReduceAlienSpeedMultiplier;
                    // Speed is reapplied from alienMoveSpeed after the buff changes, and the same
                    // is done when the buff is cleared.
                    alien.Agent.speed = alien.alienMoveSpeed;

                    if (!enemiesEffects.ContainsKey(alien))
                    {
                        GameObject alienEffect = Instantiate(Resources.Load<GameObject>("FX_Passive_Slow_Alien"), alien.transform);
                        alienEffect.transform.localPosition = Vector3.zero;
                        alienEffect.transform.localScale = Vector3.one;
                        alienEffect.transform.rotation = Quaternion.identity;

                        enemiesEffects.Add(alien, alienEffect);
                    }
                }
            }

            // Release every affected alien that is gone or has left the module's room
            foreach (EnemyAI enemy in aliensAffected)
            {
                // An alien is released once its last room differs from the lamp's room.
                if (enemy != null && enemy.lastRoom != this.currentRoom)
                {
                    Release(enemy);

                    if (enemiesEffects.ContainsKey(enemy))
                    {
                        Destroy(enemiesEffects[enemy]);
                        enemiesEffects.Remove(enemy);
                    }
                }
                else if (enemy == null && enemiesEffects.ContainsKey(enemy))
                {
                    Destroy(enemiesEffects[enemy]);
                    enemiesEffects.Remove(enemy);
                }
            }

            // Remove those aliens from aliensAffected
            aliensAffected.RemoveAll(obj => obj == null || obj.lastRoom != this.currentRoom);

            // Check if there are alien effects active inside the module
            if (enemiesEffects.Count > 0 && effect == null)
            {
                // The lamp effect shows only while at least one alien effect exists.
                effect = Instantiate(Resources.Load<GameObject>("FX_Passive_Slow_Lamp"), storeTransform);
                effect.transform.localPosition = Vector3.zero;
                effect.transform.localScale = Vector3.one;
                effect.transform.rotation = Quaternion.identity;
            }
            else if (enemiesEffects.Count == 0 && effect != null)
            {
                Destroy(effect);
            }
        }
        else
        {
            light.enabled = false;

            // Check if the module effect is not null, if it is, destroy it
            if (effect != null)
            {
                Destroy(effect);
            }

            // Loop inside the aliens with status effects to destroy their effects
            foreach (KeyValuePair<EnemyAI, GameObject> enemy in enemiesEffects)
            {
                // Effects are destroyed while iterating, and the dictionary is cleared only after
                // both loops end.
                Destroy(enemiesEffects[enemy.Key]);
            }

            // Loop inside the dictionary with pairs of alien X status effects to remove "taunted" flag
            foreach (EnemyAI enemy in enemiesEffects.Keys)
            {
                // This assumes the keys are still live aliens when the lamp loses power.
                Release(enemy);
            }

            // Clear the dictionary
            enemiesEffects.Clear();

            // Clear the list of aliens affected by this module
            aliensAffected.Clear();
        }
    }

    // Turn off all status effects
    public override void OnDeconstruct()
    {
        // Deconstruction releases every alien the same way the unpowered branch of Update does.
        light.enabled = false;

        if (effect != null)
        {
            Destroy(effect);
        }

        foreach (KeyValuePair<EnemyAI, GameObject> enemy in enemiesEffects)
        {
            Destroy(enemiesEffects[enemy.Key]);
        }

        foreach (EnemyAI enemy in enemiesEffects.Keys)
        {
            Release(enemy);
        }

        enemiesEffects.Clear();
        aliensAffected.Clear();
    }

    // Gives the alien its full speed back and ends its taunt.
    void Release(EnemyAI enemy)
    {
        enemy.alienBuffSpeed = 0;
        enemy.Agent.speed = enemy.alienMoveSpeed;
        enemy.taunted = false;
        enemy.tauntedBy = null;
    }
}
