/*
 * Keeps pools of GameObjects, one ObjectChannel per Resources prefab path, and serves spawn
 * requests through callbacks a frame or more after they are made. OrderObject queues an order on
 * the channel that ClaimObjectChannel finds or creates. A new channel is parked in _preChannels
 * while its prefab loads in a coroutine, and LateUpdate promotes parked channels and ticks each
 * one. Once its prefab has loaded, a channel's Update spawns one object per queued order, applies
 * the requested transform and calls the order's callback. Spawned objects are recorded in
 * _recycleMap through OnSpawn, so RecycleObject can route them back to their channel. Idle objects
 * stay inactive far below the scene, and a timer trims them back toward the channel's capacity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// 对象池
/// </summary>
public class ObjectPool : MonoBehaviour
{
    // 对象回收站的物体将在此空间中被保存
    public static Vector3 RecycleOffset = Vector3.down * 999999f;
    // 用来加载资源的字典
    private Dictionary<string, ObjectChannel> _preChannels = new Dictionary<string, ObjectChannel>();
    /// <summary>
    /// Holds the channels that LateUpdate has promoted and ticks; _preChannels holds those claimed
    /// since the last LateUpdate.
    /// </summary>
    private Dictionary<string, ObjectChannel> _channels = new Dictionary<string, ObjectChannel>();
    // 记录当前已经生成的对象和其所属通道
    private Dictionary<GameObject, ObjectChannel> _recycleMap = new Dictionary<GameObject, ObjectChannel>();

    //*************************** private Method **********************************
    private void LateUpdate()
    {
        //通道初始化
        foreach (var v in _preChannels)
        {
            // ClaimObjectChannel looks in both dictionaries before creating a channel, and
            // DestroyChannel removes a path from both, so a key reaching this Add is not already
            // in _channels.
            _channels.Add(v.Key, v.Value);
        }
        // Clearing after the copy moves each parked channel into _channels exactly once.
        _preChannels.Clear();

        //通道更新
        foreach (var chan in _channels)
            chan.Value.Update();
    }

    /// <summary>
    /// 获取或创建对应路径的对象池通道，可更改其容量上限
    /// </summary>
    /// <param name="prefabPath"></param>
    /// <param name="capacity"></param>
    /// <returns></returns>
    public ObjectChannel ClaimObjectChannel(string prefabPath, uint? capacity = null)
    {
        ObjectChannel chan;
        //没找到通道则创建新通道
        if (!_channels.TryGetValue(prefabPath, out chan) && !_preChannels.TryGetValue(prefabPath, out chan))
        {
            // A new channel starts at capacity 1 and has no prefab yet, so it queues orders but
            // cannot serve them.
            chan = new ObjectChannel(prefabPath, OnSpawn);
            _preChannels.Add(prefabPath, chan);
            // The load runs as a coroutine owned by this component; the channel becomes usable
            // only after Resources returns a GameObject.
            StartCoroutine(chan.AsyncLoad());
        }
        //更改上限
        if (capacity.HasValue) chan.Capacity = capacity.Value;
        // The Capacity setter ignores values not above the current one: passing 3 to a channel at
        // 1 raises it to 3, while passing 1 to a channel at 3 leaves it at 3.
        return chan;
    }
    
    /// <summary>
    /// 为对象池生成物体
    /// </summary>
    /// <param name="prefabPath">生成对象预设体的路径</param>
    /// <param name="order">生成完成后的操作</param>
    /// <param name="info">传入的参数</param>
    /// <param name="spawnPos">生成对象位置</param>
    /// <param name="spawnRot">生成对象旋转</param>
    /// <param name="spawnScale">生成对象缩放值</param>
    public void OrderObject(string prefabPath, Action<GameObject, OrderInfo> order, OrderInfo info = null,
                       Vector3? spawnPos = null, Vector3? spawnRot = null, Vector3? spawnScale = null)
    {
        ObjectChannel chan = ClaimObjectChannel(prefabPath);
        // The callback runs in a later LateUpdate, not during this call. Objects taken from the
        // idle list arrive inactive, while fresh instances keep the prefab's active state, so
        // callers activate what they receive.
        chan.AddOrder(order, info, spawnPos, spawnRot, spawnScale);
    }

    /// <summary>
    /// 回收物体
    /// </summary>
    /// <param name="gameObject"></param>
    public void RecycleObject(GameObject gameObject)
    {
        ObjectChannel chan;
        // Only objects currently handed out by Spawn are in _recycleMap; any other object is
        // destroyed instead of pooled.
        if (_recycleMap.TryGetValue(gameObject, out chan))
        {
            // The entry is removed first because the next Spawn of this object re-adds it through
            // OnSpawn, and Dictionary.Add throws on a key that is still present.
            _recycleMap.Remove(gameObject);
            chan.Recycle(gameObject);
        }
        else
            Destroy(gameObject);
    }

    /// <summary>
    /// 获取已生成对象的预制体读取路径
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public string GetPrefabPathOfSpawnedObject(GameObject obj)
    {
        ObjectChannel chan;
        // Objects that are idle or did not come from the pool have no entry, so they give an empty
        // string.
        if (_recycleMap.TryGetValue(obj, out chan))
            return chan.PrefabPath;
        else
            return string.Empty;
    }

    /// <summary>
    /// 清除不需要的对象池通道
    /// </summary>
    /// <param name="prefabPath">对象池通道</param>
    /// <param name="zeroSpawnOnly">是否只清除空池的通道</param>
    public void DestroyChannel(string prefabPath, bool zeroSpawnOnly = true)
    {
        ObjectChannel chan;
        if (_channels.TryGetValue(prefabPath, out chan) || _preChannels.TryGetValue(prefabPath, out chan))
        {
            // With the default zeroSpawnOnly, a channel survives while any of its objects is out;
            // passing false destroys idle and handed-out instances alike.
            if (!zeroSpawnOnly || chan.SpawnedCount == 0)
            {
                _channels.Remove(prefabPath);
                _preChannels.Remove(prefabPath);
                chan.OnDestory();
            }
        }
    }

    /// <summary>
    /// 清除不需要的对象池通道，未被keep和只有被回收物的通道将被注销销毁
    /// </summary>
    public void DestroyUnkeepZeroSpawnedChannels()
    {
        // Keys are collected first and removed after the loop, because a Dictionary cannot be
        // modified while it is enumerated.
        var channels = new List<string>();
        foreach (var v in _channels)
        {
            // Only promoted channels are scanned, so a channel still in _preChannels is left
            // alone.
            if(!v.Value.Keep && v.Value.SpawnedCount == 0)
            {
                v.Value.OnDestory();
                channels.Add(v.Key);
            }
        }
        foreach (var chan in channels)
        {
            _channels.Remove(chan);
            _preChannels.Remove(chan);
        }
    }

    /// <summary>
    /// 设置通道的生成上限
    /// </summary>
    /// <param name="prefabPath"></param>
    /// <param name="capacity"></param>
    public void SetChannelCapacity(string prefabPath, uint capacity = 0)
    {
        ObjectChannel chan;
        if (_channels.TryGetValue(prefabPath, out chan) || _preChannels.TryGetValue(prefabPath,out chan))
        {
            // Because the setter only accepts larger values, this can raise a channel's capacity
            // but never lower it, and the default 0 changes nothing.
            chan.Capacity = capacity;
        }
    }

    /// <summary>
    /// 设置通道的keep标记
    /// </summary>
    /// <param name="prefabPath"></param>
    /// <param name="keep"></param>
    public void SetChannelKeep(string prefabPath, bool keep)
    {
        ObjectChannel chan;
        if (_channels.TryGetValue(prefabPath, out chan) || _preChannels.TryGetValue(prefabPath, out chan))
        {
            chan.Keep = keep;
        }
    }

    /// <summary>
    /// 对应名称的通道是否存在
    /// </summary>
    /// <param name="prefabPath"></param>
    /// <returns></returns>
    public bool HasChannel(string prefabPath)
    {
        // A channel claimed since the last LateUpdate is still in _preChannels and reports false
        // here.
        return _channels.ContainsKey(prefabPath);
    }

    /// <summary>
    /// 对象池激活物体时执行的特殊处理
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="chan"></param>
    private void OnSpawn(GameObject obj, ObjectChannel chan)
    {
        // Dictionary.Add throws if the object is already registered.
        _recycleMap.Add(obj, chan);
    }

    #region 接口类

    /// <summary>
    /// 对象池生成物体时的操作接口，传入的操作将会在对象池完成物体生成后执行
    /// </summary>
    public class ObjectOrder
    {
        public Action<GameObject, OrderInfo> OrderReturn;   //物体生成后操作
        public OrderInfo OrderInfomation;                   //传入参数
        /// <summary>
        /// A null transform field leaves that part of the spawned object's transform as it was.
        /// </summary>
        public Vector3? SpawnPos;                           //生成位置
        public Vector3? SpawnRot;                           //生成旋转值
        public Vector3? SpawnScale;                         //生成缩放

        public ObjectOrder(Action<GameObject, OrderInfo> orderReturn, OrderInfo info, Vector3? spawnPos,
            Vector3? spawnRot, Vector3? spawnScale)
        {
            OrderReturn = orderReturn;
            OrderInfomation = info;
            SpawnPos = spawnPos;
            SpawnRot = spawnRot;
            SpawnScale = spawnScale;
        }
    }

    /// <summary>
    /// 对象池管理
    /// </summary>
    public class ObjectChannel
    {
        /// <summary>
        /// Keep is read only by DestroyUnkeepZeroSpawnedChannels.
        /// </summary>
        public bool Keep;                               //对象池keep标记
        private Action<GameObject, ObjectChannel> _onSpawn;
        /// <summary>
        /// The capacity is the target for prefilling and for trimming idle objects, not a hard
        /// limit; Spawn instantiates past it when no idle object is left.
        /// </summary>
        private uint _capacity = 1;                    //对象池容量
        private BaseTimer redundantTimer = new BaseTimer();
        /// <summary>
        /// _spawnedList holds the objects currently out; _recycleList holds the idle ones, inactive
        /// and shifted by RecycleOffset.
        /// </summary>
        private LinkedList<GameObject> _spawnedList = new LinkedList<GameObject>();          //对象记录
        private LinkedList<GameObject> _recycleList = new LinkedList<GameObject>();          //回收站记录
        private HashSet<ObjectOrder> _objOrders = new HashSet<ObjectOrder>();
        //************************** construction method ****************************
        public ObjectChannel(string prefabPath, Action<GameObject, ObjectChannel> spawnListoner, uint capacity = 1, float redundantDestoryInterval = 5)
        {
            this.PrefabPath = prefabPath;
            this._onSpawn = spawnListoner;
            // With _capacity already 1, the setter acts only for values above 1, and since no
            // prefab is loaded yet, nothing is prefilled.
            this.Capacity = capacity;
            redundantTimer.AddReachedTimeLimitListoner(OnReachedRedundantTimer);
            // For example, an interval of 0.1 becomes 0.25.
            redundantTimer.TimeLimit = Mathf.Max(redundantDestoryInterval, 0.25f);  //冗余对象销毁间隔不小于0.25秒
            IsValid = false;
        }
        //**************************** public properties ***************************
        public string PrefabPath { get; private set; }                      //预设体位置
        public GameObject PrefabObj { get; private set; }                   //预设体对象
        public bool IsValid { get; private set; }                           //是否已经被成功加载
        public uint Capacity
        {
            get { return _capacity; }
            // Growing the capacity prefills the idle list at once if the prefab is loaded.
            set { if (value > _capacity) { _capacity = value; EnsureRecycleCapacity(); } }
        }                                               //对象池预计可容纳数量
        public int SpawnedCount { get { return _spawnedList.Count; } }      //已经生成的物体个数
        public int RecycleCount { get { return _recycleList.Count; } }      //已经回收的物体个数

        //*************************** public method ***************************
        public IEnumerator AsyncLoad()
        {
            // If the asset is missing or is not a GameObject, IsValid stays false and Update never
            // serves this channel's orders.
            ResourceRequest request = Resources.LoadAsync(PrefabPath);
            yield return request;
            PrefabObj = request.asset as GameObject;                        //生成预设体
            if (PrefabObj)
            {
                // Prefills idle instances up to the capacity that was set while loading.
                EnsureRecycleCapacity();
                IsValid = true;
            }
        }

        /// <summary>
        /// 添加执行订单，该订单执行内容是在当前通道所管理的某一个对象生成后执行操作
        /// </summary>
        /// <param name="order"></param>
        /// <param name="info"></param>
        /// <param name="spawnPos"></param>
        /// <param name="spawnRot"></param>
        /// <param name="spawnScale"></param>
        public void AddOrder(Action<GameObject, OrderInfo> order, OrderInfo info, Vector3? spawnPos
            , Vector3? spawnRot, Vector3? spawnScale)
        {
            // Each call adds a new ObjectOrder, so identical arguments still produce separate
            // spawns; HashSet enumeration does not promise insertion order.
            _objOrders.Add(new ObjectOrder(order, info
                                           , spawnPos, spawnRot, spawnScale));
        }

        public void Update()
        {
            if (IsValid && _objOrders.Count > 0)
            {
                // The pending orders are copied and cleared before serving, because a HashSet
                // cannot change during enumeration; orders added in a callback wait for the next
                // frame.
                var orders = new List<ObjectOrder>(_objOrders);
                _objOrders.Clear();
                var order = orders.GetEnumerator();
                while (order.MoveNext())
                {
                    var tempOrder = order.Current;
                    // An order without a callback is dropped without spawning anything.
                    if (tempOrder.OrderReturn != null)
                    {
                        var obj = Spawn();
                        // These values are applied after Spawn has removed the recycle offset, so
                        // they override the restored position, rotation and scale.
                        if (tempOrder.SpawnPos != null)
                            obj.transform.position = (Vector3)tempOrder.SpawnPos;
                        if (tempOrder.SpawnRot != null)
                            obj.transform.eulerAngles = (Vector3)tempOrder.SpawnRot;
                        if (tempOrder.SpawnScale != null)
                            obj.transform.localScale = (Vector3)tempOrder.SpawnScale;
                        tempOrder.OrderReturn(obj, tempOrder.OrderInfomation);
                    }                        
                }
            }
            // The redundancy timer ticks every frame, whether or not the prefab has loaded.
            redundantTimer.Update(Time.deltaTime);
        }

        public void OnDestory()
        {
            // Destroys idle objects and also those still out in the scene.
            _objOrders.Clear();
            foreach(var v in _recycleList)
            {
                Object.Destroy(v);
            }
            _recycleList.Clear();
            foreach(var v in _spawnedList)
            {
                Object.Destroy(v);
            }
            _spawnedList.Clear();
        }

        /// <summary>
        /// 回收物体
        /// </summary>
        /// <param name="resObj"></param>
        public void Recycle(GameObject resObj)
        {
            // An object already idle stays idle as it is.
            if (_recycleList.Contains(resObj))
                return;
            // Example: an object at y 2 moves to y -999997, which is undone by Spawn.
            resObj.transform.position += RecycleOffset;
            // The object is hidden before the list check, so an object not found in _spawnedList
            // is destroyed after being moved and deactivated.
            resObj.SetActive(false);
            //相应的回收操作
            if (_spawnedList.Remove(resObj))
                _recycleList.AddLast(resObj);
            else
                Object.Destroy(resObj);
        }

        //**************************** privata method ****************************
        /// <summary>
        /// 必要时对回收站进行扩张
        /// </summary>
        private void EnsureRecycleCapacity()
        {
            // Without a loaded prefab nothing is instantiated; AsyncLoad calls this again after
            // loading.
            if (PrefabObj)
            {
                // Example: with capacity 3, 1 idle and 1 out, one instance is made; a negative
                // result skips the loop.
                int freeSlotAmount = (int)this._capacity - _recycleList.Count - _spawnedList.Count;
                for (int i = 0; i < freeSlotAmount; i++)
                {
                    GameObject newInst = GameObject.Instantiate(PrefabObj);
                    // The instance enters _spawnedList first so that Recycle finds it there and
                    // keeps it idle rather than destroying it.
                    _spawnedList.AddLast(newInst);
                    Recycle(newInst);
                }
            }
        }

        /// <summary>
        /// 激活对象
        /// </summary>
        /// <returns></returns>
        private GameObject Spawn()
        {
            GameObject instObj = null;
            // Reuses the oldest idle object first.
            if (_recycleList.Count > 0)
            {
                instObj = _recycleList.First.Value;
                // Undoes the offset added by Recycle, returning the object to where it was
                // recycled.
                instObj.transform.position -= RecycleOffset;
                _recycleList.RemoveFirst();
            }
            else
            {
                // When the idle list is empty, a new instance is made, which can push the total
                // past Capacity.
                instObj = GameObject.Instantiate(PrefabObj);
            }
            _spawnedList.AddLast(instObj);
            // Registers the object with the owning ObjectPool so that RecycleObject can find its
            // channel.
            this._onSpawn(instObj, this);
            return instObj;
        }

        private void OnReachedRedundantTimer()
        {
            // Destroys at most one surplus idle object per firing, so 5 idle objects with capacity
            // 2 need three firings to reach 2.
            if (_recycleList.Count > Capacity)
            {
                GameObject redundantTarget = _recycleList.First.Value;
                GameObject.Destroy(redundantTarget);
                _recycleList.RemoveFirst();
            }
            // The timer is reset after every check, so trimming repeats while a surplus remains.
            redundantTimer.ResetTimer();
        }

    }

    #endregion
}
