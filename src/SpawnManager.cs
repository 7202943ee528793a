/*
 * Runs egg spawning and alien mutation on the master client while a match is running. Every rate
 * is sped up by the loop's difficulty adjustment. Each frame advances three timers: a wave
 * countdown that drops eggs one by one into dirty rooms reachable by players, per-room countdowns
 * that may drop a single egg, and, after 600 seconds of match time, a timer that sends one
 * cockroach into a mutation egg. SpawnEgg places each egg on a dirty door slot or on the best
 * dirty floor cell, which is searched on a background thread. Occupied cells stay in a locked set
 * until the egg's destroyed event clears them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Photon.Pun;
using UnityEngine;

public class SpawnManager : Singleton<SpawnManager>
{
    /// <summary>
    /// Cells holding an egg; the floor search reads this on another thread, so every access locks
    /// it.
    /// </summary>
    private HashSet<Cell> eggs = new HashSet<Cell>();
    private List<EnemyAI> enemies = new List<EnemyAI>();
    /// <summary>
    /// Per-room cap on eggs plus aliens, growing with match minutes up to a ceiling; e.g. initial 3
    /// at 0.5 per minute after 4 minutes gives round(3 + 2) = 5 unless the maximum is lower.
    /// </summary>
    private int maxEggsAliensPerRoom =>
            Mathf.RoundToInt(Mathf.Min(GameValues.Instance.MaxAliensPerRoom, GameValues.Instance.InitialMaxAliensPerRoom + LoopManager.Instance.matchTime / 60f * GameValues.Instance.IncreaseAliensPerMinute));

    [SerializeField]
    private GameObject alienPrefab;

    private float currWaveSize;
    private float currWaveTime;
    private int waveNumber;
    private float transformNextAlienTimer;
    public bool STOPSPAWNING;

    public List<EnemyAI> Enemies
    {
        get
        {
            return enemies;
        }
        set
        {
            enemies = value;
        }
    }

    protected override void Awake()
    {
        currWaveSize = GameValues.Instance.WaveSizeStart + GameValues.Instance.WaveSizeIncreasePerRoom * RoomManager.Instance.RoomCount;
        currWaveTime = GameValues.Instance.WaveTimeBetween;
    }

    private void Update()
    {
        // Destroyed Unity objects compare equal to null, so this prunes them on every client;
        // spawning below runs only on the master.
        enemies.RemoveAll(e => e == null);

        if (PhotonNetwork.IsMasterClient && !LoopManager.Instance.GamePaused && LoopManager.Instance.gameStarted && !LoopManager.Instance.gameOver)
        {
            UpdateWaves();
            UpdateRoomSpawn();
            UpdateAliensTransformation();
        }
    }

    private void UpdateAliensTransformation()
    {
        if (LoopManager.Instance.matchTime < 600f)
        {
            return;
        }

        float intervalReduction = LoopManager.Instance.matchTime / 10f;

        // matchTime is at least 600 here, so 60 - matchTime/10 is at most 0 and the interval is 20
        // seconds of difficulty-scaled time.
        if (transformNextAlienTimer < Mathf.Max(60f - intervalReduction, 20f))
        {
            transformNextAlienTimer += Time.deltaTime * (1 + LoopManager.Instance.difficultyAdjustment);
            return;
        }

        transformNextAlienTimer = 0f;

        TransformOneAlien();
    }

    private void TransformOneAlien()
    {
        List<EnemyAI> mutated = enemies.FindAll(e => e is Cockroach && (e as Cockroach).mutation != Cockroach.Mutations.None);

        // Stops while more than 66% of tracked enemies are mutated: 7 of 10 blocks a new mutation,
        // 6 of 10 allows it.
        if (mutated.Count > enemies.Count * 0.66f)
        {
            return;
        }

        // Active cockroaches not stunned, stored or inside an egg; this list can still include
        // mutated ones.
        List<EnemyAI> notMutated = enemies.FindAll(
            e => e is Cockroach &&
            e.gameObject.activeInHierarchy &&
            !e.Vulnerable.isStunned &&
            !e.GetComponent<GrabObjectEnemy>().IsBeingStored && !(e as Cockroach).insideEgg);
        EnemyAI mutatedAlien = notMutated.Find(e => (e as Cockroach).mutation != Cockroach.Mutations.None && !(e as Cockroach).insideEgg);

        // If an eligible cockroach is already mutated, or none is eligible, the pick falls back to
        // any unmutated cockroach not in an egg, stunned or stored, without the active check.
        if (mutatedAlien || notMutated.Count == 0)
        {
            List<EnemyAI> regular = enemies.FindAll(e =>
                e is Cockroach &&
                (e as Cockroach).mutation == Cockroach.Mutations.None &&
                !(e as Cockroach).insideEgg &&
                !e.Vulnerable.isStunned &&
                !e.GetComponent<GrabObjectEnemy>().IsBeingStored);

            if (regular.Count > 0)
            {
                (regular[Random.Range(0, regular.Count)] as Cockroach).MutationEgg();
            }
        }
        else
        {
            (notMutated[Random.Range(0, notMutated.Count)] as Cockroach).MutationEgg();
        }
    }

    private IEnumerator CreateWave()
    {
        waveNumber++;

        int eggsToSpawn = Mathf.RoundToInt(currWaveSize);

        if (waveNumber == 1)
        {
            AudioManager.SetMusicParameter("Progression", 2);
        }

        Debug.Log($"Wave {waveNumber} - Spawning {eggsToSpawn} eggs.");

        while (eggsToSpawn > 0)
        {
            // Rebuilt for each egg, so players moving between spawns change where the next one can
            // land; rooms reachable from several players are kept once.
            List<ShipRoom> visitedRooms = new List<ShipRoom>();
            foreach (var player in MultiplayerManager.instance.playerCharacters)
            {
                foreach (ShipRoom room in player.GetCurrentRoom().ReachableRooms())
                {
                    // A clean room still qualifies if any of its doors is dirty.
                    if (!room.IsDirty)
                    {
                        if (!room.spaceshipDoors.Any(d => d.IsDirty))
                        {
                            continue;
                        }
                    }

                    if (visitedRooms.Contains(room))
                    {
                        continue;
                    }

                    visitedRooms.Add(room);
                }
            }

            if (visitedRooms.Count > 0)
            {
                StartCoroutine(SpawnEgg(visitedRooms[Random.Range(0, visitedRooms.Count)], wave: true));
            }

            // Decrements even when no room qualified, so a wave can place fewer eggs than its
            // size.
            eggsToSpawn--;

            yield return new WaitForSeconds(Random.Range(0.5f, 1.2f));
        }

        currWaveSize += eggsToSpawn;
    }

    private void UpdateWaves()
    {
        if (currWaveTime < 0f)
        {
            StartCoroutine(CreateWave());
            currWaveSize += GameValues.Instance.WaveSizeIncreaseAmount;
            // currWaveTime is negative here, so the overshoot shortens the next interval: -0.02
            // with an increase of 30 gives 29.98, floored at the minimum.
            currWaveTime = Mathf.Max(currWaveTime + GameValues.Instance.WaveTimeBetweenIncrease, GameValues.Instance.WaveMinimumTime);
        }
        else
        {
            currWaveTime -= Time.deltaTime * (1 + LoopManager.Instance.difficultyAdjustment);
        }
    }

    private void UpdateRoomSpawn()
    {
        foreach (var room in RoomManager.Instance.Rooms)
        {
            room.SpawnTimer -= Time.deltaTime * (1 + LoopManager.Instance.difficultyAdjustment / 2);

            if (room.SpawnTimer <= 0)
            {
                // Chance is 0.5 plus a hundred times the difficulty adjustment, clamped to 0.2..1;
                // 0.002 gives 0.7, -0.01 gives 0.2. Clean rooms only reset their timer.
                if (room.IsDirty && Random.value <= Mathf.Clamp(0.5f + LoopManager.Instance.difficultyAdjustment * 100, 0.2f, 1f))
                {
                    StartCoroutine(SpawnEgg(room));
                }

                room.SpawnTimer = GameValues.Instance.GetEggSpawnCooldown() / 2;
            }
        }
    }

    private void GetBestCell(out Cell bestCell, Dictionary<Cell, bool> dict)
    {
        int bestLikeliness = -1;
        var distance = 2;
        var minDirtLikeness = GameValues.Instance.DirtThreshold;
        bestCell = Vector2.zero;

        foreach (var item in dict)
        {
            var key = item.Key;
            var value = item.Value;
            GridState state = Singleton<ConstructionGrid>.Instance.GetGridState(ModuleTier.Middle, ConstructionGrid.WorldToGrid(PaintDirtManager.Instance.CellToWorldPosition(key)));

            if (value && state != GridState.Occupied && !eggs.Contains(key))
            {
                var likeliness = 0;
                // The window spans key-2 to key+1 on each axis, 16 cells including the candidate;
                // each egg costs a point, each dirty cell adds one.
                for (int x = key.x - distance; x < key.x + distance; x++)
                {
                    for (int y = key.y - distance; y < key.y + distance; y++)
                    {
                        Cell neighbour = new Cell(x, y);

                        if (eggs.Contains(neighbour))
                        {
                            likeliness--;
                            continue;
                        }

                        if (dict.TryGetValue(neighbour, out bool dirty) && dirty)
                        {
                            likeliness++;
                        }
                    }
                }

                // Strictly greater keeps the first of equal scores in enumeration order.
                if (likeliness > bestLikeliness && likeliness >= minDirtLikeness)
                {
                    bestLikeliness = likeliness;
                    bestCell = key;
                }
            }
        }
    }

    private Egg InstantiateEgg(Cell bestCell, Vector3 position, Quaternion rotation, ShipRoom room)
    {
        var egg = PhotonNetwork.InstantiateSceneObject("Egg", position, rotation, 0).GetComponent<EggCockroachSpawn>();
        egg.alienPrefabName = alienPrefab.name;
        egg.Initialize(GameValues.Instance.GetEggSpawnTimer(), bestCell);
        // Counted by the per-room cap in SpawnEgg; EggDestroyed removes it again.
        room.eggs.Add(egg.GridPosition);
        egg.photonView.RPC("SetRoom", RpcTarget.All, room.gameObject.name);
        egg.OnEggDestroyed += EggDestroyed;
        lock (eggs)
        {
            eggs.Add(bestCell);
        }
        return egg;
    }

    public void SpawnEggs(ShipRoom room, int count, float chance)
    {
        // Each attempt rolls independently; forced spawns skip the per-room cap.
        for (int i = 0; i < count; i++)
        {
            float value = Random.value;

            if (value < chance)
            {
                StartCoroutine(SpawnEgg(room, force: true));
            }
        }
    }

    public IEnumerator SpawnEgg(ShipRoom room, bool wave = false, bool force = false)
    {
        if(STOPSPAWNING)        
        {
            yield break;
        }

        var position = Vector3.zero;
        var rotation = Quaternion.identity;
        Cell bestCell = Vector2.zero;

        // Waves favour door slots; room timers mostly use floor cells.
        var doorChance = wave ? 0.8f : 0.2f;

        if (force || room.enemies.Count + room.eggs.Count < maxEggsAliensPerRoom)
        {
            List<ModuleDoor> dirtyDoors = room.spaceshipDoors.FindAll(
                d => d.IsDirty && d.CanSpawnOnSide(d.transform.InverseTransformPoint(room.centeredPosition).x > 0));

            // A clean room can only get door eggs, so the chance is bypassed.
            if (dirtyDoors.Count > 0 && (doorChance > Random.value || !room.IsDirty))
            {
                int index = Random.Range(0, dirtyDoors.Count);
                ModuleDoor door = dirtyDoors[index];
                bool side = door.PositivePosition(room);
                var emptySlotOnDoor = door.GetEmptyEggSlotPosition(side, true);
                position = emptySlotOnDoor.position;
                rotation = emptySlotOnDoor.rotation;

                bestCell = PaintDirtManager.Instance.WorldToDirtGridPos(door.transform.position);

                // Slot and cell are chosen first, but the egg is made only when the door's clean
                // timer is up.
                if (door.cleanTimerUp)
                {
                    var egg = InstantiateEgg(bestCell, position, rotation, room);
                    egg.door = door;
                    door.slotToEgg[emptySlotOnDoor] = egg;
                    egg.slotOnDoor = emptySlotOnDoor;
                    egg.photonView.RPC(nameof(egg.FindDoor), RpcTarget.MasterClient);
                }
            }
            else if(room.IsDirty)
			{
                // Create thread to find the best cell to spawn an egg, on a copy of the dirt grid
                // the main thread keeps painting; the egg set is locked while it is read.
                Dictionary<Cell, bool> dirtGrid = new Dictionary<Cell, bool>(room.dirtGrid, room.dirtGrid.Comparer);
                // Holding the lock makes InstantiateEgg and EggDestroyed on the main thread wait
                // until the search ends.
                Thread thread = new Thread(() => { lock (eggs) GetBestCell(out bestCell, dirtGrid); });
                thread.Start();
                yield return new WaitForSeconds(0.2f); // Wait the other thread to finish.
                // Join blocks if the search outlasts the 0.2 second wait, so bestCell is final
                // when read.
                thread.Join();
                position = PaintDirtManager.Instance.CellToWorldPosition(bestCell);

                // bestCell keeps its initial value when no cell met the dirt threshold, which
                // skips placement.
                if (bestCell != Vector2.zero)
                {
                    InstantiateEgg(bestCell, position, rotation, room);
                }
            }
        }

        yield return 1;
    }

    private void EggDestroyed(Egg egg, EnemyAI enemy)
    {
        lock (eggs)
        {
            eggs.Remove(egg.GridPosition);
        }
        egg.GetRoom().eggs.Remove(egg.GridPosition);

        // A non-null enemy joins the list that the mutation logic and its 66% check use.
        if (enemy)
        {
            enemies.Add(enemy);
        }
    }
}
