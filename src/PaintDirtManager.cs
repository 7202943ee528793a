/*
 * Queues dirt and cleaning paint requests and works through them frame by frame, favoring priority
 * ones. For each request it updates the dirt grid cells of the matching rooms around the position,
 * then stamps a brush onto each room's ink canvas. Every DirtFloor RPC overload ends by adding to
 * incomingRequests. Update moves those into the priority or normal queue, skipping any that
 * QueueComplement.HasSimilar matches against work already queued, and then calls Paint within a
 * per-frame budget. While cleaning, each dirty cell cleared adds to a counter; when it passes a
 * threshold, the master client spawns a trash bag, and the threshold rises after each bag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Rewired;
using Sirenix.OdinInspector;
using Photon.Pun;
using Photon;
using Photon.Realtime;
using Es.InkPainter;

/// <summary>
/// Handles creating paint projections
/// </summary>
public class PaintDirtManager : SerializedMonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so if several instances wake up, the last one to do so is kept.
    /// </summary>
    public static PaintDirtManager Instance;

    public PhotonView photonView;

    [SerializeField]
    public Dictionary<DirtType, Brush> brushes;

    #region Queues

    /// <summary>
    /// Filled by the DirtFloor RPCs and fully emptied at the start of every Update, so painting
    /// always happens later, in Update.
    /// </summary>
    public Queue<PaintRequest> incomingRequests = new Queue<PaintRequest>();
    public Queue<PaintRequest> requests = new Queue<PaintRequest>();
    public Queue<PaintRequest> priorityRequests = new Queue<PaintRequest>();
    /// <summary>
    /// The number of requests Paint handles per frame. It resets to 20 whenever 20 or fewer are
    /// pending.
    /// </summary>
    private int processThisFrame = 20;

    #endregion

    /// <summary>
    /// Records, per cell, the last time NeedsToPaintPosition accepted that cell. It uses
    /// CellComparer as its key comparer.
    /// </summary>
    private Dictionary<Cell, float> gridUpdateTimerDict = new Dictionary<Cell, float>(new Cell.CellComparer());

    public static float cellSize
    {
        get
        {
            return ConstructionGrid.cellsize / 4;
        }
    }
    void Awake()
    {
        Instance = this;
    }


    void Start()
    {
        photonView = GetComponent<PhotonView>();
    }

    void Update()
    {
        #region Deque

        while (incomingRequests.Count > 0)
        {
            PaintRequest request = incomingRequests.Dequeue();

            // Earlier requests from this same batch are already queued, so repeats inside one
            // batch are also dropped.
            if (QueueComplement.HasSimilar(requests, request) || QueueComplement.HasSimilar(priorityRequests, request))
                continue;


            if (request.priority)
            {
                priorityRequests.Enqueue(request);
            }
            else
            {
                requests.Enqueue(request);
            }
        }

        if (priorityRequests.Count + requests.Count > 20)
        {
            // The growth adds up over frames. For example, with 50 pending the budget goes from 20
            // to 25, then to 30 on the next frame if the backlog stays that large.
            processThisFrame += (priorityRequests.Count + requests.Count) / 10;
        }
        else
        {
            processThisFrame = 20;
        }

        // Drains priority requests first and switches to the normal queue only after the priority
        // queue is empty. It stops early once both are empty.
        Queue<PaintRequest> queue = priorityRequests;

        for (int i = 0; i < processThisFrame; i++)
        {
            if (queue == priorityRequests && priorityRequests.Count == 0)
                queue = requests;

            if (queue == requests && requests.Count == 0)
                break;

            Paint(queue.Dequeue());
        }
        #endregion
    }

    /// <summary>
    /// Counts dirty cells cleaned across all Paint calls. Only the master client resets it, when it
    /// spawns a bag.
    /// </summary>
    int cleanCount = 0;
    /// <summary>
    /// Added to the bag threshold each time a bag spawns, so each later bag needs more cleaning.
    /// </summary>
    float decreaseFactorTrashBags = 0;
    [PunRPC]
    public void DirtFloor(DirtType dirtType, Vector3 position)
    {
        // The shorter overloads fill in the angle and scale from the brush template for the dirt
        // type.
        DirtFloor(dirtType, position, brushes[dirtType].RotateAngle, brushes[dirtType].Scale);
    }

    [PunRPC]
    public void DirtFloor(DirtType dirtType, Vector3 position, float angle)
    {
        DirtFloor(dirtType, position, angle, brushes[dirtType].Scale);
    }

    [PunRPC]
    public void DirtFloor(DirtType dirtType, Vector3 position, float angle, float scale)
    {
        // Requests sent without a priority flag are treated as priority.
        DirtFloor(dirtType, position, angle, scale, true);
    }

    [PunRPC]
    public void DirtFloor(DirtType dirtType, Vector3 position, float angle, float scale, bool priority)
    {
        // When no source position is given, the paint position itself is used.
        DirtFloor(dirtType, position, angle, scale, priority, position);
    }

    [PunRPC]
    public void DirtFloor(DirtType dirtType, Vector3[] position, float[] angle, float scale, bool priority)
    {
        if (position == null || angle == null)
            return;

        // Pairs positions with angles up to the length of the shorter array. Every request gets
        // the same scale and no room names.
        int count = Math.Min(position.Length, angle.Length);
        for (int i = 0; i < count; i++)
        {
            incomingRequests.Enqueue(new PaintRequest(dirtType, position[i], angle[i], scale, priority, position[i], null));
        }

    }

    [PunRPC]
    public void DirtFloor(DirtType dirtType, Vector3 position, float angle, float scale, bool priority, Vector3 sourcePos, String[] rooms = null)
    {
        incomingRequests.Enqueue(new PaintRequest(dirtType, position, angle, scale, priority, sourcePos, rooms));
    }

    /// <summary>
    /// Returns false if the cell was accepted less than one second ago, if no room contains it, if
    /// the room's dirtGrid lacks it, or if dirtGridMatrix is already set there. The timestamp is
    /// refreshed only when the result is true.
    /// </summary>
    public bool NeedsToPaintPosition(DirtType dirtType, Vector3 position, float angle, float scale, bool priority)
    {
        Cell pos = WorldToDirtGridPos(position);

        float time = 0;
        if(gridUpdateTimerDict.TryGetValue(pos, out time) && Time.timeSinceLevelLoad - time < 1)
        {
            return false;
        }

        //Find room
        ShipRoom room = RoomManager.Instance.GetRoomThatContains(pos);
        //If can't find the references
        if (room == null || !room.dirtGrid.ContainsKey(pos) || room.dirtGridMatrix[pos.x, pos.y])
        {
            return false;
        }

        gridUpdateTimerDict[pos] = Time.timeSinceLevelLoad;
        return true;
    }

    public void Paint(PaintRequest paint)
    {
        Brush template;
        if (!brushes.TryGetValue(paint.dirtType, out template) || template == null)
            return;

        // A new brush is built for each request, so the rotation set here never changes the shared
        // template.
        Brush newbrush = new Brush(template.BrushTexture, paint.scale, template.Color);
        newbrush.RotateAngle = -paint.angle;
        // A brush colour with red below 1 marks a cleaning request. Cleaning uses a slightly
        // larger radius and counts toward trash bags.
        bool cleaning = newbrush.Color.r < 1;

        //Update grid
        Cell pos = WorldToDirtGridPos(paint.position);


        //Get room references
        List<ShipRoom> rooms = new List<ShipRoom>();
        // Uses explicit room names when given, found with GameObject.Find. Otherwise it uses the
        // room that contains the cell. If neither gives a room, it looks for a room near the cell
        // within radius 4.
        if (paint.rooms == null || paint.rooms.Length == 0)
        {
            //Find room
            ShipRoom room = RoomManager.Instance.GetRoomThatContains(pos);
            //If can't find the references
            if (room != null)
            {
                rooms.Add(room);
            }
        }
        else
        {
            foreach (var item in paint.rooms)
            {
                if (string.IsNullOrEmpty(item))
                    continue;

                GameObject roomObject = GameObject.Find(item);
                if (roomObject == null)
                    continue;

                ShipRoom namedRoom = roomObject.GetComponent<ShipRoom>();
                if (namedRoom != null)
                {
                    rooms.Add(namedRoom);
                }
            }
        }

        if (rooms.Count == 0)
        {




            ShipRoom room = RoomManager.Instance.GetCloseRoomInRadius(pos, 4);
            //If can't find the references
            if (room != null)
            {
                rooms.Add(room);
            }
        }
            {
                
                foreach (var room in rooms)
                {
                    // For example, a cleaning brush of scale 0.1 gives a radius of 2.3. The box of
                    // cells comes from the world position plus or minus this radius, and cells
                    // whose index distance from the centre cell is greater than the radius are
                    // then skipped.
                    float gridRadius = newbrush.Scale * (cleaning ? 23f : 20f);
                    Cell minGrid = WorldToDirtGridPos(paint.position - new Vector3(gridRadius, 0, gridRadius));
                    Cell maxGrid = WorldToDirtGridPos(paint.position + new Vector3(gridRadius, 0, gridRadius));

                    for (int x = minGrid.x; x <= maxGrid.x; x++)
                    {
                        for (int y = minGrid.y; y <= maxGrid.y; y++)
                        {

                            Cell current = new Cell(x, y);

                            if (Vector2.Distance(new Vector2(current.x, current.y), new Vector2(pos.x, pos.y)) > gridRadius)
                                continue;


                            // Only cells that are dirty right now count, so cleaning an already
                            // clean cell adds nothing.
                            if (cleaning && room.dirtGrid.ContainsKey(current) && room.dirtGrid[current])
                            {
                                cleanCount++;
                            }

                            // Only the master client spawns bags. The check runs once per cell, so
                            // one large cleaning brush can set off several bags in a single call.
                            if (PhotonNetwork.IsMasterClient && cleanCount >= GameValues.Instance.cellsToTrashBags + decreaseFactorTrashBags)
                            {
                                bool morphingPrefab = false;
                                if (ChallengeManager.Instance.isOn && ChallengeManager.Instance.ObjectMorph != null && ChallengeManager.Instance.ObjectMorph.GetInvocationList().Length > 0 && ChallengeManager.Instance.HasActiveChallengeOfType(ChallengeType.ObjectMorph))
                                {
                                    var all = ChallengeManager.Instance.GetAllActiveChallengesOfType(ChallengeType.ObjectMorph);
                                    foreach (ChallengeObjectMorph morph in all)
                                    {
                                        // A morph challenge applies if it morphs everything or if
                                        // its list holds an object named GrabObject_Trash.
                                        if (!morph.morphAll && !morph.objectsToMorph.Find(go => go.name == "GrabObject_Trash"))
                                            continue;

                                        morphingPrefab = true;
                                    }
                                }

                                if (morphingPrefab)
                                {
                                    // The ObjectMorph delegate is handed the spawn, so no plain
                                    // trash bag is created here.
                                    ChallengeManager.Instance.ObjectMorph.Invoke(this, "GrabObject_Trash", paint.position, Quaternion.identity);
                                }
                                else
                                {
                                    var bag = PhotonNetwork.InstantiateSceneObject("GrabObject_Trash", paint.position, Quaternion.identity);

                                    var players = PhotonNetwork.PlayerListOthers;
                                    // Half of the time, the new bag's ownership moves to a
                                    // randomly chosen other player, if there is one.
                                    if (UnityEngine.Random.value < 0.5f && players.Length > 0)
                                    {
                                        bag.GetComponent<GrabObject>().photonView.TransferOwnership(players[UnityEngine.Random.Range(0, players.Length)]);
                                    }
                                }

                                decreaseFactorTrashBags += GameValues.Instance.trashDecreaseFactor;
                                cleanCount = 0;
                            }

                            room.ApplyDirt(current, cleaning);
                        }
                    }
                    RaycastHit hit;
                    // Casts from one unit above the point straight down, up to 10 units, against
                    // the room's canvas collider to get a surface hit the ink canvas can paint at.
                    Ray ray = new Ray(paint.position + Vector3.up, Vector3.down);
                    if (room.canvasCollider.Raycast(ray, out hit, 10))
                    {
                        room.inkCanvas.Paint(newbrush, hit, null);
                    }
                }
            }


    }

    public bool IsDirty(Vector3 worldPos)
    {
        Cell pos = WorldToDirtGridPos(worldPos);
        ShipRoom room = RoomManager.Instance.GetRoomThatContains(pos);
        if (room != null)
        {
            return room.dirtGrid[pos];
        }
        return false;
    }

    public Cell WorldToDirtGridPos(Vector3 position)
    {
        // Rounds to the nearest cell and stores it as a short. For example, with a cellSize of
        // 0.5, x = 1.3 gives 2.6, which rounds to 3.
        var res = new Cell()
        {
            x = (short)Mathf.RoundToInt(position.x / cellSize),
            y = (short)Mathf.RoundToInt(position.z / cellSize)
        };
        return res;
    }

    public Vector3 CellToWorldPosition(Cell position)
    {
        // Does the reverse of WorldToDirtGridPos, giving the cell centre at height 0.
        return new Vector3(position.x * cellSize, 0, position.y * cellSize);
    }

}
