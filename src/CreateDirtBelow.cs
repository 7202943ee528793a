/*
 * Paints dirt decals under its object over the network. Update counts paintTimer down and calls
 * Paint once every paintDelay seconds. PaintExplosion paints a single scaled splat whenever it is
 * called. Both paint paths run only on the PhotonView owner. Each one asks PaintDirtManager
 * whether the spot needs painting and, if so, sends a buffered DirtFloor RPC so that every client
 * applies the same decal. Painting pauses while an enemy's GrabObject is enabled and grabbable. In
 * progressive mode the brush grows on every tick until it reaches the maximum, after which the
 * component disables itself.
 */
using Photon.Pun;
using Sirenix.OdinInspector;
using UnityEngine;
public class CreateDirtBelow : MonoBehaviourPun
{
    public float minBrushSize;

    public float maxBrushSize;

    [SerializeField]
    private bool progressive;

    [SerializeField]
    private float paintDelay = 0.2f;

    [SerializeField]
    [ShowIf("progressive", true)]
    private float brushIncrease = 0.01f;

    /// <summary>
    /// Starts at zero, so the first progressive tick clamps it up to minBrushSize.
    /// </summary>
    private float currentBrushSize;

    private Transform ownerTransform;

    private float paintTimer;

    private EnemyAI enemy;

    private GrabObject grabObject;

    public DirtType dirtType = DirtType.Alien;

    public float PaintDelay
    {
        get
        {
            return paintDelay;
        }
        set
        {
            paintDelay = value;
        }
    }

    public float BrushIncrease
    {
        get
        {
            return brushIncrease;
        }
        set
        {
            brushIncrease = value;
        }
    }

    public bool Progressive
    {
        get
        {
            return progressive;
        }
        set
        {
            progressive = value;
        }
    }

    private void Awake()
    {
        ownerTransform = GetComponent<Transform>();
        enemy = GetComponent<EnemyAI>();
        if (enemy)
        {
            grabObject = enemy.GetComponent<GrabObject>();
        }
    }

    private void Update()
    {
        // Painting is skipped, and the timer frozen, while this enemy can be grabbed.
        if (grabObject != null && grabObject.enabled && grabObject.CanBeGrabbed)
        {
            return;
        }
        paintTimer -= Time.deltaTime;
        if (!(paintTimer <= 0f))
        {
            return;
        }
        if (progressive)
        {
            // Example with min 0.5, max 1 and increase 0.01: the first tick gives 0.5, then 0.51,
            // 0.52 and so on, reaching 1.0 after about 50 more ticks.
            currentBrushSize = Mathf.Clamp(currentBrushSize + brushIncrease, minBrushSize, maxBrushSize);
            if (currentBrushSize >= maxBrushSize)
            {
                currentBrushSize = minBrushSize;
                // Disabling stops Update, but Paint still runs once this tick using the size that
                // was just reset to the minimum.
                base.enabled = false;
            }
        }
        Paint();
        paintTimer = paintDelay;
    }

    private void Paint()
    {
        if (base.photonView.IsMine)
        {
            // Outside progressive mode, every paint picks a fresh random size.
            float size = (progressive ? currentBrushSize : UnityEngine.Random.Range(minBrushSize, maxBrushSize));
            // The integer overload gives a whole number of degrees from 0 to 359.
            float rot = UnityEngine.Random.Range(0, 360);
            // One unit above the owner, jittered by up to 0.2 along world X.
            Vector3 pos = ownerTransform.position + Vector3.up * 1f + new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), 0f, 0f);
            // True for non-enemies and for enemies in a visible room; the same flag goes to both
            // the check and the RPC.
            bool forceReaction = enemy == null || enemy.inVisibleRoom;
            if (PaintDirtManager.Instance.NeedsToPaintPosition(dirtType, pos, rot, size, forceReaction))
            {
                // AllBuffered keeps the call in Photon's buffer, so players who join later also
                // receive the decal.
                PaintDirtManager.Instance.photonView.RPC("DirtFloor", RpcTarget.AllBuffered, dirtType, pos, rot, size, forceReaction);
            }
        }
    }

    /// <summary>
    /// Same as Paint but multiplies a random brush size by size; for example, min 0.5, max 1 and
    /// size 2 gives 1 to 2. It leaves the timer untouched.
    /// </summary>
    public void PaintExplosion(float size)
    {
        if (base.photonView.IsMine)
        {
            float scaledSize = UnityEngine.Random.Range(minBrushSize, maxBrushSize) * size;
            float rot = UnityEngine.Random.Range(0, 360);
            Vector3 pos = ownerTransform.position + Vector3.up + new Vector3(UnityEngine.Random.Range(-0.2f, 0.2f), 0f, 0f);
            bool forceReaction = enemy == null || enemy.inVisibleRoom;
            if (PaintDirtManager.Instance.NeedsToPaintPosition(dirtType, pos, rot, scaledSize, forceReaction))
            {
                PaintDirtManager.Instance.photonView.RPC("DirtFloor", RpcTarget.AllBuffered, dirtType, pos, rot, scaledSize, forceReaction);
            }
        }
    }
}
