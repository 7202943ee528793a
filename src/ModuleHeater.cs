/*
 * Cooks a stored item behind a door that opens as a character comes in reach and closes as it
 * leaves. Processing shuts the door, hides the item and starts a looping cook sound. Finishing
 * stops that loop and records cooking, and any kill, in the loop's stats. The door animation is
 * driven by the "Stages" integer: 1 for open and 0 for closed.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Photon.Pun;
using Sirenix.OdinInspector;
using FMODUnity;

public class ModuleHeater : Module
{
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string openSFX;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string closeEmptySFX;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string closeFoodSFX;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string doneSFX;

    [SerializeField, EventRef, FoldoutGroup("Audio")] private string cookStartSFX;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string plateSFX;
    [SerializeField, EventRef, FoldoutGroup("Audio")] private string cookLoopSFX;
    int cookLoopSFXId;

    public override void OnStartProcessing()
    {

        Close();
        AudioManager.PlayOneShot(cookStartSFX, thisTransform.position);
        // The loop id is kept so OnFinishProcessing can stop it.
        cookLoopSFXId = AudioManager.PlayLoop(cookLoopSFX, thisTransform);

        animator.SetBool("HasItem", true);
        // The item stays hidden for the whole time it cooks.
        storedItem.gameObject.SetActive(false);
        
    }

    public override void OnProductCreated(GrabObject product)
    {
        base.OnProductCreated(product);
        product.RemovePhysics(true);
    }

    public override void OnProcessing(float timer)
    {
        
    }

    public override void OnFinishProcessing(GrabObject input)
    {        
        tooltipBalloon.ShowBalloon("Done");       
        AudioManager.StopLoop(cookLoopSFXId);
        AudioManager.PlayOneShot(doneSFX, thisTransform.position);
        
        animator.SetBool("HasItem", false);

        LoopManager.Instance.timesCookedToOfferStorage++;
        LoopManager.Instance.hasCooked = true;
        // Any input whose id contains "Enemy" counts as a kill and adds one to the alien-cooking
        // achievement.
        if (input.ObjectId.Contains("Enemy"))
        {
            LoopManager.Instance.hasKilled = true;
            AchievementsManager.Instance.AddValueAchievement("CookAliens", 1);
        }
    }

    public override void OnModuleReached(Character player, bool enter)
    {
        // While cooking or being built, the door ignores characters coming and going, so it stays
        // closed.
        if(isProcessing || isConstructing)
        {
            return;
        }

        if (enter)
        {
            Open();
        }
        else
        {
            Close();
        }
    }

    public override void OnStoreItem(GrabObject input, int playerPhotonViewId)
    {
        base.OnStoreItem(input, playerPhotonViewId);
        AudioManager.PlayOneShot(plateSFX, thisTransform.position);
    }

    public override void OnPickup(GrabObject storedItem)
    {
        AudioManager.PlayOneShot(plateSFX, thisTransform.position);
    }

    private void Open()
    {
        // Checking the current stage keeps the open sound from replaying when the door is already
        // open; unpowered or quarantined heaters stay shut.
        if (isPowered && !InQuarantine && animator.GetInteger("Stages") != 1)
        {
            animator.SetInteger("Stages", 1);
            AudioManager.PlayOneShot(openSFX, thisTransform.position);
        }
    }

    void Close()
    {
        animator.SetInteger("Stages", 0);

        // The closing sound depends on whether food is cooking inside.
        if(isProcessing)
        {
            AudioManager.PlayOneShot(closeFoodSFX, thisTransform.position);
        }
        else
        {
            AudioManager.PlayOneShot(closeEmptySFX, thisTransform.position);
        }
    }
}
