/*
 * Lets a character sit or lie on a couch or armchair to lower fatigue over time. Starting use
 * snaps the character onto the seat, turns off its NavMeshAgent and starts the resting animation.
 * OnProcessing then ticks once per second, and on each tick the client that owns the user's
 * PlayerStats lowers fatigue. The amount depends on recoveryAmount and is scaled up when the room
 * holds a nightstand. Finishing or cancelling runs the getting-up sequence, which turns the agent
 * back on and clears whoIsUsing. Building the couch raises the loop's bonus max fatigue, and
 * removing it takes the same amount back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using TMPro;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using FMODUnity;

public class ModuleCouch : Module
{
    [TitleAttribute("COUCH")]
    public RecoveryAmount recoveryAmount;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string sitSFX;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string getUpSFX;

    /// <summary>
    /// Counts down to the next recovery tick; it is reset to 1 second when sitting starts and after
    /// each tick.
    /// </summary>
    float currentRecoveryTimer;
    NavMeshAgent agent;
    bool isMakingSounds;
    /// <summary>
    /// Seconds since the last resting sound, compared against soundsCountLimit, a new random gap
    /// picked after each sound.
    /// </summary>
    float soundsCount = 0;
    float soundsCountLimit = 0;

    bool armchair;

    GameObject efficiencyFX;

    public override void OnConstruct()
    {
        // Only the exact id "ArmChair" uses the armchair animation bool; every other id uses the
        // couch one.
        armchair = ObjectId == "ArmChair";

        // The bonus is truncated to int, and OnDeconstruct subtracts the same truncated value, so
        // building and removing cancel out.
        LoopManager.Instance.bonusMaxFatigue += (int)GameValues.Instance.FatigueBonusPerCouch;
    }

    public override void OnDeconstruct()
    {
        LoopManager.Instance.bonusMaxFatigue -= (int)GameValues.Instance.FatigueBonusPerCouch;
    }

    public override void OnStartProcessing()
    {
        isProcessing = true;
        blockPlayerInput = true;

        // The rest-boost effect is spawned only when a nightstand pushes the multiplier above 1,
        // and never while one already exists.
        if (EfficiencyImprovement() > 1 && efficiencyFX == null)
        {
            efficiencyFX = Instantiate(Resources.Load<GameObject>("FX_Passive_RestBoost_Player"), modelReference);
            efficiencyFX.transform.localPosition = Vector3.down;
            efficiencyFX.transform.localScale = Vector3.one;
            efficiencyFX.transform.rotation = Quaternion.identity;
        }

        LoopManager.Instance.hasSleeped = true;

        // Neither the sit nor the get-up routine yields before its end, so each runs to completion
        // within this call.
        StopAllCoroutines();
        StartCoroutine(WaitForStartAnimation());
    }


    public override void OnProcessing(float timer)
    {
        currentRecoveryTimer -= Time.deltaTime;

        // A tick fires each time the countdown crosses zero while someone is seated.
        if (currentRecoveryTimer <= 0 && whoIsUsing)
        {
            CheckForPlayerStamina();
            currentRecoveryTimer = 1;

            if (whoIsUsing is PlayerCharacter)
            {
                // currentRecoveryTimer was just reset to 1, so each tick adds 1 to the player's
                // rested-time stat.
                PlayerStatsManager.Instance.UpdateTracking((whoIsUsing as PlayerCharacter).playerIDLocal, StatType.TimeRested, (int)currentRecoveryTimer);
            }
            canFinish = true;
        }
    }

    public override void OnFinishProcessing(GrabObject input)
    {
        if (efficiencyFX != null)
        {
            Destroy(efficiencyFX);
        }

        StopAllCoroutines();
        StartCoroutine(WaitForEndAnimation());
        // Resting adds tension only on a normal finish; a cancel skips it.
        LoopManager.Instance.AddTensionLevel(GameValues.Instance.playerRestsTension);
    }

    public override void OnCancelProcessing(GrabObject input)
    {
        if (efficiencyFX != null)
        {
            Destroy(efficiencyFX);
        }

        // With no user there is nobody to stand up, so the get-up routine is skipped.
        if (whoIsUsing != null)
        {
            Debug.Log("Cancelou o sofa");
            StopAllCoroutines();
            StartCoroutine(WaitForEndAnimation());
        }
    }

    protected override void Update()
    {
        base.Update();

        if (isMakingSounds)
        {
            soundsCount += Time.deltaTime;

            // The int overload of Random.Range excludes its max, so the next gap is 3, 4, 5 or 6
            // seconds.
            if (soundsCount > soundsCountLimit)
            {
                AudioManager.PlayOneShot("event:/04_Player/player_resting_sit", transform.position);
                soundsCount = 0;
                soundsCountLimit = Random.Range(3, 7);
            }
        }
    }

    IEnumerator WaitForStartAnimation()
    {
        Highlight(false);
        // The agent is cached here so WaitForEndAnimation can turn the same one back on.
        agent = whoIsUsing.GetComponent<NavMeshAgent>();
        agent.enabled = false;

        if (armchair)
        {
            whoIsUsing.charAnimator.SetBool("isSleepingArmchair", true);
        }
        else
        {
            whoIsUsing.charAnimator.SetBool("isSleepingCouch", true);
        }

        isMakingSounds = true;
        // A duration of 0 snaps the character onto the seat's x and z while keeping its own
        // height.
        LeanTween.move(whoIsUsing.gameObject, new Vector3(storeTransform.position.x, whoIsUsing.transform.position.y, storeTransform.position.z), 0);
        LeanTween.rotate(whoIsUsing.gameObject, storeTransform.eulerAngles, 0.1f);
        currentRecoveryTimer = 1f;

        AudioManager.PlayOneShot(sitSFX, thisTransform.position);
        yield break;
    }

    IEnumerator WaitForEndAnimation()
    {
        isProcessing = true;
        blockPlayerInput = true;
        LeanTween.move(whoIsUsing.gameObject, new Vector3(storeTransform.position.x, storeTransform.transform.position.y, storeTransform.position.z), 0.1f);
        AudioManager.PlayOneShot(getUpSFX, thisTransform.position);

        // This relies on agent having been cached by WaitForStartAnimation.
        agent.enabled = true;

        // Only the owning client clears the resting bool, while the start routine sets it on every
        // client that runs it.
        if (whoIsUsing.photonView.IsMine)
        {
            if (armchair)
            {
                whoIsUsing.charAnimator.SetBool("isSleepingArmchair", false);
            }
            else
            {
                whoIsUsing.charAnimator.SetBool("isSleepingCouch", false);
            }
        }

        isMakingSounds = false;
        blockPlayerInput = false;
        isProcessing = false;

        if (whoIsUsing)
        {
            // The user is told it has left reach before whoIsUsing is cleared, ending the couch's
            // hold on it.
            whoIsUsing.ModuleInReach(this, false);
            whoIsUsing = null;
        }

        yield break;
    }

    void CheckForPlayerStamina()
    {
        if (isProcessing && whoIsUsing != null)
        {
            PlayerStats playerStamina = whoIsUsing.GetComponent<PlayerStats>();
            // Only the client that owns this PlayerStats applies fatigue, so each tick changes it
            // once instead of once per client.
            if (playerStamina != null && playerStamina.photonView.IsMine)
            {
                UpdatePlayerFatigue(playerStamina);
            }
        }
    }

    void UpdatePlayerFatigue(PlayerStats playerStamina)
    {
        // Example: a LowFatigueReduction of 10 with a nightstand multiplier of 1.5 gives
        // RoundToInt(15) = 15, so fatigue changes by -15. An enum value outside these three cases
        // changes nothing.
        switch (recoveryAmount)
        {
            case RecoveryAmount.Low:
                playerStamina.UpdateFatigue(-Mathf.RoundToInt(GameValues.Instance.LowFatigueReduction * EfficiencyImprovement()), false, true);
                break;

            case RecoveryAmount.Medium:
                playerStamina.UpdateFatigue(-Mathf.RoundToInt(GameValues.Instance.MediumFatigueReduction * EfficiencyImprovement()), false, true);
                break;

            case RecoveryAmount.High:
                playerStamina.UpdateFatigue(-Mathf.RoundToInt(GameValues.Instance.HighFatigueReduction * EfficiencyImprovement()), false, true);
                break;
        }
    }

    float EfficiencyImprovement()
    {
        if (currentRoom != null)
        {
            // One ModuleNightstand among the room's constructables is enough; more nightstands do
            // not stack.
            if (currentRoom.constructablesInRoom.Exists(obj => obj is ModuleNightstand))
            {
                return GameValues.Instance.nightstandRecoverMultiplier;
            }
        }

        return 1;
    }
}
