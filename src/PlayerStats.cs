using UnityEngine;
using Photon.Pun;

/// <summary>
/// The player's needs. Hunger and fatigue count up over time, dirt comes from hits and from walking
/// on dirty floor; food, rest and water bring them down. At the limits the player passes out
/// (hunger at HungerMax; only fruit can be held and it is eaten at once), falls asleep on the floor
/// (fatigue at its max; wakes once rested or splashed with water) or faints (dirt at its max;
/// PlayerCharacter.Die through the PlayerDie RPC). The owner runs the timers and the limits.
/// </summary>
public class PlayerStats : MonoBehaviourPun
{
    public enum StatLevel { Normal, Critical }

    /// <summary>
    /// Hides the stats balloons of every player (debug toggle).
    /// </summary>
    public static bool HideBalloons;

    public float currentHunger;
    public float currentDirtiness;
    public float currentFatigue;
    public StatLevel hungerStatus;
    public StatLevel fatigueStatus;

    [Header("Tuning")]
    [SerializeField] float hungerPerSecond = 0.5f;
    [SerializeField] float fatiguePerSecond = 0.25f;
    [SerializeField] float staminaItemFatiguePerSecond = 2f;
    [SerializeField] int baseMaxFatigue = 100;
    [SerializeField, Range(0, 1)] float fatigueCritical = 0.8f;
    [SerializeField] float floorSleepRecoveryPerSecond = 5f;
    [SerializeField] float maxDirtiness = 100f;
    [SerializeField] float hitCooldown = 1f;
    [SerializeField] float uiShowTime = 1f;

    [Header("UI")]
    public GameObject statsUI;
    public GameObject fatigueUI;

    PlayerCharacter player;
    float hitTimer;
    float uiTimer;
    float fatigueUITimer;

    public int MaxFatigue
    {
        get { return baseMaxFatigue + LoopManager.Instance.bonusMaxFatigue; }
    }

    void Awake()
    {
        player = GetComponent<PlayerCharacter>();
    }

    void Update()
    {
        if (!player.dead && !LoopManager.Instance.GamePaused)
        {
            hitTimer -= Time.deltaTime;

            if (photonView.IsMine)
            {
                currentHunger = Mathf.Min(currentHunger + hungerPerSecond * Time.deltaTime, (float)GameValues.Instance.HungerMax);

                if (player.isSleeping)
                {
                    currentFatigue -= floorSleepRecoveryPerSecond * Time.deltaTime;
                }
                else if (!player.IsInteractingWithModule)
                {
                    currentFatigue += fatiguePerSecond * Time.deltaTime;
                }
                if (player.grabbing && player.grabbing.useStamina && player.grabbing.isBeingUsed)
                {
                    currentFatigue += staminaItemFatiguePerSecond * Time.deltaTime;
                }
                currentFatigue = Mathf.Clamp(currentFatigue, 0, MaxFatigue);

                CheckDirtyFloor();

                // A passed-out player eats the fruit someone hands over.
                if (player.isPassedOut && player.grabbing is Fruit && !player.grabbing.isBeingUsed)
                {
                    player.grabbing.photonView.RPC("StartUse", RpcTarget.AllViaServer, transform.forward);
                }

                CheckLimits();
            }
        }

        UpdateStatus();
        UpdateUI();
    }

    public bool CanGetHit()
    {
        return !player.dead && !player.isShowering && hitTimer <= 0;
    }

    public bool CanIncreaseFatigue(int amount)
    {
        return !player.isSleeping && currentFatigue + amount < MaxFatigue;
    }

    /// <summary>
    /// Adds amount to fatigue (negative rests), or sets it to amount when reset. showUI shows the
    /// fatigue bar for a moment.
    /// </summary>
    public void UpdateFatigue(int amount, bool reset, bool showUI)
    {
        currentFatigue = Mathf.Clamp(reset ? amount : currentFatigue + amount, 0, MaxFatigue);
        if (showUI) ShowFatigueUI(uiShowTime);
        UpdateStatus();
        if (photonView.IsMine) CheckLimits();
    }

    public void UpdateHunger(int amount)
    {
        UpdateHunger(amount, false);
    }

    /// <summary>
    /// Adds amount to hunger (food passes it negative), or sets it to amount when reset.
    /// </summary>
    public void UpdateHunger(int amount, bool reset)
    {
        currentHunger = Mathf.Clamp(reset ? amount : currentHunger + amount, 0, (float)GameValues.Instance.HungerMax);
        UpdateStatus();
        if (photonView.IsMine) CheckLimits();
    }

    /// <summary>
    /// A hit that dirties the player, applied on every client.
    /// </summary>
    public void UpdateDirt(int amount)
    {
        photonView.RPC("UpdateDirt", RpcTarget.AllViaServer, amount, false, false);
    }

    /// <summary>
    /// Adds amount to dirt, or sets it to amount when reset (water sets 0). A dirtying hit makes
    /// the player unhittable for a short while.
    /// </summary>
    [PunRPC]
    public void UpdateDirt(int amount, bool reset, bool showUI)
    {
        currentDirtiness = Mathf.Clamp(reset ? amount : currentDirtiness + amount, 0, maxDirtiness);
        if (!reset && amount > 0) hitTimer = hitCooldown;
        if (showUI) ShowUI(true);
        // Washing also wakes a player asleep on the floor, still tired.
        if (reset && player.isSleeping && photonView.IsMine)
        {
            currentFatigue = Mathf.Min(currentFatigue, fatigueCritical * MaxFatigue);
            player.isSleeping = false;
            player.charAnimator.SetBool("isSleepingFloor", false);
        }
        if (photonView.IsMine) CheckLimits();
    }

    public void ShowUI(bool show)
    {
        uiTimer = show ? uiShowTime : 0f;
    }

    public void ShowFatigueUI(float time)
    {
        fatigueUITimer = time;
    }

    /// <summary>
    /// Each step onto a new dirty floor cell adds one check's worth of dirt.
    /// </summary>
    void CheckDirtyFloor()
    {
        if (!PaintDirtManager.Instance || player.InQuarantine) return;

        Cell cell = PaintDirtManager.Instance.WorldToDirtGridPos(transform.position);
        if (cell == player.lastDirtGridWalked) return;

        player.lastDirtGridWalked = cell;
        if (PaintDirtManager.Instance.IsDirty(transform.position))
        {
            UpdateDirt((int)GameValues.Instance.DirtinessIncreasePerCheck);
        }
    }

    void CheckLimits()
    {
        if (player.dead) return;

        if (currentDirtiness >= maxDirtiness)
        {
            photonView.RPC("PlayerDie", RpcTarget.All);
            return;
        }

        float hungerMax = (float)GameValues.Instance.HungerMax;
        if (!player.isPassedOut && currentHunger >= hungerMax)
        {
            player.isPassedOut = true;
            player.charAnimator.SetBool("isHungry", true);
            if (player.grabbing && !(player.grabbing is Fruit))
            {
                player.DropItem();
            }
        }
        else if (player.isPassedOut && currentHunger < hungerMax)
        {
            player.isPassedOut = false;
            player.charAnimator.SetBool("isHungry", false);
        }

        if (!player.isSleeping && currentFatigue >= MaxFatigue)
        {
            player.isSleeping = true;
            player.charAnimator.SetBool("isSleepingFloor", true);
            if (player.grabbing)
            {
                player.DropItem();
            }
        }
        else if (player.isSleeping && currentFatigue <= 0)
        {
            player.isSleeping = false;
            player.charAnimator.SetBool("isSleepingFloor", false);
        }
    }

    void UpdateStatus()
    {
        hungerStatus = currentHunger > (float)GameValues.Instance.HungerCritical * (float)GameValues.Instance.HungerMax ? StatLevel.Critical : StatLevel.Normal;
        fatigueStatus = currentFatigue >= fatigueCritical * MaxFatigue ? StatLevel.Critical : StatLevel.Normal;
    }

    void UpdateUI()
    {
        uiTimer -= Time.deltaTime;
        fatigueUITimer -= Time.deltaTime;
        if (statsUI) statsUI.SetActive(!HideBalloons && uiTimer > 0);
        if (fatigueUI) fatigueUI.SetActive(!HideBalloons && (uiTimer > 0 || fatigueUITimer > 0));
    }
}
