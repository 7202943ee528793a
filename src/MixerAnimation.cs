/*
 * Animates a mixer through four stages: reset, adding an input, processing, and delivering. Stages
 * runs only on the client that owns the PhotonView and sends the chosen stage as an RPC through
 * the server to every client, so each client plays the same coroutine locally. The coroutines
 * start LeanTween tweens that write into shared fields such as bladesSpeed, liquidSpeed and
 * inputCount, and Update spins the blades and liquid every frame from those speeds. inputCount
 * counts the inputs added so far and is capped at inputMax, which Start reads from the game
 * values.
 */
using System.Collections;
using Photon.Pun;
using UnityEngine;
public class MixerAnimation : MonoBehaviourPun
{
    public GameObject liquid, inputObjects, battery, batteryEnergy, blades, workstation;
    [HideInInspector] public float liquidUpTimer;
    public float liquidDownTimer, inputTimer, inputObjectDropTimer, batteryTimer, bladesTimer;
    private float bladesSpeed, liquidSpeed;
    public int inputCount;
    private Color startBatteryEnergyColor, endBatteryEnergyColor;
    private int inputMax;
    public bool isProcessingInput;
    public ModuleMixer mixer;

    void Start()
    {
        //configs
        mixer = GetComponent<ModuleMixer>();
        // inputMax divides the liquid height and the speed steps in AddInput, so it must be
        // positive.
        inputMax = (int)GameValues.Instance.MixerFruitsNeeded;
        liquidUpTimer = 3;
        liquidDownTimer = 10;
        inputTimer = 0.5f;
        inputObjectDropTimer = 1f;
        batteryTimer = 2;
        bladesTimer = 5;
        startBatteryEnergyColor = new Color(0, 0, 0, 1);
        endBatteryEnergyColor = new Color(0, 0.61f, 1f, 1);
        bladesSpeed = 50;
        liquidSpeed = 500;
        isProcessingInput = false;

        // Running ResetMixer here starts every client with no inputs, an empty battery and a flat
        // liquid.
        StartCoroutine("ResetMixer");
    }

    void Update()
    {
        // Speeds are in degrees per second, so the turn rate does not depend on frame rate.
        blades.transform.Rotate(Vector3.up, bladesSpeed * Time.deltaTime);
        liquid.transform.Rotate(Vector3.up, liquidSpeed * Time.deltaTime);
    }

    IEnumerator DissolveInput()
    {
        // Waits for the drop tween from AddInput to finish, then sinks the inputs out of view over
        // twice the drop time.
        yield return new WaitForSeconds(inputObjectDropTimer);
        LeanTween.moveLocalY(inputObjects, -1.40f, inputObjectDropTimer * 2).setEaseInSine();
    }

    IEnumerator AddInput()
    {
        // Cancels any drop or sink still running and waits a frame before snapping the inputs back
        // to full scale at the top, so an old tween cannot overwrite the reset.
        LeanTween.cancel(inputObjects);
        yield return new WaitForEndOfFrame();
        LeanTween.scale(inputObjects, Vector3.one, 0);
        LeanTween.moveLocalY(inputObjects, 0.16f, 0);
        LeanTween.scaleY(batteryEnergy, 0.01f, 0);

        LeanTween.moveLocalY(battery, 0.77f, 1f).setEaseOutSine();

        inputObjects.SetActive(true);
        // The first input lands with a bounce and later ones with an overshoot.
        if (inputCount == 0)
        {
            LeanTween.moveLocalY(inputObjects, -0.50f, inputObjectDropTimer).setEaseOutBounce();
        }
        else
        {
            LeanTween.moveLocalY(inputObjects, -0.50f, inputObjectDropTimer).setEaseOutBack();
        }

        StartCoroutine("DissolveInput");

        // Blades go from 50 to 700 over half of liquidUpTimer and ping-pong back once, so the
        // spin-up lasts about liquidUpTimer in total.
        LeanTween.value(50, 700, liquidUpTimer / 2).setLoopPingPong(1).setEaseInOutSine().setOnUpdate((float obj)
            => { bladesSpeed = obj; });

        // Liquid speed gains up to 30% over 500 in inputMax equal steps; with inputMax 4 and
        // inputCount 1 it tweens from 537.5 to 575.
        LeanTween.value((500 * (1f + ((float)inputCount / inputMax) * 0.3f)), (500 * (1f + ((float)(inputCount + 1) / inputMax) * 0.3f)), liquidUpTimer / 1.8f).setEaseInOutSine().setOnUpdate((float obj)
            => { liquidSpeed = obj; });

        // Each input adds 1.15/inputMax to the liquid height, and the width grows from 0.7 toward
        // 1.0.
        float segmentScaleY = (1.15f / inputMax);
        float segmentScaleXZ = 0.7f + (inputCount * (0.3f / inputMax));

        // The cap holds the liquid at most 1.16 high and 1.0 wide; with inputMax 4 and three
        // inputs the scale is 0.925 wide and 0.8725 high.
        if (inputCount < inputMax)
        {
            inputCount++;
        }

        segmentScaleXZ = 0.7f + (inputCount * (0.3f / inputMax));
        LeanTween.scale(liquid, new Vector3(segmentScaleXZ, segmentScaleY * inputCount + 0.01f, segmentScaleXZ), liquidUpTimer)
           .setEaseInOutSine();

        yield return new WaitForSeconds(liquidUpTimer);

        // Only the copy owned by this client is destroyed through the network, so each input
        // object is removed once across all clients.
        foreach (GrabObject obj in inputObjects.GetComponentsInChildren<GrabObject>())
        {
            if (obj.photonView.IsMine)
                PhotonNetwork.Destroy(obj.gameObject);
        }
        inputObjects.SetActive(false);
    }

    IEnumerator ProcessingInput()
    {
        // Stays true for liquidDownTimer seconds, while the battery fills and the liquid drains.
        isProcessingInput = true;

        // 40 shake loops of 0.2 s last 8 s; the cancel after the wait stops the workstation
        // tweens.
        LeanTween.moveLocalZ(workstation, 0.005f, 0.2f).setEaseShake().setLoopCount(40);
        LeanTween.rotateAroundLocal(workstation, Vector3.forward, 0.7f, 0.2f).setEaseShake().setLoopCount(40);

        // Battery energy snaps to empty and dark before filling and turning blue over
        // liquidDownTimer while the liquid shrinks to its empty scale.
        LeanTween.scaleY(batteryEnergy, 0.01f, 0);
        LeanTween.color(batteryEnergy, startBatteryEnergyColor, 0);
        LeanTween.color(liquid, new Color(0, 0.898f, 1f), 0.5f);

        LeanTween.scaleY(batteryEnergy, 1f, liquidDownTimer);
        LeanTween.color(batteryEnergy, endBatteryEnergyColor, liquidDownTimer);
        LeanTween.scale(liquid, new Vector3(0.7f, 0.01f, 0.7f), liquidDownTimer).setEaseInOutSine();

        yield return new WaitForSeconds(liquidDownTimer);
        LeanTween.cancel(workstation);
        isProcessingInput = false;
    }

    IEnumerator DeliverInput()
    {
        // Clears the count at once and drops the battery instantly; after 0.3 s it cancels the
        // fill tween, empties the energy and raises the battery again.
        inputCount = 0;

        LeanTween.scale(inputObjects, Vector3.one, 0);
        LeanTween.moveLocalY(battery, 0.20f, 0);
        inputObjects.SetActive(false);

        yield return new WaitForSeconds(0.3f);
        LeanTween.cancel(batteryEnergy);
        LeanTween.scaleY(batteryEnergy, 0.01f, 0);
        LeanTween.moveLocalY(battery, 0.77f, 1f).setEaseOutSine();

        yield return new WaitForSeconds(1f);
    }

    IEnumerator ResetMixer()
    {
        LeanTween.scale(inputObjects, Vector3.one, 0);
        inputObjects.SetActive(false);
        LeanTween.scaleY(batteryEnergy, 0.01f, 0);

        yield return new WaitForEndOfFrame();
        // Cancels tweens on the mixer's own GameObject, then restores the starting speeds and the
        // empty liquid scale.
        LeanTween.cancel(this.gameObject);
        bladesSpeed = 50;
        liquidSpeed = 500;
        LeanTween.scale(liquid, new Vector3(0.7f, 0.01f, 0.7f), 0);

        inputCount = 0;
    }

    [PunRPC]
    public void ResetMixerRPC()
    {
        StartCoroutine("ResetMixer");
    }
    [PunRPC]
    public void AddInputRPC()
    {
        StartCoroutine("AddInput");
    }
    [PunRPC]
    public void ProcessingInputRPC()
    {
        StartCoroutine("ProcessingInput");
    }
    [PunRPC]
    public void DeliverInputRPC()
    {
        StartCoroutine("DeliverInput");
    }

    /// <summary>
    /// 0 resets, 1 adds, 2 processes and 3 delivers; other values do nothing. AllViaServer also
    /// routes the owner's own call through the server, so every client gets the stages in the same
    /// order. Add is sent only while the owner's inputCount is below inputMax.
    /// </summary>
    public void Stages(int i)
    {
        if (!photonView.IsMine)
        {
            return;
        }

        switch (i)
        {
            case 0: photonView.RPC(nameof(ResetMixerRPC), RpcTarget.AllViaServer); break;
            case 1: if (inputCount < inputMax) photonView.RPC(nameof(AddInputRPC), RpcTarget.AllViaServer); break;
            case 2: photonView.RPC(nameof(ProcessingInputRPC), RpcTarget.AllViaServer); break;
            case 3: photonView.RPC(nameof(DeliverInputRPC), RpcTarget.AllViaServer); break;
        }
    }
}
