/*
 * Edible grabbable food with one or more charges, each eaten by holding use for a fixed time.
 * Awake picks the hunger recovery from the object id. StartUse starts eating and the animation,
 * and Update counts the eat time while the item is held. Eat applies the recovery, spreads a share
 * of it through a clean portrait in the room, and uses up a charge. When the last charge is gone
 * the item is ungrabbed and its owner removes it from the network. OnUngrab resets the eating
 * state if the item is dropped mid-bite.
 */
using FMODUnity;
using Photon.Pun;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Fruit : GrabObject
{
    /// <summary>
    /// Number of bites left. chargesGO holds one visual for each charge.
    /// </summary>
    public int charges = 1;

    public List<GameObject> chargesGO = new List<GameObject>();

    [EventRef, SerializeField, FoldoutGroup("Audio")] string eatingSFX;
    public int hungerRecovery;
    float eatTime;
    bool isEating;
    float timer;
    bool hasEaten;

    public override int grabPriority => (int)Priorities.Fruit;

    public override void Update()
    {
        base.Update();

        // hasEaten keeps Eat from being called again on every frame once the timer passes eatTime.
        // It is reset when a charge remains.
        if (isEating && !hasEaten && whoIsGrabbing)
        {
            timer += Time.deltaTime;
            if (timer > eatTime)
                Eat();
        }
        

    }

    public override void Start()
    {
        base.Start();
    }

    private void Awake()
    {
        // These checks run in this order on substrings of ObjectId, so an id holding both Chicken
        // and Pizza gets the chicken value. Any other id uses the generic fruit value.
        if (ObjectId.Contains("Chicken"))
            hungerRecovery = GameValues.Instance.ChickenHungerRecovery;
        else if (ObjectId.Contains("Salad"))
            hungerRecovery = GameValues.Instance.SaladHungerRecovery;
        else if (ObjectId.Contains("Pizza"))
            hungerRecovery = GameValues.Instance.PizzaHungerRecovery;
        else
            hungerRecovery = GameValues.Instance.FruitHungerRecovery;

        eatTime = GameValues.Instance.FruitEatTime;
    }

    [PunRPC]
    public void Eat()
    {
        isEating = false;
        var character = whoIsGrabbing;

        // With nobody grabbing, only isEating is cleared: hunger does not change and no charge is
        // used.
        if (character == null)
            return;

        hasEaten = true;
        PlayerStats stats = character.GetComponent<PlayerStats>();

        // Food with zero recovery skips every hunger and portrait effect but still uses up a
        // charge.
        if (hungerRecovery != 0)
        {
            // Doubling counts for this bite only; the food's own recovery stays as it is.
            int biteRecovery = character.doubleNextFood ? hungerRecovery * 2 : hungerRecovery;
            character.doubleNextFood = false;
            stats.UpdateHunger(-biteRecovery);

            ShipRoom room = character.GetCurrentRoom();

            if (room != null)
            {
                // Only the first clean portrait in the room is used, and one is enough for the
                // bonus.
                ModulePortraits portrait = room.constructablesInRoom.Find(obj => obj is ModulePortraits && !obj.IsDirty) as ModulePortraits;

                if (portrait != null)
                {
                    // The recovery times the float buff: with 10 and 1.5 that is 15 more.
                    stats.UpdateHunger(-Mathf.RoundToInt(biteRecovery * (float)GameValues.Instance.portraitBuffToPlayer));

                    GameObject fx = Instantiate(Resources.Load<GameObject>("FX_Passive_HungryReduction_Portraits"), portrait.storeTransform);
                    fx.transform.localPosition = Vector3.zero;
                    fx.transform.localScale = Vector3.one;
                    fx.transform.rotation = Quaternion.identity;
                    Destroy(fx, 2);

                    foreach (var player in MultiplayerManager.instance.playerCharacters)
                    {
                        if (player.playerStamina != stats && player.GetCurrentRoom() == room)
                        {
                            // Other players in the same room get biteRecovery times the
                            // other-player factor, rounded. The eater is skipped by comparing
                            // stamina components.
                            player.playerStamina.UpdateHunger(-Mathf.RoundToInt(biteRecovery * (float)GameValues.Instance.portraitRecoveryToOtherPlayers));

                            // Just showing the portrait is "buffing", here we show which players where buffed
                            GameObject fx2 = Instantiate(Resources.Load<GameObject>("FX_Passive_HungryReduction_Player"), player.transform);
                            fx2.transform.localPosition = Vector3.zero;
                            fx2.transform.localScale = Vector3.one;
                            fx2.transform.rotation = Quaternion.identity;
                            Destroy(fx2, 2);
                        }
                    }

                    foreach (var pet in Pet.pets)
                    {
                        if (pet.lastRoom == room)
                        {
                            // Pets whose last room is this one gain ten energy per recovery point,
                            // so a 10-point bite adds 100.
                            pet.currentEnergy += Mathf.RoundToInt(biteRecovery * 10);

                            // Here we show which pets were buffed
                            GameObject fx2 = Instantiate(Resources.Load<GameObject>("FX_Passive_HungryReduction_Player"), pet.transform);
                            fx2.transform.localPosition = Vector3.zero;
                            fx2.transform.localScale = Vector3.one;
                            fx2.transform.rotation = Quaternion.identity;
                            Destroy(fx2, 2);
                        }
                    }
                }
            }
        }

        charges--;

        if(character.photonView.IsMine)
            character.charAnimator.SetBool("Eating", false);
        character.autoPress = false;

        if (charges <= 0)
        {
            Ungrab();

            if(photonView.IsMine)
                Destroy();
        }
        else
        {
            hasEaten = false;

            for (int i = 0; i < chargesGO.Count; i++)
            {
                // Only the visual for the last remaining charge stays active. Going from 3 to 2
                // charges shows chargesGO[1] and hides the rest.
                chargesGO[i].SetActive(i == charges - 1);
            }
        }

        isBeingUsed = false;
    }

    [PunRPC]
    void Destroy()
    {
        // Non-owners do nothing here. The owner removes the object for all clients.
        if(photonView.IsMine)
            PhotonNetwork.Destroy(photonView);
    }

    [PunRPC]
    public override void StartUse(Vector3 direction, PhotonMessageInfo info)
    {
        if(!isEating && whoIsGrabbing)
        {
            timer = 0;
            isEating = true;

            // Starting a bite already passes -3 to UpdateHunger. This happens before, and apart
            // from, the recovery applied in Eat.
            whoIsGrabbing.playerStamina.UpdateHunger(-3);
            AudioManager.PlayOneShot(eatingSFX, this.transform.position);
            whoIsGrabbing.charAnimator.SetBool("Eating", true);
            // autoPress is set while eating and cleared in both Eat and OnUngrab.
            whoIsGrabbing.autoPress = true;
        }

        base.StartUse(direction, info);
    }

    protected override void OnUngrab()
    {
        if (whoIsGrabbing)
        {
            whoIsGrabbing.charAnimator.SetBool("Eating", false);
            whoIsGrabbing.autoPress = false;
        }

        // Clearing the timer, the flags and the usage lets a dropped fruit start a fresh bite when
        // it is grabbed again.
        timer = 0;
        hasEaten = false;
        isEating = false;
        isBeingUsed = false;
    }

    [PunRPC]
    public override void StopUse(PhotonMessageInfo info)
    {

    }
}
