/*
 * Runs one match from start to end. GameStart (via the Initialize RPC) resets per-match state,
 * picks the match's mutations and spawns local players; WaitForPlayersCount then sets gameStarted,
 * which lets Update run. Every half second Update rebuilds the tension breakdown, derives
 * realTension, difficultyAdjustment and pushBackForce, and feeds the music. The master client also
 * checks the win and lose conditions each frame. A win or loss sets gameOver and then fires the
 * GameWon or GameOver RPC on all clients, where analytics, achievements, end screens and pausing
 * happen. Photon callbacks handle disconnects and players leaving, and credits and tensionLevel
 * are synced through OnPhotonSerializeView.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelvoVik.OutOfSpace.UI;
using ExitGames.Client.Photon;
using Photon;
using Photon.Pun;
using Photon.Realtime;
using Rewired;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Player = Photon.Realtime.Player;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class LoopManager : Singleton<LoopManager>, IPunObservable, IConnectionCallbacks, IInRoomCallbacks
{
	/// <summary>
	/// Set by GameOverDelay and GameWonDelay before their RPCs. It stops Update's match logic so
	/// neither end check fires twice.
	/// </summary>
	public bool gameOver;
	private bool victory;
	public List<GrabObject> criticalItems = new List<GrabObject>();
	private bool gamePaused;
	public bool gameSoftPaused;
	public bool gameStarted;
	private bool limitFPS;
	private bool vSync;
	private int credits;
	
	/// <summary>
	/// Seconds since ResetMatchTime, advanced by Update only while the match runs. It feeds the
	/// tension, difficulty and push-back formulas.
	/// </summary>
	public float matchTime;
	public TensionLevel tension = new TensionLevel();

	[SerializeField]
	public List<Cockroach.Mutations> matchMutations = new List<Cockroach.Mutations>();
	
	public int matchesPlayedAllTime;
	public float allPlayedTime;
	public int timesCookedToOfferStorage;
	public int timesEnergyCoreWasAttacked;

	/// <summary>
	/// Per-match activity flags read by GameWon. For ships larger than small, each one still false
	/// earns a "WinWithout..." achievement.
	/// </summary>
	public bool hasCooked;
	public bool hasSleeped;
	public bool hasShopped;
	public bool hasKilled;
	public bool hasShowered;
	
	public PhotonView photonView;
	public UnityAction OnGameOver;
	public UnityAction OnGameStarted;
	
	public Texture2D screenshot;
	
	/// <summary>
	/// Incremented by the PlayerFinished RPC. Nothing shown here reads it.
	/// </summary>
	public int playersLoaded;
	public int bonusMaxFatigue = 0;

	public bool GamePaused
	{
		get
		{
			return this.gamePaused;
		}
	}


	public int Credits 
	{
		get 
		{
			return this.credits; 
		}
		set
		{
			// Clamps every assignment through the property to 0..9999, e.g. 10050 becomes 9999.
			// Code that writes the credits field directly skips this clamp.
			this.credits = Mathf.Clamp(value, 0, 9999);
		}
	}

	[PunRPC]
	public void PlayerFinished()
	{
		this.playersLoaded++;
	}

	/// <summary>
	/// Lazily cached. Offline it reads PlayerPrefs once; online it is always false. After the first
	/// read, later PlayerPrefs changes are not picked up.
	/// </summary>
	private bool? _accessibilityMode = null;
	public bool accessibilityMode { get { return _accessibilityMode != null ? (bool)_accessibilityMode : PhotonNetwork.OfflineMode ? (bool)(_accessibilityMode = (PlayerPrefs.GetInt("accessibilityMode", 0) != 0)) : (bool)(_accessibilityMode = false); } }

	protected override void Awake()
	{ 
		base.Awake();

		// Loaded in Awake so GameValues.Instance exists before any Start, and before GameStart's
		// tween and initial credits use it.
		GameValues.Instance = Resources.Load<GameValues>("GameValues");
	}

	private void OnEnable()
	{
		// Registers for Photon's connection and in-room callbacks. OnDisable removes them, so a
		// disabled manager gets no OnDisconnected or OnPlayerLeftRoom.
		PhotonNetwork.AddCallbackTarget(this);
		// Must stay paired with the removal in OnDisable, or a disabled manager would keep
		// receiving area changes.
		RoomManager.Instance.areaChangedCallback += PushBack;
	}

	private void OnDisable()
	{
		PhotonNetwork.RemoveCallbackTarget(this);
		RoomManager.Instance.areaChangedCallback -= PushBack;
	}

	private void PushBack()
	{
		// Only the master spawns push-back enemies, so eggs are not spawned once per client.
		if (PhotonNetwork.IsMasterClient)
		{
			StartCoroutine(PushBackRoutine());
		}
	}

	IEnumerator PushBackRoutine()
	{ 
		// Waits half a second after the area change before reading rooms and the current
		// pushBackForce.
		yield return new WaitForSeconds(0.5f);
		if (pushBackForce <= 0)
			yield break;
		
		List<ShipRoom> reachableRooms = new List<ShipRoom>();
		// Builds the union of rooms reachable from every player's current room. List.Contains
		// drops repeats.
		foreach (PlayerCharacter p in MultiplayerManager.instance.playerCharacters)
		{
			var rooms = p.GetCurrentRoom().ReachableRooms();
			foreach (var r in rooms)
			{
				if (reachableRooms.Contains(r))
					continue;
				
				reachableRooms.Add(r);
			}
		}
		
		// Targets inactive rooms that have a door leading into a reachable room, meaning rooms
		// bordering the area the players can reach.
		List<ShipRoom> pushBackRooms = RoomManager.Instance.Rooms.FindAll(r => r.inactive && r.spaceshipDoors.Any(d => reachableRooms.Contains(d.ConnectedRooms[0]) || reachableRooms.Contains(d.ConnectedRooms[1])));
		foreach (ShipRoom room in pushBackRooms)
		{
			// Tops a room up to one more enemy than the player count, plus the floored difficulty.
			// Example: 2 players, 1 enemy in the room, difficulty 0.6 gives 1 + 2 − 1 + 0 = 2. A
			// crowded room can yield zero or less.
			int enemiesToSpawn = 1 + MultiplayerManager.instance.playerCharacters.Count - room.enemies.Count + Mathf.FloorToInt(difficultyAdjustment);
			SpawnManager.Instance.SpawnEggs(room, enemiesToSpawn, pushBackForce);
			// Each room's eggs get half a second before hatching.
			yield return new WaitForSeconds(0.5f);
			room.HatchAllEggs();
		}
		yield return new WaitForSeconds(0.5f);

		foreach (ShipRoom room in pushBackRooms)
		{
			// pushBackForce also works as the chance that an occupied room gets a mutation egg.
			if(room.enemies.Count > 0 && UnityEngine.Random.value < pushBackForce)
			{
				// Lazy query of hatched, unmutated cockroaches. It is evaluated again by Count and
				// ElementAt.
				var enemies = room.enemies.Where(e => e.mutation == Cockroach.Mutations.None && (e as Cockroach).insideEgg == false);
				// A mutation needs at least two candidates, so a lone unmutated cockroach is never
				// turned into an egg.
				if (enemies.Count() <= 1)
					continue;
				(enemies.ElementAt(UnityEngine.Random.Range(0, enemies.Count())) as Cockroach).MutationEgg();
				yield return new WaitForSeconds(0.5f);
				room.HatchAllEggs();
			}
		}
	}


	private void Start()
	{
		photonView = GetComponent<PhotonView>();
		// Zeroes the obsolete tension value that is still sent in OnPhotonSerializeView.
		tensionLevel = 0f;
		AudioManager.StopMusic();
		// UI and item sounds stay muted until GameStart unmutes them.
		AudioManager.MuteBus("Sfx/01_UI", true);
		AudioManager.MuteBus("Sfx/05_Items", true);
		UIManager.Instance.SetUIActive<TutorialUI>(true);
		// Falls back to the current target frame rate when no preference is stored.
		Application.targetFrameRate = PlayerPrefs.GetInt("targetFrameRate", Application.targetFrameRate);
	}
	
	/// <summary>
	/// Obsolete 0..1 tension value, changed only by AddTensionLevel and kept in sync by
	/// OnPhotonSerializeView.
	/// </summary>
	public float tensionLevel;

	private void Update()
	{
		if (!gamePaused && gameStarted && !gameOver)
		{
			// Throttles the tension, difficulty and music update to about twice a second instead
			// of every frame.
			if (tensionTimer > 0.5f)
			{
				tensionTimer = 0;
				CalculateTension();
				// realTension jumps up to the live total at once but falls by only 2 per tick.
				// Example: 100 with a total of 60 becomes 98. It never drops below the total or
				// rises above 300.
				if (realTension < tension.total)
					realTension = tension.total;
				else 
					realTension = Mathf.Clamp(realTension - 2, tension.total, 300);
				difficultyAdjustment = GetDifficultyAdjustment(realTension, matchTime, shipSize);
				
				// Counts active non-corridor rooms minus one.
				int roomsTotal = RoomManager.Instance.Rooms.Count(r => r.styleType != RoomStyleType.Corridor && !r.inactive) - 1;
				// Starts at 0.4 + 0.15 per player and shrinks as time passes. The exponent uses
				// integer division. Example: 3 players, roomsTotal 5, 525 s gives 525/1050 = 0.5,
				// 0.5² = 0.25, so the force is 0.4 + 0.45 − 0.25 = 0.6. Once it reaches zero,
				// PushBackRoutine stops early.
				pushBackForce = 0.4f + 0.15f * MultiplayerManager.instance.playerCharacters.Count - Mathf.Pow(matchTime / (roomsTotal * 210), roomsTotal / 2);
				AudioManager.SetMusicParameter("Tension Level", tension.GetNormalizedTension(realTension));
			}
			else
			{
				tensionTimer += Time.deltaTime;
			}

			// Match time advances on every client, not only the master, because each client
			// computes its own tension.
			UpdateMatchTime(Time.deltaTime);
			if (PhotonNetwork.IsMasterClient)
			{
				this.CheckDeadPlayers();
				this.CheckActivatedRooms();

				if(ChallengeManager.Instance.isOn)
				{
					if(ChallengeManager.Instance.challenges.Find(c => c is ChallengeStats && (c as ChallengeStats).dontRestOnTheFloor))
					{
						if(!gameOver && MultiplayerManager.instance.playerCharacters.All(p => p.isSleeping || (p.dead && !p.isShowering) || p.isPassedOut))
						{
							// Skipped when CheckDeadPlayers already started GameOverDelay this
							// frame; the gameOver flag stops Update from the next frame on.
							StartCoroutine(GameOverDelay());
						}
					}
				}
			
			}

			// justUnpaused blocks the pause check for one frame after unpausing, so the press that
			// resumed the game cannot reopen the pause screen.
			if(StartButtonPressed() && !justUnpaused)
			{
				// Pauses before the screenshot coroutine, which waits for the frame to finish
				// rendering.
				Instance.PauseGame(true);
				StartCoroutine(OpenPauseScreenWithScreenshot());
			}
			if (justUnpaused)
			{
				justUnpaused = false;
			}
		}
	}
	
	/// <summary>
	/// Recomputed every tension tick, clamped to −0.5..2, and used by PushBackRoutine.
	/// </summary>
	public float difficultyAdjustment = 0;
	public float pushBackForce = 0;
	public int realTension = 0;
	/// <summary>
	/// Set by GameStart from the generator and compared with its small and medium room counts.
	/// </summary>
	int shipSize;

	float tensionTimer = 0;
	/// <summary>
	/// Sums three terms: tension lowers difficulty, time raises it, and more players raise it.
	/// Example: tension 90, 600 s, medium ship (0.02), 2 players gives −0.3 + 0.4 + (1.2¹ − 1 =
	/// 0.2) = 0.3.
	/// </summary>
	public float GetDifficultyAdjustment(int tension, float timeInSeconds, int shipSize)
	{
		SpaceshipGenerator sg = Spaceship.Instance.generator;

		float timeMultiplier;
		// shipSize is compared for equality with the generator's presets. Any other size falls
		// through to the slowest time multiplier.
		if (shipSize == sg.numberOfRoomsSmall)
			timeMultiplier = 25f / 1000f;
		else if (shipSize == sg.numberOfRoomsMedium)
			timeMultiplier = 20f / 1000f;
		else
			timeMultiplier = 15f / 1000f;

		float multiplierT = -0.1f * tension / 30f;
		float multiplierTime = timeMultiplier * timeInSeconds / 30f;
		// The time term stops growing at 2.
		multiplierTime = Mathf.Clamp(multiplierTime, 0, 2);
		
		float difficulty = multiplierT + multiplierTime;
		difficulty += Mathf.Pow(1.2f, Mathf.Max(MultiplayerManager.instance.playerCharacters.Count, 1) - 1) - 1;
		
		return Mathf.Clamp(difficulty, -0.5f, 2);
	}

	/// <summary>
	/// Per-category tension scores filled in by CalculateTension.
	/// </summary>
	public class TensionLevel
	{
		public int players = 0;
		public int playersOut = 0;
		public int playersCriticalState = 0;
		public int playersFatigue = 0;
		public int roomsOn = 0;
		public int dirtyDoors = 0;
		public int dirtyRooms = 0;
		public int aliens = 0;
		public int flyingAliens = 0;
		public int eggs = 0;
		public int flyingEggs = 0;
		public int money = 0;
		public int networth = 0;
		public int dirtyWorkstations = 0;
		public int automation = 0;
		
		public int total 
		{ 
			get
			{
				// Sums every category and clamps to 0..300. Money only counts when no challenge is
				// running.
				return Mathf.Clamp(players + playersOut + playersCriticalState + playersFatigue + roomsOn + dirtyDoors + dirtyRooms + aliens + flyingAliens + eggs + flyingEggs + (!ChallengeManager.Instance.isOn ? money : 0) + dirtyWorkstations + automation, 0, 300);
			}
		}
		public float GetNormalizedTension(int tension = -999)
		{
			// −999 means use the live total. Other values are scaled to 0..1 against 300, e.g. 150
			// gives 0.5.
			return Mathf.Clamp((tension == -999 ? total : tension) / 300f, 0f, 1f);
		}

		public override string ToString()
		{
			return $"TOTAL Tension :{total} " +
			       $"\nplayers: {players}" +
			       $"\nplayersOut: {playersOut}" +
			       $"\nplayersCriticalState: {playersCriticalState}" +
			       $"\nplayersFatigue: {playersFatigue}" +
			       $"\nroomsOn: {roomsOn}" +
			       $"\ndirtyDoors: {dirtyDoors}" +
			       $"\ndirtyRooms: {dirtyRooms}" +
			       $"\naliens: {aliens}" +
			       $"\nflyingAliens: {flyingAliens}" +
			       $"\neggs: {eggs}" +
			       $"\nflyingEggs: {flyingEggs}" +
			       $"\nmoney: {(!ChallengeManager.Instance.isOn ? money : 0)}" +
			       $"\ndirtyWorkstations: {dirtyWorkstations}" +
			       $"\nautomation: {automation}" +
			       $"\n";
		}
	}
	
	[Obsolete("Tension level is now calculated by the game state")]
	public void AddTensionLevel(float tensionLevel)
	{
		this.tensionLevel = Mathf.Clamp01(this.tensionLevel + tensionLevel);
	}

	/// <summary>
	/// Overwrites every TensionLevel field from the current game state. Player terms are fractions
	/// of the player count, with at least 1 so empty lists don't divide by zero. Room-based terms
	/// only count rooms reachable from some player.
	/// </summary>
	public void CalculateTension()
	{
		float players = Mathf.Max(MultiplayerManager.instance.playerCharacters.Count, 1);
		float playersOut = MultiplayerManager.instance.playerCharacters.FindAll(p => p.dead || p.isPassedOut).Count / players;
		float playersCriticalState = MultiplayerManager.instance.playerCharacters.FindAll(p => p.isSleeping).Count / players;
		// The three critical conditions add up separately, so playersCriticalState can reach 3 and
		// score up to 360 before the total clamps.
		playersCriticalState += MultiplayerManager.instance.playerCharacters.FindAll(p => p.playerStamina.hungerStatus == PlayerStats.StatLevel.Critical).Count / players;
		playersCriticalState += MultiplayerManager.instance.playerCharacters.FindAll(p => p.playerStamina.currentDirtiness > 0).Count / players;
		
		float playersFatigue = MultiplayerManager.instance.playerCharacters.FindAll(p => p.playerStamina.fatigueStatus == PlayerStats.StatLevel.Critical).Count / players;

		HashSet<ModuleDoor> doors = new HashSet<ModuleDoor>();
		HashSet<EnemyAI> enemies = new HashSet<EnemyAI>();
		List<Egg> eggs = new List<Egg>();
		List<ShipRoom> rooms = new List<ShipRoom>();
		foreach (PlayerCharacter p in MultiplayerManager.instance.playerCharacters)
		{
			var newRooms = p.GetCurrentRoom().ReachableRooms();
			foreach (var r in newRooms)
			{
				// Skipping rooms already seen keeps eggs from being added twice. Doors and enemies
				// go into hash sets, which drop repeats anyway.
				if(rooms.Contains(r))
					continue;
				rooms.Add(r);
				eggs.AddRange(r.eggsInside);
				doors.AddRange(r.spaceshipDoors);
				enemies.AddRange(r.enemies);
			}
		}
		
		// Solo gives 30, two players give 0 and three give −30: tension falls as the team grows.
		tension.players = 30 - (30 * (int)(players - 1));
		tension.playersOut = (int)(300 * playersOut);
		tension.playersCriticalState = (int)(120 * playersCriticalState);
		tension.playersFatigue = (int)(50 * playersFatigue);
		
		// Grows with match time but is slowed and offset by the number of powered rooms. Example:
		// 2 rooms on at 330 s gives 330/11 − 20 = 10.
		tension.roomsOn = (int)(matchTime / (RoomManager.Instance.RoomOnCount * 5 + 1)) - (RoomManager.Instance.RoomOnCount * 10);
		
		// Rises faster than linearly with dirty, unquarantined doors. Example: 4 doors gives 20 ×
		// 4^1.5 = 160.
		tension.dirtyDoors = (int)(20 * Mathf.Pow(doors.ToList().FindAll(m => m.IsDirty && !m.InQuarantine).Count, 1.5f));
		tension.dirtyRooms = 20 * (rooms.FindAll(r => r.IsDirty).Count);
		tension.aliens = 30 * (enemies.ToList().FindAll(e => (e as Cockroach).mutation == Cockroach.Mutations.None && !e.Vulnerable.isStunned).Count);
		tension.flyingAliens = 50 * (enemies.ToList().FindAll(e => (e as Cockroach).mutation != Cockroach.Mutations.None && !e.Vulnerable.isStunned).Count);
		tension.eggs = 0;
		tension.flyingEggs = 0;

		foreach (Egg e in eggs.FindAll(e => e is EggCockroachSpawn))
		{
			// Eggs score more as their animation stage advances, e.g. a stage-2 egg adds 20.
			tension.eggs += 10 + 5 * e.currentAnimationStage;
		}

		foreach (Egg e in eggs.FindAll(e => e is EggCockroachFlying))
		{
			tension.flyingEggs += 30 + 5 * e.currentAnimationStage;
		}
		
		// Example: 30 credits gives 50 − 20 = 30, and 75 credits gives 0. Above 75 the term turns
		// negative.
		tension.money = 50 - (int)(2 * Credits / 3f);
		tension.dirtyWorkstations = 100 * (int)((float)ModuleManager.Instance.Modules.FindAll(m => m.IsDirty && !(m is ModuleEnergyCore) && !(m is ModuleDoor) && !(m is ModuleVentilationShaft)).Count / ModuleManager.Instance.Modules.FindAll(m => !(m is ModuleEnergyCore) && !(m is ModuleDoor) && !(m is ModuleVentilationShaft)).Count);
		// Each powered robotics, flobotics or pets module lowers tension by 10.
		tension.automation = -(ModuleManager.Instance.Modules.FindAll(m => m.isPowered && (m is ModuleRobotics || m is ModuleFlobotics || m is ModulePets)).Count * 10);
	}

	private IEnumerator OpenPauseScreenWithScreenshot()
	{
		// ReadPixels needs the frame to be fully rendered, so the capture waits for the end of the
		// frame.
		yield return new WaitForEndOfFrame();
		// Destroys the previous capture first so each pause does not leak a texture.
		if (screenshot != null)
			Destroy(screenshot);
		screenshot = new Texture2D(Screen.width, Screen.height);
		screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		screenshot.Apply();
		UIManager.Instance.SetUIActive<PauseUI>(true);
	}



	[PunRPC]
	public void Initialize()
	{
		// Starts the match setup alongside the tutorial UI's own start coroutine.
		StartCoroutine(this.GameStart());
		StartCoroutine(UIManager.Instance.GetUI<TutorialUI>().StartGame());
	}

	[PunRPC]
	public void Restart(bool resetPlayerData)
	{
		MultiplayerManager.instance.Reset(resetPlayerData);
	}

	public void CheckActivatedRooms()
	{
		// Rooms without a core are ignored. If no room has a core, this counts as all on.
		bool allCoresOn = true;
		foreach (ShipRoom shipRoom in RoomManager.Instance.Rooms)
		{
			if (shipRoom.roomCore != null && !shipRoom.roomCore.isOn)
			{
				allCoresOn = false;
				break;
			}
		}

		if (allCoresOn)
		{
			// Called every master frame until gameOver is set. GameWonDelay sets gameOver at once,
			// so this fires only once.
			StartCoroutine(GameWonDelay());
		}
	}

	public void CheckDeadPlayers()
	{
		foreach (PlayerCharacter playerCharacter in MultiplayerManager.instance.playerCharacters)
		{
			if(playerCharacter == null) continue;
			// Any player who is alive, or dead but showering, and also not passed out keeps the
			// match going. Null entries are skipped.
			if (!playerCharacter.dead || playerCharacter.isShowering)
			{
				if (!playerCharacter.isPassedOut)
					return;
			}
		}

		// An empty player list does not end the match.
		if (MultiplayerManager.instance.playerCharacters.Count > 0)
		{
			StartCoroutine(GameOverDelay());
		}
	}

	/// <summary>
	/// Unlike CheckDeadPlayers, this ignores showering, so a dead showering player counts as out
	/// here.
	/// </summary>
	public bool IsGameOver()
	{
		foreach (PlayerCharacter playerCharacter in MultiplayerManager.instance.playerCharacters)
		{
			if(playerCharacter == null) continue;
			if (!playerCharacter.dead)
			{
				if (!playerCharacter.isPassedOut)
					return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Runs on every client through GameOverDelay's RPC. Each client records its own stats and
	/// achievements, then pauses.
	/// </summary>
	[PunRPC]
	private void GameOver()
	{
		SendAnalytics(false);
		AudioManager.SetMusicParameter("Progression", 5);
		UIManager.Instance.SetUIActive<GameOverUI>(true);
		if (Spaceship.Instance.IsTutorialLevel)
		{
			string title = Localization.Instance.Get("UI-Dialog-TutorialFailed");
			string description = Localization.Instance.Get("UI-Dialog-TutorialFailedDescription");
			List<DialogButton> list = new List<DialogButton>
			{
				new DialogButton
				{
					text = Localization.Instance.Get("UI-Dialog-YesButton"),
					callback = new UnityAction(RestartTutorialAction)
				},
				new DialogButton
				{
					text = Localization.Instance.Get("UI-Dialog-ExitButton")
				}
			};
			// The exit button has no callback.
			DialogWindow.Open(title, description, list);
		}
		else
		{
			// Match-count and online achievements are only reported outside accessibility mode.
			if (!accessibilityMode)
			{
				AchievementsManager.Instance.ReportAchievement("PlayFewMatches");
				AchievementsManager.Instance.ReportAchievement("PlayMoreMatches");
				if (!PhotonNetwork.OfflineMode && PhotonNetwork.CurrentRoom.PlayerCount > 1)
				{
					AchievementsManager.Instance.ReportAchievement("PlayOnline");
				}
				AchievementsManager.Instance.SaveJsonFile();
			}
		}
		PauseGame(true);
		if (OnGameOver != null)
		{
			OnGameOver.Invoke();
		}
	}

	public void RestartTutorialAction()
	{
		// Sends Restart to all clients with player data kept, then loads the empty scene.
		photonView.RPC("Restart", RpcTarget.All, new object[] { false });
		PhotonNetwork.LoadLevel("Empty");
	}

	[PunRPC]
	private void GameWon()
	{
		SendAnalytics(true);

		// Reported regardless of accessibility mode. Winning a larger ship also reports the
		// smaller-ship achievements.
		if (Spaceship.Instance.generator.GetShipSize() == Spaceship.Instance.generator.numberOfRoomsSmall || Spaceship.Instance.generator.GetShipSize() == Spaceship.Instance.generator.numberOfRoomsMedium || Spaceship.Instance.generator.GetShipSize() == Spaceship.Instance.generator.numberOfRoomsLarge)
		{
			AchievementsManager.Instance.ReportAchievement("WinSmallShip");
		}
		if (Spaceship.Instance.generator.GetShipSize() == Spaceship.Instance.generator.numberOfRoomsMedium || Spaceship.Instance.generator.GetShipSize() == Spaceship.Instance.generator.numberOfRoomsLarge)
		{
			AchievementsManager.Instance.ReportAchievement("WinMediumShip");
		}
		if (Spaceship.Instance.generator.GetShipSize() == Spaceship.Instance.generator.numberOfRoomsLarge)
		{
			AchievementsManager.Instance.ReportAchievement("WinLargeShip");
		}
		
		UIManager.Instance.SetUIActive<VictoryUI>(true);

		if (!AchievementsManager.Instance.AwardAchieved(AwardType.WeeklyChallenge))
		{
			// Clears the stored list of completed challenge seeds while the weekly-challenge award
			// is not achieved.
			PlayerPrefs.SetString("challengesCompleted", string.Empty);
		}
		if (ChallengeManager.Instance.isOn && !accessibilityMode && AchievementsManager.Instance.AwardAchieved(AwardType.WeeklyChallenge))
		{
			string challenges = PlayerPrefs.GetString("challengesCompleted", string.Empty);
			string[] challengesArr = challenges.Split(new char[] { '|' });
			// Stored as pipe-separated seeds, so each challenge seed rewards the weekly
			// achievements only once.
			if (!challengesArr.Contains(ChallengeManager.Instance.challengeSeed.ToString())) // se ainda nao conquistou pelo menos uma vez
			{
				// Example: empty storage becomes "123", and "123" becomes "123|456".
				PlayerPrefs.SetString("challengesCompleted", challenges == string.Empty ? ChallengeManager.Instance.challengeSeed.ToString() : challenges + "|" + ChallengeManager.Instance.challengeSeed.ToString());
				AchievementsManager.Instance.ReportAchievement("WinWeeklyChallenge");
				AchievementsManager.Instance.ReportAchievement("WinWeeklyChallenge2");
				AchievementsManager.Instance.ReportAchievement("WinWeeklyChallenge3");
				AchievementsManager.Instance.ReportAchievement("WinWeeklyChallenge4");
				AchievementsManager.Instance.ReportAchievement("WinWeeklyChallenge5");
			}
		}
		
		if (AchievementsManager.Instance.AwardAchieved(AwardType.AlienLeader))
		{
			AchievementsManager.Instance.ReportAchievement("SeaOfAliens6");
		}
		if (AchievementsManager.Instance.AwardAchieved(AwardType.AlienSpiky))
		{
			AchievementsManager.Instance.ReportAchievement("SeaOfAliens5");
		}
		if (AchievementsManager.Instance.AwardAchieved(AwardType.AlienBulky))
		{
			AchievementsManager.Instance.ReportAchievement("SeaOfAliens3");
		}
		if (AchievementsManager.Instance.AwardAchieved(AwardType.AlienSwimmer))
		{
			AchievementsManager.Instance.ReportAchievement("SeaOfAliens2");
		}
		if (AchievementsManager.Instance.AwardAchieved(AwardType.AlienSpitter))
		{
			AchievementsManager.Instance.ReportAchievement("SeaOfAliens1");
		}
		AchievementsManager.Instance.ReportAchievement("SeaOfAliens4");
		
		AudioManager.SetMusicParameter("Progression", 4);
		if (Spaceship.Instance.IsTutorialLevel)
		{
			MainMenu.FromTutorialVictory = true;
			AchievementsManager.Instance.ReportAchievement("CompleteTutorial");
		}
		
		if (!accessibilityMode)
		{
			if (!Spaceship.Instance.IsTutorialLevel)
			{
				AchievementsManager.Instance.ReportAchievement("PlayFewMatches");
				AchievementsManager.Instance.ReportAchievement("PlayMoreMatches");
			}

			// Counts as online only when there are more players than this client's local ones.
			if (!PhotonNetwork.OfflineMode && MultiplayerManager.instance.playerCount > MultiplayerManager.instance.localPlayersCount)
			{
				AchievementsManager.Instance.ReportAchievement("PlayOnline");
			}

			if (Spaceship.Instance.generator.GetShipSize() == Spaceship.Instance.generator.numberOfRoomsSmall)
			{
				AchievementsManager.Instance.ReportAchievement("WinSmallShip");
			}
			else if (Spaceship.Instance.generator.GetShipSize() == Spaceship.Instance.generator.numberOfRoomsMedium)
			{
				AchievementsManager.Instance.ReportAchievement("WinMediumShip");
			}
			else if (Spaceship.Instance.generator.GetShipSize() == Spaceship.Instance.generator.numberOfRoomsLarge)
			{
				AchievementsManager.Instance.ReportAchievement("WinLargeShip");
			}

			// Win-without achievements are only available on ships larger than small.
			if (Spaceship.Instance.generator.GetShipSize() > Spaceship.Instance.generator.numberOfRoomsSmall)
			{
				if (!hasCooked)
				{
					AchievementsManager.Instance.ReportAchievement("WinWithoutCooking");
				}

				if (!hasSleeped)
				{
					AchievementsManager.Instance.ReportAchievement("WinWithoutSleeping");
				}

				if (!hasShopped)
				{
					AchievementsManager.Instance.ReportAchievement("WinWithoutShopAppliances");
				}

				if (!hasKilled)
				{
					AchievementsManager.Instance.ReportAchievement("WinWithoutKillingAliens");
				}

				if (!hasShowered)
				{
					AchievementsManager.Instance.ReportAchievement("WinWithoutShowering");
				}
			}
			AchievementsManager.Instance.SaveJsonFile();
		}
		// Pausing after gameOver is set takes the branch that always broadcasts OnPauseGame.
		PauseGame(true);
		if (OnGameOver != null)
		{
			OnGameOver.Invoke();
		}
	}
	
	public IEnumerator ExitToMainMenuRoutine(bool fromMatch = false)
	{
		// Leaving an online match keeps the previous room so the invite listener can point back to
		// it.
		if (fromMatch && PhotonNetwork.IsConnected && PhotonNetwork.InRoom && !PhotonNetwork.OfflineMode)
		{
			FriendInviteListener.Instance.keepPreviousRoom = true;
			FriendInviteListener.Instance.SetupConnectionString(true);
		}

		ScreenFadeManager.Instance.AnimateFadeOut();
		
		// Called directly rather than as an RPC, so only this client resets, with player data
		// cleared.
		Restart(true);
		if (!PhotonNetwork.OfflineMode)
		{
			NetworkConnect.instance.Disconnect();
		}
		// Gives the fade-out a second before the menu scene loads.
		yield return new WaitForSeconds(1f);
		SceneManager.LoadScene("0_MainMenu");
	}

	private void SendAnalytics(bool matchWon)
	{
		// Each client updates its own lifetime match count and play time in PlayerPrefs.
		matchesPlayedAllTime = PlayerPrefs.GetInt("matchesPlayedAllTime", 0);
		matchesPlayedAllTime++;
		PlayerPrefs.SetInt("matchesPlayedAllTime", matchesPlayedAllTime);
		
		allPlayedTime = PlayerPrefs.GetFloat("allPlayedTime", 0);
		allPlayedTime += matchTime;
		PlayerPrefs.SetFloat("allPlayedTime", allPlayedTime);

		// only the master client sends analytics
		if (PhotonNetwork.IsMasterClient)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>()
			{
				{ "Win", matchWon },
				{ "NumberOfPlayers", MultiplayerManager.instance.playerCount },
				{ "SpaceshipRoomCount", RoomManager.Instance.RoomCount },
				{ "SpaceshipRoomOnCount", RoomManager.Instance.RoomOnCount },
				{ "Online", !PhotonNetwork.OfflineMode }
			};

			AnalyticsManager.SendAnalytics("MatchEnded", parameters);
		}
	}

	/// <summary>
	/// Resets per-match state, picks mutations, unmutes sound, then spawns local players. The match
	/// only starts once WaitForPlayersCount sees every client.
	/// </summary>
	private IEnumerator GameStart()
	{
		bonusMaxFatigue = 0;
		timesCookedToOfferStorage = 0;
		timesEnergyCoreWasAttacked = 0;
		this.gameOver = false;
		this.gamePaused = false;
		gameSoftPaused = false;
		matchMutations.Clear();
		var unlockedMutations = new List<Cockroach.Mutations>();
		shipSize = Spaceship.Instance.generator.GetShipSize();
		// More rooms allow more mutations. Example: 9 rooms gives 3, 12 gives 4, 6 gives 2.
		int matchMutationsCount = shipSize > 10 ? 4 : shipSize > 7 ? 3 : 2;
		System.Random rand;
		if (ChallengeManager.Instance.isOn)
		{
			foreach (Cockroach.Mutations type in Enum.GetValues(typeof(Cockroach.Mutations)))
			{
				if (type != Cockroach.Mutations.None)
				{
					unlockedMutations.Add(type);
				}
			}
			// Seeding with the challenge seed draws the same mutations for everyone playing that
			// challenge.
			rand = new System.Random(ChallengeManager.Instance.challengeSeed);
		}
		else
		{
			if (AchievementsManager.Instance.AwardAchieved(AwardType.AlienSwimmer))
			{
				unlockedMutations.Add(Cockroach.Mutations.Waterproof);
			}

			if (AchievementsManager.Instance.AwardAchieved(AwardType.AlienBulky))
			{
				unlockedMutations.Add(Cockroach.Mutations.Shell);
			}

			if (AchievementsManager.Instance.AwardAchieved(AwardType.AlienSpiky))
			{
				unlockedMutations.Add(Cockroach.Mutations.Spiky);
			}

			if (AchievementsManager.Instance.AwardAchieved(AwardType.AlienSpitter))
			{
				unlockedMutations.Add(Cockroach.Mutations.Flying);
			}

			if (AchievementsManager.Instance.AwardAchieved(AwardType.AlienLeader))
			{
				unlockedMutations.Add(Cockroach.Mutations.Leader);
			}

			if (AchievementsManager.Instance.AwardAchieved(AwardType.AlienSnoozer))
			{
				unlockedMutations.Add(Cockroach.Mutations.Stinky);
			}

			// Outside challenges only award-unlocked mutations are drawn, seeded by the ship seed.
			rand = new System.Random(Spaceship.Instance.generator.seed);
		}

		matchMutationsCount = Mathf.Min(matchMutationsCount, unlockedMutations.Count);	// garantir que não buga caso jogador tenha menos mutantes desbloqueados que o mínimo para a nave pequena
		// Draws without replacement by removing each pick, so the match never has duplicate
		// mutations.
		for (int i = 0; i < matchMutationsCount; i++)
		{
			int r = rand.Next(0, unlockedMutations.Count);
			matchMutations.Add(unlockedMutations[r]);
			unlockedMutations.RemoveAt(r);
		}

		foreach (Achievement a in AchievementsManager.Instance.GetCurrentAchievements())
		{
			// Snapshots each achievement's current value at match start.
			AchievementsManager.Instance.UpdateLastValue(a, a.currValue);
		}
		AudioManager.MuteBus("Sfx/01_UI", false);
		AudioManager.MuteBus("Sfx/05_Items", false);
		AudioManager.ChangeSnapshot(AudioSnapshot.Gameplay);
		AudioManager.PlayOneShot("event:/02_UI/01_General_UI/press_any_button");
		// Created only once. It ping-pongs a 1→0.4 multiplier over 0.75 s onto the unlit strip
		// colour.
		if (blinkTween == null)
		{
			blinkTween = LeanTween.value(1f, 0.4f, 0.75f).setLoopPingPong().setEaseInOutQuint().setOnUpdate(delegate (float v)
			{
				GameValues.Instance.lightStripOffCurrentColor = GameValues.Instance.lightStripOffColor * v;
			});
		}
		// Resumes processing incoming Photon messages before the RPC below is sent.
		PhotonNetwork.IsMessageQueueRunning = true;
		yield return new WaitForSeconds(0.6f);
		UIManager.Instance.SetUIActive<RefrigeratorManagerUI>(true);
		// AllViaServer also delivers to the sender, so every client adds up the same client and
		// player counts.
		photonView.RPC("BroadcastLocalPlayers", RpcTarget.AllViaServer, MultiplayerManager.instance.LocalPlayerDatas.Count);
		MultiplayerManager.instance.InstantiateLocalPlayers();
		StartCoroutine(WaitForPlayersCount());
		ResetMatchTime();
		if (OnGameStarted != null)
		{
			OnGameStarted.Invoke();
		}
		if (Spaceship.Instance.IsTutorialLevel)
		{
			UIManager.Instance.SetUIActive<TutorialLevel>(true);
		}
		else
		{
			// Remembers the room's shipSize property for later sessions.
			PlayerPrefs.SetString("shipSize", (string)PhotonNetwork.CurrentRoom.CustomProperties["shipSize"]);
		}
		UIManager.Instance.SetUIActive<CurrencyUI>(true);
		UIManager.Instance.SetUIActive<ShipUI>(true);
		yield break;
	}

	/// <summary>
	/// Sets gameOver at once so Update stops, then gives a two-second delay before every client
	/// shows the end.
	/// </summary>
	private IEnumerator GameOverDelay()
	{
		gameOver = true;
		yield return new WaitForSeconds(2f);
		this.photonView.RPC("GameOver", RpcTarget.All);
	}

	private IEnumerator GameWonDelay()
	{
		gameOver = true;
		// Waits one frame before broadcasting the win.
		yield return 0;
		this.photonView.RPC("GameWon", RpcTarget.All);
	}

	private IEnumerator WaitForPlayersCount()
	{
		// Polls every 0.2 s until every client has reported through BroadcastLocalPlayers and all
		// their characters exist.
		while (PhotonNetwork.PlayerList.Length != clientsCount || MultiplayerManager.instance.playerCharacters.Count != playersCount)
		{
			yield return new WaitForSeconds(0.2f);
		}

		// Writes the field directly, skipping the Credits clamp.
		credits = (int)GameValues.Instance.InitialCredits;
		for (int i = 0; i < MultiplayerManager.instance.playerCharacters.Count; i++)
		{
			PlayerCharacter playerCharacter = MultiplayerManager.instance.playerCharacters[i];
			if (playerCharacter.photonView.IsMine)
			{
				// Characters are placed at spawn points by their index in the list, and only the
				// ones this client owns.
				playerCharacter.transform.position = Singleton<PlayerSpawner>.Instance.playerInstantiatePos[i].transform.position;
			}
		}

		// A solo, non-tutorial match gets a free dog after 25 s, and dog items are taken off the
		// shop.
		if (MultiplayerManager.instance.playerCount == 1 && !Spaceship.Instance.IsTutorialLevel)
		{
			ShopManager.Instance.NewPurchase(new ShopPurchase()
			{
				itemID = "Furniture-Dog",
				pricePaid = 0,
				time = 25f,
				timer = 25f,
				prefab = Resources.Load<GameObject>("Workstation_Dog")
			});
			ShopManager.Instance.shopData.RemoveAll(obj => obj.ItemID.Contains("Dog"));
			if (!accessibilityMode)
			{
				AchievementsManager.Instance.ReportAchievement("StartSoloMatch");
			}
		}
		// Set last because Update's match logic waits for it.
		gameStarted = true;
		yield break;
	}
	
	[PunRPC]
	public void BroadcastLocalPlayers(int localPlayers)
	{
		// Adds the counts that WaitForPlayersCount compares against.
		playersCount += localPlayers;
		clientsCount++;
	}

	private int clientsCount;
	private int playersCount;

	private LTDescr blinkTween;

	public void PauseGame(bool pause)
	{
		// Marks the unpause so Update ignores Start for one frame.
		if (!pause)
			justUnpaused = true;
		// After the match has ended, pausing and resuming always reach every object.
		if(victory || gameOver)
		{
			gamePaused = gameSoftPaused = pause;
			object[] gameObjects = FindObjectsOfType(typeof(GameObject));
			foreach (GameObject go in gameObjects)
			{
				if (pause)
					go.SendMessage("OnPauseGame", SendMessageOptions.DontRequireReceiver);
				else
					go.SendMessage("OnResumeGame", SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (gamePaused != pause && MultiplayerManager.instance != null && MultiplayerManager.instance.IsLocal)
		{
			if (pause)
			{
				AudioManager.PlayOneShot("event:/02_UI/01_General_UI/info_screen_open");
			}
			else
			{
				AudioManager.PlayOneShot("event:/02_UI/01_General_UI/info_screen_close");
			}
			gamePaused = gameSoftPaused = pause;
			object[] gameObjects = FindObjectsOfType(typeof(GameObject));
			foreach (GameObject go in gameObjects)
			{
				if (pause)
					go.SendMessage("OnPauseGame", SendMessageOptions.DontRequireReceiver);
				else
					go.SendMessage("OnResumeGame", SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			// Otherwise gamePaused stays false, so Update keeps the match running, and only
			// gameSoftPaused follows the request.
			gamePaused = false;
			gameSoftPaused = pause;
		}
	}

	public void ResetMatchTime()
	{
		matchTime = 0;
	}
	
	public void UpdateMatchTime(float value)
	{
		matchTime += value;
	}

	bool justUnpaused = false;
	
	/// <summary>
	/// True when any Rewired player pressed action 7 this frame, or when Escape was pressed.
	/// </summary>
	private bool StartButtonPressed()
	{
		foreach (Rewired.Player player in ReInput.players.Players)
		{
			if (player.GetButtonDown(7))
			{
				return true;
			}
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			return true;
		}

		return false;
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// Writes and reads must stay in the same order, credits then tensionLevel. The read also
		// skips the Credits clamp.
		if (stream.IsWriting)
		{
			stream.SendNext(this.credits);
			stream.SendNext(this.tensionLevel);
		}
		else
		{
			this.credits = (int)stream.ReceiveNext();
			this.tensionLevel = (float)stream.ReceiveNext();
		}
	}

	/// <summary>
	/// Required by IConnectionCallbacks. This and the other empty callbacks below do nothing.
	/// </summary>
	public void OnConnected()
	{
		
	}

	public void OnConnectedToMaster()
	{
		
	}

	public void OnDisconnected(DisconnectCause cause)
	{
		// Pauses on every disconnect, but only unexpected causes show a dialog and send analytics.
		PauseGame(true);
		if (cause != DisconnectCause.DisconnectByClientLogic)
		{
			string title = Localization.Instance.Get("UI-Dialog-DisconnectTitle");
			// The cause's enum name is appended to the localized description.
			string description = Localization.Instance.Get("UI-Dialog-DisconnectDescription") + " " + cause;
			List<DialogButton> list = new List<DialogButton>
			{
				new DialogButton
				{
					text = Localization.Instance.Get("UI-Dialog-DisconnectOKButton"),
					callback = DisconnectedAction
				}
			};
			DialogWindow.Open(title, description, list);

			Dictionary<string, object> parameters = new Dictionary<string, object>
			{
				{ "cause", cause.ToString() }
			};
			AnalyticsManager.SendAnalytics("Disconnect", parameters);
		}
	}

	private void DisconnectedAction()
	{
		Restart(true);
		// Loads the menu only if it is not already loaded, so a disconnect there does not reload
		// it.
		if (!SceneManager.GetSceneByName("0_MainMenu").isLoaded)
		{
			SceneManager.LoadScene("0_MainMenu");
		}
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
	
	public void OnPlayerEnteredRoom(Player newPlayer)
	{
		
	}

	public void OnPlayerLeftRoom(Player otherPlayer)
	{
		foreach (PlayerCharacter p in MultiplayerManager.instance.playerCharacters)
		{
			// Characters owned by the player who left, or with no owner, drop whatever they hold
			// and cancel any module they are using, so nothing stays locked.
			if (p.photonView.Owner == otherPlayer || p.photonView.Owner == null)
			{
				if (p.isGrabbing)
					p.grabbing.Ungrab();
				foreach (Module m in ModuleManager.Instance.Modules)
				{
					if(m.WhoIsUsing == p)
						m.CancelProcessing();
				}
			}
		}
	}

	public void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
	{
		
	}

	public void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
	{
		
	}

	public void OnMasterClientSwitched(Player newMasterClient)
	{
		
	}
}
