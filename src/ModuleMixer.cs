/*
 * Runs a mixing station that tints its liquid for each stored item and steps MixerAnimation
 * through numbered stages. Once the animation's inputCount reaches
 * GameValues.Instance.MixerFruitsNeeded, the master client spawns the output prefab as a networked
 * drink. OnInitialize resets the count and clones the liquid material. OnStoreItem tints the
 * liquid and blocks deconstruction. OnStartProcessing plays stage 1 and may schedule stage 2.
 * OnFinishedProcessing stores the drink or, short of the count, allows deconstruction again.
 * OnPickup plays stage 3.
 */
using System;
using FMODUnity;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;


public class ModuleMixer : Module
{
    [Title("Mixer"),ObjectFromFolderPopup("","prefab")]
    public GameObject output;
    public GameObject liquidObject;

    Material liquid;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string mixNoWaterSFX;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string mixWaterSFX;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string mixFillStartSFX;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string mixFillLoopSFX;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string mixFillEndSFX;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string mixDoneStartSFX;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string mixDoneLoopSFX;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string mixDoneEndSFX;

    private int mixFillLoopSFXId = 0;
    private int mixDoneLoopSFXId = 0;

    private float fillLoopTimer = 0;


    public int fruitsAdded;

    public MixerAnimation mixerAnimation;

    /// <summary>
    /// Averages the colours channel by channel, alpha included: red (1,0,0,1) and blue (0,0,1,1)
    /// give (0.5,0,0.5,1). An empty argument list divides zero by zero, so every channel becomes
    /// NaN.
    /// </summary>
    public Color CombineColors(params Color[] pColors)
    {
        var lAdded = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        foreach (Color lColor in pColors) lAdded += lColor;
        lAdded /= pColors.Length;
        return lAdded;
    }

    protected override void Awake()
    {
        mixerAnimation = GetComponent<MixerAnimation>();
        base.Awake();
    }

    public override void OnInitialize()
    {
        fruitsAdded = 0;
        mixerAnimation.Stages(0);
        // Assigning a clone of the renderer's material back to it means later tints change only
        // this mixer's liquid, not other renderers sharing the material asset.
        liquid = Instantiate(liquidObject.GetComponent<MeshRenderer>().material);
        liquidObject.GetComponent<MeshRenderer>().material = liquid;
    }

    public override void OnStartProcessing()
    {
        mixerAnimation.Stages(1);
        // Counts one past inputCount: with MixerFruitsNeeded at 3, an inputCount of 2 schedules
        // the stage-2 animation, while a lower count resets timer to 0 instead.
        if ((mixerAnimation.inputCount + 1) >= (int)GameValues.Instance.MixerFruitsNeeded)
            Invoke(nameof(CallProcessingAnimation), mixerAnimation.liquidUpTimer);
        else
            timer = 0;

        AudioManager.PlayOneShot(mixFillEndSFX, thisTransform.position);
        fillLoopTimer = currentRecipe.TimeToProcess;
    }


    void CallProcessingAnimation()
    {
        // The drain time shrinks as efficiency rises: an efficiency of 2 gives 5 seconds, and an
        // efficiency of 0 gives infinity.
        mixerAnimation.liquidDownTimer = 10f / currEfficiency;
        mixerAnimation.Stages(2);

        AudioManager.PlayOneShot(mixDoneEndSFX, thisTransform.position);


    }

    public override void OnStoreItem(GrabObject input, int playerPhotonViewId)
    {
        // Batteries are only hidden, with no tint; OnPickup turns the stored item's renderers back
        // on.
        if (input.ObjectId.Contains("Battery"))
        {
            input.SetActiveRenderers(false);
        }
        else
        {
            // Checks run in this order, so an ID containing "Fruit" gets the orange tint even when
            // the object also has a Cockroach. Items matching no branch leave the colour
            // unchanged. Each tint blends over 0.5 seconds.
            if (input.ObjectId.Contains("Fruit"))
            {
                LeanTween.color(liquidObject, new Color(1f, 0.6f, 0f), 0.5f);
            }
            else if (input.GetComponent<Cockroach>() != null)
            {
                switch (input.GetComponent<Cockroach>().mutation)
                {
                    case Cockroach.Mutations.None:
                        LeanTween.color(liquidObject, new Color(0.93f, 0.22f, 0.49f), 0.5f);
                        break;
                    case Cockroach.Mutations.Waterproof:
                        LeanTween.color(liquidObject, new Color(0.42f, 0.65f, 1f), 0.5f);
                        break;
                    case Cockroach.Mutations.Shell:
                        LeanTween.color(liquidObject, new Color(0.6f, 0.53f, 0.76f), 0.5f);
                        break;
                    case Cockroach.Mutations.Spiky:
                        LeanTween.color(liquidObject, new Color(1f, 0.81f, 0.5f), 0.5f);
                        break;
                    case Cockroach.Mutations.Flying:
                        LeanTween.color(liquidObject, new Color(1f, 0.47f, 1f), 0.5f);
                        break;
                    case Cockroach.Mutations.Leader:
                        LeanTween.color(liquidObject, new Color(1f, 0.9f, 0f), 0.5f);
                        break;
                    case Cockroach.Mutations.Stinky:
                        LeanTween.color(liquidObject, new Color(0.6f, 1f, 0.31f), 0.5f);
                        break;
                    default:
                        // Any unlisted mutation throws here, skipping the component removal and
                        // the flag set below.
                        throw new ArgumentOutOfRangeException();

                }
            }
            else if(input.ObjectId.Contains("Chicken") || input.ObjectId.Contains("Pizza"))
            {
                LeanTween.color(liquidObject, new Color(1f, 0.66f, 0.42f), 0.5f);
            }
            else if (input.ObjectId.Contains("Salad"))
            {
                LeanTween.color(liquidObject, new Color(0.28f, 0.73f, 0.3f), 0.5f);
            }

            if (input.GetComponent<Cockroach>() != null)
            {
                Debug.Log("Mixer Input is Alien");
                // Removing the NavMeshAgent and Cockroach components stops the stored object from
                // acting as a cockroach; Destroy takes effect at the end of the frame.
                Destroy(input.GetComponent<UnityEngine.AI.NavMeshAgent>());
                Destroy(input.GetComponent<Cockroach>());
            }
        }
        // Set for every stored input, batteries included; cleared in OnPickup or when processing
        // ends short of the needed count.
        CannotBeDeconstructed = true;
    }

    public override void OnFinishedProcessing(Character whoWasUsing)
    {
        if (mixerAnimation.inputCount >= (int)GameValues.Instance.MixerFruitsNeeded)
        {
            // Only the master client instantiates, so one scene-owned drink exists for the room;
            // the RPC then has every client store it by view id.
            if (Photon.Pun.PhotonNetwork.IsMasterClient)
            {
                GameObject drink = Photon.Pun.PhotonNetwork.InstantiateSceneObject(output.name,
                    deliveryTransform ? deliveryTransform.position : storeTransform.position ,
                    storeTransform.rotation,
                    0);
                GrabObject grabbableObject = drink.GetComponent<GrabObject>();
                photonView.RPC("StoreItem", Photon.Pun.RpcTarget.All, grabbableObject.photonView.ViewID);
            }

            tooltipBalloon.ShowBalloon("Done", 0f);
        }
        else
        {
            CannotBeDeconstructed = false;
        }
    }

    public override void OnPickup(GrabObject storedItem)
    {
        mixerAnimation.Stages(3);
        fruitsAdded = 0;
        storedItem.SetActiveRenderers(true);

        CannotBeDeconstructed = false;
    }
}
