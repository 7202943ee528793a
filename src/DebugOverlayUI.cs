/*
 * Rebuilds a debug text panel every frame from live game state and runs developer cheats from the
 * keyboard. Update clears labelText, then appends stats: frame time, vsync, players, level seed,
 * match time, room and alien counts, and tension. For each cheat it appends a help line, coloured
 * while the key is held, and runs the action only on the frame the key goes down, so holding a key
 * never repeats it. The cheats change shared singletons such as LoopManager, SpawnManager,
 * MultiplayerManager and Bucket.buckets. Some of them act through Photon RPCs. Finally, held keys
 * nudge the tension level, which is then clamped to 0 to 1.
 */
using System;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
public class DebugOverlayUI : MonoBehaviour
{
    public Text labelText;

    /// <summary>
    /// Smoothed frame time in seconds, kept across frames by FpsCounter.
    /// </summary>
    private float deltaTime;

    private void Update()
    {
        // The text is rebuilt from scratch each frame, so nothing is left over from earlier
        // frames.
        labelText.text = string.Empty;
        labelText.text += "FPS: " + FpsCounter() + "\n";
        labelText.text += "VSync: " + (QualitySettings.vSyncCount > 0) + "\n";
        labelText.text += "TargetFrame: " + Application.targetFrameRate + "\n";
        labelText.text += "Platform: " + Application.platform + "\n";
        labelText.text += "Local Players: " + MultiplayerManager.instance.localPlayersCount + "\n";
        // Online players are the total minus the local ones; for example, 4 in total with 2 local
        // shows 2.
        labelText.text += "Online Players: " + (MultiplayerManager.instance.playerCount - MultiplayerManager.instance.localPlayersCount) + "\n";
        labelText.text += "----------------\n";
        labelText.text += "Level Seed: " + Spaceship.Instance.generator.seed + "\n";
        // Seconds formatted as hh:mm:ss, with colons escaped as TimeSpan custom formats require;
        // for example, 3725 seconds shows 01:02:05.
        labelText.text += "Match Time: " + TimeSpan.FromSeconds(Singleton<LoopManager>.Instance.matchTime).ToString("hh\\:mm\\:ss") + "\n";
        labelText.text += "Room Count: " + Singleton<RoomManager>.Instance.RoomCount + "\n";
        labelText.text += "Room On Count: " + Singleton<RoomManager>.Instance.RoomOnCount + "\n";
        labelText.text += "Alien Count: " + Singleton<SpawnManager>.Instance.Enemies.Count + "\n";
        // Printed with two decimals.
        labelText.text += "Tension Level: " + (Singleton<LoopManager>.Instance.tensionLevel * 100f / 100f).ToString("0.00") + "\n";
        labelText.text += "----------------\n";
        labelText.text += "To hide this debug UI press: \"0\"\n";
        // The outer GetKey keeps the line highlighted while held, and the inner GetKeyDown fires
        // once per press. Left Shift must already be down when N is pressed.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.N))
        {
            if (Input.GetKeyDown(KeyCode.N))
            {
                // Unity treats -1 as the platform default rate, so this flips between that and a
                // 60 fps cap.
                if (Application.targetFrameRate == -1)
                {
                    Application.targetFrameRate = 60;
                }
                else
                {
                    Application.targetFrameRate = -1;
                }
            }
            labelText.text += "<color=#FFAA88>Toggle Target Frame Rate: SHIFT+N\n</color>";
        }
        else
        {
            labelText.text += "Toggle Target Frame Rate: SHIFT+N\n";
        }
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.M))
        {
            if (Input.GetKeyDown(KeyCode.M))
            {
                // Switches between vsync on every vertical blank (1) and off (0).
                if (QualitySettings.vSyncCount == 0)
                {
                    QualitySettings.vSyncCount = 1;
                }
                else
                {
                    QualitySettings.vSyncCount = 0;
                }
            }
            labelText.text += "<color=#FFAA88>Toggle Vsync: SHIFT+M\n</color>";
        }
        else
        {
            labelText.text += "Toggle Vsync: SHIFT+M\n";
        }
        if (Input.GetKey(KeyCode.Alpha1))
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                // Runs for each entry of playerCharacters. The reset keys (1, 2, 4) pass zero with
                // true, and the increase keys (3, 5) pass 50 with false.
                foreach (PlayerCharacter playerCharacter in MultiplayerManager.instance.playerCharacters)
                {
                    playerCharacter.playerStamina.UpdateDirt(0, true, false);
                }
            }
            labelText.text += "<color=#FFAA88>Clean Player Characters: [1]\n</color>";
        }
        else
        {
            labelText.text += "Clean Player Characters: [1]\n";
        }
        if (Input.GetKey(KeyCode.Alpha2))
        {
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                foreach (PlayerCharacter playerCharacter in MultiplayerManager.instance.playerCharacters)
                {
                    playerCharacter.playerStamina.UpdateHunger(0, true);
                }
            }
            labelText.text += "<color=#FFAA88>Reset Hunger: [2]\n</color>";
        }
        else
        {
            labelText.text += "Reset Hunger: [2]\n";
        }
        if (Input.GetKey(KeyCode.Alpha3))
        {
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                foreach (PlayerCharacter playerCharacter in MultiplayerManager.instance.playerCharacters)
                {
                    playerCharacter.playerStamina.UpdateHunger(50, false);
                }
            }
            labelText.text += "<color=#FFAA88>Increase Hunger: [3]\n</color>";
        }
        else
        {
            labelText.text += "Increase Hunger: [3]\n";
        }
        if (Input.GetKey(KeyCode.Alpha4))
        {
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                foreach (PlayerCharacter playerCharacter in MultiplayerManager.instance.playerCharacters)
                {
                    playerCharacter.playerStamina.UpdateFatigue(0, true, false);
                }
            }
            labelText.text += "<color=#FFAA88>Reset Fatigue: [4]\n</color>";
        }
        else
        {
            labelText.text += "Reset Fatigue: [4]\n";
        }
        if (Input.GetKey(KeyCode.Alpha5))
        {
            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                foreach (PlayerCharacter playerCharacter in MultiplayerManager.instance.playerCharacters)
                {
                    playerCharacter.playerStamina.UpdateFatigue(50, false, false);
                }
            }
            labelText.text += "<color=#FFAA88>Increase Fatigue: [5]\n</color>";
        }
        else
        {
            labelText.text += "Increase Fatigue: [5]\n";
        }
        if (Input.GetKey(KeyCode.Alpha6))
        {
            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                // Credits are changed directly on LoopManager: plus 100 here and minus 10 on key
                // 7.
                Singleton<LoopManager>.Instance.Credits += 100;
            }
            labelText.text += "<color=#FFAA88>Give Money: [6]\n</color>";
        }
        else
        {
            labelText.text += "Give Money: [6]\n";
        }
        if (Input.GetKey(KeyCode.Alpha7))
        {
            if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                Singleton<LoopManager>.Instance.Credits -= 10;
            }
            labelText.text += "<color=#FFAA88>Remove Money: [7]\n</color>";
        }
        else
        {
            labelText.text += "Remove Money: [7]\n";
        }
        if (Input.GetKey(KeyCode.Alpha8))
        {
            if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                Bucket.buckets.ForEach(delegate(Bucket obj)
                {
                    // Each bucket receives its own current IsFull value as the second argument.
                    obj.FillBucket(true, obj.IsFull);
                });
            }
            labelText.text += "<color=#FFAA88>Fill Bucket of Water: [8]\n</color>";
        }
        else
        {
            labelText.text += "Fill Bucket of Water: [8]\n";
        }
        if (Input.GetKey(KeyCode.Alpha9))
        {
            if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                MultiplayerManager.instance.playerCharacters.ForEach(delegate(PlayerCharacter obj)
                {
                    // Only players who are in a room get an egg. The coroutine runs on this
                    // overlay, so Unity stops it if the overlay's GameObject is deactivated or
                    // destroyed.
                    if (obj.GetCurrentRoom() != null)
                    {
                        StartCoroutine(Singleton<SpawnManager>.Instance.SpawnEgg(obj.GetCurrentRoom(), false, true));
                    }
                });
            }
            labelText.text += "<color=#FFAA88>Spawn Egg in Room: [9]\n</color>";
        }
        else
        {
            labelText.text += "Spawn Egg in Room: [9]\n";
        }
        if (Input.GetKey(KeyCode.F1))
        {
            // Find returns the first Cockroach with no mutation, or null, in which case ?. skips
            // the call; one enemy at most changes per press.
            if (Input.GetKeyDown(KeyCode.F1))
            {
                (Singleton<SpawnManager>.Instance.Enemies.Find((EnemyAI e) => e is Cockroach && (e as Cockroach).mutation == Cockroach.Mutations.None) as Cockroach)?.MutationEgg();
            }
            labelText.text += "<color=#FFAA88>Make one enemy fly: [F1]\n</color>";
        }
        else
        {
            labelText.text += "Make one enemy fly: [F1]\n";
        }
        if (Input.GetKey(KeyCode.F2))
        {
            if (Input.GetKeyDown(KeyCode.F2))
            {
                // Both flags flip on each press, and every player's identification display then
                // follows the new PlayerStats value.
                ModuleTooltipBalloon.HideAll = !ModuleTooltipBalloon.HideAll;
                PlayerStats.HideBalloons = !PlayerStats.HideBalloons;
                foreach (PlayerCharacter playerCharacter in MultiplayerManager.instance.playerCharacters)
                {
                    playerCharacter.SetIndentificationActive(!PlayerStats.HideBalloons);
                }
            }
            labelText.text += "<color=#FFAA88>Toggle hide balloons: [F2]\n</color>";
        }
        else
        {
            labelText.text += "Toggle hide balloons: [F2]\n";
        }
        if (Input.GetKey(KeyCode.F3))
        {
            if (Input.GetKeyDown(KeyCode.F3))
            {
                Singleton<SpawnManager>.Instance.STOPSPAWNING = !Singleton<SpawnManager>.Instance.STOPSPAWNING;
                // Turning spawning off also destroys every active EnemyAI and Egg; turning it back
                // on restores nothing.
                if (Singleton<SpawnManager>.Instance.STOPSPAWNING)
                {
                    // FindObjectsOfType returns only active objects, so inactive enemies or eggs
                    // survive.
                    EnemyAI[] enemies = UnityEngine.Object.FindObjectsOfType<EnemyAI>();
                    Egg[] eggs = UnityEngine.Object.FindObjectsOfType<Egg>();
                    foreach (EnemyAI enemyAI in enemies)
                    {
                        UnityEngine.Object.Destroy(enemyAI.gameObject);
                    }
                    foreach (Egg egg in eggs)
                    {
                        UnityEngine.Object.Destroy(egg.gameObject);
                    }
                }
            }
            // The label names what the next press will do, not the current state.
            labelText.text += (Singleton<SpawnManager>.Instance.STOPSPAWNING ? "<color=#FFAA88>Start Spawn" : "<color=#FFAA88>Stop Spawn") + ": [F3]\n</color>";
        }
        else
        {
            labelText.text += (Singleton<SpawnManager>.Instance.STOPSPAWNING ? "Start Spawn" : "Stop Spawn") + ": [F3]\n";
        }
        if (Input.GetKey(KeyCode.F4))
        {
            if (Input.GetKeyDown(KeyCode.F4))
            {
                // Sent to all clients, so every player receives the win.
                Singleton<LoopManager>.Instance.photonView.RPC("GameWon", RpcTarget.All);
            }
            labelText.text += "<color=#FFAA88>Insta win: [F4]\n</color>";
        }
        else
        {
            labelText.text += "Insta win: [F4]\n";
        }
        if (Input.GetKey(KeyCode.F5))
        {
            if (Input.GetKeyDown(KeyCode.F5))
            {
                // Steps grabMode up by one and wraps to None once it passes Priority.
                GrabObject.grabMode = (GrabObject.GrabMode)((int)GrabObject.grabMode + 1);
                if (GrabObject.grabMode > GrabObject.GrabMode.Priority)
                {
                    GrabObject.grabMode = GrabObject.GrabMode.None;
                }
            }
            labelText.text += "<color=#FFAA88>GrabMode " + GrabObject.grabMode.ToString() + ": [F5]\n</color>";
        }
        else
        {
            labelText.text += "GrabMode " + GrabObject.grabMode.ToString() + ": [F5]\n";
        }
        if (Input.GetKey(KeyCode.F6))
        {
            if (Input.GetKeyDown(KeyCode.F6))
            {
                ShopManager.Instance.InstantDelivery();
            }
            labelText.text += "<color=#FFAA88>Instant Delivery: [F6]\n</color>";
        }
        else
        {
            labelText.text += "Instant Delivery: [F6]\n";
        }
        if (Input.GetKey(KeyCode.F8))
        {
            if (Input.GetKeyDown(KeyCode.F8))
            {
                Bucket.buckets.ForEach(delegate(Bucket b)
                {
                    // Each bucket's flag flips separately, so a mix of dirty and clean buckets
                    // stays mixed, just inverted.
                    b.dirty = !b.dirty;
                });
            }
            labelText.text += "<color=#FFAA88>Toggle bucket dirty: [F8]\n</color>";
        }
        else
        {
            labelText.text += "Toggle bucket dirty: [F8]\n";
        }
        if (Input.GetKey(KeyCode.F9))
        {
            if (Input.GetKeyDown(KeyCode.F9))
            {
                Egg[] eggs = UnityEngine.Object.FindObjectsOfType<Egg>();
                for (int i = 0; i < eggs.Length; i++)
                {
                    // Every egg's spawnTimer is set to 0.1.
                    eggs[i].spawnTimer = 0.1f;
                }
            }
            labelText.text += "<color=#FFAA88>Advance eggs stage: [F9]\n</color>";
        }
        else
        {
            labelText.text += "Advance eggs stage: [F9]\n";
        }
        if (Input.GetKey(KeyCode.Minus))
        {
            if (Input.GetKeyDown(KeyCode.Minus))
            {
                Singleton<AchievementsManager>.Instance.UnlocksAllAchievement();
            }
            labelText.text += "<color=#FFAA88>Unlocks all Achievements: [-]\n</color>";
        }
        else
        {
            labelText.text += "Unlocks all Achievements: [-]\n";
        }
        if (Input.GetKey(KeyCode.Equals))
        {
            if (Input.GetKeyDown(KeyCode.Equals))
            {
                Singleton<AchievementsManager>.Instance.ResetAllAchievement();
            }
            labelText.text += "<color=#FFAA88>Reset all Achievements to locked: [=]\n</color>";
        }
        else
        {
            labelText.text += "Reset all Achievements to locked: [=]\n";
        }
        // These use GetKey without GetKeyDown, so tension moves 0.002 per frame while held. At 60
        // fps that is 0.12 per second, or about 8.3 seconds for the full range. Comma takes
        // priority if both are held.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.T) && Input.GetKey(KeyCode.Comma))
        {
            Singleton<LoopManager>.Instance.tensionLevel -= 0.002f;
        }
        else if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.T) && Input.GetKey(KeyCode.Period))
        {
            Singleton<LoopManager>.Instance.tensionLevel += 0.002f;
        }
        // The clamp runs every frame, so it also bounds tension values set elsewhere while this
        // overlay is active.
        Singleton<LoopManager>.Instance.tensionLevel = Mathf.Clamp(Singleton<LoopManager>.Instance.tensionLevel, 0f, 1f);
    }

    private string FpsCounter()
    {
        // Exponential moving average with weight 0.1; for example, 0.016 followed by a 0.026 frame
        // gives 0.017. It starts at zero, so the first readings show a far higher fps than real.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
        float milliseconds = deltaTime * 1000f;
        float fps = 1f / deltaTime;
        // The "0." format rounds fps to a whole number.
        return $"{milliseconds:0.0} ms ({fps:0.} fps)";
    }
}
