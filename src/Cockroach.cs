/*
 * Runs one enemy roach that can be sealed in an egg and come back out in one of several mutated
 * forms. MutationEgg and CreateEgg hide an unmutated roach inside a networked flying egg. The egg
 * later calls Mutate on every client, which shows the roach again and applies that form's props,
 * materials and behaviour. Update then drives the per-form state: shell regrowth, water buff
 * expiry, leader encouragement, stinky clouds and a sideways sway while flying. Leader roaches
 * carry a trigger collider, and OnTriggerStay on nearby roaches reads it to keep them encouraged.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public class Cockroach : EnemyAI
{
    /// <summary>
    /// Update counts these up with Time.deltaTime. A missing shell regrows after 10 s,
    /// encouragement lapses after 1 s, and waterBuffed clears after 7 s.
    /// </summary>
    public float shellRegenTimer, encourageTimer, waterBuffTimer;

    public bool shellActive;

    public static int walkingSounds;

    public GameObject cloudPrefab;

    /// <summary>
    /// While this is true, OnEnable switches the object straight back off, so the roach stays
    /// hidden until Mutate or the egg's OnClean clears it.
    /// </summary>
    public bool insideEgg;
    public GameObject eggFlyingPrefab;
    
    
    public Material flyingCockroachMaterial;
    public Material shellCockroachMaterial;
    public Material waterproofCockroachMaterial;
    public Material leaderCockroachMaterial;
    public Material spikyCockroachMaterial;
    public Material stinkyCockroachMaterial;
    public Material camoCockroachMaterial;
    
    public GameObject shell, fin, crown, spikes, mushrooms;
    public ParticleSystem buffIndicator;
    public ParticleSystem shellAnimator;
    public ParticleSystem waterHitEffect;
    private ParticleSystem[] particles;

    public int stunnedSFXid = -1;
    /// <summary>
    /// Loop ids that OnDestroy stops, so no sound outlives the roach.
    /// </summary>
    public List<int> loopingSounds = new();

    private int framesToEvolve;

    /// <summary>
    /// Id of the sideways sway tween. movingSideways records whether that tween is running, so
    /// Update starts only one and can cancel it by id.
    /// </summary>
    private int moveTweenId;
    private bool movingSideways;
    public bool canSpit = true;

    public enum Mutations
    {
        None, Waterproof, Shell, Spiky, Flying, Leader, Stinky
    }
    
    public ParticleSystem hidingParticles, aura;
    private GrabObjectEnemy thisGrabObject;
    private float stinkyCloudtimer;

    /// <summary>
    /// Caches the grab component before base.Awake runs; Update reads its enabled flag to pause the
    /// aura while the roach is held.
    /// </summary>
    private void Awake()
    {
        thisGrabObject = GetComponent<GrabObjectEnemy>();
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        // Caches every particle system under spitObj so that Spit can play them all together.
        particles = spitObj.GetComponentsInChildren<ParticleSystem>();
    }

    private void OnEnable()
    {
        if (insideEgg)
        {
            gameObject.SetActive(false);
        }
    }

    public override void OnDestroy()
    {
        // Drops this roach from its room's enemy list before teardown. The flying egg scans that
        // list when it picks a mutation.
        var room = GetCurrentRoom();
        if (room != null)
            room.enemies.Remove(this);
        base.OnDestroy();
        foreach (var sound in loopingSounds)
            AudioManager.StopLoop(sound);
    }

    /// <summary>
    /// Only an unmutated roach not already in an egg qualifies, and only when the match offers at
    /// least one mutation, since the egg may later pick from that list at random.
    /// </summary>
    public void MutationEgg()
    {
        if (mutation == Mutations.None && !insideEgg &&
            Singleton<LoopManager>.Instance.matchMutations.Count > 0)
            CreateEgg();
    }

    /// <summary>
    /// Sent by the flying egg to all clients. It undoes the egg's hiding: active object, enabled
    /// agent, inactive cleared, full scale over 0.2 s. It also grants 1 s of invulnerability. Each
    /// form then recolours every renderer under the child named "Enemy". None or any other unlisted
    /// value throws, so callers must send a real mutation.
    /// </summary>
    [PunRPC]
    public void Mutate(int targetMutation)
    {
        insideEgg = false;
        Vulnerable.invulnerableTimer = 1f;
        keepActiveTimer = 4f;
        gameObject.SetActive(true);
        Agent.enabled = true;
        inactive = false;
        hidingParticles.gameObject.SetActive(false);
        LeanTween.scale(gameObject, Vector3.one, 0.2f);

        mutation = (Mutations)targetMutation;
        switch (mutation)
        {
            case Mutations.Shell:
                shellActive = true;
                LeanTween.scale(shell, Vector3.one, 1f);
                shell.SetActive(true);
                foreach (var bodyRend in enemyMesh.transform.Find("Enemy").GetComponentsInChildren<Renderer>())
                {
                    bodyRend.material = shellCockroachMaterial;
                }

                break;
            case Mutations.Waterproof:
                fin.SetActive(true);
                foreach (var bodyRend in enemyMesh.transform.Find("Enemy").GetComponentsInChildren<Renderer>())
                {
                    bodyRend.material = waterproofCockroachMaterial;
                }

                break;
            case Mutations.Leader:
                // Leaders are encouraged permanently; Update's expiry skips the Leader form.
                encouraged = true;
                crown.SetActive(true);
                // A capsule trigger with radius 3.5 and height 8, centred 1.5 up. Roaches that
                // overlap it get encouraged through their OnTriggerStay.
                var leaderTrigger = gameObject.AddComponent<CapsuleCollider>();
                leaderTrigger.isTrigger = true;
                leaderTrigger.radius = 3.5f;
                leaderTrigger.height = 8f;
                leaderTrigger.center = new Vector3(0f, 1.5f, 0f);
                leaderTrigger.enabled = true;
                // Cached so Update can stop the aura while the roach is stunned or grabbed.
                aura = crown.transform.Find("Aura").GetComponent<ParticleSystem>();
                foreach (var bodyRend in enemyMesh.transform.Find("Enemy").GetComponentsInChildren<Renderer>())
                {
                    bodyRend.material = leaderCockroachMaterial;
                }

                break;
            case Mutations.Spiky:
                spikes.SetActive(true);
                foreach (var bodyRend in enemyMesh.transform.Find("Enemy").GetComponentsInChildren<Renderer>())
                {
                    bodyRend.material = spikyCockroachMaterial;
                }

                break;
            case Mutations.Stinky:
                mushrooms.SetActive(true);
                aura = mushrooms.transform.Find("Aura").GetComponent<ParticleSystem>();
                foreach (var bodyRend in enemyMesh.transform.Find("Enemy").GetComponentsInChildren<Renderer>())
                {
                    bodyRend.material = stinkyCockroachMaterial;
                }

                break;
            case Mutations.Flying:
                // Switches to layer 18 and the flying animation, and removes the CreateDirtBelow
                // component if one is present.
                gameObject.layer = 18;
                animator.SetBool("Flying", true);
                foreach (var bodyRend in enemyMesh.transform.Find("Enemy").GetComponentsInChildren<Renderer>())
                {
                    bodyRend.material = flyingCockroachMaterial;
                }

                if (GetComponent<CreateDirtBelow>())
                {
                    Destroy(GetComponent<CreateDirtBelow>());
                }

                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Runs after every valid form, so no mutated roach lets the agent turn it.
        Agent.updateRotation = false;
    }

    /// <summary>
    /// Sets insideEgg locally first, then spawns a scene-owned egg at the roach's pose. The three
    /// RPCs go out in this order: bind the roach, initialize with half the egg spawn time at the
    /// roach's dirt grid cell, then set the room by GameObject name. InitializeRPC reads the roach
    /// that SetRoachInEgg binds.
    /// </summary>
    private void CreateEgg()
    {
        insideEgg = true;
        var eggObj = PhotonNetwork.InstantiateSceneObject(eggFlyingPrefab.name, transform.position, transform.rotation);
        var egg = eggObj.GetComponent<EggCockroachFlying>();
        egg.photonView.RPC(nameof(EggCockroachFlying.SetRoachInEgg), RpcTarget.All, photonView.ViewID);
        var gridPos = PaintDirtManager.Instance.WorldToDirtGridPos(transform.position);
        egg.photonView.RPC(nameof(EggCockroachFlying.InitializeRPC), RpcTarget.All,
            GameValues.Instance.GetEggSpawnTimer() / 2f, gridPos.x, gridPos.y);
        egg.photonView.RPC(nameof(Egg.SetRoom), RpcTarget.All, GetCurrentRoom().gameObject.name);
    }

    public override void Die()
    {
        base.Die();
    }

    /// <summary>
    /// While paused, it freezes the animator and stops the agent. base.Update and the flying block
    /// still run either way.
    /// </summary>
    protected override void Update()
    {
        if (Singleton<LoopManager>.Instance.GamePaused)
        {
            animator.enabled = false;
            if (Agent && Agent.enabled && Agent.isOnNavMesh)
            {
                Agent.isStopped = true;
            }
        }
        else
        {
            if (aura)
            {
                if (vulnerable.isStunned || thisGrabObject.enabled)
                {
                    if (aura.isPlaying) aura.Stop();
                }
                else
                {
                    if (!aura.isPlaying) aura.Play();
                }
            }
            if (encouraged)
            {
                if (!buffIndicator.isPlaying) buffIndicator.Play();
            }
            else
            {
                if (buffIndicator.isPlaying) buffIndicator.Stop();
            }

            if (mutation == Mutations.Stinky && !vulnerable.isStunned)
            {
                // When not stunned, drops a cloud roughly every half second and tags it with the
                // current room. The timer only grows while it is at or under 0.5.
                if (stinkyCloudtimer > 0.5f)
                {
                    stinkyCloudtimer = 0f;

                    GameObject cloud = Instantiate(cloudPrefab, transform.position, default);
                    cloud.GetComponent<SleepCloud>().room = GetCurrentRoom();
                }
                else
                {
                    stinkyCloudtimer += Time.deltaTime;
                }
            }

            if (waterBuffed)
            {
                if (waterBuffTimer > 7f)
                {
                    waterBuffTimer = 0f;
                    waterBuffed = false;
                }
                else
                {
                    waterBuffTimer += Time.deltaTime;
                }
            }

            // Each trigger overlap with a leader resets the timer to 0. About 1 s after the last
            // overlap it passes 1 and encouraged clears. It then stays above 1, with no further
            // counting, until the next reset.
            if (encourageTimer > 1f)
            {
                if (encouraged && mutation != Mutations.Leader)
                {
                    encouraged = false;
                }
            }
            else encourageTimer += Time.deltaTime;

            // After the shell is lost, it regrows once 10 s have passed. A stunned roach waits
            // with the timer held above 10 and regrows on the first unstunned frame.
            if (!shellActive && mutation == Mutations.Shell)
            {
                if (shellRegenTimer > 10f)
                {
                    if (!vulnerable.isStunned)
                    {
                        shellRegenTimer = 0;
                        shellActive = true;
                        LeanTween.scale(shell, Vector3.one, 1f);
                    }
                }
                else shellRegenTimer += Time.deltaTime;
            }

            // Restarts the agent on every unpaused frame, undoing the stop made in the paused
            // branch.
            if (Agent && Agent.enabled && Agent.isOnNavMesh)
            {
                Agent.isStopped = false;
            }
            animator.enabled = true;
        }
        
        base.Update();

        // Re-applies the Flying bool each frame. Otherwise it starts a ping-pong tween from -0.02
        // to 0.02 over 0.5 s that nudges the roach along its right axis, or cancels it while
        // stunned or paused.
        if (mutation == Mutations.Flying) 
        {
            if (!animator.GetBool("Flying"))
                animator.SetBool("Flying", true);

            if (!Vulnerable.isStunned && !Singleton<LoopManager>.Instance.GamePaused)
            {
                if (!movingSideways)
                {
                    moveTweenId = LeanTween.value(-0.02f, 0.02f, 0.5f).setLoopPingPong().setEaseInOutCubic().setOnUpdate((value) =>
                    {
                        // The Unity null check catches a destroyed roach, so the tween cancels
                        // itself instead of touching a dead transform.
                        if (!this)
                        {
                            LeanTween.cancel(moveTweenId);
                            return;
                        }
                        transform.position += transform.right * value;
                    }).id;

                    movingSideways = true;
                }
            }
            else
            {
                if (movingSideways)
                {
                    LeanTween.cancel(moveTweenId);
                }
                movingSideways = false;
            }
        }
    }

    /// <summary>
    /// Only the client that owns the player applies the dirt, and only when this roach isn't being
    /// stored and the player can be hit. Example: with DirtinessIncreasePerCheck 10, 10*2/3 = 6.67
    /// truncates to 6, plus 1 gives 7.
    /// </summary>
    void OnCollisionEnter(Collision other)
    {
        if (mutation == Mutations.Spiky && other.gameObject.CompareTag("Player"))
        {
            var player = other.gameObject.GetComponent<PlayerCharacter>();

            if (player.photonView.IsMine && !GetComponent<GrabObjectEnemy>().IsBeingStored && player.playerStamina.CanGetHit())
            {
                player.playerStamina.UpdateDirt((int)((float)GameValues.Instance.DirtinessIncreasePerCheck * 2 / 3) + 1);
            }
        }
    }

    /// <summary>
    /// Fires while this roach overlaps a collider tagged Alien. If that collider's Cockroach is a
    /// Leader, this roach is encouraged and its expiry timer restarts.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.CompareTag("Alien"))
        {
            var target = other.GetComponent<Cockroach>();
            if (target.mutation == Mutations.Leader)
            {
                encouraged = true;
                encourageTimer = 0f;
            }
        }
    }
    
    /// <summary>
    /// Plays the spit particles cached in Start.
    /// </summary>
    [PunRPC]
    public void Spit()
    {
        foreach (var particle in particles)
        {
            particle.Play();
        }
    }
}
