/*
 * Runs a planter that grows fruit in timed stages and decays while unpowered, dirty or left
 * unwatered. Start decides once whether an active object-morph challenge covers the fruit; if so,
 * the fruit mesh stays hidden and stored items are parented under it. Processing advances the
 * growth stage every timePerStage seconds. Update raises decayLevel from time spent unpowered or
 * dirty and from the watering countdown, and level 2 stops growth at stage 0 until cleaning resets
 * decay.
 */
using System.Linq;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.AI;

public class ModuleHorta : Module
{
    public Animator animatorLeaves;
    public Animator animatorArms;
    public Renderer fruitMesh;

    /// <summary>
    /// Seconds left in the current growth stage, refilled to timePerStage after each stage.
    /// </summary>
    private float currentTimer;
    private int currStage;
    private float timePerStage;
    [Tooltip("Time to decay level from 0, to 1, to 2.")]
    public int decayLevelDuration = 40;
    [Tooltip("Amount of eficiency reduced by each level of decay. Level 0, 1 and 2.")]
    public float reduceEficiencyByDecayLevel = 0.3f;

    /// <summary>
    /// Ranges from 0 to 2, and 2 means the plant needs water and cannot grow from stage 0.
    /// </summary>
    private int decayLevel = 0;

    private float armsTimer = 0;

    private int lastArmStage = 0;

    [Tooltip("Time without power to increase Decay level by 1.")]
    public float decayUnpoweredTime = 10;

    private float unpoweredTimer = 0;
    private float fruitSpoilTimer = 0;
    /// <summary>
    /// Counts down from decayLevelDuration while the planter is not dirty; each expiry raises decay
    /// by one.
    /// </summary>
    private float unwateredTimer;
    public bool NeedsWater => decayLevel >= 2;
    /// <summary>
    /// Set in Start when an active morph challenge morphs everything or lists an object named
    /// GrabObject_Fruit.
    /// </summary>
    private bool willMorph;

    protected override void Start()
    {
        base.Start();
        // Requires challenges to be on, ObjectMorph to have subscribers and an active challenge of
        // that type before looking at the individual challenges.
        if (ChallengeManager.Instance.isOn && ChallengeManager.Instance.ObjectMorph != null &&
            ChallengeManager.Instance.ObjectMorph.GetInvocationList().Length > 0 && 
            ChallengeManager.Instance.HasActiveChallengeOfType(ChallengeType.ObjectMorph))
        {
            foreach (ChallengeObjectMorph challenge in ChallengeManager.Instance.GetAllActiveChallengesOfType(ChallengeType.ObjectMorph))
            {
                if (!challenge.morphAll && !challenge.objectsToMorph.Exists(go => go.name == "GrabObject_Fruit"))
                {
                    continue;
                }

                willMorph = true;
            }
        }
    }

    /// <summary>
    /// Returns every animator, the stage, decay and efficiency to their starting values, and
    /// restarts the watering countdown.
    /// </summary>
    public override void OnInitialize()
    {
        animator.SetInteger("Stages", 0);
        animatorLeaves.SetInteger("Stages", 0);
        animatorArms.SetInteger("Stages", 0);
        currStage = 0;
        decayLevel = 0;
        efficiency = 1;
        unwateredTimer = decayLevelDuration;

    }

    public override void OnStartProcessing()
    {
        // Two stages per process: e.g. HortaProcessTime 20 with currEfficiency 1 gives 10 s per
        // stage, and with 0.5 gives 20 s.
        timePerStage = GameValues.Instance.HortaProcessTime / currEfficiency / 2f;
        currentTimer = timePerStage;
        currStage = 0;
        animator.SetInteger("Stages", 0);
        animatorArms.SetInteger("Stages", 1);
    }

    public override void OnProcessing(float timer)
    {
        // At full decay, growth will not start from stage 0, but a plant already past stage 0
        // keeps growing.
        if (decayLevel >= 2 && currStage == 0)
        {
            return;
        }

        currentTimer -= Time.deltaTime;
        if (currentTimer <= 0)
        {
            currStage++;
            // The fruit mesh is shown at each new stage unless a morph challenge applies, in which
            // case it stays hidden.
            if (!willMorph)
            {
                fruitMesh.enabled = true;
            }
            else
            {
                fruitMesh.enabled = false;
            }
            
            animator.SetInteger("Stages", currStage);
            currentTimer = timePerStage;
            AudioManager.PlayOneShot("event:/06_Items/01_Shop_Items/03_Structural_Items/05_Horta/plant_general", transform.position);
        }
    }

    public override void OnCancelProcessing(GrabObject input)
    {
        // A cancelled process makes the stored item visible again.
        if (storedItem)
        {
            storedItem.SetActiveRenderers(true);
        }
    }

    protected override void Update()
    {
        if (LoopManager.Instance.GamePaused)
        {
            return;
        }

        // At decay 2 the arms stop and the water balloon is shown every frame; at stage 0 the rest
        // of Update, base.Update included, is skipped.
        if (decayLevel >= 2)
        {
            animatorArms.SetInteger("Stages", 0);
            tooltipBalloon.ShowBalloon("NeedsWater");
            if (currStage == 0)
            {
                return;
            }
        }

        base.Update();

        // A stored item has its shelf time reset every frame while it sits here.
        if (hasStoredItem)
        {
            storedItem.ResetShelfTime();
        }

        // The arms go back to rest whenever processing stops, power is lost or the planter is
        // dirty.
        if (!IsProcessing || !isPowered || isDirty)
        {
            lastArmStage = 0;
            animatorArms.SetInteger("Stages", lastArmStage);
        }
      
        // Time unpowered or dirty builds up; every decayUnpoweredTime seconds (10 by default)
        // decay rises by one, and if that reaches level 2, growth restarts at stage 0 with the
        // timer set to the full process time.
        if (!isPowered || isDirty)
        {
            unpoweredTimer += Time.deltaTime;
            if (unpoweredTimer > decayUnpoweredTime)
            {
                unpoweredTimer = 0;
                IncreaseDecay();
                if (decayLevel == 2)
                {
                    currStage = 0;
                    animator.SetInteger("Stages", 0);
                    timer = GameValues.Instance.HortaProcessTime;
                    currentTimer = timePerStage;
                }
            }
        }
        else
        {
            unpoweredTimer = 0;
        }

        // The watering countdown pauses while dirty, e.g. with decayLevelDuration 40 a clean,
        // powered plant goes from level 0 to 2 in 80 seconds.
        if (!isDirty)
        {
            unwateredTimer -= Time.deltaTime;
            if (unwateredTimer <= 0)
            {
                unwateredTimer = decayLevelDuration;
                IncreaseDecay();
            }
        }
    }

    /// <summary>
    /// Finishing shows the final stage 2 and the fruit, unless morphing.
    /// </summary>
    public override void OnFinishProcessing(GrabObject input)
    {
        animator.SetInteger("Stages", 2);

        if (!willMorph)
        {
            fruitMesh.enabled = true;
        }

        animatorArms.SetInteger("Stages", 0);
    }

    public override void OnProductCreated(GrabObject product)
    {
        base.OnProductCreated(product);
        if (!willMorph)
        {
            // Once the product exists, every client hides the stored item's renderers through
            // HideFruit, unless morphing.
            photonView.RPC(nameof(HideFruit), RpcTarget.AllViaServer);
        }
    }

    [PunRPC]
    public void HideFruit()
    {
        storedItem.SetActiveRenderers(false);
    }

    public override void OnStoreItem(GrabObject input, int playerPhotonViewId)
    {
        // In morph mode the item is moved onto the fruit mesh and keeps its local scale across the
        // reparent, taking the fruit's place.
        if (willMorph)
        {
            Vector3 oldScale = input.transform.localScale;
            input.transform.SetParent(fruitMesh.transform);
            input.transform.localPosition = Vector3.zero;
            input.transform.localScale = oldScale;
        }
        input.RemovePhysics(false);
        // The completion balloon and sound are only used below full decay.
        if (decayLevel < 2)
        {
            tooltipBalloon.ShowBalloon("Done");
            AudioManager.PlayOneShot("event:/06_Items/01_Shop_Items/03_Structural_Items/05_Horta/plant_fruit_spawn", transform.position);
        }
    }

    public override void OnClean(bool clean)
    {
        if (clean)
        {
            // Cleaning clears all decay and any balloon, and the plant can grow again.
            ResetDecay();
            tooltipBalloon.HideBalloon(string.Empty);
            AudioManager.PlayOneShot("event:/06_Items/01_Shop_Items/03_Structural_Items/05_Horta/plant_general", transform.position);
        }
    }

    /// <summary>
    /// Picking the fruit hides the mesh, rewinds to stage 0 and starts the next process at once; a
    /// fully decayed plant shows the water balloon again.
    /// </summary>
    public override void OnPickup(GrabObject storedItem)
    {
        storedItem.SetActiveRenderers(true);
        fruitMesh.enabled = false;
        animator.SetInteger("Stages", 0);
        currStage = 0;
        tooltipBalloon.HideBalloon("Done");
        StartProcessing();
        if (decayLevel >= 2)
        {
            tooltipBalloon.ShowBalloon("NeedsWater");
        }
    }

    public override void OnDeconstruct()
    {
        if (storedItem)
        {
            storedItem.SetActiveRenderers(true);
        }

        // OnStartProcessing is called directly to reset the stage timing and the animators.
        OnStartProcessing();
    }

    /// <summary>
    /// Re-enabling rewinds growth to stage 0 and sets the leaves to the current decay level before
    /// processing starts again.
    /// </summary>
    private void OnEnable()
    {
        animator.SetInteger("Stages", 0);
        animatorLeaves.SetInteger("Stages", decayLevel);
        currStage = 0;
        if (!willMorph)
        {
            fruitMesh.enabled = true;
        }

        StartProcessing();
    }

    /// <summary>
    /// Quarantine freezes decay. Levels 0 and 1 set efficiency to 1 minus level times
    /// reduceEficiencyByDecayLevel, e.g. level 1 with 0.3 gives 0.7. Anything higher is clamped to
    /// 2, which shows the water balloon and resets the timers at stage 0; raises past 2 play no
    /// sound.
    /// </summary>
    void IncreaseDecay()
    {
        if (InQuarantine)
        {
            return;
        }

        decayLevel++;
        if (decayLevel < 3)
        {
            AudioManager.PlayOneShot("event:/06_Items/01_Shop_Items/03_Structural_Items/05_Horta/plant_general", transform.position);
        }

        if (decayLevel < 2)
        {
            animatorLeaves.SetInteger("Stages", decayLevel);
            efficiency = 1f - decayLevel * reduceEficiencyByDecayLevel;
        }
        else
        {
            decayLevel = 2;
            tooltipBalloon.ShowBalloon("NeedsWater");
            animatorLeaves.SetInteger("Stages", decayLevel);
            if (currStage == 0)
            {
                timer = GameValues.Instance.HortaProcessTime;
                currentTimer = timePerStage;
            }
        }
    }

    /// <summary>
    /// Timers restart only if the plant was fully decayed; efficiency, the watering countdown and
    /// the leaves always return to their starting state.
    /// </summary>
    void ResetDecay()
    {
        if (decayLevel >= 2)
        {
            timer = GameValues.Instance.HortaProcessTime;
            currentTimer = timePerStage;
        }

        decayLevel = 0;
        efficiency = 1f;
        unwateredTimer = decayLevelDuration;
        animatorLeaves.SetInteger("Stages", 0);
    }
}
