/*
 * Describes one stage. In Awake it moves the stage object to the origin and turns its
 * BoxCollider2D into the stage bounds rectangle. It also indexes the transfer triggers, transfer
 * ports, spawn triggers and shrine found under TriggerRoot. Port positions are clamped into those
 * bounds and keyed by port ID, and helpers clamp or normalise other positions against the same
 * rectangle. OnEnable and OnDisable push or remove this stage's post-processing profile and camera
 * stance on the camera controller reached through ManagerRoot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.PostProcessing;

[RequireComponent(typeof(BoxCollider2D))]
public class StageController : MonoBehaviour
{
    public Transform TriggerRoot = null;

    [Tooltip("RenderOrder排序时的Z深度参考")]
    public float ZBase = 0.0f;

    [Header("后期效果")]
    public PostProcessingProfile PPProfile;
    public float CameraRotX = 0.0f;

    [Header("实时更新相机(此选项请在运行时再打开)")]
    public bool RuntimeUpdateCamera = false;

    public string BgmPeace = string.Empty;
    public string BgmBattle = string.Empty;
    public float BattleCooldown = 5f;

    [Header("相机设置")]
    public Vector3 CameraOffset = new Vector3(0, 0, -9.0f);

    [Header("NPC角色")]
    public List<GameObject> NPCObjects = new List<GameObject>();

    private Rect _stageRect;
    public Rect StageRect { get { return _stageRect; } }

    public ShrineTrigger Shrine { get; private set; }

    private BoxCollider2D _BBox;

    private Dictionary<int, Vector2> _portPositions = new Dictionary<int, Vector2>();
    public Dictionary<int, Vector2> PortPositions
    {
        get
        {
            if (_portPositions == null)
            {
                _portPositions = new Dictionary<int, Vector2>();
            }
            return _portPositions;
        }
    }

    public Vector2 FirstPortPosition
    {
        get
        {
            // Returns whichever entry the dictionary enumerates first, which .NET does not tie to
            // the smallest ID. An empty map yields Vector2.zero.
            if(PortPositions.Count > 0)
            {
                Dictionary<int, Vector2>.Enumerator enumerator = PortPositions.GetEnumerator();
                enumerator.MoveNext();

                return enumerator.Current.Value;

            }
            else
            {
                return Vector2.zero;
            }
        }
    }

    private List<TransferTrigger> _transfers = new List<TransferTrigger>();
    private List<TransferPort> _ports = new List<TransferPort>();

    private Dictionary<string, List<SpawnTrigger>> _spawnTriggers = new Dictionary<string, List<SpawnTrigger>>();

    #region life cycle
    void Awake()
    {
        // Forced off here, so the per-frame camera refresh in Update runs only when switched on
        // after the stage has woken.
        RuntimeUpdateCamera = false;

        // With the object at the origin, the stage rectangle below is the collider's size centred
        // on the collider's offset.
        transform.position = Vector3.zero;

        // 缓存BoundingBox
        _BBox = GetComponent<BoxCollider2D>();
        _BBox.isTrigger = true;
        _BBox.usedByComposite = false;
        _BBox.usedByEffector = false;
        // Width and height are set before center, because setting center moves the rectangle and
        // keeps its size. For example, size 20x10 and offset (0,2) give xMin -10, xMax 10, yMin -3
        // and yMax 7.
        _stageRect = new Rect();
        _stageRect.width = _BBox.size.x;
        _stageRect.height = _BBox.size.y;
        _stageRect.center = _BBox.offset + (Vector2)transform.position;
        if (TriggerRoot)
        {
            // 清空Port地图
            PortPositions.Clear();
            // 初始化转场点
            TransferTrigger[] transfers = TriggerRoot.GetComponentsInChildren<TransferTrigger>();
            foreach (TransferTrigger newTransfer in transfers)
            {
                _transfers.Add(newTransfer);

                // Port positions are written only after _stageRect is ready, because
                // GetValidPositionInStage clamps against it. Ports are added after transfers and
                // the shrine last, so a later entry with the same ID replaces an earlier one, and
                // a found shrine ends up owning ID 0.
                PortPositions[newTransfer.PortID] = GetValidPositionInStage(newTransfer.PortFeetPos, 0.0f);
            }

            // 初始化传送锚点
            TransferPort[] ports = TriggerRoot.GetComponentsInChildren<TransferPort>();
            foreach (TransferPort newPort in ports)
            {
                _ports.Add(newPort);

                PortPositions[newPort.PortId] = GetValidPositionInStage(newPort.transform.position, 0.0f);
            }

            SpawnTrigger[] spawnTriggers = TriggerRoot.GetComponentsInChildren<SpawnTrigger>();
            foreach (SpawnTrigger spawnTrigger in spawnTriggers)
            {
                List<SpawnTrigger> spawnList;
                // Triggers are grouped by GameObject name, so several spawn triggers sharing a
                // name are returned together.
                if(!_spawnTriggers.TryGetValue(spawnTrigger.name, out spawnList))
                {
                    spawnList = new List<SpawnTrigger>();
                    _spawnTriggers.Add(spawnTrigger.name, spawnList);
                }
                spawnList.Add(spawnTrigger);
            }

            Shrine = TriggerRoot.GetComponentInChildren<ShrineTrigger>();
            if(Shrine)
            {
                PortPositions[0] = Shrine.TeleportPos;
            }
        }
        else
        {
            Debug.LogError("Can NOT find trigger root in " + gameObject.name);
        }
    }

    void Start()
    {

    }

    void OnEnable()
    {
        if (Singleton<ManagerRoot>.Instance != null && Singleton<ManagerRoot>.Instance.CameraCtrl.IsAlive)
        {
            Singleton<ManagerRoot>.Instance.CameraCtrl.Target.SetPostProcessProfile(PPProfile);
            Singleton<ManagerRoot>.Instance.CameraCtrl.Target.SetCameraOffsetStance(CameraOffset, CameraRotX);
        }
    }

    void OnDisable()
    {
        if (Singleton<ManagerRoot>.Instance != null && Singleton<ManagerRoot>.Instance.CameraCtrl.IsAlive)
        {
            Singleton<ManagerRoot>.Instance.CameraCtrl.Target.SetPostProcessProfile(null);
        }
    }

    void Update()
    {
        if (RuntimeUpdateCamera)
        {
            Singleton<ManagerRoot>.Instance.CameraCtrl.Target.SetCameraOffsetStance(CameraOffset, CameraRotX);
        }
    }
    #endregion

    // 获得有效的Stage中的位置
    public Vector2 GetValidPositionInStage(Vector2 inPos, float halfWidth = 0f)
    {
        
        // Only x is narrowed by halfWidth, which keeps an object of that half width horizontally
        // inside. For example, xMin -10, xMax 10, halfWidth 1 and x 12 give 9, while y is clamped
        // to the full height.
        float x = Mathf.Clamp(inPos.x, StageRect.xMin + halfWidth, StageRect.xMax - halfWidth);
        float y = Mathf.Clamp(inPos.y, StageRect.yMin, StageRect.yMax);
        return new Vector2(x, y);
    }

    // 获得位置占Stage的比例 0~1
    public Vector2 GetPositionPercentInStage(Vector2 inPos)
    {
        float x = XMath.Rescale(inPos.x, StageRect.xMin, StageRect.xMax, 0, 1);
        float y = XMath.Rescale(inPos.y, StageRect.yMin, StageRect.yMax, 0, 1);
        return new Vector2(x, y);
    }

    public List<SpawnTrigger> GetSpawnTriggers(string triggerName)
    {
        List<SpawnTrigger> spawnTriggers = null;
        // TryGetValue leaves the list null for an unknown name, so callers receive null rather
        // than an empty list.
        _spawnTriggers.TryGetValue(triggerName, out spawnTriggers);

        return spawnTriggers;
    }
}
