/*
 * Runs the character-select lobby: local controllers join and leave player slots, each slot shows
 * a head, a colour and a ready mark, and the screen moves between local offline play and Photon
 * rooms before it loads the game level. OnEnable starts a polling coroutine that reads Rewired
 * input every frame, refreshes the region, privacy and countdown text, and hands joins, cancels
 * and carousel input to their handlers. Shared lobby state travels as Photon events with small
 * byte codes, and OnEvent dispatches them; start, ship-size and challenge changes are accepted
 * only from the master client. Readiness flows from SetReady(controller) to a ready event, then
 * SetReady(event), CheckReadyPlayers, a countdown event and finally StartGame, which sets room
 * properties and loads the level. Every button change goes through SetButtonState, which a freeze
 * flag locks while the lobby moves to another server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using Rewired;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Player = Photon.Realtime.Player;

/// <summary>
/// Acts as a Photon callback target for connection, lobby, matchmaking, room and event callbacks
/// once OnEnable registers it with AddCallbackTarget. MonoBehaviourPun supplies the photonView that
/// the server-move RPC is sent through.
/// </summary>
public class PlayerSelectUI : MonoBehaviourPun, IConnectionCallbacks, ILobbyCallbacks, IMatchmakingCallbacks, IInRoomCallbacks, IOnEventCallback
{
    /// <summary>
    /// Only the master client calls LoadLevel with this name. The other clients follow because
    /// StartGame sets AutomaticallySyncScene before the load.
    /// </summary>
    public const string LevelName = "1_Game";

    [Serializable]
    public class PlayertUI
    {
        /// <summary>
        /// True when the slot belongs to a controller on this machine. Head scrolling and the
        /// master's head resend to newcomers only act on local slots.
        /// </summary>
        public bool isLocal;
        public GameObject playerSelectUI;
        public TextMeshProUGUI confirmLabel;
        public GameObject leftArrow;
        public GameObject rightArrow;
        public GameObject kickIcon;
        /// <summary>
        /// The children are the head objects. Any child whose name contains "Character" is skipped
        /// by every head method, so it is never hidden, shown or offered.
        /// </summary>
        [SerializeField]
        private Transform headsParent;
        public Image readyImage;
        public Image managerImage;

        public GameObject playerModel;
        public List<Renderer> playerRenderers;

        /// <summary>
        /// Holds the PlayerData.Id of the slot's owner, in the form user id + "-" + controller
        /// number. It is the key that head, colour and ready events use to find the slot.
        /// </summary>
        public string PlayerId { get; set; }
        /// <summary>
        /// Stores the last head applied to the slot. The master resends it when someone joins so
        /// the newcomer sees the current look.
        /// </summary>
        public string headId;

        /// <summary>
        /// Built by SetLocal, so SetLocal must run before SetRandomHead, SetHead or
        /// NextHead/PreviousHead. Until then the list is null.
        /// </summary>
        private List<GameObject> playerHeads;
        public bool isReady;

        /// <summary>
        /// Clears the host badge, the ready state and the label. OnEnable calls it on every slot
        /// before the lobby is rebuilt.
        /// </summary>
        public void Initialize()
        {
            SetHost(false);
            SetReady(false);
            confirmLabel.text = Singleton<Localization>.Instance.Get("UI-PlayerSelect-AnyKey");
        }

        /// <summary>
        /// Rebuilds the list of selectable heads on each call. A local slot lists only unlocked
        /// heads, while a remote slot lists all of them.
        /// </summary>
        public void SetLocal(bool status)
        {
            isLocal = status;

            playerHeads = new List<GameObject>();
            // Local players can pick only heads whose award is earned. For example, a head whose
            // name contains "Fox" stays out of the list until AwardType.HeadFox is achieved.
            if (status)
            {
                foreach (Transform head in headsParent)
                {
                    //Hide baby character in local player
                    if (head.name.Contains("Character"))
                        continue;

                    if (head.name.Contains("Slug") && !Singleton<AchievementsManager>.Instance.AwardAchieved(AwardType.HeadSlug))
                        continue;
                    if (head.name.Contains("Bucket") && !Singleton<AchievementsManager>.Instance.AwardAchieved(AwardType.HeadAlien))
                        continue;
                    if (head.name.Contains("Fox") && !Singleton<AchievementsManager>.Instance.AwardAchieved(AwardType.HeadFox))
                        continue;
                    if (head.name.Contains("Shark") && !Singleton<AchievementsManager>.Instance.AwardAchieved(AwardType.HeadShark))
                        continue;
                    if (head.name.Contains("Sloth") && !Singleton<AchievementsManager>.Instance.AwardAchieved(AwardType.HeadSloth))
                        continue;

                    playerHeads.Add(head.gameObject);
                }
            }
            else
            {
                // Remote slots list every head, including locked ones. SetHead(string) only shows
                // heads found in this list, so any head a remote player picked can still be
                // displayed.
                foreach (Transform head in headsParent)
                {
                    if (head.name.Contains("Character"))
                        continue;

                    playerHeads.Add(head.gameObject);
                }
            }
        }

        /// <summary>
        /// Hiding the slot (show false) deactivates the model and always hides the kick icon.
        /// Showing it enables the kick icon only on the master client, because kicking needs master
        /// rights.
        /// </summary>
        public void ShowUIElements(bool show = true)
        {
            if (playerModel)
                playerModel.SetActive(show);

            if (kickIcon != null && PhotonNetwork.IsMasterClient)
                kickIcon.SetActive(show);
            else if (kickIcon != null)
                kickIcon.SetActive(false);
        }

        /// <summary>
        /// Gives every renderer in the slot the same material, chosen by colorId. colorId must be a
        /// valid index into playerMaterials. The values come from slot order (UpdatePlayerColors)
        /// or controller id (AddLocalPlayer).
        /// </summary>
        public void SetColor(int colorId, List<Material> playerMaterials)
        {
            foreach (Renderer playerRenderer in playerRenderers)
            {
                playerRenderer.material = playerMaterials[colorId];
            }
        }

        /// <summary>
        /// Random.Range with int bounds excludes the upper bound, so with 4 heads it picks an index
        /// from 0 to 3. An empty playerHeads list would make the index access throw.
        /// </summary>
        public string SetRandomHead()
        {
            var headId = playerHeads[UnityEngine.Random.Range(0, playerHeads.Count)].name;
            return SetHead(headId);
        }

        /// <summary>
        /// Hides every head, then shows the entry in playerHeads whose name equals headId exactly.
        /// A null or unknown id leaves no head visible but is still stored and returned.
        /// </summary>
        public string SetHead(string headId)
        {
            foreach (Transform head in headsParent)
            {
                if (head.name.Contains("Character"))
                    continue;
                head.gameObject.SetActive(false);
            }

            foreach (GameObject head in playerHeads)
            {
                if (head.name.Equals(headId))
                {
                    head.SetActive(true);
                }
            }

            this.headId = headId;
            return headId;
        }

        /// <summary>
        /// Index-based variant used when scrolling. It plays the scroll sound and assumes headIndex
        /// is within playerHeads.
        /// </summary>
        public string SetHead(int headIndex)
        {
            AudioManager.PlayUISound(UISound.HeadScroll);
            foreach (Transform head in headsParent)
            {
                if (head.name.Contains("Character"))
                    continue;
                head.gameObject.SetActive(false);
            }

            playerHeads[headIndex].SetActive(true);
            headId = playerHeads[headIndex].name;
            return playerHeads[headIndex].name;
        }

        /// <summary>
        /// Moves forward and wraps around. With 3 heads and the current one at index 2, the index
        /// becomes 3 and wraps to 0. An id not in the list gives FindIndex -1, which becomes 0, the
        /// first head.
        /// </summary>
        public string NextHead(string currentHeadId)
        {
            int currentIndex = playerHeads.FindIndex(obj => obj.name.Equals(currentHeadId));
            currentIndex++;
            if (currentIndex >= playerHeads.Count)
            {
                currentIndex = 0;
            }

            return SetHead(currentIndex);
        }

        /// <summary>
        /// Moves backward and wraps around. At index 0 the index becomes -1 and wraps to Count-1.
        /// An unknown id gives -1, which becomes -2 and also wraps to the last head.
        /// </summary>
        public string PreviousHead(string currentHeadId)
        {
            int currentIndex = playerHeads.FindIndex(obj => obj.name.Equals(currentHeadId));
            currentIndex--;
            if (currentIndex < 0)
            {
                currentIndex = playerHeads.Count - 1;
            }

            return SetHead(currentIndex);
        }

        public void SetHost(bool isHost)
        {
            managerImage.gameObject.SetActive(isHost);
        }

        public void SetReady(bool isReady)
        {
            this.isReady = isReady;
            readyImage.gameObject.SetActive(isReady);
        }
    }

    /// <summary>
    /// The scene references below are assigned in the inspector.
    /// </summary>
    public TextMeshProUGUI continueText;
    public TextMeshProUGUI offlineModeText;
    public TextMeshProUGUI notificationText;
    public RectTransform notificationImage;
    public FriendInviteUI friendInviteWindow;
    public LoadingUI loadingUI;
    public CarouselUI shipSizeCarousel;
    public TextMeshProUGUI regionText;
    /// <summary>
    /// Indexed by colour id. Every index that UpdatePlayerColors or AddLocalPlayer can produce must
    /// exist in this list.
    /// </summary>
    public List<Material> playerMaterials;
    public int localPlayersCount = 0;
    public CharacterSelectionVFXManager scenarioVFXManager;
    public GameObject playersInfo;

    public GameObject buttonWeeklyChallenge;
    public GameObject buttonShipSize;
    public GameObject buttonStartMatchmaking;
    public GameObject buttonCancelMatchmaking;
    public GameObject buttonGoOffline;
    public GameObject buttonMakePrivate;
    public GameObject buttonMakePublic;
    public GameObject buttonInviteFriends;
    public GameObject buttonStartMatch;
    public GameObject buttonBackToMenu;
    public GameObject buttonBackToSelection;
    public GameObject buttonCancelCountdown;

    public Toggle challengeToggle;
    public GameObject challengeBalloon;
    public TextMeshProUGUI challengeBaloonTitle;
    public TextMeshProUGUI challengeBaloonText;
    public Color challengeButtonHighlightColor;
    public Color challengeButtonBGColor;
    public Color originalButtonColor;

    /// <summary>
    /// Mirrors NetworkConnect's status through UpdateNetworkStatus. Only while it is Disconnected
    /// does UpdateRoutine look for controllers joining or leaving.
    /// </summary>
    public NetworkStatus networkStatus = NetworkStatus.Disconnected;

    /// <summary>
    /// The fixed slots. A slot's position in this list is the colour id the master assigns in
    /// UpdatePlayerColors.
    /// </summary>
    public List<PlayertUI> playerUIs = new List<PlayertUI>();
    /// <summary>
    /// Every player shown in the lobby, local and remote. Slots are found by matching PlayerData.Id
    /// to PlayertUI.PlayerId.
    /// </summary>
    public List<PlayerData> players = new List<PlayerData>();
    public List<PlayerData> localPlayers = new List<PlayerData>(); // localPlayer stores the players that are connected to this instance to the network lobby

    /// <summary>
    /// Set by CheckReadyPlayers and read one second later by WaitForReadyFeedbackAndStart, so a
    /// player who un-readies within that second stops the countdown.
    /// </summary>
    private bool canStartGame;
    /// <summary>
    /// Latches once any local player exists, so the continue-text pulse in ShowPlayerUI is started
    /// only once.
    /// </summary>
    private bool canStartMatchmaking;
    /// <summary>
    /// True from a countdown start until a cancel. While it is set, joining, leaving and head
    /// changes are blocked, and the room is kept closed.
    /// </summary>
    private bool gameIsStarting;

    /// <summary>
    /// Active means visible and clickable. Inactive means visible but greyed and not clickable.
    /// Hidden means the GameObject is deactivated.
    /// </summary>
    private enum ButtonState
    {
        Active,
        Inactive,
        Hidden
    }

    private Color activeTextColor = Color.white;
    private Color inactiveTextColor = Color.grey;

    /// <summary>
    /// The next whole second that plays the countdown sound. It counts down from 5, so ticks sound
    /// at 5, 4, 3, 2, 1 and 0.
    /// </summary>
    private int countdownTemp = 5;
    /// <summary>
    /// Seconds left in the countdown. It starts at countdown and is clamped at 0.
    /// </summary>
    private float startTimer;
    /// <summary>
    /// Countdown length in seconds. The master fires the start event when animationTimer seconds
    /// remain, 6 seconds in.
    /// </summary>
    private const float countdown = 8;

    private float timeReturnMainMenu = 15f;
    /// <summary>
    /// Doubles as the remaining time that triggers the start and as the jump-ship wait inside
    /// StartGame.
    /// </summary>
    private const float animationTimer = 2;
    private float idleTimer;

    /// <summary>
    /// Latches for the edge detection in AnyLeftButtonPressed and AnyRightButtonPressed. They stay
    /// set until every player's stick returns inside the threshold.
    /// </summary>
    private bool inputWasRight;
    private bool inputWasLeft;

    /// <summary>
    /// Chooses between a random public room and a private room when the lobby is entered. It also
    /// restores the room's visibility after a cancelled countdown.
    /// </summary>
    public bool isPrivate;

    private bool offline;
    /// <summary>
    /// Loaded from the DebugOptions resource. When set, the online matchmaking and invite buttons
    /// start greyed out.
    /// </summary>
    private bool forceOffline;

    /// <summary>
    /// Handles of the looping warp sounds. Each loop is stopped before the other one starts, and
    /// StartGame stops both.
    /// </summary>
    private int warpSoundId;
    private int warpCancelSoundId;

    #region PhotonEvents
    /// <summary>
    /// Event codes sent with RaiseEvent and dispatched in OnEvent. Every client must use the same
    /// values.
    /// </summary>
    private readonly byte StartCountdownPhotonEvent = 0;
    private readonly byte StartGamePhotonEvent = 1;
    private readonly byte ChangeHeadPhotonEvent = 2;
    private readonly byte ChangeColorPhotonEvent = 3;
    private readonly byte ChangeShipSizePhotonEvent = 4;
    private readonly byte SetReadyPhotonEvent = 5;
    private readonly byte WeeklyChallengeEvent = 6;
    #endregion

    /// <summary>
    /// While true, SetButtonState does nothing. This keeps all buttons hidden during a server move
    /// until the saved states are restored.
    /// </summary>
    private bool freezeButtonsState;
    /// <summary>
    /// The buttons that SaveButtonsState, LoadButtonsState and SetAllButtonsState act on. Awake
    /// fills it, so it exists before any save or restore.
    /// </summary>
    private List<GameObject> buttons;
    private Dictionary<GameObject, ButtonState> savedButtonsState = new Dictionary<GameObject, ButtonState>();

    /// <summary>
    /// Set by MakePublic before a server move. OnJoinedRoom uses it once to turn isPrivate back to
    /// false and then clears it.
    /// </summary>
    public bool makePublic;

    private DialogWindow AFKWindow;
    private DialogWindow disconnectedWindow;
    /// <summary>
    /// Seconds since any controller last pressed a button while networked. Update warns at 150 and
    /// disconnects at 180.
    /// </summary>
    private float AFKTimer;

    void Awake()
    {
        // Raises how many times Photon resends an unacknowledged reliable command before it
        // disconnects, and how many of those resends go out quickly.
        PhotonNetwork.MaxResendsBeforeDisconnect = 10;
        PhotonNetwork.QuickResends = 3;

        // Hover and click sounds are attached over several frames rather than all in Awake.
        StartCoroutine(CreateHoverAudio());

        // Every button listed here must be non-null with a Button component. SaveButtonsState
        // reads each one, and LoadButtonsState looks each one up in the saved dictionary.
        buttons = new List<GameObject>()
        {
            buttonWeeklyChallenge, buttonShipSize,
            buttonStartMatchmaking, buttonCancelMatchmaking, buttonGoOffline,
            buttonMakePrivate, buttonMakePublic, buttonInviteFriends,
            buttonStartMatch, buttonBackToMenu, buttonBackToSelection,
            buttonCancelCountdown
        };
    }

    /// <summary>
    /// Adds an EventTrigger to every child Button, inactive ones included. Pointer enter and
    /// gamepad select both play the hover sound and select the button, and submit plays the click
    /// sound.
    /// </summary>
    IEnumerator CreateHoverAudio()
    {
        Button[] buttonArray = GetComponentsInChildren<Button>(true);
        for (int i = 0; i < buttonArray.Length; i++)
        {
            var button = buttonArray[i];
            if (!button)
                continue;

            EventTrigger trigger = button.gameObject.AddComponent<EventTrigger>();
            // Waits one frame after each button, so with N buttons the setup is spread over N
            // frames.
            yield return 1;
            
            var entries = new List<EventTriggerType>() { EventTriggerType.PointerEnter, EventTriggerType.Select };
            foreach (var type in entries)
            {
                EventTrigger.Entry entry = new EventTrigger.Entry();
                entry.eventID = type;
                // The lambda captures the loop-local button variable, so each listener selects its
                // own button. Buttons whose name contains "Arrow" only play the sound and do not
                // take focus, so hovering a carousel arrow leaves its parent selected.
                entry.callback.AddListener(delegate (BaseEventData data)
                {
                    AudioManager.PlayUISound(UISound.HoverOver);
                    if (EventSystem.current != null)
                    {
                        if (!button.gameObject.name.Contains("Arrow"))
                        {
                            button.Select();
                            button.OnSelect(null);
                        }
                    }
                });
                trigger.triggers.Add(entry);
            }

            //Submit
            EventTrigger.Entry submitEntry = new EventTrigger.Entry();
            submitEntry.eventID = EventTriggerType.Submit;
            submitEntry.callback.AddListener(delegate (BaseEventData data)
            {
                AudioManager.PlayUISound(UISound.StandardClick);
            });
            trigger.triggers.Add(submitEntry);
        }
    }


    /// <summary>
    /// Resets the lobby to a single local player each time the screen opens. It drops any old
    /// connection, wires up Photon, network-status and carousel callbacks, chooses the Photon
    /// identity and starts the polling coroutines.
    /// </summary>
    private void OnEnable()
    {
        ChallengeManager.Instance.ActivateChallenges(true);
        challengeBaloonText.text = ChallengeManager.Instance.GetWeeklyChallengeText();
        challengeBaloonTitle.text = ChallengeManager.Instance.GetWeeklyChallengeTitle();
        forceOffline = Resources.Load<DebugOptions>("DebugOptions").ForceOffline;

        SetInitialButtons();

        InitializeCarrousel();

        // Sends the localisation key to the label's UpdateKey receiver, which makes the start
        // button read "get ready".
        buttonStartMatch.GetComponentInChildren<TextMeshProUGUI>().SendMessage("UpdateKey", "UI-PlayerSelect-GetReady");

        // A connection left over from an earlier visit is dropped, so matchmaking always starts
        // from a disconnected state.
        if (PhotonNetwork.IsConnected)
            NetworkConnect.instance.Disconnect();

        PhotonNetwork.AddCallbackTarget(this);
        NetworkConnect.instance.OnNetworkStatusUpdate += UpdateNetworkStatus;

        shipSizeCarousel.OnChangeCallback += CheckForShipSizeChange;

        challengeBalloon.SetActive(false);
        // The weekly challenge button stays hidden until its award is earned. SetInitialButtons
        // only turns it on in that case.
        if (!Singleton<AchievementsManager>.Instance.AwardAchieved(AwardType.WeeklyChallenge))
        {
            SetButtonState(buttonWeeklyChallenge, ButtonState.Hidden);
        }

        // With Steam, the Photon user id is the Steam ID, which makes player ids (user id + "-" +
        // controller number) distinct between machines.
        if (SteamManager.Initialized)
        {
            PhotonNetwork.LocalPlayer.NickName = SteamFriends.GetPersonaName();
            PhotonNetwork.AuthValues = new AuthenticationValues(SteamUser.GetSteamID().ToString()); //Hash needs to be uniquek so we use steamid
        }
        else
        {
            // Without Steam, both the nickname and the Photon user id are the fixed string from
            // GetRandomName.
            PhotonNetwork.LocalPlayer.NickName = GetRandomName();
            PhotonNetwork.AuthValues = new AuthenticationValues(PhotonNetwork.LocalPlayer.NickName);
        }

        //Make sure player UIs are not showing ghostly shadows of previous players
        foreach (var player in players)
        {
            // Runs before players.Clear below, because ShowPlayerUI(false) finds each slot by the
            // player's id.
            ShowPlayerUI(player.Id, false);
        }

        //Clear the UI data before we get to work to wipe out all the previous players
        foreach (var playerUI in playerUIs)
        {
            playerUI.Initialize();
        }

        players.Clear();
        MultiplayerManager.instance.LocalPlayerDatas.Clear();
        offlineModeText.SendMessage("UpdateKey", "UI-PlayerSelect-PrivateGame");
        WaitingForPlayersUI();

        localPlayersCount = 0;
        // Resets the per-visit state so a second opening does not carry flags over from the last
        // one.
        idleTimer = timeReturnMainMenu;
        canStartMatchmaking = false;
        canStartGame = false;
        gameIsStarting = false;

        isPrivate = false;
        networkStatus = NetworkStatus.Disconnected;

        // The controller that drove the main menu becomes the first local player and gets the
        // first free slot.
        AddLocalPlayer(Singleton<MainMenu>.Instance.controllingPlayer);

        StartCoroutine(UpdateRoutine());
        StartCoroutine(CheckForInvite());
    }

    /// <summary>
    /// Offers ship sizes according to earned awards: SMALL only, then MEDIUM and ANY with the
    /// medium award, then LARGE as well with the large award. Afterwards it restores the size saved
    /// under the "shipSize" preference.
    /// </summary>
    private void InitializeCarrousel()
    {
        if (Singleton<AchievementsManager>.Instance.AwardAchieved(AwardType.SizeLarge))
        {
            shipSizeCarousel.Initialize("SMALL", new List<string>() { "SMALL", "MEDIUM", "LARGE", "ANY" });
        }
        else if (Singleton<AchievementsManager>.Instance.AwardAchieved(AwardType.SizeMedium))
        {
            shipSizeCarousel.Initialize("SMALL", new List<string>() { "SMALL", "MEDIUM", "ANY" });
        }
        else
        {
            shipSizeCarousel.Initialize("SMALL", new List<string>() { "SMALL" });
        }

        shipSizeCarousel.SetValue(PlayerPrefs.GetString("shipSize", "SMALL"));
    }

    /// <summary>
    /// Waits one frame, then starts private matchmaking when a friend-invite connection parameter
    /// is pending. UpdateNetworkStatus later joins the invite room.
    /// </summary>
    IEnumerator CheckForInvite()
    {
        yield return 1;
        if (!string.IsNullOrEmpty(Singleton<FriendInviteListener>.Instance.connectionParam))
        {
            isPrivate = true;
            StartMatchmaking();
        }
    }

    /// <summary>
    /// Undoes the registrations made in OnEnable so a disabled screen gets no Photon or status
    /// callbacks. It also clears any pending invite.
    /// </summary>
    public void OnDisable()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
        NetworkConnect.instance.OnNetworkStatusUpdate -= UpdateNetworkStatus;

        shipSizeCarousel.OnChangeCallback -= CheckForShipSizeChange;

        if (Singleton<FriendInviteListener>.SingletonInScene)
            Singleton<FriendInviteListener>.Instance.ResetFriendInvite();
    }

    /// <summary>
    /// Dispatches lobby events by code. Start, ship-size and challenge events go through
    /// IsFromMasterClient. Head, colour and ready events are applied from any sender, and
    /// StartCountdown checks the sender itself.
    /// </summary>
    public void OnEvent(EventData photonEvent)
    {
        byte eventCode = photonEvent.Code;
        if (eventCode == StartCountdownPhotonEvent)
        {
            // The countdown handler checks the sender only when starting, because any player's
            // un-ready can cancel it.
            StartCountdown(photonEvent);
        }
        else if (eventCode == StartGamePhotonEvent)
        {
            if (IsFromMasterClient(photonEvent))
                StartCoroutine(StartGame());
        }
        else if (eventCode == ChangeHeadPhotonEvent)
        {
            ChangeHead(photonEvent);
        }
        else if (eventCode == ChangeColorPhotonEvent)
        {
            ChangeColor(photonEvent);
        }
        else if (eventCode == ChangeShipSizePhotonEvent)
        {
            if (IsFromMasterClient(photonEvent))
                ChangeShipSize(photonEvent);
        }
        else if (eventCode == SetReadyPhotonEvent)
        {
            SetReady(photonEvent);
        }
        else if (eventCode == WeeklyChallengeEvent)
        {
            if (IsFromMasterClient(photonEvent))
                SetWeeklyChallengeEvent(photonEvent);
        }
    }

    /// <summary>
    /// In offline mode every event counts as coming from the master. Otherwise the sender's actor
    /// number must equal the current master client's.
    /// </summary>
    private bool IsFromMasterClient(EventData photonEvent)
    {
        if (PhotonNetwork.OfflineMode)
            return true;
        return PhotonNetwork.MasterClient != null && photonEvent.Sender == PhotonNetwork.MasterClient.ActorNumber;
    }

    /// <summary>
    /// Always returns "Player". OnEnable also uses it as the Photon user id when Steam is not
    /// initialised.
    /// </summary>
    private string GetRandomName()
    {
        return "Player";
    }

    public void OpenFriendList()
    {
        friendInviteWindow.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns gamepad focus to the invite button so navigation continues from where the list was
    /// opened.
    /// </summary>
    public void CloseFriendList()
    {
        friendInviteWindow.gameObject.SetActive(false);
        if (EventSystem.current)
            EventSystem.current.SetSelectedGameObject(buttonInviteFriends);
    }

    /// <summary>
    /// Shows the waiting state. Online it uses the waiting-for-players text, otherwise the text is
    /// blank. It also resets the timer and brings back the player info and ship-size carousel.
    /// </summary>
    void WaitingForPlayersUI()
    {
        gameIsStarting = false;
        if (PhotonNetwork.IsConnected && !PhotonNetwork.OfflineMode)
            continueText.SendMessage("UpdateKey", "UI-PlayerSelect-WaitingPlayers");
        else
            continueText.text = string.Empty;

        startTimer = countdown;
        scenarioVFXManager.AnimateLoading(false);
        playersInfo.gameObject.SetActive(true);
        shipSizeCarousel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hover handler for the challenge button. Hiding is ignored while the challenge toggle is on,
    /// so the balloon stays up whenever the challenge is active.
    /// </summary>
    public void ShowChallengeBalloon(bool show)
    {
        if (!show && challengeToggle.isOn)
            return;

        challengeBalloon.SetActive(show);
    }

    /// <summary>
    /// Receives the master's challenge toggle; data[0] is the bool. It applies the toggle locally
    /// without re-broadcasting.
    /// </summary>
    public void SetWeeklyChallengeEvent(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;
        bool challengeActivation = (bool)data[0];
        challengeToggle.isOn = challengeActivation;
        SetWeeklyChallenge();
    }

    /// <summary>
    /// Flips the toggle, has the master broadcast it together with a LARGE ship size, then applies
    /// the local UI change.
    /// </summary>
    public void ToggleWeeklyChallenge()
    {
        challengeToggle.isOn = !challengeToggle.isOn;
        CheckForWeeklyChallengeActivation();
        SetWeeklyChallenge();
    }

    /// <summary>
    /// The challenge always uses the LARGE ship. While the toggle is on, the size is forced and
    /// locked, and the start button is recoloured; turning it off reverses both.
    /// </summary>
    public void SetWeeklyChallenge()
    {
        if (challengeToggle.isOn)
        {
            challengeBalloon.SetActive(true);
            shipSizeCarousel.SetValue("LARGE");
            SetButtonState(buttonShipSize, ButtonState.Inactive);
            ColorBlock cb = buttonStartMatch.GetComponent<Button>().colors;
            cb.highlightedColor = challengeButtonHighlightColor;
            buttonStartMatch.GetComponent<Button>().colors = cb;
            buttonStartMatch.GetComponentInChildren<Image>().color = challengeButtonBGColor;
        }
        else
        {
            // Keeps the balloon showing while the challenge button itself is selected, since it
            // acts as that button's tooltip.
            if (EventSystem.current.currentSelectedGameObject != buttonWeeklyChallenge)
            {
                challengeBalloon.SetActive(false);
            }
            SetButtonState(buttonShipSize, ButtonState.Active); 
            ColorBlock cb = buttonStartMatch.GetComponent<Button>().colors;
            cb.highlightedColor = originalButtonColor;
            buttonStartMatch.GetComponent<Button>().colors = cb;
            buttonStartMatch.GetComponentInChildren<Image>().color = originalButtonColor;
        }
    }

    /// <summary>
    /// Starts the starting-state look: it resets the timer, plays the warp sound, mutes the item
    /// sound bus and hides the player info and carousel.
    /// </summary>
    void GameIsStartingUI()
    {
        startTimer = countdown;
        gameIsStarting = true;
        scenarioVFXManager.AnimateLoading(true);
        AudioManager.PlayOneShot("event:/02_UI/02_Main_Menu/warp", transform.position);
        AudioManager.MuteBus("Sfx/05_Items");
        playersInfo.gameObject.SetActive(false);
        shipSizeCarousel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Polls once per frame for the screen's lifetime. It refreshes region and privacy text,
    /// handles cancel and carousel input, gates the start button, and runs the countdown that ends
    /// in the start event.
    /// </summary>
    IEnumerator UpdateRoutine()
    {
        while (true)
        {
            yield return 1;

            // Uses the connected cloud region when online, otherwise the saved "photonRegion"
            // preference. The region code picks a localisation key, e.g. "UI-Settings-Region-"
            // followed by the upper-cased code.
            if (PhotonNetwork.IsConnected && !PhotonNetwork.OfflineMode && !string.IsNullOrEmpty(PhotonNetwork.CloudRegion))
                regionText.text = Singleton<Localization>.Instance.Get("UI-Settings-Region") + ": " + Singleton<Localization>.Instance.Get("UI-Settings-Region-" + PhotonNetwork.CloudRegion.ToUpper());
            else if (PlayerPrefs.HasKey("photonRegion"))
                regionText.text = Singleton<Localization>.Instance.Get("UI-Settings-Region") + ": " + Singleton<Localization>.Instance.Get("UI-Settings-Region-" + PlayerPrefs.GetString("photonRegion").ToUpper());
            else
                regionText.text = string.Empty;

            // Adds the measured ping when NetworkConnect has one for the current region. The text
            // then ends like "( 42 ms )".
            if (PhotonNetwork.IsConnected && !string.IsNullOrEmpty(PhotonNetwork.CloudRegion) && NetworkConnect.pings.ContainsKey(PhotonNetwork.CloudRegion.ToLower()))
            {
                regionText.text += " ( " + NetworkConnect.pings[PhotonNetwork.CloudRegion.ToLower()] + " ms )";
            }

            // True if any local slot is ready. The menu controller's cancel uses it to un-ready.
            bool ready = playerUIs.Find(o => o.isReady && o.isLocal) != null;
            // Controllers can join or leave only while disconnected. Online rosters come from room
            // events instead.
            if (networkStatus == NetworkStatus.Disconnected)
                LookForLocalPlayers();

            // Cancel from the menu controller checks three cases in order: close the friend list,
            // else cancel the countdown, else toggle every local player's ready state.
            if (Singleton<MainMenu>.Instance.controllingPlayer.GetButtonDown("Cancel"))
            {
                if (friendInviteWindow.gameObject.activeSelf)
                {
                    CloseFriendList();
                }
                else if (gameIsStarting)
                {
                    CancelCountdown();
                }
                else if (ready)
                {
                    // SetReady toggles, so this turns every currently ready local player back to
                    // not ready.
                    foreach (var playerData in MultiplayerManager.instance.LocalPlayerDatas)
                    {
                        SetReady(playerData.ControllerId);
                    }
                }
            }

            // Cancel from any of the first four controllers plays the return sound and can also
            // stop a countdown.
            if (ButtonPressedAnyPlayer("Cancel"))
            {
                AudioManager.PlayUISound(UISound.Return);
                if (gameIsStarting)
                {
                    CancelCountdown();
                }
            }

            // Offline/Local / Public / Private texts
            if (!PhotonNetwork.IsConnected || PhotonNetwork.OfflineMode)
                offlineModeText.SendMessage("UpdateKey", "UI-PlayerSelect-LocalGame");
            else if (PhotonNetwork.InRoom && PhotonNetwork.CurrentRoom.IsVisible && !PhotonNetwork.OfflineMode)
                offlineModeText.SendMessage("UpdateKey", "UI-PlayerSelect-PublicGame");
            else if (PhotonNetwork.InRoom && !PhotonNetwork.CurrentRoom.IsVisible && !PhotonNetwork.OfflineMode)
                offlineModeText.SendMessage("UpdateKey", "UI-PlayerSelect-PrivateGame");



            // Runs every frame, so the privacy buttons follow room visibility and master changes
            // without any other caller.
            CheckPrivacyButtonsVisibility();

            if (!gameIsStarting)
            {
                // Head scrolling is locked during the countdown so the shown head cannot change
                // after players are ready.
                CheckForChangeCategoryInput();
            }

            //Check for left/right input here to change things in carrousel
            if (AnyLeftButtonPressed())
            {
                // Left and right input is sent to a carousel under the selected object, such as
                // the ship-size carousel. Other selected buttons ignore it.
                if (EventSystem.current.currentSelectedGameObject != null)
                {
                    CarouselUI selectedCarousel = EventSystem.current.currentSelectedGameObject.GetComponentInChildren<CarouselUI>();
                    if (selectedCarousel != null)
                    {
                        selectedCarousel.InputLeft();
                    }
                }
            }

            if (AnyRightButtonPressed())
            {
                if (EventSystem.current.currentSelectedGameObject != null)
                {
                    CarouselUI selectedCarousel = EventSystem.current.currentSelectedGameObject.GetComponentInChildren<CarouselUI>();
                    if (selectedCarousel != null)
                    {
                        selectedCarousel.InputRight();
                    }
                }
            }

            // Game Starting - Timer
            if (networkStatus == NetworkStatus.JoinedRoom)
            {
                // Online, a room with only this client keeps the start button greyed with a
                // waiting-for-one-more message. It turns active again once a second client joins.
                // The interactable checks stop it being reset every frame.
                if (buttonStartMatch.activeSelf && !PhotonNetwork.OfflineMode)
                {
                    if (PhotonNetwork.CurrentRoom.PlayerCount <= 1)
                    {
                        if (buttonStartMatch.GetComponent<Button>().interactable)
                        {
                            SetButtonState(buttonStartMatch, ButtonState.Inactive);
                            continueText.text = Singleton<Localization>.Instance.Get("UI-PlayerSelect-WaitingForAtLeastOnePlayer");
                        }
                    }
                    else
                    {
                        if (!buttonStartMatch.GetComponent<Button>().interactable)
                        {
                            SetButtonState(buttonStartMatch, ButtonState.Active);
                            continueText.text = Singleton<Localization>.Instance.Get("UI-PlayerSelect-WaitingPlayers");
                        }
                    }
                }

                // The room is closed and hidden every frame during the countdown so nobody can
                // join after players readied. StartCountdown reopens it on cancel.
                if (gameIsStarting)
                {
                    PhotonNetwork.CurrentRoom.IsOpen = false;
                    PhotonNetwork.CurrentRoom.IsVisible = false;
                    // Counts down from 8. For example, after 6.1 seconds startTimer is 1.9, which
                    // is at or below animationTimer (2) and triggers the start.
                    startTimer = Mathf.Clamp(startTimer - Time.deltaTime, 0, 20);
                    continueText.text = Singleton<Localization>.Instance.Get("UI-PlayerSelect-GameStarting").Replace("{x}", startTimer.ToString("0"));
                    // In the last two seconds cancelling is greyed out, because the start event is
                    // about to go out.
                    if (startTimer <= animationTimer)
                    {
                        SetButtonState(buttonCancelCountdown, ButtonState.Inactive);
                    }

                    // Only the master raises the start event, and it sends it to everyone
                    // including itself. From then on this coroutine stays in the inner loop, which
                    // only ticks the timer text and countdown sounds until the level load replaces
                    // the scene.
                    if (PhotonNetwork.IsMasterClient && startTimer <= animationTimer)
                    {
                        PhotonNetwork.RaiseEvent(StartGamePhotonEvent, null, new RaiseEventOptions() { Receivers = ReceiverGroup.All }, new SendOptions() { Reliability = true });
                        while (true)
                        {
                            yield return 1;
                            startTimer = Mathf.Clamp(startTimer - Time.deltaTime, 0, 20);
                            continueText.text = Singleton<Localization>.Instance.Get("UI-PlayerSelect-GameStarting").Replace("{x}", startTimer.ToString("0"));
                            // Plays a tick when the rounded timer reaches the next expected
                            // second. For example, at 4.6 seconds, round gives 5, which matches
                            // countdownTemp 5, so it ticks and expects 4 next.
                            if (countdownTemp == Mathf.RoundToInt(startTimer))
                            {
                                countdownTemp--;
                                AudioManager.PlayUISound(UISound.Countdown);
                            }
                        }
                    }
                    else
                    {
                        // Non-master clients tick the same sounds from their own timer while they
                        // wait for the master's start event.
                        if (countdownTemp == Mathf.RoundToInt(startTimer))
                        {
                            countdownTemp--;
                            AudioManager.PlayUISound(UISound.Countdown);
                        }
                    }
                }
            } // End JoinedRoom
        }
    }

    /// <summary>
    /// The single place where button state changes. It sets visibility, interactable and text
    /// colour, does the same to carousel buttons inside, and can also select the button. Null
    /// buttons are ignored, and nothing changes while freezeButtonsState is set.
    /// </summary>
    private void SetButtonState(GameObject button, ButtonState state = ButtonState.Active, bool selectButton = false)
    {
        if (button == null || freezeButtonsState)
            return;

        // A button with a "[CTN] Carousel" child also enables or disables the carousel's arrow
        // buttons, so a greyed ship-size button cannot still be scrolled.
        var carousel = button.transform.Find("[CTN] Carousel");
        if (carousel)
        {
            var carouselButtons = carousel.GetComponentsInChildren<Button>();
            foreach (var carouselButton in carouselButtons)
            {
                carouselButton.interactable = state == ButtonState.Active;
            }
        }

        var text = button.GetComponentInChildren<TextMeshProUGUI>();
        var btn = button.GetComponent<Button>();
        switch (state)
        {
            case ButtonState.Active:
                button.SetActive(true);
                btn.interactable = true;
                text.color = activeTextColor;
                break;
            case ButtonState.Inactive:
                button.SetActive(true);
                btn.interactable = false;
                text.color = inactiveTextColor;
                break;
            case ButtonState.Hidden:
                button.SetActive(false);
                btn.interactable = false;
                text.color = inactiveTextColor;
                break;
        }

        // Greying a button can colour the balloon's text, so this sets it back to the active
        // colour after every change.
        challengeBalloon.GetComponentInChildren<TextMeshProUGUI>().color = activeTextColor;

        // Select plus OnSelect gives the button gamepad focus and its selected visual in the same
        // frame.
        if (selectButton)
        {
            btn.Select();
            btn.OnSelect(null);
        }
    }

    /// <summary>
    /// The host of a visible online room sees only "make private", and the host of a hidden room
    /// only "make public". Everyone else, and every offline client, sees neither.
    /// </summary>
    private void CheckPrivacyButtonsVisibility()
    {
        if (PhotonNetwork.IsConnected && !PhotonNetwork.OfflineMode && PhotonNetwork.InRoom && PhotonNetwork.IsMasterClient)
        {
            SetButtonState(buttonMakePrivate, PhotonNetwork.CurrentRoom.IsVisible ? ButtonState.Active : ButtonState.Hidden);
            SetButtonState(buttonMakePublic, PhotonNetwork.CurrentRoom.IsVisible ? ButtonState.Hidden : ButtonState.Active);
        }
        else
        {
            SetButtonState(buttonMakePrivate, ButtonState.Hidden);
            SetButtonState(buttonMakePublic, ButtonState.Hidden);
        }
    }

    /// <summary>
    /// Sets the disconnected baseline: ship size is selected by default, online buttons are active
    /// unless offline is forced, and network-only buttons are hidden. Most flows call it first and
    /// then override a few buttons.
    /// </summary>
    private void SetInitialButtons()
    {
        FindObjectOfType<InitializeInputSettings>().defaultButton = buttonShipSize.GetComponent<Button>();

        if (forceOffline)
        {
            SetButtonState(buttonInviteFriends, ButtonState.Inactive);
            SetButtonState(buttonStartMatchmaking, ButtonState.Inactive);
        }
        else
        {
            SetButtonState(buttonInviteFriends, ButtonState.Active);
            SetButtonState(buttonStartMatchmaking, ButtonState.Active);
        }

        SetButtonState(buttonGoOffline, ButtonState.Hidden);
        SetButtonState(buttonMakePublic, ButtonState.Hidden);
        SetButtonState(buttonMakePrivate, ButtonState.Hidden);
        SetButtonState(buttonCancelMatchmaking, ButtonState.Hidden);
        SetButtonState(buttonCancelCountdown, ButtonState.Hidden);
        SetButtonState(buttonShipSize, ButtonState.Active, true);
        if (Singleton<AchievementsManager>.Instance.AwardAchieved(AwardType.WeeklyChallenge))
        {
            SetButtonState(buttonWeeklyChallenge, ButtonState.Active);
        }
        SetButtonState(buttonBackToMenu, ButtonState.Active);
        SetButtonState(buttonStartMatch, ButtonState.Active);
    }

    /// <summary>
    /// Does nothing unless the cancel button is active and enabled, so a hidden cancel button
    /// blocks it. Otherwise it toggles every local player's ready state, which broadcasts the
    /// countdown cancel. In offline mode it also disconnects.
    /// </summary>
    public void CancelCountdown()
    {
        if (!buttonCancelCountdown.GetComponent<Button>().IsActive())
            return;

        foreach (var playerData in MultiplayerManager.instance.LocalPlayerDatas)
        {
            SetReady(playerData.ControllerId); // CancelReady
        }

        if (PhotonNetwork.OfflineMode)
        {
            NetworkConnect.instance.Disconnect();
        }
    }

    /// <summary>
    /// Clients are limited to the master's chosen size. The carousel is rebuilt with that one
    /// value, so scrolling cannot pick anything else.
    /// </summary>
    private void ChangeShipSize(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;
        string shipSize = (string)data[0];
        shipSizeCarousel.Initialize(shipSize, new List<string>() { shipSize });
    }

    /// <summary>
    /// Applies a ready flag (data[0] player id, data[1] ready) to the matching slot. The master, or
    /// an offline client, then checks whether everyone is ready.
    /// </summary>
    private void SetReady(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;
        string playerId = (string)data[0];
        bool isReady = (bool)data[1];

        foreach (var playerUI in playerUIs)
        {
            if (playerUI.PlayerId == playerId)
            {
                playerUI.SetReady(isReady);
            }
        }

        if (PhotonNetwork.IsMasterClient || PhotonNetwork.OfflineMode)
        {
            CheckReadyPlayers();
        }
    }

    /// <summary>
    /// Starting (data[0] true) is accepted only from the master. Cancelling (false) is accepted
    /// from anyone, because any player's un-ready sends it.
    /// </summary>
    private void StartCountdown(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;
        bool isStarting = (bool)data[0];
        if (isStarting && !IsFromMasterClient(photonEvent))
            return;
        if (isStarting)
        {
            // Starting swaps the cancel-warp loop for the warp loop, hides the player info, locks
            // the lobby buttons and gives focus to the cancel-countdown button.
            scenarioVFXManager.OpenWarpStart();
            AudioManager.StopLoop(warpCancelSoundId);
            warpSoundId = AudioManager.PlayLoop("event:/02_UI/02_Main_Menu/warp", transform);

            playersInfo.gameObject.SetActive(false);
            startTimer = countdown;
            gameIsStarting = true;

            // Online, matchmaking is already done, so its button is hidden. Offline it is only
            // greyed, and the go-offline button is hidden instead.
            if (!PhotonNetwork.OfflineMode)
            {
                SetButtonState(buttonStartMatchmaking, ButtonState.Hidden);
                SetButtonState(buttonGoOffline, ButtonState.Inactive);
            }
            else
            {
                SetButtonState(buttonGoOffline, ButtonState.Hidden);
                SetButtonState(buttonStartMatchmaking, ButtonState.Inactive);
            }

            SetButtonState(buttonStartMatch, ButtonState.Hidden);
            SetButtonState(buttonShipSize, ButtonState.Inactive);
            if (Singleton<AchievementsManager>.Instance.AwardAchieved(AwardType.WeeklyChallenge))
            {
                SetButtonState(buttonWeeklyChallenge, ButtonState.Inactive);
            }
            SetButtonState(buttonInviteFriends, ButtonState.Inactive);
            SetButtonState(buttonBackToMenu, ButtonState.Inactive);
            SetButtonState(buttonCancelCountdown, ButtonState.Active, true);
        }
        else
        {
            // Cancelling plays the cancel-warp loop, reopens the room with its previous visibility
            // and restores the baseline buttons.
            scenarioVFXManager.CloseWarpStart();
            AudioManager.StopLoop(warpSoundId);
            warpCancelSoundId = AudioManager.PlayLoop("event:/02_UI/02_Main_Menu/warp_cancelled", transform);

            playersInfo.gameObject.SetActive(true);
            if (PhotonNetwork.IsConnected && !PhotonNetwork.OfflineMode)
                continueText.SendMessage("UpdateKey", "UI-PlayerSelect-WaitingPlayers");
            else
                continueText.text = string.Empty;
            startTimer = countdown;
            gameIsStarting = false;
            PhotonNetwork.CurrentRoom.IsOpen = true;
            PhotonNetwork.CurrentRoom.IsVisible = !isPrivate;

            // Applies the baseline first, then online overrides. A non-master client additionally
            // gets read-only ship-size and challenge buttons, with focus on go-offline.
            SetInitialButtons();

            if (!PhotonNetwork.OfflineMode)
            {
                SetButtonState(buttonStartMatchmaking, ButtonState.Hidden);
                SetButtonState(buttonGoOffline, ButtonState.Active);
                SetButtonState(buttonInviteFriends, ButtonState.Active);
                if (!PhotonNetwork.IsMasterClient)
                {
                    SetButtonState(buttonCancelCountdown, ButtonState.Hidden);
                    SetButtonState(buttonCancelMatchmaking, ButtonState.Hidden);
                    SetButtonState(buttonStartMatchmaking, ButtonState.Hidden);
                    SetButtonState(buttonShipSize, ButtonState.Inactive);
                    SetButtonState(buttonWeeklyChallenge, ButtonState.Inactive);
                    challengeBalloon.GetComponentInChildren<TextMeshProUGUI>().color = activeTextColor;
                    SetButtonState(buttonGoOffline, ButtonState.Active, true);
                    SetButtonState(buttonBackToMenu, ButtonState.Active);
                }
            }
        }
    }

    /// <summary>
    /// Fires once per push. It returns true only on the frame any player's horizontal axis first
    /// passes -0.5, and then stays false until every player's stick comes back past the threshold.
    /// </summary>
    private bool AnyLeftButtonPressed()
    {
        bool left = false;
        foreach (Rewired.Player player in ReInput.players.Players)
        {
            if (player.GetAxis("MoveHorizontal") < -0.5f)
            {
                left = true;
            }
        }

        if (left && !inputWasLeft)
        {
            inputWasLeft = true;
            return true;
        }

        if (!left)
        {
            inputWasLeft = false;
        }

        return false;
    }

    /// <summary>
    /// Mirror of AnyLeftButtonPressed for a horizontal axis above +0.5.
    /// </summary>
    private bool AnyRightButtonPressed()
    {
        bool right = false;
        foreach (Rewired.Player player in ReInput.players.Players)
        {
            if (player.GetAxis("MoveHorizontal") > 0.5f)
            {
                right = true;
            }
        }

        if (right && !inputWasRight)
        {
            inputWasRight = true;
            return true;
        }

        if (!right)
        {
            inputWasRight = false;
        }

        return false;
    }

    /// <summary>
    /// Checks only Rewired player ids 0 to 3 and returns true on the frame any of them presses the
    /// action.
    /// </summary>
    private bool ButtonPressedAnyPlayer(string actionName)
    {
        for (int i = 0; i < 4; i++)
        {
            Rewired.Player player = ReInput.players.GetPlayer(i);
            if (player != null)
            {
                if (player.GetButtonDown(actionName))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Like ButtonPressedAnyPlayer, but it counts only controllers already registered as local
    /// players.
    /// </summary>
    private bool ButtonPressedByActivePlayer(string actionName)
    {
        for (int i = 0; i < 4; i++)
        {
            Rewired.Player player = ReInput.players.GetPlayer(i);
            if (player != null)
            {
                if (player.GetButtonDown(actionName) && MultiplayerManager.instance.LocalPlayerDatas.Exists(obj => obj.ControllerId == player.id))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Asks for confirmation, then on yes closes the connection of the room player whose UserId
    /// matches the slot's owner. Photon lets only the master close another client's connection.
    /// </summary>
    public void KickPlayer(int playerUIIndex)
    {
        string playerId = playerUIs[playerUIIndex].PlayerId;
        // Removes the "-N" controller suffix from the slot id to get the Photon user id, e.g.
        // "abc-1" becomes "abc".
        playerId = playerId.Substring(0, playerId.Length - 2);
        string title = Singleton<Localization>.Instance.Get("UI-Dialog-KickTitle");
        string text = Singleton<Localization>.Instance.Get("UI-Dialog-KickDescription") + "\n" + playerUIs[playerUIIndex].confirmLabel.text;
        var buttons = new List<DialogButton>();
        buttons.Add(new DialogButton
        {
            text = Singleton<Localization>.Instance.Get("UI-Dialog-YesButton"),
            callback = delegate
            {
                foreach (var player in PhotonNetwork.CurrentRoom.Players.Values)
                {
                    if (player != null && player.UserId.Equals(playerId))
                    {
                        PhotonNetwork.CloseConnection(player);
                        // Both dialog answers give focus back to the start button so gamepad
                        // navigation continues.
                        SetButtonState(buttonStartMatch, ButtonState.Active, true);
                        break;
                    }
                }
            }
        });
        buttons.Add(new DialogButton
        {
            text = Singleton<Localization>.Instance.Get("UI-Dialog-CancelButton"),
            defaultBackBtn = true,
            callback = delegate
            {
                SetButtonState(buttonStartMatch, ButtonState.Active, true);
            }
        });

        DialogWindow.Open(title, text, buttons);
    }

    /// <summary>
    /// Switches Photon to offline mode before disconnecting when not already offline. It then
    /// un-readies every slot and fades back to the main menu.
    /// </summary>
    public void BackToMainMenuButton()
    {
        if (!PhotonNetwork.OfflineMode)
        {
            PhotonNetwork.OfflineMode = true;
            NetworkConnect.instance.Disconnect();
        }

        foreach (var playerUI in playerUIs)
        {
            playerUI.SetReady(false);
        }

        Singleton<FriendInviteListener>.Instance.keepPreviousRoom = false;
        StartCoroutine(OpenMainMenuScreenRoutine());
    }

    /// <summary>
    /// Fades out, waits one second while the screen is dark, activates the main menu, starts the
    /// fade-in and finally deactivates this screen, which stops its coroutines.
    /// </summary>
    private IEnumerator OpenMainMenuScreenRoutine()
    {
        Singleton<ScreenFadeManager>.Instance.AnimateFadeOut();
        yield return new WaitForSeconds(1f);
        Singleton<MainMenu>.Instance.gameObject.SetActive(true);
        Singleton<ScreenFadeManager>.Instance.AnimateFadeIn();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The first press opens the list, and later presses refresh it.
    /// </summary>
    public void InviteFriend()
    {
        if (!friendInviteWindow.gameObject.activeSelf)
        {
            OpenFriendList();
        }
        else
        {
            friendInviteWindow.RefreshFriendList();
        }
    }

    #region Disconnect Matchmaking
    /// <summary>
    /// Restores the states recorded by SaveButtonsState. It must run after freezeButtonsState is
    /// cleared, otherwise every SetButtonState call is ignored.
    /// </summary>
    void LoadButtonsState()
    {
        foreach (var button in buttons)
        {
            SetButtonState(button, savedButtonsState[button]);
        }
    }

    /// <summary>
    /// Records each button's current state so a server move can hide everything and put it back
    /// afterwards.
    /// </summary>
    void SaveButtonsState()
    {
        foreach (var button in buttons)
        {
            savedButtonsState[button] = GetButtonstate(button);
        }
    }

    void SetAllButtonsState(ButtonState state)
    {
        foreach (var button in buttons)
        {
            SetButtonState(button, state);
        }
    }

    /// <summary>
    /// Uses activeInHierarchy, so a button under an inactive parent is recorded as Hidden even if
    /// its own object is active.
    /// </summary>
    ButtonState GetButtonstate(GameObject button)
    {
        if (!button.activeInHierarchy)
            return ButtonState.Hidden;
        if (!button.GetComponent<Button>().interactable)
            return ButtonState.Inactive;
        else
            return ButtonState.Active;
    }

    /// <summary>
    /// When the saved region differs from the room's region, and the room is not in "cn", the host
    /// moves the lobby: it builds an invite connection string, tells the other clients by RPC to
    /// follow, and rejoins privately there. Otherwise it just hides the current room.
    /// </summary>
    public void MakePrivate()
    {
        //If current server is not the one selected in our settings we need to change the server and rejoin
        if (PlayerPrefs.HasKey("photonRegion") && PhotonNetwork.CloudRegion.ToLower() != PlayerPrefs.GetString("photonRegion").ToLower() && PhotonNetwork.CloudRegion.ToLower() != "cn")
        {
            // Pings are sorted from lowest to highest, so pings[0] is the fastest region.
            var pings = NetworkConnect.pings.ToList();

            pings.Sort((pair1, pair2) => pair1.Value.CompareTo(pair2.Value));

            var connectionParam = Singleton<FriendInviteListener>.Instance.CreateConnectionString(PlayerPrefs.HasKey("photonRegion") ? PlayerPrefs.GetString("photonRegion") : pings[0].Key);
            Singleton<FriendInviteListener>.Instance.keepPreviousRoom = true;
            Singleton<FriendInviteListener>.Instance.connectionParam = connectionParam;
            // Clients run ReconnectToHost with the same connection string, which joins them to the
            // room the host is about to create.
            photonView.RPC("ReconnectToHost", RpcTarget.Others, connectionParam);
            isPrivate = true;
            StartCoroutine(WaitAndStartMatchmakingAgain());
        }
        else
        {
            // In the same region, going private only means hiding the room from matchmaking.
            isPrivate = true;
            PhotonNetwork.CurrentRoom.IsVisible = false;
        }
    }

    /// <summary>
    /// Host side of a server move. It waits 0.5 seconds, disconnects, waits 0.5 seconds more and
    /// matchmakes. Then a countdown runs for 7 seconds (count 6 to 0), or 2 seconds when alone,
    /// before the buttons come back.
    /// </summary>
    IEnumerator WaitAndStartMatchmakingAgain()
    {
        bool singlePlayer = false;
        if (PhotonNetwork.CurrentRoom.PlayerCount == 1)
        {
            singlePlayer = true;
        }

        // The starting number matches the loop below: "7" with other players, "2" alone.
        var window = DialogWindow.Open(string.Empty, Singleton<Localization>.Instance.Get("UI-Change-Server-Host") + "\n" + (singlePlayer ? "2" : "7"), new List<DialogButton>());
        window.doNotAllowCancel = true;

        // The order matters: save the real states, hide everything, then freeze, so the callbacks
        // that fire during the reconnect cannot show buttons early.
        SaveButtonsState();
        SetAllButtonsState(ButtonState.Hidden);
        freezeButtonsState = true;

        yield return new WaitForSeconds(0.5f);
        UpdateNetworkStatus(NetworkStatus.GoingOffline);
        if (PhotonNetwork.IsConnected)
            PhotonNetwork.Disconnect();
        yield return new WaitForSeconds(0.5f);
        // About one second after the move starts, the host recreates the room. Clients matchmake
        // about five seconds in, so the room already exists when they arrive.
        Matchmake(true);

        int count = 6;
        if (singlePlayer)
        {
            count = 1;
        }

        while (count >= 0)
        {
            window.text.text = Singleton<Localization>.Instance.Get("UI-Change-Server-Host") + "\n" + count;
            yield return new WaitForSeconds(1f);
            count--;
        }

        // Unfreezing must come before LoadButtonsState, or the restore would be ignored.
        freezeButtonsState = false;
        LoadButtonsState();
        window?.Close();
    }

    [PunRPC]
    private void ReconnectToHost(string hash, PhotonMessageInfo info)
    {
        if (info.Sender == null || !info.Sender.IsMasterClient)
            return;
        ReconnectToHost(hash);
    }

    /// <summary>
    /// Client side of a server move: it disconnects, stores the host's connection string as the
    /// room to rejoin and starts the timed reconnect.
    /// </summary>
    public void ReconnectToHost(string hash)
    {
        UpdateNetworkStatus(NetworkStatus.GoingOffline);
        if (PhotonNetwork.IsConnected)
            PhotonNetwork.Disconnect();
        isPrivate = true;
        Singleton<FriendInviteListener>.Instance.keepPreviousRoom = true;
        Singleton<FriendInviteListener>.Instance.connectionParam = hash;
        StartCoroutine(WaitAndReconnect());
    }

    /// <summary>
    /// Counts down from 7. At count 2, after five one-second waits, it matchmakes, and the buttons
    /// return after the remaining 3 steps.
    /// </summary>
    IEnumerator WaitAndReconnect()
    {
        var window = DialogWindow.Open(string.Empty, string.Empty, new List<DialogButton>());
        window.doNotAllowCancel = true;

        SaveButtonsState();
        SetAllButtonsState(ButtonState.Hidden);
        freezeButtonsState = true;

        int count = 7;
        while (count >= 0)
        {
            window.text.text = Singleton<Localization>.Instance.Get("UI-Change-Server-Client") + "\n" + count;
            if (count == 2)
                Matchmake(true);
            count--;
            yield return new WaitForSeconds(1f);
        }

        freezeButtonsState = false;
        LoadButtonsState();
        window?.Close();
    }

    /// <summary>
    /// Public matchmaking stays in the "eu", "us" and "cn" regions. From any other region the host
    /// moves the lobby there: either the saved matchmaking region or, for "BEST", whichever of us
    /// and eu has the lower ping.
    /// </summary>
    public void MakePublic()
    {
        if (PhotonNetwork.CloudRegion.ToLower() != "eu" && PhotonNetwork.CloudRegion.ToLower() != "us" && PhotonNetwork.CloudRegion.ToLower() != "cn")
        {
            string connectionParam = string.Empty;
            string region = PlayerPrefs.GetString("matchmakingPhotonRegion", "BEST").ToUpper();
            if (region == "BEST")
            {
                // For example, pings us 80 and eu 40 give "eu".
                connectionParam = Singleton<FriendInviteListener>.Instance.CreateConnectionString(NetworkConnect.pings["us"] < NetworkConnect.pings["eu"] ? "us" : "eu");
            }
            else
            {
                connectionParam = Singleton<FriendInviteListener>.Instance.CreateConnectionString(region.ToLower());
            }

            Singleton<FriendInviteListener>.Instance.keepPreviousRoom = true;
            Singleton<FriendInviteListener>.Instance.connectionParam = connectionParam;
            photonView.RPC("ReconnectToHost", RpcTarget.Others, connectionParam);
            // The move rejoins through the private path so everyone lands in the same room.
            // makePublic then makes it visible once OnJoinedRoom runs.
            isPrivate = true;
            StartCoroutine(WaitAndStartMatchmakingAgain());
            makePublic = true;
        }
        else
        {
            // In an allowed region, the current room is simply made visible.
            isPrivate = false;
            PhotonNetwork.CurrentRoom.IsVisible = true;
        }
    }
    #endregion

    /// <summary>
    /// When disconnected, or already in a room, it starts online matchmaking and locks the lobby
    /// buttons except cancel. In any other network state it goes through MakePrivate instead.
    /// </summary>
    public void StartMatchmaking()
    {
        if (networkStatus == NetworkStatus.Disconnected || networkStatus == NetworkStatus.JoinedRoom)
        {
            // With accessibility mode on, an informational dialog opens. Matchmaking still
            // continues underneath it.
            if (PlayerPrefs.GetInt("accessibilityMode") != 0)
            {
                string title = string.Empty;
                string text = Singleton<Localization>.Instance.Get("UI-Settings-AccessibilityMode-OnlineWarning");
                var buttons = new List<DialogButton>
                {
                    new DialogButton
                    {
                        text = Singleton<Localization>.Instance.Get("UI-Dialog-OKButton"),
                        callback = delegate { }
                    }
                };
                DialogWindow.Open(title, text, buttons);
            }
            SetButtonState(buttonCancelCountdown, ButtonState.Hidden);
            SetButtonState(buttonStartMatchmaking, ButtonState.Hidden);
            SetButtonState(buttonShipSize, ButtonState.Inactive);
            SetButtonState(buttonGoOffline, ButtonState.Hidden);
            SetButtonState(buttonInviteFriends, ButtonState.Inactive);
            SetButtonState(buttonStartMatch, ButtonState.Inactive);
            SetButtonState(buttonBackToMenu, ButtonState.Inactive);

            SetButtonState(buttonCancelMatchmaking, ButtonState.Active, true);

            Matchmake(true);
        }
        else
        {
            MakePrivate();
        }
    }

    /// <summary>
    /// Drops the connection attempt and returns the buttons and ship-size options to the offline
    /// baseline.
    /// </summary>
    public void CancelMatchmaking()
    {
        continueText.text = string.Empty;
        NetworkConnect.instance.Disconnect();
        SetInitialButtons();
        InitializeCarrousel();
    }

    /// <summary>
    /// Asks for confirmation only when other clients share the room. Alone, it goes offline
    /// straight away.
    /// </summary>
    public void MakeOffline()
    {
        if (PhotonNetwork.InRoom && PhotonNetwork.CurrentRoom.PlayerCount > 1)
        {
            string title = Singleton<Localization>.Instance.Get("UI-Dialog-GoOfflineTitle");
            string text = Singleton<Localization>.Instance.Get("UI-Dialog-GoOfflineDescription");
            var buttons = new List<DialogButton>
            {
                new DialogButton
                {
                    text = Singleton<Localization>.Instance.Get("UI-Dialog-GoOfflineOKButton"),
                    callback = MakeOfflineAction
                },
                new DialogButton
                {
                    text = Singleton<Localization>.Instance.Get("UI-Dialog-CancelButton")
                }
            };

            DialogWindow.Open(title, text, buttons);
        }
        else
        {
            MakeOfflineAction();
        }
    }

    /// <summary>
    /// Disconnects, clears any invite, returns to public mode and the offline baseline, and removes
    /// every host badge.
    /// </summary>
    public void MakeOfflineAction()
    {
        continueText.text = string.Empty;
        NetworkConnect.instance.Disconnect();
        Singleton<FriendInviteListener>.Instance.ResetFriendInvite();
        isPrivate = false;
        SetInitialButtons();
        InitializeCarrousel();

        foreach (var playerUI in playerUIs)
        {
            playerUI.SetHost(false);
        }
    }

    /// <summary>
    /// While disconnected, it connects in offline mode; the EnteredLobby status then readies the
    /// local players. Otherwise it toggles each local player's ready state.
    /// </summary>
    public void StartMatch()
    {
        if (networkStatus == NetworkStatus.Disconnected)
        {
            Matchmake(false);
        }
        else
        {
            foreach (var playerData in MultiplayerManager.instance.LocalPlayerDatas)
            {
                SetReady(playerData.ControllerId);
            }
        }
    }

    /// <summary>
    /// Each controller scrolls only its own slot's head with the category buttons. When the friend
    /// list is open, the same buttons switch its tabs instead.
    /// </summary>
    private void CheckForChangeCategoryInput()
    {
        foreach (Rewired.Player player in ReInput.players.Players)
        {
            if (player.GetButtonDown("CategoryRight"))
            {
                if (friendInviteWindow.gameObject.activeSelf)
                {
                    friendInviteWindow.OnNextFriendTab();
                }
                else
                {
                    NextHead(player.id);
                }
            }
            else if (player.GetButtonDown("CategoryLeft"))
            {
                if (friendInviteWindow.gameObject.activeSelf)
                {
                    friendInviteWindow.OnPreviousFriendTab();
                }
                else
                {
                    PreviousHead(player.id);
                }
            }
        }
    }

    /// <summary>
    /// While networked, it refreshes host badges and runs the inactivity timer. It warns after 150
    /// seconds without input from any controller and goes offline at 180.
    /// </summary>
    void Update()
    {
        if (networkStatus != NetworkStatus.Disconnected)
        {
            // A slot gets the host badge when its player id contains the master client's user id.
            // Both local slots of the master's machine share that id.
            string hostId = PhotonNetwork.MasterClient?.UserId;
            if (hostId != null)
                foreach (var player in players)
                {
                    foreach (var playerUI in playerUIs)
                    {
                        if (playerUI.PlayerId == player.Id)
                        {
                            if (player.Id.Contains(hostId)) // should use photonplayer instead of player, user id is hash, hopefully unique enough
                                playerUI.SetHost(true);
                            else
                                playerUI.SetHost(false);
                        }
                    }
                }

            // Any button on any controller resets the timer.
            foreach (Rewired.Player player in ReInput.players.Players)
            {
                if (player.GetAnyButtonDown())
                    AFKTimer = 0f;
            }

            AFKTimer += Time.deltaTime;

            if (AFKTimer > 180f)
            {
                Debug.Log("INACTIVE, DISCONNECTING...");

                // Going offline changes networkStatus, so this block stops running until the next
                // connection.
                MakeOfflineAction();

                if (AFKWindow)
                    AFKWindow.Close();
                AFKWindow = null;
                AFKTimer = 0;

                disconnectedWindow = DialogWindow.Open(string.Empty, Singleton<Localization>.Instance.Get("UI-Dialog-InactivityDisconnected"), new List<DialogButton>() {
                    new DialogButton {
                        text = Singleton<Localization>.Instance.Get("UI-Dialog-NoConnectionOKButton"),
                        callback = delegate
                        {
                            disconnectedWindow.Close();
                        }
                    }
                });
                disconnectedWindow.text.fontSize = 24;
            }
            else if (AFKTimer > 150f)
            {
                // Opens the warning once and then updates its number. For example, at AFKTimer
                // 160.4 it shows 19 seconds left. Its button resets the timer.
                if (AFKWindow == null)
                    AFKWindow = DialogWindow.Open(Singleton<Localization>.Instance.Get("UI-Dialog-InactivityTimer"), "" + (int)(180f - AFKTimer), new List<DialogButton>() {
                        new DialogButton {
                            text = Singleton<Localization>.Instance.Get("UI-Dialog-InactivityTimerButton"),
                            callback = delegate
                            {
                                AFKTimer = 0;
                            }
                        }
                    });
                else
                {
                    AFKWindow.text.fontSize = 24;
                    AFKWindow.text.text = "" + (int)(180f - AFKTimer);
                }

            }
            else
            {
                // Below the warning threshold, any open warning is closed.
                if (AFKWindow)
                    AFKWindow.Close();
                AFKWindow = null;
            }


        }
    }

    /// <summary>
    /// Only the master broadcasts the toggle. Turning the challenge on also sends the LARGE ship
    /// size, so clients' carousels match.
    /// </summary>
    void CheckForWeeklyChallengeActivation()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            object[] data = new object[] { challengeToggle.isOn };
            PhotonNetwork.RaiseEvent(WeeklyChallengeEvent, data, new RaiseEventOptions { Receivers = ReceiverGroup.Others }, new SendOptions { Reliability = true });

            if (challengeToggle.isOn)
            {
                string shipSize = "LARGE";
                object[] shipSizeData = new object[] { shipSize };
                PhotonNetwork.RaiseEvent(ChangeShipSizePhotonEvent, shipSizeData, new RaiseEventOptions { Receivers = ReceiverGroup.Others }, new SendOptions { Reliability = true });
            }
        }
    }

    /// <summary>
    /// The ship-size carousel's change callback. The master sends the new value to the other
    /// clients, and non-masters ignore their own changes.
    /// </summary>
    void CheckForShipSizeChange()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            object[] data = new object[] { shipSizeCarousel.GetCurrentValue() };
            PhotonNetwork.RaiseEvent(ChangeShipSizePhotonEvent, data, new RaiseEventOptions { Receivers = ReceiverGroup.Others }, new SendOptions { Reliability = true });
        }
    }

    /// <summary>
    /// The master colours every slot by its position, so slot 2 uses material 2 on all clients. It
    /// sends one event per slot to everyone including itself.
    /// </summary>
    void UpdatePlayerColors()
    {
        for (int i = 0; i < playerUIs.Count; i++)
        {
            object[] data = new object[] { playerUIs[i].PlayerId, i };
            PhotonNetwork.RaiseEvent(ChangeColorPhotonEvent, data, new RaiseEventOptions { Receivers = ReceiverGroup.All }, new SendOptions { Reliability = true });
        }
    }

    /// <summary>
    /// Recolours the slot with that id. It also stores the colour in the matching local PlayerData,
    /// so the choice goes into the game with the player.
    /// </summary>
    void ChangeColor(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;
        string playerId = (string)data[0];
        int colorId = (int)data[1];

        foreach (var playerUI in playerUIs)
        {
            if (playerUI.PlayerId == playerId)
            {
                playerUI.SetColor(colorId, playerMaterials);
            }
        }

        foreach (var playerData in MultiplayerManager.instance.LocalPlayerDatas)
        {
            if (playerData.Id == playerId)
            {
                playerData.ColorId = colorId;
            }
        }
    }

    /// <summary>
    /// Shows the received head (data[1]) on the slot whose PlayerId equals data[0].
    /// </summary>
    void ChangeHead(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;
        string playerId = (string)data[0];
        string headId = (string)data[1];

        foreach (var playerUI in playerUIs)
        {
            if (playerUI.PlayerId == playerId)
            {
                playerUI.SetHead(headId);
            }
        }
    }

    /// <summary>
    /// Only a local slot owned by that controller can change. The new head is stored on PlayerData
    /// and sent to everyone, so the sender's own slot also gets it again.
    /// </summary>
    void NextHead(int controllerId)
    {
        PlayerData playerData = players.Find(obj => obj.ControllerId == controllerId);
        if (playerData == null)
            return;

        PlayertUI currentPlayerUI = playerUIs.Find(obj => obj.PlayerId == playerData.Id);

        if (!currentPlayerUI.isLocal)
            return;

        playerData.HeadId = currentPlayerUI.NextHead(playerData.HeadId);

        object[] data = new object[] { playerData.Id, playerData.HeadId };

        PhotonNetwork.RaiseEvent(ChangeHeadPhotonEvent, data, new RaiseEventOptions { Receivers = ReceiverGroup.All }, new SendOptions { Reliability = true });
    }

    void PreviousHead(int controllerId)
    {
        PlayerData playerData = players.Find(obj => obj.ControllerId == controllerId);
        if (playerData == null)
            return;

        PlayertUI currentPlayerUI = playerUIs.Find(obj => obj.PlayerId == playerData.Id);

        if (!currentPlayerUI.isLocal)
            return;

        playerData.HeadId = currentPlayerUI.PreviousHead(playerData.HeadId);

        object[] data = new object[] { playerData.Id, playerData.HeadId };

        PhotonNetwork.RaiseEvent(ChangeHeadPhotonEvent, data, new RaiseEventOptions { Receivers = ReceiverGroup.All }, new SendOptions { Reliability = true });
    }

    /// <summary>
    /// Toggles one local player's ready state. The start button label switches between get-ready
    /// and cancel-ready. If the player was ready during a countdown, the countdown is cancelled.
    /// The slot itself changes only when the broadcast ready event comes back through OnEvent.
    /// </summary>
    private void SetReady(int controllerId)
    {
        PlayerData playerData = players.Find(obj => obj.ControllerId == controllerId);

        if (playerData == null)
            return;

        PlayertUI playerUI = playerUIs.Find(obj => obj.PlayerId == playerData.Id);

        SetButtonState(buttonStartMatch, ButtonState.Active, false);

        if (playerUI.isReady)
        {
            if (buttonStartMatch)
                buttonStartMatch.GetComponentInChildren<TextMeshProUGUI>().SendMessage("UpdateKey", "UI-PlayerSelect-GetReady", SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            if (buttonStartMatch)
                buttonStartMatch.GetComponentInChildren<TextMeshProUGUI>().SendMessage("UpdateKey", "UI-PlayerSelect-CancelReady", SendMessageOptions.DontRequireReceiver);
        }

        // Un-readying during a countdown stops it for everyone, since StartCountdown accepts a
        // false cancel from any sender.
        if (playerUI.isReady && gameIsStarting)
        {
            object[] cancelCountdownData = new object[] { false };
            PhotonNetwork.RaiseEvent(StartCountdownPhotonEvent, cancelCountdownData, new RaiseEventOptions { Receivers = ReceiverGroup.All }, new SendOptions { Reliability = true });
        }

        // Sends the inverse of the current flag, so calling this twice restores the original
        // state.
        object[] data = new object[] { playerData.Id, !playerUI.isReady };
        PhotonNetwork.RaiseEvent(SetReadyPhotonEvent, data, new RaiseEventOptions { Receivers = ReceiverGroup.All }, new SendOptions { Reliability = true });
    }

    /// <summary>
    /// Connects online or offline through NetworkConnect. Online, it shows the matchmaking text and
    /// marks the slots after the current player count as searching, which assumes the filled slots
    /// come first.
    /// </summary>
    private void Matchmake(bool online)
    {
        AudioManager.PlayUISound(UISound.Join);
        NetworkConnect.instance.Connect(online, isPrivate);
        if (PhotonNetwork.OfflineMode)
            continueText.text = string.Empty;
        else
        {
            continueText.SendMessage("UpdateKey", "UI-PlayerSelect-Matchmaking");
            for (int i = players.Count; i < playerUIs.Count; i++)
            {
                playerUIs[i].confirmLabel.text = Singleton<Localization>.Instance.Get("UI-PlayerSelect-Searching");
            }
        }
    }

    /// <summary>
    /// Reacts to NetworkConnect status changes. Entering the lobby picks a room to join, or readies
    /// the locals when offline. Joining a room sends any pending invite, and a failed join resets
    /// to the baseline.
    /// </summary>
    public void UpdateNetworkStatus(NetworkStatus status)
    {
        networkStatus = status;
        Debug.Log("Network status: " + networkStatus);

        if (networkStatus == NetworkStatus.EnteredLobby)
        {
            if (!PhotonNetwork.OfflineMode)
            {
                // Registers PlayerData with Photon under type code 0 so the players array can
                // travel in player custom properties.
                PhotonPeer.RegisterType(typeof(PlayerData), 0, PlayerData.Serialize, PlayerData.Deserialize);

                if (!isPrivate)
                {
                    NetworkConnect.instance.ConnectRandomRoom(players);                    
                }
                else
                {
                    // A fresh private room is created when an invite is being sent and no previous
                    // room is kept. Otherwise the invite's room name is joined, as in server moves
                    // and accepted invites.
                    if (Singleton<FriendInviteListener>.Instance.isSendingInvite && !Singleton<FriendInviteListener>.Instance.keepPreviousRoom)
                        NetworkConnect.instance.ConnectPrivateRoom(players);
                    else
                        NetworkConnect.instance.ConnectPrivateRoom(players, Singleton<FriendInviteListener>.Instance.GetInviteRoomName());
                }
            }
            else
            {
                // In offline mode, reaching the lobby readies every local player, which leads to
                // the countdown when all slots are ready.
                foreach (var playerData in MultiplayerManager.instance.LocalPlayerDatas)
                {
                    SetReady(playerData.ControllerId);
                }
            }
            Singleton<FriendInviteListener>.Instance.keepPreviousRoom = false;
        }
        else if (networkStatus == NetworkStatus.JoinedRoom)
        {
            // The invite goes out only after the room exists, because the invite carries that
            // room's connection string.
            if (Singleton<FriendInviteListener>.Instance.isSendingInvite)
            {
                Singleton<FriendInviteListener>.Instance.SetupConnectionString(false);
                friendInviteWindow.SendInvite();
            }

            Singleton<FriendInviteListener>.Instance.ResetFriendInvite();
        }
        else if (networkStatus == NetworkStatus.JoinedFailed)
        {
            Singleton<FriendInviteListener>.Instance.ResetFriendInvite();
            SetInitialButtons();
        }
    }

    /// <summary>
    /// Runs on every client when the master's start event arrives. It plays the jump, fades and
    /// shows loading; the master then writes the seed and ship size to room properties and loads
    /// the level.
    /// </summary>
    private IEnumerator StartGame()
    {
        scenarioVFXManager.JumpShipStart();
        AudioManager.MuteBus("Sfx/05_Items");

        yield return new WaitForSeconds(animationTimer);

        Singleton<ScreenFadeManager>.Instance.AnimateFadeOut();
        ChallengeManager.Instance.ActivateChallenges(challengeToggle.isOn);
        yield return new WaitForSeconds(1f);
        AudioManager.ChangeSnapshot(AudioSnapshot.Loading);
        AudioManager.StopLoop(warpSoundId);
        AudioManager.StopLoop(warpCancelSoundId);
        loadingUI.gameObject.SetActive(true);
        // Scene sync lets clients follow the master's LoadLevel without loading it themselves.
        PhotonNetwork.AutomaticallySyncScene = true;
        if (PhotonNetwork.IsMasterClient)
        {
            string shipSize = shipSizeCarousel.GetCurrentValue();

            if (challengeToggle.isOn)
            {
                shipSize = "LARGE";
                PhotonNetwork.CurrentRoom.SetCustomProperties(new Hashtable()
                {
                        { "seed", ChallengeManager.Instance.challengeSeed},
                        { "shipSize", shipSize}
                },
                null, null);
            }
            else
            {
                // "ANY" is the last carousel value, and the int Range excludes its upper bound.
                // With SMALL, MEDIUM, LARGE, ANY, Count-1 is 3, so index 0 to 2 picks a real size.
                if (shipSize.Equals("ANY"))
                    shipSize = shipSizeCarousel.values[UnityEngine.Random.Range(0, shipSizeCarousel.values.Count - 1)];

                // A non-challenge seed is a random 7-digit number from 1000000 to 9999998. The
                // challenge uses the shared challenge seed instead.
                PhotonNetwork.CurrentRoom.SetCustomProperties(new Hashtable()
                {
                        { "seed", UnityEngine.Random.Range(1000000, 9999999)},
                        { "shipSize", shipSize}
                },
                null, null);
            }

            PhotonNetwork.LoadLevel(LevelName);
        }
    }

    /// <summary>
    /// Handles local joining and leaving, and only while no online room is joined or while offline.
    /// A new controller joins with any button, and a joined one leaves with Cancel.
    /// </summary>
    private void LookForLocalPlayers()
    {
        // Bail out if the game is already starting
        if (gameIsStarting)
            return;

        //This only looks for controller for local games
        if (!PhotonNetwork.InRoom || PhotonNetwork.OfflineMode)
        {
            for (int i = 0; i < 4; i++)
            {
                Rewired.Player rewiredPlayer = ReInput.players.GetPlayer(i);
                if (rewiredPlayer != null)
                {
                    //Look for new players
                    if (rewiredPlayer.GetAnyButtonDown() && !MultiplayerManager.instance.LocalPlayerDatas.Exists(obj => obj.ControllerId == rewiredPlayer.id))
                    {
                        // At most one controller joins per frame.
                        AddLocalPlayer(rewiredPlayer);
                        //break all logic if adding players. Making sure all lists have the same count. and some processing for name tags is needed.
                        break;
                    }

                    //Look for players to exit
                    if (rewiredPlayer.GetButtonDown("Cancel") && !gameIsStarting && !friendInviteWindow.gameObject.activeInHierarchy)
                    {
                        // During a server move nobody can leave, so the roster the move started
                        // with stays intact.
                        if (freezeButtonsState)
                            continue;

                        AudioManager.PlayUISound(UISound.Return);
                        PlayerData playerData = MultiplayerManager.instance.LocalPlayerDatas.Find(obj => obj.ControllerId == rewiredPlayer.id);

                        if (playerData != null)
                        {
                            ShowPlayerUI(playerData.Id, false);
                            MultiplayerManager.instance.LocalPlayerDatas.Remove(playerData);
                            // Removes the player from both lists by id, so PlayerData entries do
                            // not need to be the same objects.
                            players.RemoveAll(p => p.Id == playerData.Id);

                            //If this was the last player...
                            if (players.Count == 0)
                            {
                                BackToMainMenuButton();
                            }
                            else if (Singleton<MainMenu>.Instance.controllingPlayer == rewiredPlayer)
                            {
                                // If the leaving controller drove the menu, control and UI input
                                // pass to the first remaining player.
                                Singleton<MainMenu>.Instance.controllingPlayer = ReInput.players.GetPlayer(players[0].ControllerId);
                                Singleton<MainMenu>.Instance.rewiredInputModule.RewiredPlayerIds = new int[] { players[0].ControllerId };
                            }

                            // With one player left, the numbered suffix is dropped and the plain
                            // nickname returns.
                            if (players.Count == 1)
                            {
                                foreach(var pd in players)
                                {
                                    pd.Nickname = PhotonNetwork.LocalPlayer.NickName;
                                    var pui = playerUIs.Find(obj => obj.PlayerId == pd.Id);
                                    if (pui != null)
                                        pui.confirmLabel.text = pd.Nickname;
                                }
                            }

                            AudioManager.PlayUISound(UISound.Cancel);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Creates a local player whose id is the Photon user id plus "-" and controller number, e.g.
    /// controller 0 gives "&lt;id&gt;-1". It shows the player in the first free slot with a random
    /// head and a colour equal to its controller id.
    /// </summary>
    private void AddLocalPlayer(Rewired.Player rewiredPlayer)
    {
        // Create the player and inform the network lobby, so a new player could join
        PlayerData playerData = new PlayerData(PhotonNetwork.AuthValues.UserId + "-" + (rewiredPlayer.id + 1), PhotonNetwork.LocalPlayer.NickName, rewiredPlayer.id);
        players.Add(playerData);
        // With two or more local players the nicknames are numbered per controller, e.g. "Player
        // 1" and "Player 2". Only slots already showing get their label changed here.
        if (players.Count > 1)
        {
            foreach (var pd in players)
            {
                pd.Nickname = PhotonNetwork.LocalPlayer.NickName + " " + (pd.ControllerId + 1);
                var pui = playerUIs.Find(obj => obj.PlayerId == pd.Id);
                if (pui != null)
                    pui.confirmLabel.text = pd.Nickname;
            }
        }

        MultiplayerManager.instance.LocalPlayerDatas.Add(playerData); // playerData needs a controllerId

        PlayertUI playerUI = ShowPlayerUI(playerData.Id, true, playerData.Nickname, null, true, rewiredPlayer == Singleton<MainMenu>.Instance.controllingPlayer && false);
        // ShowPlayerUI has already called SetLocal, and this call rebuilds the head list again.
        // SetRandomHead below depends on that list.
        playerUI.SetLocal(true);

        //Set random head here because everyone uses the same display name
        playerData.HeadId = playerUI.SetRandomHead();

        playerData.ColorId = playerData.ControllerId;
        playerUI.SetColor(playerData.ColorId, playerMaterials);

        // Play Audio after new player is added
        AudioManager.PlayUISound(UISound.StandardClick);
    }

    /// <summary>
    /// Shows the message at 0.6 alpha straight away, fades it out over 0.5 seconds after a 3 second
    /// delay, and then clears the text. Cancelling the earlier tweens first stops an older fade
    /// from clearing a newer message.
    /// </summary>
    private void ShowNotification(string message)
    {
        LeanTween.cancel(notificationImage);
        notificationText.text = message;
        LeanTween.alpha(notificationImage, 0.6f, 0f);
        LeanTween.alpha(notificationImage, 0f, .5f).setDelay(3f).setOnComplete(delegate { notificationText.text = string.Empty; });
    }

    /// <summary>
    /// Reads the remote client's "players" custom property and shows each player not already
    /// listed, so a machine with several controllers fills several slots. The master then reassigns
    /// colours by slot.
    /// </summary>
    private void AddOnlinePlayer(Player player)
    {
        if (!PhotonNetwork.OfflineMode)
        {
            try
            {
                continueText.SendMessage("UpdateKey", "UI-PlayerSelect-WaitingPlayers");
            }
            catch { }

            PlayerData[] remotePlayers = (PlayerData[])player.CustomProperties["players"];

            foreach (var p in remotePlayers)
            {
                // Players already listed are skipped, so repeated calls for the same room member
                // add nobody twice.
                if (!players.Exists(o => o.Id == p.Id))
                {
                    ShowPlayerUI(p.Id, true, p.Nickname, p.HeadId, false, p.IsHost);
                    players.Add(p);
                }
            }

            AudioManager.PlayUISound(UISound.StandardClick);
            if (PhotonNetwork.IsMasterClient)
            {
                UpdatePlayerColors();
            }
        }
    }

    /// <summary>
    /// Hides and removes each player that the leaving client listed in its "players" property. The
    /// master then recolours the remaining slots.
    /// </summary>
    private void RemoveOnlinePlayer(Player player)
    {
        if (!PhotonNetwork.OfflineMode)
        {
            PlayerData[] remotePlayers = (PlayerData[])player.CustomProperties["players"];

            foreach (var p in remotePlayers)
            {
                if (players.Exists(o => o.Id == p.Id))
                {
                    ShowPlayerUI(p.Id, false);
                    players.Remove(p);
                }
            }

            AudioManager.PlayUISound(UISound.Cancel);
            if (PhotonNetwork.IsMasterClient)
            {
                UpdatePlayerColors();
            }
        }
    }

    /// <summary>
    /// Returns the first slot whose model is inactive, or -1 when every slot is taken.
    /// </summary>
    int GetFirstOpenPlayerSlot()
    {
        for (int i = 0; i < playerUIs.Count; i++)
        {
            if (!playerUIs[i].playerModel.activeSelf)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Showing fills the first free slot and requires one to exist, since -1 would throw on the
    /// list index. Hiding clears the slot found by id. Both paths then turn the continue-text pulse
    /// on or off depending on whether any local player remains.
    /// </summary>
    private PlayertUI ShowPlayerUI(string playerId, bool show, string playerName = null, string headId = null, bool isLocal = true, bool isHost = false)
    {
        PlayertUI playerUI = null;
        if (show)
        {
            playerUI = playerUIs[GetFirstOpenPlayerSlot()];
            playerUI.SetLocal(isLocal);
            playerUI.PlayerId = playerId;
            playerUI.SetHead(headId);
            playerUI.ShowUIElements(true);
            playerUI.SetHost(isHost);
            playerUI.SetReady(false);
            playerUI.confirmLabel.text = playerName;
        }
        else
        {
            playerUI = playerUIs.Find(obj => obj.PlayerId == playerId);
            if (playerUI != null)
            {
                playerUI.ShowUIElements(false);
                playerUI.PlayerId = string.Empty;
                playerUI.SetReady(false);
                playerUI.SetHost(false);

                if (networkStatus != NetworkStatus.Disconnected)
                    playerUI.confirmLabel.SendMessage("UpdateKey", "UI-PlayerSelect-Searching");
                else
                    playerUI.confirmLabel.SendMessage("UpdateKey", "UI-PlayerSelect-AnyKey");
            }
        }

        // The first local player starts a ping-pong fade on the continue text between full alpha
        // and 0.1.
        if (MultiplayerManager.instance.LocalPlayerDatas.Count > 0 && !canStartMatchmaking)
        {
            canStartMatchmaking = true;
            startTimer = countdown;
            LeanTween.cancel(continueText.rectTransform);
            continueText.color = new Color(continueText.color.r, continueText.color.g, continueText.color.b, 1);
            LeanTween.alphaText(continueText.rectTransform, 0.1f, 1).setLoopPingPong();
        }
        else if (MultiplayerManager.instance.LocalPlayerDatas.Count == 0)
        {
            canStartMatchmaking = false;
        }

        return playerUI;
    }

    /// <summary>
    /// Ready to start only if every slot with an owner is ready, and empty slots are ignored. For
    /// example, three owned slots with two ready leave canStartGame false.
    /// </summary>
    private void CheckReadyPlayers()
    {
        canStartGame = true;
        foreach (var playerUI in playerUIs)
        {
            if (!string.IsNullOrEmpty(playerUI.PlayerId) && !playerUI.isReady)
            {
                canStartGame = false;
                break;
            }
        }

        StartCoroutine(WaitForReadyFeedbackAndStart());
    }

    /// <summary>
    /// Waits one second so the last ready mark shows before the countdown. A new ready event in
    /// that second can change canStartGame first.
    /// </summary>
    private IEnumerator WaitForReadyFeedbackAndStart()
    {
        yield return new WaitForSeconds(1f);

        if (canStartGame && !gameIsStarting)
        {
            object[] data = new object[] { true };
            PhotonNetwork.RaiseEvent(StartCountdownPhotonEvent, data, new RaiseEventOptions { Receivers = ReceiverGroup.All }, new SendOptions { Reliability = true });
        }
    }

    #region PhotonCallbacks

    public void OnConnected()
    {
        Debug.Log("PUN > OnConnected");
        continueText.SendMessage("UpdateKey", "UI-PlayerSelect-Connected");
    }

    public void OnConnectedToMaster()
    {

    }

    /// <summary>
    /// After a disconnect it resets the buttons and restores the get-ready label, and clears the
    /// keep-previous-room flag so the next join is fresh.
    /// </summary>
    public void OnDisconnected(DisconnectCause cause)
    {
        SetReady(Singleton<MainMenu>.Instance.controllingPlayer.id);
        NetworkConnect.instance.Disconnect();
        SetInitialButtons();
        SetReady(Singleton<MainMenu>.Instance.controllingPlayer.id);
        if (buttonStartMatch)
            buttonStartMatch.GetComponentInChildren<TextMeshProUGUI>().SendMessage("UpdateKey", "UI-PlayerSelect-GetReady", SendMessageOptions.DontRequireReceiver);
        Singleton<FriendInviteListener>.Instance.keepPreviousRoom = false;
    }

    public void OnRegionListReceived(RegionHandler regionHandler)
    {

    }

    public void OnCustomAuthenticationResponse(Dictionary<string, object> data)
    {

    }

    public void OnCustomAuthenticationFailed(string debugMessage)
    {

    }

    public void OnJoinedLobby()
    {
        Debug.Log("PUN > OnJoinedLobby");
        continueText.SendMessage("UpdateKey", "UI-PlayerSelect-Matchmaking");
    }

    public void OnLeftLobby()
    {

    }

    public void OnRoomListUpdate(List<RoomInfo> roomList)
    {

    }

    public void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> lobbyStatistics)
    {

    }

    public void OnFriendListUpdate(List<FriendInfo> friendList)
    {

    }

    public void OnCreatedRoom()
    {

    }

    public void OnCreateRoomFailed(short returnCode, string message)
    {

    }

    /// <summary>
    /// On joining, it applies the pending public flag, sets visibility when this client is master,
    /// shows every room member's players, warns about region mismatches and sets the buttons for
    /// host or guest.
    /// </summary>
    public void OnJoinedRoom()
    {
        if (makePublic)
        {
            isPrivate = false;
            makePublic = false;
        }

        if (PhotonNetwork.IsMasterClient)
        {
            PhotonNetwork.CurrentRoom.IsVisible = !isPrivate;
        }

        Debug.Log("PUN > OnJoinedRoom");
        continueText.text = Singleton<Localization>.Instance.Get("UI-PlayerSelect-WaitingForAtLeastOnePlayer");

        // Adds the players of every member, this client included, from each member's "players"
        // property.
        foreach (Player player in PhotonNetwork.PlayerList)
        {
            AddOnlinePlayer(player);
        }

        if (!PhotonNetwork.OfflineMode)
        {
            // Compares the Steam IP country with the room region and warns when a player inside
            // the "cn" country code is outside the "cn" region, or the reverse. Without Steam the
            // country is empty, so only the first warning can appear.
            var countryCode = SteamManager.Initialized ? SteamUtils.GetIPCountry().ToLower() : string.Empty;

            if (countryCode != "cn" && PhotonNetwork.CloudRegion.ToLower() == "cn")
            {
                string title = string.Empty;
                string text = Singleton<Localization>.Instance.Get("UI-OutsideChina");
                var buttons = new List<DialogButton>
                {
                    new DialogButton
                    {
                        text = Singleton<Localization>.Instance.Get("UI-Dialog-OKButton"),
                        callback = delegate { }
                    }
                };
                DialogWindow.Open(title, text, buttons);
            }
            else if (countryCode == "cn" && PhotonNetwork.CloudRegion.ToLower() != "cn")
            {
                string title = string.Empty;
                string text = Singleton<Localization>.Instance.Get("UI-InsideChina");
                var buttons = new List<DialogButton>
                {
                    new DialogButton
                    {
                        text = Singleton<Localization>.Instance.Get("UI-Dialog-OKButton"),
                        callback = delegate { }
                    }
                };
                DialogWindow.Open(title, text, buttons);
            }

            // Joining counts as activity, so the inactivity timer starts from zero.
            AFKTimer = 0;

            if (PhotonNetwork.IsMasterClient)
            {
                foreach (PlayerData playerData in players)
                {
                    // Only the menu controller's player on the master becomes host, because its id
                    // ends in that controller's number.
                    string playerId = PhotonNetwork.AuthValues.UserId + "-" + (Singleton<MainMenu>.Instance.controllingPlayer.id + 1);
                    bool isHost = playerData.Id == playerId;
                    if (isHost)
                    {
                        playerData.IsHost = true;
                        foreach (var playerUI in playerUIs)
                        {
                            if (playerUI.PlayerId == playerId) // Player id is (user_id + "-" + controller[id+1])
                                playerUI.SetHost(true);
                        }
                    }
                }

                // Publishes this machine's players in the player's custom properties, which
                // AddOnlinePlayer and OnMasterClientSwitched read on other clients.
                Hashtable cp = new ExitGames.Client.Photon.Hashtable();
                cp.Add("players", players.ToArray());
                PhotonNetwork.LocalPlayer.SetCustomProperties(cp);
                SetButtonState(buttonCancelCountdown, ButtonState.Hidden);
                SetButtonState(buttonCancelMatchmaking, ButtonState.Hidden);
                SetButtonState(buttonStartMatchmaking, ButtonState.Hidden);
                SetButtonState(buttonShipSize, ButtonState.Active);
                SetButtonState(buttonInviteFriends, ButtonState.Active);
                SetButtonState(buttonBackToMenu, ButtonState.Active);
                SetButtonState(buttonGoOffline, ButtonState.Active, true);
                SetButtonState(buttonStartMatch, ButtonState.Active);
                if (Singleton<AchievementsManager>.Instance.AwardAchieved(AwardType.WeeklyChallenge))
                {
                    SetButtonState(buttonWeeklyChallenge, ButtonState.Active);
                }
            }
            else
            {
                // Guests can invite, go offline or leave, but the start button, ship size and
                // challenge stay read-only.
                SetButtonState(buttonCancelCountdown, ButtonState.Hidden);
                SetButtonState(buttonCancelMatchmaking, ButtonState.Hidden);
                SetButtonState(buttonStartMatchmaking, ButtonState.Hidden);
                SetButtonState(buttonShipSize, ButtonState.Inactive);
                SetButtonState(buttonInviteFriends, ButtonState.Active);
                SetButtonState(buttonStartMatch, ButtonState.Inactive);
                SetButtonState(buttonGoOffline, ButtonState.Active, true);
                SetButtonState(buttonBackToMenu, ButtonState.Active);
                SetButtonState(buttonWeeklyChallenge, ButtonState.Inactive);
                challengeBalloon.GetComponentInChildren<TextMeshProUGUI>().color = activeTextColor; // makes text not grey for non-hosts
            }
        }
    }

    public void OnJoinRoomFailed(short returnCode, string message)
    {

    }

    public void OnJoinRandomFailed(short returnCode, string message)
    {

    }

    /// <summary>
    /// Removes every player not owned by this machine, then disconnects and returns to the baseline
    /// buttons.
    /// </summary>
    public void OnLeftRoom()
    {
        for (int i = 0; i < players.Count; i++)
        {
            if (!MultiplayerManager.instance.LocalPlayerDatas.Exists(o => o.Id == players[i].Id))
            {
                ShowPlayerUI(players[i].Id, false);
                players.RemoveAll(o => o.Id == players[i].Id);
                // Steps the index back because the current entry was removed and the next one has
                // moved into its place.
                i--;
            }
        }
        NetworkConnect.instance.Disconnect();
        SetInitialButtons();
    }

    /// <summary>
    /// Shows the newcomer's players, then has the master send it the ship size plus every slot's
    /// head (local slots only), ready state and challenge toggle.
    /// </summary>
    public void OnPlayerEnteredRoom(Player newPlayer)
    {
        Debug.Log("PUN > OnPlayerEnteredRoom");
        AddOnlinePlayer(newPlayer);

        CheckForShipSizeChange();

        if (PhotonNetwork.IsMasterClient)
        {
            foreach (var playerUI in playerUIs)
            {
                if (playerUI.isLocal)
                {
                    object[] data = new object[] { playerUI.PlayerId, playerUI.headId };
                    PhotonNetwork.RaiseEvent(ChangeHeadPhotonEvent, data, new RaiseEventOptions { Receivers = ReceiverGroup.Others }, new SendOptions { Reliability = true });
                }

                object[] readyData = new object[] { playerUI.PlayerId, playerUI.isReady };
                PhotonNetwork.RaiseEvent(SetReadyPhotonEvent, readyData, new RaiseEventOptions { Receivers = ReceiverGroup.Others }, new SendOptions { Reliability = true });

                object[] challengeData = new object[] { challengeToggle.isOn };
                PhotonNetwork.RaiseEvent(WeeklyChallengeEvent, challengeData, new RaiseEventOptions { Receivers = ReceiverGroup.Others }, new SendOptions { Reliability = true });
            }

            // Clears expected users once the newcomer has arrived, so no room seats stay reserved.
            PhotonNetwork.CurrentRoom.ClearExpectedUsers();
        }
    }

    /// <summary>
    /// Removes the leaver's players and resets every slot's ready mark locally, so everyone has to
    /// ready again.
    /// </summary>
    public void OnPlayerLeftRoom(Player otherPlayer)
    {
        Debug.Log("PUN > OnPlayerLeftRoom");
        RemoveOnlinePlayer(otherPlayer);
        buttonStartMatch.GetComponentInChildren<TextMeshProUGUI>().SendMessage("UpdateKey", "UI-PlayerSelect-GetReady", SendMessageOptions.DontRequireReceiver);
        foreach (var playerUI in playerUIs)
        {
            playerUI.SetReady(false);
        }
    }

    public void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
    {

    }

    public void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
    {

    }

    /// <summary>
    /// Swaps the buttons to host or guest layout on master change. A new master regains its full
    /// ship-size options, and any players listed only in the new master's properties are added.
    /// </summary>
    public void OnMasterClientSwitched(Player newMasterClient)
    {
        if (PhotonNetwork.IsMasterClient)
        {
            InitializeCarrousel();
            SetButtonState(buttonCancelCountdown, ButtonState.Hidden);
            SetButtonState(buttonCancelMatchmaking, ButtonState.Hidden);
            SetButtonState(buttonStartMatchmaking, ButtonState.Hidden);
            SetButtonState(buttonShipSize, ButtonState.Active);
            SetButtonState(buttonInviteFriends, ButtonState.Active);
            SetButtonState(buttonBackToMenu, ButtonState.Active);
            SetButtonState(buttonGoOffline, ButtonState.Active);
            if (Singleton<AchievementsManager>.Instance.AwardAchieved(AwardType.WeeklyChallenge))
            {
                SetButtonState(buttonWeeklyChallenge, ButtonState.Active);
            }
            SetButtonState(buttonStartMatch, ButtonState.Active, true);
        }
        else
        {
            SetButtonState(buttonCancelCountdown, ButtonState.Hidden);
            SetButtonState(buttonCancelMatchmaking, ButtonState.Hidden);
            SetButtonState(buttonStartMatchmaking, ButtonState.Hidden);
            SetButtonState(buttonShipSize, ButtonState.Inactive);
            SetButtonState(buttonInviteFriends, ButtonState.Active);
            SetButtonState(buttonStartMatch, ButtonState.Inactive);
            SetButtonState(buttonGoOffline, ButtonState.Active, true);
            SetButtonState(buttonBackToMenu, ButtonState.Active);
            SetButtonState(buttonWeeklyChallenge, ButtonState.Inactive);
        }

        PlayerData[] remotePlayers = (PlayerData[])newMasterClient.CustomProperties["players"];
        foreach (var p in remotePlayers)
        {
            if (!players.Exists(o => o.Id == p.Id))
            {
                ShowPlayerUI(p.Id, true, p.Nickname, p.HeadId, false, p.IsHost);
                players.Add(p);
            }
        }
    }
    #endregion
}
