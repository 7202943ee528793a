/*
 * Fills buckets with water, either as the porch sink or as a powered faucet elsewhere. The porch
 * sink fills a bucket as soon as it is stored. Any other faucet starts processing by itself once
 * it holds a non-full bucket while powered, and fills the bucket when processing starts. wasFull
 * records whether the last bucket was already full, so processing can skip the fill loop sound.
 * Picking up the item, or the faucet getting dirty, strips the "-Full" marker from the item's id.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using FMODUnity;
using Sirenix.OdinInspector;

public class ModuleFaucet : Module
{
    public static ModuleFaucet Instance;

    bool wasFull;

    [SerializeField, EventRef, FoldoutGroup("Audio")] private string startSFX;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string loopSFX;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string endFX;
    int loopSFXId;

    public bool porchSink = true;

    protected override void Awake()
    {
        base.Awake();

        if(porchSink)
        {
            // Only porch sinks set the static Instance and belong to the entrance room; with
            // several porch sinks, the last one to wake wins.
            Instance = this;
            currentRoom = RoomManager.Instance.entranceRoom;
        }
    }

    protected override void Update()
    {
        base.Update();

        // The !isProcessing check stops this from restarting processing every frame while a fill
        // is underway.
        if (!porchSink && isPowered && storedItem && storedItem is Bucket && !(storedItem as Bucket).IsFull && !isProcessing)
        {
            StartProcessing();
        }
    }

    public override void OnStoreItem(GrabObject input, int playerPhotonViewId)
    {
        base.OnStoreItem(input, playerPhotonViewId);
        Debug.Log("Bucket Stored!");

        if (porchSink && storedItem is Bucket)
        {
            // wasFull takes the bucket's state before filling, while FillBucket receives the value
            // left over from the previous bucket.
            bool wasFullCopy = wasFull;
            wasFull = (storedItem as Bucket).IsFull;
            (storedItem as Bucket).FillBucket(true, wasFullCopy);
        }
    }

    public override void OnStartProcessing()
    {
        Debug.Log("OnStartProcessing ModuleFaucet");

        if (!porchSink && storedItem is Bucket)
        {
            bool wasFullCopy = wasFull;
            wasFull = (storedItem as Bucket).IsFull;
            (storedItem as Bucket).FillBucket(true, wasFullCopy);
        }

        animator.SetInteger("Stages", 1);
        AudioManager.PlayOneShot(startSFX, thisTransform.position);

        // A bucket that was already full gets its timer zeroed and no loop sound.
        if(wasFull)
        {
            timer = 0;
        }
        else
        {
            StartCoroutine(PlayLoop());
        }
    }

    IEnumerator PlayLoop()
    {
        // The loop starts 0.6 seconds after the start sound, and its id is kept so cancel, finish
        // and dirtying can stop it.
        yield return new WaitForSeconds(0.6f);
        loopSFXId = AudioManager.PlayLoop(loopSFX, thisTransform);
    }

    public override void OnProcessing(float timer)
    {
    }

    public override void OnCancelProcessing(GrabObject input)
    {
        Debug.Log("OnCancelProcessing ModuleFaucet");

        AudioManager.StopLoop(loopSFXId);
        ExpurgeStoredItems();
    }

    public override void OnPickup(GrabObject storedItem)
    {
        // An id such as "X-Full" becomes "X"; ids without the marker are unchanged.
        storedItem.ObjectId = storedItem.ObjectId.Replace("-Full", string.Empty);
    }

    public override void OnFinishProcessing(GrabObject input)
    {
        Debug.Log("OnFinishProcessing ModuleFaucet");

        tooltipBalloon.ShowBalloon("Done");
        animator.SetInteger("Stages", 0);
        AudioManager.StopLoop(loopSFXId);
        AudioManager.PlayOneShot("event:/06_Items/02_Spaceship_Structural_Items/03_Bucket_Faucet/bucket_fill_end", thisTransform.position);
    }

    public override void OnClean(bool clean)
    {
        base.OnClean(clean);

        if (!clean)
        {
            // Dirtying stops any fill in progress, resets the animation and expels the item
            // without its full marker.
            isProcessing = false;
            AudioManager.StopLoop(loopSFXId);

            animator.SetInteger("Stages", 0);

            if (storedItem)
            {
                storedItem.ObjectId = storedItem.ObjectId.Replace("-Full", string.Empty);
            }

            ExpurgeStoredItems();
        }
    }
}
