/*
 * Pools UI instances per menu type and caches sprites from three atlas bundles. Each UIChannel
 * loads its prefab asynchronously, pre-instantiates up to its capacity as hidden idle instances,
 * and queues orders until the prefab arrives. UIPool.Update then drains every channel's queue,
 * handing each callback a spawned instance. RecycleUI hides an instance and returns it to its
 * channel's idle list, or destroys it when no channel exists for its type. The sprite part loads
 * three bundles once and serves sprites by name, returning null until the matching load has
 * completed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

public class UIPool : Singleton<UIPool>
{
    #region UI
    /// <summary>
    /// Pairs a pending callback with the info it must receive once an instance is available.
    /// </summary>
    public class UIOrder
    {
        public Action<UIBase, OrderInfo> OrderReturn;
        public OrderInfo OrderInfomation;

        public UIOrder(Action<UIBase, OrderInfo> orderReturn, OrderInfo info)
        {
            OrderReturn = orderReturn;
            OrderInfomation = info;
        }
    }

    public class UIChannel
    {
        private bool _bSetParent = false;

        /// <summary>
        /// Target total of in-use plus idle instances; it grows through the setter but never
        /// shrinks.
        /// </summary>
        private uint _capacity = 1;
        private LinkedList<UIBase> _spawnedList = new LinkedList<UIBase>();
        private LinkedList<UIBase> _recycleList = new LinkedList<UIBase>();
        private LinkedList<UIOrder> _objOrders = new LinkedList<UIOrder>();
        private bool _bIncreaseCap = false;


        public EMenuType UIType { get; private set; }
        public GameObject PrefabObj {get; private set; }
        public bool IsValid { get; private set; }
        public uint Capacity
        {
            set
            {
                // Lower values are ignored, so a later request for capacity 1 never trims a
                // channel already raised to 3.
                if (value > _capacity)
                {
                    this._capacity = value;
                    // Before the prefab has loaded this creates nothing; CompleteCall fills the
                    // pool later.
                    EnsureCapacity();
                }
            }
            get
            {
                return _capacity;
            }
        }

        public UIChannel(EMenuType uiType, bool setParent = true, bool increaseCap = false)
        {
            IsValid = false;
            _bSetParent = setParent;
            _bIncreaseCap = increaseCap;
            this.UIType = uiType;
            // The load is asynchronous; until CompleteCall runs, IsValid is false and orders only
            // accumulate in the queue.
            SimpleABManager.Instance.OrderAsset<GameObject>(nameof(EAssetType.prefabui), UIType.ToString(), CompleteCall);
        }

        private void CompleteCall(string name, GameObject prefab)
        {
            // IsValid turns true even when the prefab is null; the lists then stay empty and Spawn
            // hands null to waiting callbacks.
            IsValid = true;
            this.PrefabObj = prefab;
            if (PrefabObj)
            {
                EnsureCapacity();
            }
        }

        public void AddOrder(Action<UIBase, OrderInfo> order, OrderInfo info)
        {
            _objOrders.AddLast(new UIOrder(order, info));
        }

        /// <summary>
        /// An instance this channel does not track is destroyed instead of pooled, and one already
        /// idle stays idle, so foreign or duplicate recycles do not grow the pool.
        /// </summary>
        public void Recycle(UIBase baseUI)
        {
            baseUI.Hide();
            if (_spawnedList.Remove(baseUI))
            {
                _recycleList.AddLast(baseUI);
            }
            else if (!_recycleList.Contains(baseUI))
            {
                GameObject.Destroy(baseUI.gameObject);
            }
        }

        public void OnDestory()
        {
            _objOrders.Clear();
            foreach (var ui in _recycleList)
            {
                GameObject.Destroy(ui.gameObject);
            }
            _recycleList.Clear();
            foreach (var ui in _spawnedList)
            {
                GameObject.Destroy(ui.gameObject);
            }
            _spawnedList.Clear();
        }

        public void Update()
        {
            if (IsValid && _objOrders.Count > 0)
            {
                // The count is rechecked on every pass, so an order added to this channel from
                // inside a callback is served in the same Update.
                while(_objOrders.Count > 0)
                {
                    var v = _objOrders.First.Value;
                    _objOrders.RemoveFirst();
                    if (v != null && v.OrderReturn != null)
                    {
                        UIBase ui = Spawn();
                        v.OrderReturn(ui, v.OrderInfomation);
                    }
                }
                _objOrders.Clear();
            }
        }

        private UIBase Spawn()
        {
            UIBase ui = null;
            // With increaseCap and no idle instance, raising Capacity by one makes EnsureCapacity
            // create one new idle instance, which the next block then takes.
            if(_bIncreaseCap && _recycleList.Count == 0)
            {
                Capacity++;
            }
            if (_recycleList.Count > 0)
            {
                ui = _recycleList.First.Value;
                _recycleList.RemoveFirst();
                _spawnedList.AddLast(ui);
            }
            // Without increaseCap, an exhausted pool returns the oldest in-use instance instead of
            // a new one: with capacity 1, two orders in one frame both receive the same UIBase. If
            // nothing was ever spawned, null is returned.
            if(ui == null && _spawnedList.Count > 0)
            {
                ui = _spawnedList.First.Value;
            }
            return ui;
        }

        private void EnsureCapacity()
        {
            if (PrefabObj)
            {
                // uint minus int is computed as long, so a pool already at or above capacity gives
                // zero or a negative delta and the loop does not run. Example: capacity 3 with 1
                // idle and 1 spawned gives a delta of 1.
                long deltaCount = _capacity - (_recycleList.Count + _spawnedList.Count);
                for (int i = 0; i < deltaCount; i++)
                {
                    GameObject newUIObj = GameObject.Instantiate(PrefabObj);
                    UIBase ui = newUIObj.GetComponent<UIBase>();
                    if (ui)
                    {
                        ui.UIType = UIType;
                        if (_bSetParent)
                        {
                            Singleton<UIManager>.Instance.SetUILayer(ui);
                        }
                        // Adding to the spawned list first lets Recycle take its pooled path,
                        // which hides the new instance and moves it to the idle list.
                        _spawnedList.AddLast(ui);
                        Recycle(ui);
                    }
                }
            }
        }

    }

    private bool _spriteValid = false;
    private Dictionary<EMenuType, UIChannel> _channels = new Dictionary<EMenuType, UIChannel>();
    public void RecycleUI(UIBase baseUI)
    {
        if(baseUI == null)
        {
            return;
        }
        UIChannel channel = null;
        // The channel is found by the instance's UIType, which EnsureCapacity stamps on every
        // pooled instance.
        _channels.TryGetValue(baseUI.UIType, out channel);
        if (channel != null)
        {
            channel.Recycle(baseUI);
        }
        else
        {
            // Instances whose type has no channel are destroyed rather than kept.
            GameObject.Destroy(baseUI.gameObject);
        }
    }

    public void OrderUI(EMenuType uiType, Action<UIBase, OrderInfo>order, OrderInfo info = null, uint capacity = 1)
    {
        // The capacity goes through the channel's setter, so it can only raise an existing
        // channel's pool size.
        var channel = ClaimUIChannel(uiType, capacity);
        channel.AddOrder(order, info);
    }

    public UIChannel ClaimUIChannel(EMenuType uiType, uint capacity = 1, bool setParent = true, bool increaseCap = false)
    {
        UIChannel channel;
        if(!_channels.TryGetValue(uiType, out channel))
        {
            // setParent and increaseCap take effect only on creation; later claims for an existing
            // type ignore them.
            channel = new UIChannel(uiType, setParent, increaseCap);
            _channels.Add(uiType, channel);
        }
        channel.Capacity = capacity;
        return channel;
    }

    /// <summary>
    /// Orders are served only when this runs, so it has to be called regularly, for example once
    /// per frame.
    /// </summary>
    public void Update()
    {
        foreach(var kvp in _channels)
        {
            kvp.Value.Update();
        }
    }
    #endregion

    #region sprite
    public class SpriteChannel
    {
        public bool IsValid { get; private set; }
        private SpriteAtlas _spriteAtlas;
        private Dictionary<string, Sprite> _nameSpriteDict = new Dictionary<string, Sprite>();

        public void LoadAssets(string abName)
        {
            SimpleABManager.Instance.OrderAllAssets(abName, (objs) =>
            {
                // IsValid is set as soon as the callback fires, however many sprites the bundle
                // turns out to contain.
                IsValid = true;
                int i, length = objs.Length;
                Sprite spt;
                for(i=0; i<length; i++)
                {
                    spt = objs[i] as Sprite;
                    if(spt)
                    {
                        AddSprite(spt);
                        continue;
                    }
                    else
                    {
                        SpriteAtlas spriteAtlas = objs[i] as SpriteAtlas;
                        if(spriteAtlas)
                        {
                            // Only the last atlas found is kept, and GetSprite does not read it.
                            _spriteAtlas = spriteAtlas;
                        }
                    }
                }
            });
        }

        private void AddSprite(Sprite sprite)
        {
            string name = sprite.name;
            Sprite spt = null;
            // For duplicate sprite names the first one loaded is kept and later ones are ignored.
            if (!_nameSpriteDict.TryGetValue(name, out spt))
            {
                spt = sprite;
                _nameSpriteDict.Add(name, spt);
            }
        }

        public Sprite GetSprite(string name)
        {
            Sprite spt = null;
            _nameSpriteDict.TryGetValue(name, out spt);
            return spt;
        }
    }

    private SpriteChannel _comChannel = new SpriteChannel();
    private SpriteChannel _iconChannel = new SpriteChannel();
    private SpriteChannel _imgChannel = new SpriteChannel();

    public bool IsSpriteValid
    {
        get
        {
            // In simulation mode this reports ready even if the channels have not finished
            // loading, so the getters below may still return null.
            if (SimpleABManager.Instance.SimulationMode)
            {
                return true;
            }
            return _comChannel.IsValid && _iconChannel.IsValid && _imgChannel.IsValid;
        }
    }
    
    public void PreloadSprite()
    {
        if(!_spriteValid)
        {
            // The flag is set before the loads start, so repeated calls never request the bundles
            // a second time.
            _spriteValid = true;
            _comChannel.LoadAssets("atlas_common");
            _iconChannel.LoadAssets("atlas_icons");
            _imgChannel.LoadAssets("atlas_images");
        }
    }

    public Sprite GetSpriteCom(string name)
    {
        Sprite spt = null;
        if (_comChannel.IsValid)
        {
            spt = _comChannel.GetSprite(name);
        }
        return spt;
    }

    public Sprite GetIcon(string name)
    {
        Sprite spt = null;
        if(_iconChannel.IsValid)
        {
            spt = _iconChannel.GetSprite(name);
        }
        return spt;
    }

    public Sprite GetImg(string name)
    {
        Sprite spt = null;
        if (_imgChannel.IsValid)
        {
            spt = _imgChannel.GetSprite(name);
        }
        return spt;
    }

    #endregion

}
