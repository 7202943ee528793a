/*
 * Tracks one ship room's floor dirt, power status, activity state and connectivity. Initialize
 * must run first: it finds the room centre, builds the dirt grid held in the dictionary, the cell
 * set and the 1000 by 1000 matrix, and collects the colliders that FixedUpdate tests against the
 * camera. Update polls dirt every half second and runs timers that switch the room inactive or
 * paint water and alien dirt through PaintDirtManager RPCs. It also mirrors the energy core into
 * Status and hands enemies over to other rooms. ApplyDirt is the write path that keeps the grid
 * copies in step, while ReachableRooms and DistanceFromOtherRooms walk doors breadth-first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Es.InkPainter;
using Photon.Pun;
using UnityEngine;

public class ShipRoom : MonoBehaviour
{
    public List<Constructable> constructablesInRoom = new List<Constructable>();

    public ModuleEnergyCore roomCore;
    LightingRoom roomLighting;
    public Renderer emissiveFooter;

    RoomStatus status;
    /// <summary>
    /// The setter ignores a write unless the value changes and emissiveFooter is assigned, so a
    /// room without a footer keeps the status Initialize gave it.
    /// </summary>
    public RoomStatus Status
    {
        get { return status; }
        set
        {
            if (status != value && emissiveFooter != null)
            {
                status = value;
            }
        }
    }

    /// <summary>
    /// Holds the same cells as the dirtGrid keys; CheckDirtyNeighbors iterates it, and it is the
    /// denominator of the corridor dirt ratio.
    /// </summary>
    public HashSet<Cell> dirtGridList = new HashSet<Cell>(new Cell.CellComparer());
    /// <summary>
    /// Mirrors the dirtGrid values, indexed directly by cell x and y, so every grid cell, and for
    /// CheckAndDirty its eight neighbours too, must lie within 0 to 999.
    /// </summary>
    public bool[,] dirtGridMatrix = new bool[1000,1000];
    float dirtPercentage;
    public float DirtPercentage { get { return dirtPercentage; } }

    float spawnTimer;
    public float SpawnTimer { get => spawnTimer; set => spawnTimer = value; }
    bool isDirty;
    public bool IsDirty => isDirty;
    public RoomStyleType styleType;
    public bool isSpaceshipEntrance;
    public List<Vector3> floorPos;

    public List<Cell> blockedDirtCells = new List<Cell>();
    public List<Cell> floorCells;
    public Transform floorParent;
    public Transform wallParent;
    public Transform canvasFloor;
    public Collider canvasCollider;
    public InkCanvas inkCanvas;
    public FloorShineController floorShineController;
    public Cell generatorCell;
    public List<Cell> outletsCells;
    public List<Cell> doorsCells;
    public List<Cell> wallCells;
    public HashSet<Cell> doorsCellsHashSet;
    public HashSet<Cell> wallCellsHashSet;
    public List<ModuleDoor> spaceshipDoors;
    public ModuleDoor entranceDoor;

    public  Vector3 centeredPosition;
    public Dictionary<Cell, bool> dirtGrid;
    public List<PowerOutlet> outlets;
    public FogofWar fogofWar;
    float fogOfWarTimer;

    public bool inactive;
    public HashSet<EnemyAI> enemies = new HashSet<EnemyAI>();
    public float inactiveTime;

    // Eggs
    public HashSet<Cell> eggs = new HashSet<Cell>(new Cell.CellComparer());
    public List<Egg> eggsInside = new List<Egg>();
    public List<ModuleVentilationShaft> shafts = new List<ModuleVentilationShaft>();
    /// <summary>
    /// Egg cells count toward the per-room cap together with live enemies; with a cap of 5, three
    /// enemies and two eggs already make the room full.
    /// </summary>
    public bool isFullOfEnemies => (enemies.Count + eggs.Count) >= GameValues.Instance.MaxAliensPerRoom;
    /// <summary>
    /// Countdown in seconds to the next CheckDirtyNeighbors pass; after each pass it is reset to
    /// maxCleanTime plus or minus up to one second.
    /// </summary>
    float cleanTime = 4;
    float maxCleanTime = 4;
    List<Collider> colliders;
    Plane[] planes;
    float dirtCheckCounter;
    bool setOnColor;
    /// <summary>
    /// Filled by DistanceFromOtherRooms on the first call that finds it empty, then reused.
    /// </summary>
    Dictionary<ShipRoom, int> distanceFromOtherRooms = new Dictionary<ShipRoom, int>();
    /// <summary>
    /// Read once when the component is constructed, not when the methods run.
    /// </summary>
    MultiplayerManager multiplayerManager = MultiplayerManager.instance;
    /// <summary>
    /// Must run before Update and FixedUpdate use the grid, colliders and outlets. centeredPosition
    /// is the mean of floorPos: tiles at x 0 and 4 put it at x 2.
    /// </summary>
    public void Initialize()
    {
        roomLighting = GetComponentInChildren<LightingRoom>();
        emissiveFooter = wallParent.GetComponent<Renderer>();

        floorShineController = floorParent.gameObject.AddComponent<FloorShineController>();

        cleanTime = maxCleanTime;
        centeredPosition = Vector3.zero;

        foreach (Vector3 pos in floorPos)
        {
            centeredPosition += pos;
        }

        centeredPosition /= floorPos.Count;

        InitializeDirtGrid();
        // Assigned directly, bypassing the footer check in the Status setter.
        status = RoomStatus.Safe;
        outlets = new List<PowerOutlet>();
        foreach (PowerOutlet outlet in GetComponentsInChildren<PowerOutlet>())
        {
            outlets.Add(outlet);
        }


        // A snapshot of the child colliders at this moment; colliders added later are not tested
        // by FixedUpdate.
        colliders = new List<Collider>(GetComponentsInChildren<Collider>());
    }
    /// <summary>
    /// Only corridors without an energy core switch activity by visibility. Such a room goes
    /// inactive when none of its colliders' bounds touch the main camera frustum. Any exception,
    /// for example from a missing camera or collider list, counts as on camera and keeps the
    /// corridor active.
    /// </summary>
    private void FixedUpdate()
    {
        if (styleType == RoomStyleType.Corridor && roomCore == null)
        {
            bool offCamera = true;
            try
            {
                planes = GeometryUtility.CalculateFrustumPlanes(CameraManager.Instance.camera);

                foreach (var c in colliders)
                {
                    var onCamera = GeometryUtility.TestPlanesAABB(planes, c.bounds);

                    if (onCamera)
                    {
                        offCamera = false;
                        break;
                    }
                }
            }
            catch
            {
                offCamera = false;
            }

            if (offCamera)
            {
                if (!inactive)
                    SetInactive(true);
            }
            else
            {
                if (inactive)
                    SetInactive(false);
            }
        }
    }

    void Update()
    {
        enemies.RemoveWhere(e => e == null); // remove destroyed enemies

        // Footer emission: a disabled room is dimmed only while its fog of war is inactive, and a
        // powered room is given the on colour while setOnColor is false.
        if (emissiveFooter)
        {
            if (status == RoomStatus.Disabled)
            {
                if (setOnColor)
                {
                    setOnColor = false;
                }

                if (fogofWar)
                {
                    if (!fogofWar.fogofWarActive)
                    {
                        emissiveFooter.material.SetColor("_EmissionColor", GameValues.Instance.lightStripOffCurrentColor);
                    }
                }
            }
            else
            {
                if (!setOnColor)
                {
                    emissiveFooter.material.SetColor("_EmissionColor", GameValues.Instance.lightStripOnColor);
                }
            }
        }

        if (!LoopManager.Instance.GamePaused)
        {
            // CheckDirt runs at most once per half second of unpaused time, and only once the grid
            // has been built.
            dirtCheckCounter += Time.deltaTime;
            if (dirtCheckCounter > 0.5f && dirtGrid != null)
            {
                CheckDirt();
                dirtCheckCounter = 0;
            }

            if (inactive)
            {
                inactiveTime += Time.deltaTime;
                // Corridors accumulate inactiveTime but never enter this step. Other rooms, after
                // TimeToSpawnDirtInactiveRoom seconds inactive, get fresh dirt on two floor tiles,
                // sent as RPCs only by the master client, and Clean is called on their
                // constructables and doors.
                if (inactiveTime > GameValues.Instance.TimeToSpawnDirtInactiveRoom && styleType != RoomStyleType.Corridor)
                {
                    inactiveTime = 0;
                    fogOfWarTimer = 0;
                    if (!isDirty && PhotonNetwork.IsMasterClient)
                    {
                        RandomizeDirt(2);
                    }

                    foreach (var constructable in constructablesInRoom)
                    {
                        constructable.Clean();
                    }

                    foreach (var door in spaceshipDoors)
                    {
                        door.Clean();
                    }
                }
            }
            else
            {
                inactiveTime = 0;
            }

            // fog of war checks
            if (styleType != RoomStyleType.Corridor)
            {
                // A room whose core exists but is off, under active fog of war and not the
                // entrance, goes inactive after RoomDeactivateTime seconds. Any other state wakes
                // the room and clears the timer.
                if (roomCore != null && !roomCore.isOn && fogofWar && fogofWar.fogofWarActive && !isSpaceshipEntrance)
                {
                    if (!inactive)
                    {
                        fogOfWarTimer += Time.deltaTime;
                        if (fogOfWarTimer > GameValues.Instance.RoomDeactivateTime)
                        {
                            SetInactive(true);
                        }
                    }
                }
                else
                {
                    if (inactive)
                    {
                        SetInactive(false);
                    }

                    fogOfWarTimer = 0;
                }
            }
            else
            {
                // Corridors reuse fogOfWarTimer as a countdown. Starting at 0, it goes negative
                // after one frame, then fires and rearms to TimeToSpawnDirtInactiveRoom.
                // SetInactive(true) rearms it to RoomDeactivateTime minus 2, which moves the next
                // check.
                if (fogOfWarTimer < 0)
                {
                    fogOfWarTimer = GameValues.Instance.TimeToSpawnDirtInactiveRoom;
                    // A true value marks dirt. The ratio uses float division, so for example 70
                    // of 100 cells gives 0.7 and the doors get cleaned.
                    float dirtyCells = dirtGrid.Count(kv => kv.Value);
                    if (dirtyCells / dirtGridList.Count > 0.6f)
                    {
                        foreach (var door in spaceshipDoors)
                        {
                            if (door.canBecomeDirty)
                                door.Clean();
                        }
                    }
                }
                else
                {
                    fogOfWarTimer -= Time.deltaTime;
                }
            }

            // Status follows the core through the setter, so the change only takes effect when
            // emissiveFooter is set; a room without a core is held Safe.
            if (roomCore != null)
            {
                if (roomCore.isOn && status == RoomStatus.Disabled)
                {
                    Status = RoomStatus.Safe;
                }
                else if (!roomCore.isOn && status == RoomStatus.Safe)
                {
                    Status = RoomStatus.Disabled;
                }
            }
            else
            {
                Status = RoomStatus.Safe;
            }

            cleanTime -= Time.deltaTime;

            // While the room is active, all dirt cells are checked for isolated spots every 3 to 5
            // seconds.
            if (cleanTime <= 0 && !inactive)
            {
                StartCoroutine(CheckDirtyNeighbors());
                cleanTime = maxCleanTime + UnityEngine.Random.Range(-1f, 1f);
            }

            // Enemies whose lastRoom is another room are woken and handed to that room, except
            // cockroaches still inside eggs.
            var enemiesInCurrentShip = enemies.Where(enemy => enemy.lastRoom != this && !(enemy is Cockroach && (enemy as Cockroach).insideEgg));

            foreach (var enemy in enemiesInCurrentShip)
            {
                enemy.inactive = false;
                enemy.gameObject.SetActive(true);
                if (enemy.lastRoom)
                    enemy.lastRoom.enemies.Add(enemy);
            }

            // This runs after the handover, so an enemy whose GetCurrentRoom is another room
            // leaves this set even while its lastRoom still points here.
            enemies.RemoveWhere(e => e.GetCurrentRoom() != this);
        }
    }

    /// <summary>
    /// Resets both timers and drops destroyed enemies before branching. Going inactive skips
    /// enemies whose keepActiveTimer is still positive and primes fogOfWarTimer two seconds short
    /// of RoomDeactivateTime. Waking clears every enemy's inactive flag and reactivates cockroach
    /// objects that are not inside an egg.
    /// </summary>
    public void SetInactive(bool goInactive)
    {
        inactiveTime = 0;
        fogOfWarTimer = 0;
        enemies.RemoveWhere(o => o == null);

        if (goInactive)
        {
            foreach (var enemy in enemies)
            {
                if (!enemy.inactive && enemy.keepActiveTimer <= 0)
                {
                    enemy.inactive = true;
                }
            }

            fogOfWarTimer = GameValues.Instance.RoomDeactivateTime - 2;
        }
        else
        {
            foreach (var enemy in enemies)
            {
                if (enemy.inactive)
                {
                    enemy.inactive = false;
                }

                if (enemy is Cockroach && !(enemy as Cockroach).insideEgg)
                {
                    enemy.gameObject.SetActive(true);
                }
            }
        }

        inactive = goInactive;
    }


    /// <summary>
    /// Looks for a dirty cell with no dirty neighbour. The 3 by 3 scan includes the cell itself and
    /// stops once two dirty cells are found, so a count of 1 means only the key is dirty. For
    /// example, key (10,10) dirty with (9,9) also dirty gives a count of 2 and sends nothing;
    /// alone, it gives a count of 1 and water is painted at (10,10) for all clients. A clean key
    /// leaves the list empty.
    /// </summary>
    IEnumerator CheckAndDirty(Cell key)
    {
        List<Cell> neighborCells = new List<Cell>();
        if (dirtGrid[key])
        {
            Cell gridPosition = key;
            neighborCells.Clear();

            for (short x = (short)(gridPosition.x - 1); x <= gridPosition.x + 1; x++)
            {
                if (neighborCells.Count > 1)
                    break;

                for (short y = (short)(gridPosition.y - 1); y <= gridPosition.y + 1; y++)
                {
                    if (neighborCells.Count > 1)
                        break;

                    Cell neighborPos = new Cell(x, y);

                    if (dirtGridMatrix[neighborPos.x, neighborPos.y])
                    {
                        neighborCells.Add(neighborPos);
                    }
                }
            }
        }

        if (neighborCells.Count <= 1)
        {
            foreach (var cell in neighborCells)
            {
                PaintDirtManager.Instance.photonView.RPC("DirtFloor", RpcTarget.AllBuffered, DirtType.Water, PaintDirtManager.Instance.CellToWorldPosition(cell), 0f, 0.03f);
            }
        }

        yield return 0;
    }
    /// <summary>
    /// Each CheckAndDirty runs synchronously up to its single yield, so every cell is checked
    /// within this call rather than spread over frames.
    /// </summary>
    IEnumerator CheckDirtyNeighbors()
    {
        if (dirtGrid != null)
        {
            foreach (var key in dirtGridList)
            {
                StartCoroutine(CheckAndDirty(key));

            }
        }

        yield return 0;
    }
    /// <summary>
    /// Breadth-first over doors that are open and not dirty. The result starts with this room and
    /// lists each reached room once, in discovery order.
    /// </summary>
    public List<ShipRoom> ReachableRooms()
    {
        List<ShipRoom> roomsToTest = new List<ShipRoom> { this };

        List<ShipRoom> reachableRooms = new List<ShipRoom>();

        while (roomsToTest.Count > 0)
        {
            ShipRoom cRoom = roomsToTest[0];
            reachableRooms.Add(cRoom);
            roomsToTest.Remove(cRoom);

            foreach (var door in cRoom.spaceshipDoors)
            {
                if (!door.IsDirty && door.IsOpened)
                {
                    var neighbors = door.ConnectedRooms;
                    foreach (var neighbor in neighbors)
                    {
                        if (!roomsToTest.Contains(neighbor) && !reachableRooms.Contains(neighbor))
                        {
                            roomsToTest.Add(neighbor);
                        }
                    }
                }
            }
        }

        return reachableRooms;
    }
    /// <summary>
    /// Samples each floor tile at dirt-cell spacing, from minus to plus half the cells-per-tile
    /// ratio inclusive; a ratio of 4 gives x and y from -2 to 2, so 5 by 5 samples per tile.
    /// Samples that map to the same cell, including across tile edges, are added once, and every
    /// cell starts clean.
    /// </summary>
    void InitializeDirtGrid()
    {
        dirtGrid = new Dictionary<Cell, bool>(new Cell.CellComparer());

        float dirtCellSize = PaintDirtManager.cellSize;

        float dirtCellsPerTile = ConstructionGrid.cellsize / PaintDirtManager.cellSize;

        foreach (Vector3 floorPosition in floorPos)
        {
            for (float x = -(dirtCellsPerTile / 2); x <= dirtCellsPerTile / 2; x++)
            {
                for (float y = -(dirtCellsPerTile / 2); y <= dirtCellsPerTile / 2; y++)
                {
                    Vector3 gridPosition = new Vector3(floorPosition.x + x * dirtCellSize, floorPosition.y, floorPosition.z + y * dirtCellSize);
                    var pos = PaintDirtManager.Instance.WorldToDirtGridPos(gridPosition);
                    if (!dirtGrid.ContainsKey(pos))
                    {
                        dirtGrid.Add(pos, false);
                        dirtGridList.Add(pos);

                    }
                }
            }
        }
    }

    /// <summary>
    /// Blocked cells may be cleaned but never dirtied, and cells outside this room's grid are
    /// ignored. The dictionary and the matrix are written together.
    /// </summary>
    public void ApplyDirt(Cell gridPosition, bool clean = false)
    {
        if (!clean && dirtGrid.ContainsKey(gridPosition) && blockedDirtCells.Contains(gridPosition))
            return;

        if (dirtGrid.ContainsKey(gridPosition))
        {
            dirtGrid[gridPosition] = !clean;
            dirtGridMatrix[gridPosition.x, gridPosition.y] = !clean;
        }
    }

    /// <summary>
    /// Counts dirty cells and stops as soon as DirtThreshold is reached, marking the room dirty.
    /// That early return also skips the spawnTimer reset, so the timer is held at the egg cooldown
    /// only while the room is below the threshold. The dirty flag clears only at zero dirt: with a
    /// threshold of 10, cleaning from 10 cells down to 3 leaves IsDirty true.
    /// </summary>
    void CheckDirt()
    {
        int dirtCount = 0;

        foreach (var cell in dirtGrid)
        {
            if (cell.Value)
            {
                dirtCount++;
            }

            if (dirtCount >= GameValues.Instance.DirtThreshold)
            {
                isDirty = true;
                return;
            }
        }

        spawnTimer = GameValues.Instance.GetEggSpawnCooldown();

        // The ink canvas reset and floor shine happen once, on the change from dirty to clean.
        if (dirtCount <= 0 && isDirty)
        {
            inkCanvas.ResetPaint();
            floorShineController.StartShine();
            isDirty = false;
        }


    }

    /// <summary>
    /// Returns the dirty cells as world positions, in dictionary enumeration order; DirtPositions
    /// returns the same cells as grid keys.
    /// </summary>
    public List<Vector3> DirtWorldPosition()
    {
        PaintDirtManager instance = PaintDirtManager.Instance;
        List<Vector3> dirtCells = new List<Vector3>();

        foreach (var cell in dirtGrid)
        {
            if (cell.Value)
            {
                dirtCells.Add(instance.CellToWorldPosition(cell.Key));
            }
        }

        return dirtCells;
    }

    public List<Cell> DirtPositions()
    {
        List<Cell> dirtCells = new List<Cell>();

        foreach (var cell in dirtGrid)
        {
            if (cell.Value)
            {
                dirtCells.Add(cell.Key);
            }
        }

        return dirtCells;
    }

    /// <summary>
    /// Picks a uniformly random grid cell, dirty or not, copying the keys into a new list on every
    /// call.
    /// </summary>
    public Vector3 GetRandomPosInsideRoom()
    {
        Cell pos = new List<Cell>(dirtGrid.Keys)[UnityEngine.Random.Range(0, dirtGrid.Count)];
        return PaintDirtManager.Instance.CellToWorldPosition(pos);
    }


    /// <summary>
    /// Breadth-first hop counts through every door, whether open or dirty, computed once and
    /// cached. Rooms not linked by doors are absent. For rooms A, B and C in a line, calling on A
    /// gives A 0, B 1 and C 2.
    /// </summary>
    public Dictionary<ShipRoom, int> DistanceFromOtherRooms()
    {
        if (distanceFromOtherRooms == null)
        {
            distanceFromOtherRooms = new Dictionary<ShipRoom, int>();
        }

        if (distanceFromOtherRooms.Count == 0)
        {
            Queue<ShipRoom> openSet = new Queue<ShipRoom>();

            distanceFromOtherRooms[this] = 0;
            openSet.Enqueue(this);

            while (openSet.Count > 0)
            {
                ShipRoom cRoom = openSet.Dequeue();

                foreach (var door in cRoom.spaceshipDoors)
                {
                    var neighbors = door.ConnectedRooms;
                    foreach (var neighbor in neighbors)
                    {
                        if (!openSet.Contains(neighbor) && !distanceFromOtherRooms.ContainsKey(neighbor))
                        {
                            openSet.Enqueue(neighbor);

                            if (!distanceFromOtherRooms.ContainsKey(neighbor) || (distanceFromOtherRooms[cRoom] + 1) < distanceFromOtherRooms[neighbor])
                            {
                                distanceFromOtherRooms[neighbor] = distanceFromOtherRooms[cRoom] + 1;
                            }
                        }
                    }
                }
            }
        }

        return distanceFromOtherRooms;
    }

    /// <summary>
    /// Returns the first outlet on that cell, or null when none matches.
    /// </summary>
    public PowerOutlet GetOutlet(Cell gridPos)
    {
        return outlets.Find(obj => obj.gridPos == gridPos);
    }

    /// <summary>
    /// Presence is judged by each player's lastRoom; null entries in the list are skipped.
    /// </summary>
    public bool HasAnyPlayerInside()
    {
        for (int i = 0; i < multiplayerManager.playerCharacters.Count; i++)
        {
            PlayerCharacter pc = multiplayerManager.playerCharacters[i];
            if (pc == null)
                continue;

            if (pc.lastRoom == this)
                return true;
        }

        return false;
    }
    public bool HasAnyAliensInside()
    {
        // Returns on the first enemy whose lastRoom is this room.
        foreach (var enemy in SpawnManager.Instance.Enemies)
        {
            if (enemy.lastRoom == this)
            {
                return true;
            }
        }

        return false;
    }

    public List<Transform> AliensInside()
    {
        List<Transform> aliensInside = new List<Transform>();
        foreach (var enemy in SpawnManager.Instance.Enemies)
        {
            // Null enemies are skipped before their lastRoom is read.
            if (enemy != null && enemy.lastRoom == this)
            {
                aliensInside.Add(enemy.transform);
            }
        }

        return aliensInside;
    }
    /// <summary>
    /// Starts one HatchEgg coroutine per egg in eggsInside; the eggs stay in the list.
    /// </summary>
    public void HatchAllEggs()
    {
        foreach (Egg egg in eggsInside)
        {
            StartCoroutine(HatchEgg(egg));
        }
    }

    /// <summary>
    /// Sets the egg's spawnTimer to 0.1 at 0, 0.3 and 0.6 seconds, then finishes at 0.9 seconds.
    /// </summary>
    public IEnumerator HatchEgg(Egg egg)
    {
        for (int i = 0; i < 3; i++)
        {
            egg.spawnTimer = 0.1f;

            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// amount is decremented before the check, so the first min(amount, tile count) floor tiles get
    /// dirt: 2 gives the first two tiles, 0 gives none.
    /// </summary>
    public void RandomizeDirt(int amount)
    {
        float offset = 0.05f;
        float maxOffset = 1f;
        float minR = 6;
        float maxR = 10;

        foreach (var location in floorPos)
        {
            amount--;
            if (amount < 0)
                break;

            var center = location;
           
            // The bound is re-rolled between 6 and 10 on every check, so each tile gets 6 to 10
            // splats. The centre drifts by up to 1 unit per splat, as a random walk from the tile
            // position.
            for (int j = 0; j < UnityEngine.Random.Range(minR, maxR); j++)
            {
                Vector2 insideCircle = UnityEngine.Random.insideUnitCircle * maxOffset;
                center.x = center.x + insideCircle.x;
                center.z = center.z + insideCircle.y;

                // Buffered, so clients that join later also receive the dirt; each splat gets a
                // random rotation.
                PaintDirtManager.Instance.photonView.RPC("DirtFloor", RpcTarget.AllBuffered, DirtType.Alien, center, UnityEngine.Random.Range(0f, 360f), offset);
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        if (dirtGrid != null)
        {
            foreach (var cell in dirtGrid)
            {
                var pos = PaintDirtManager.Instance.CellToWorldPosition(cell.Key);
                // Blue marks blocked cells, red dirty cells and white clean ones, with blocked
                // taking priority.
                Gizmos.color = blockedDirtCells.Contains(cell.Key) ? Color.blue : cell.Value ? Color.red : Color.white;
                Gizmos.DrawSphere(pos, 0.2f);
            }
        }
    }
}
