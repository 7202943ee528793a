using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

/// <summary>
/// Builds the ship from the room properties the lobby sets: "shipSize" (SMALL, MEDIUM, LARGE)
/// picks the room count and "seed" drives every random choice, so each client lays out the same
/// ship. Rooms sit on a grid, ROOM_CELLS construction cells square each (walls on the outer ring,
/// floor inside); the seed picks which neighbouring rooms get a door between them (a random
/// spanning tree, so every room can be reached). Room 0 is the entrance, with its entrance door on
/// its south wall and the delivery point inside. The master network-instantiates the doors and
/// energy cores and, once the ship stands, starts the match with LoopManager's Initialize RPC.
/// </summary>
public class SpaceshipGenerator : MonoBehaviour
{
    /// <summary>A room of the layout: its place on the room grid and the room object.</summary>
    public class RoomNode
    {
        public int gridX;
        public int gridY;
        public bool isSpaceshipEntrance;
        public Transform transform;
        public List<RoomNode> connections = new List<RoomNode>();
    }

    public const string RoomPrefabName = "ShipRoom";
    public const string DoorPrefabName = "Module_Door";
    public const string EnergyCorePrefabName = "Module_EnergyCore";
    public const string DeliveryPrefabName = "Delivery";
    public const string PorchSinkPrefabName = "Workstation_PorchSink";

    /// <summary>Construction cells along each side of a room, walls included.</summary>
    public const int ROOM_CELLS = 6;
    /// <summary>Construction cell of the first room's corner; keeps the ship at positive
    /// coordinates, where the dirt grid works.</summary>
    const int ORIGIN_CELL = 5;

    public int numberOfRoomsSmall = 5;
    public int numberOfRoomsMedium = 8;
    public int numberOfRoomsLarge = 11;

    public int seed;
    public List<RoomNode> roomNodes = new List<RoomNode>();

    // The rooms and their cores stand before the managers that count them wake (SpawnManager
    // sizes its waves by them); the rest waits for Start.
    void Awake()
    {
        LayOutRooms();
    }

    void Start()
    {
        Generate();
    }

    /// <summary>The room count of the ship size in the room properties; SMALL when none is set.</summary>
    public int GetShipSize()
    {
        string shipSize = PhotonNetwork.CurrentRoom != null ? PhotonNetwork.CurrentRoom.CustomProperties["shipSize"] as string : null;
        switch (shipSize)
        {
            case "MEDIUM":
                return numberOfRoomsMedium;
            case "LARGE":
                return numberOfRoomsLarge;
            default:
                return numberOfRoomsSmall;
        }
    }

    void LayOutRooms()
    {
        object roomSeed = PhotonNetwork.CurrentRoom != null ? PhotonNetwork.CurrentRoom.CustomProperties["seed"] : null;
        seed = roomSeed is int ? (int)roomSeed : 0;
        System.Random random = new System.Random(seed);

        int roomCount = GetShipSize();
        int columns = Mathf.CeilToInt(Mathf.Sqrt(roomCount));

        // Rooms, on every client alike.
        GameObject roomPrefab = Resources.Load<GameObject>(RoomPrefabName);
        roomNodes.Clear();
        for (int i = 0; i < roomCount; i++)
        {
            RoomNode node = new RoomNode() { gridX = i % columns, gridY = i / columns };
            GameObject roomObject = Instantiate(roomPrefab, RoomCenter(node), Quaternion.identity, transform);
            roomObject.name = "ShipRoom_" + i;
            node.transform = roomObject.transform;
            SetUpRoomCells(node);
            roomNodes.Add(node);
            RoomManager.Instance.Rooms.Add(Room(node));
        }

        RoomNode entrance = roomNodes[0];
        entrance.isSpaceshipEntrance = true;

        ConnectRooms(random, columns);

        // An energy core per room; its instantiation data names its room.
        foreach (RoomNode node in roomNodes)
        {
            ShipRoom room = Room(node);
            room.generatorCell = new Cell(MinCell(node).x + ROOM_CELLS - 2, MinCell(node).y + ROOM_CELLS - 2);
            if (PhotonNetwork.IsMasterClient)
                PhotonNetwork.InstantiateSceneObject(EnergyCorePrefabName, ConstructionGrid.GridToWorld(room.generatorCell), Quaternion.identity, 0, new object[] { node.transform.name });
        }
    }

    public void Generate()
    {
        RoomNode entrance = roomNodes[0];
        bool master = PhotonNetwork.IsMasterClient;

        // A door between each pair of connected rooms; its instantiation data names both rooms.
        foreach (RoomNode node in roomNodes)
        {
            foreach (RoomNode other in node.connections)
            {
                if (roomNodes.IndexOf(other) < roomNodes.IndexOf(node))
                    continue;

                Quaternion rotation;
                Vector3 position = DoorBetween(node, other, out rotation);
                if (master)
                    PhotonNetwork.InstantiateSceneObject(DoorPrefabName, position, rotation, 0, new object[] { node.transform.name, other.transform.name });
            }
        }

        // The entrance door, on the entrance room's south wall; it links itself to the room
        // through InitializeEntranceDoor.
        Cell entranceMin = MinCell(entrance);
        AddDoorCells(entrance, new Cell(entranceMin.x + ROOM_CELLS / 2 - 1, entranceMin.y), new Cell(entranceMin.x + ROOM_CELLS / 2, entranceMin.y));
        if (master)
        {
            Vector3 entrancePosition = CellCorner(entranceMin.x + ROOM_CELLS / 2, entranceMin.y);
            GameObject entranceDoor = PhotonNetwork.InstantiateSceneObject(DoorPrefabName, entrancePosition, Quaternion.Euler(0f, -90f, 0f));
            entranceDoor.GetComponent<PhotonView>().RPC("InitializeEntranceDoor", RpcTarget.AllBuffered);
            // The porch sink beside the delivery point, which the cleaning robots count on.
            PhotonNetwork.InstantiateSceneObject(PorchSinkPrefabName, ConstructionGrid.GridToWorld(new Cell(entranceMin.x + 2, entranceMin.y + ROOM_CELLS - 2)), Quaternion.identity);
        }

        // The delivery point in the entrance room, in the corner across from the core.
        Vector3 deliveryPosition = ConstructionGrid.GridToWorld(new Cell(entranceMin.x + 1, entranceMin.y + ROOM_CELLS - 2));
        Instantiate(Resources.Load<GameObject>(DeliveryPrefabName), deliveryPosition, Quaternion.identity, transform);

        // The players start in the middle of the entrance room.
        if (PlayerSpawner.Instance != null)
            PlayerSpawner.Instance.transform.position = RoomCenter(entrance);

        foreach (RoomNode node in roomNodes)
        {
            Room(node).Initialize();
        }

        if (master)
            LoopManager.Instance.photonView.RPC("Initialize", RpcTarget.All);
    }

    /// <summary>
    /// A random spanning tree over the room grid (randomised Prim): starting from the entrance,
    /// each step joins a random not-yet-joined room to a joined neighbour.
    /// </summary>
    void ConnectRooms(System.Random random, int columns)
    {
        List<RoomNode> joined = new List<RoomNode>() { roomNodes[0] };
        List<KeyValuePair<RoomNode, RoomNode>> frontier = new List<KeyValuePair<RoomNode, RoomNode>>();
        AddFrontier(roomNodes[0], joined, frontier, columns);

        while (frontier.Count > 0)
        {
            int pick = random.Next(0, frontier.Count);
            RoomNode from = frontier[pick].Key;
            RoomNode to = frontier[pick].Value;
            frontier.RemoveAt(pick);
            if (joined.Contains(to))
                continue;

            from.connections.Add(to);
            to.connections.Add(from);
            joined.Add(to);
            AddFrontier(to, joined, frontier, columns);
        }
    }

    void AddFrontier(RoomNode node, List<RoomNode> joined, List<KeyValuePair<RoomNode, RoomNode>> frontier, int columns)
    {
        int[,] steps = { { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 } };
        for (int i = 0; i < 4; i++)
        {
            int x = node.gridX + steps[i, 0];
            int y = node.gridY + steps[i, 1];
            if (x < 0 || x >= columns || y < 0)
                continue;

            // Room i sits at (i % columns, i / columns).
            int index = y * columns + x;
            if (index < roomNodes.Count && !joined.Contains(roomNodes[index]))
                frontier.Add(new KeyValuePair<RoomNode, RoomNode>(node, roomNodes[index]));
        }
    }

    /// <summary>
    /// Door position and rotation between two neighbouring rooms; also marks the doorway cells of
    /// both rooms. The door's local x axis points from one room to the other (ModuleDoor tells the
    /// player's side by it).
    /// </summary>
    Vector3 DoorBetween(RoomNode a, RoomNode b, out Quaternion rotation)
    {
        if (a.gridX > b.gridX || a.gridY > b.gridY)
        {
            RoomNode swap = a;
            a = b;
            b = swap;
        }

        Cell aMin = MinCell(a);
        Cell bMin = MinCell(b);
        int middle = ROOM_CELLS / 2;
        if (a.gridY == b.gridY)
        {
            // Side by side along x: the doorway is in the middle of the shared walls.
            AddDoorCells(a, new Cell(aMin.x + ROOM_CELLS - 1, aMin.y + middle - 1), new Cell(aMin.x + ROOM_CELLS - 1, aMin.y + middle));
            AddDoorCells(b, new Cell(bMin.x, bMin.y + middle - 1), new Cell(bMin.x, bMin.y + middle));
            rotation = Quaternion.identity;
            return CellCorner(bMin.x, aMin.y + middle);
        }

        AddDoorCells(a, new Cell(aMin.x + middle - 1, aMin.y + ROOM_CELLS - 1), new Cell(aMin.x + middle, aMin.y + ROOM_CELLS - 1));
        AddDoorCells(b, new Cell(bMin.x + middle - 1, bMin.y), new Cell(bMin.x + middle, bMin.y));
        rotation = Quaternion.Euler(0f, -90f, 0f);
        return CellCorner(aMin.x + middle, bMin.y);
    }

    /// <summary>Floor, wall and outlet cells of a room from its place on the grid.</summary>
    void SetUpRoomCells(RoomNode node)
    {
        ShipRoom room = Room(node);
        Cell min = MinCell(node);
        room.floorPos = new List<Vector3>();
        room.floorCells = new List<Cell>();
        room.wallCells = new List<Cell>();
        room.doorsCells = new List<Cell>();
        room.wallCellsHashSet = new HashSet<Cell>(new Cell.CellComparer());
        room.doorsCellsHashSet = new HashSet<Cell>(new Cell.CellComparer());
        room.outletsCells = new List<Cell>();
        room.spaceshipDoors = new List<ModuleDoor>();

        for (int x = 0; x < ROOM_CELLS; x++)
        {
            for (int y = 0; y < ROOM_CELLS; y++)
            {
                Cell cell = new Cell(min.x + x, min.y + y);
                if (x == 0 || y == 0 || x == ROOM_CELLS - 1 || y == ROOM_CELLS - 1)
                {
                    room.wallCells.Add(cell);
                    room.wallCellsHashSet.Add(cell);
                }
                else
                {
                    room.floorCells.Add(cell);
                    room.floorPos.Add(ConstructionGrid.GridToWorld(cell));
                }
            }
        }

        foreach (PowerOutlet outlet in node.transform.GetComponentsInChildren<PowerOutlet>(true))
        {
            outlet.gridPos = ConstructionGrid.WorldToGrid(outlet.transform.position);
            room.outletsCells.Add(outlet.gridPos);
        }
    }

    void AddDoorCells(RoomNode node, params Cell[] cells)
    {
        ShipRoom room = Room(node);
        foreach (Cell cell in cells)
        {
            room.wallCells.Remove(cell);
            room.wallCellsHashSet.Remove(cell);
            room.doorsCells.Add(cell);
            room.doorsCellsHashSet.Add(cell);
        }
    }

    static ShipRoom Room(RoomNode node)
    {
        return node.transform.GetComponent<ShipRoom>();
    }

    static Cell MinCell(RoomNode node)
    {
        return new Cell(ORIGIN_CELL + node.gridX * ROOM_CELLS, ORIGIN_CELL + node.gridY * ROOM_CELLS);
    }

    static Vector3 RoomCenter(RoomNode node)
    {
        Cell min = MinCell(node);
        return new Vector3((min.x + (ROOM_CELLS - 1) / 2f) * ConstructionGrid.cellsize, 0f, (min.y + (ROOM_CELLS - 1) / 2f) * ConstructionGrid.cellsize);
    }

    /// <summary>The world point where the lower-left corners of cell (x, y) meet.</summary>
    static Vector3 CellCorner(int x, int y)
    {
        return new Vector3((x - 0.5f) * ConstructionGrid.cellsize, 0f, (y - 0.5f) * ConstructionGrid.cellsize);
    }
}
