using UnityEngine;
using System.Collections.Generic;

public class OrderInfo_SpriteFx : OrderInfo_Id
{
    /// <summary>
    /// Id present the only one play
    /// </summary>
    public float? StartAngleZ;
    public bool? FacingRight;
    public float? StartSize;

    public OrderInfo_SpriteFx(int id, float? startAngleZ, bool? faceRight, float? startSize) : base(id)
    {
        this.StartAngleZ = startAngleZ;
        this.FacingRight = faceRight;
        this.StartSize = startSize;
    }
}

/// <summary>
/// Plays pooled sprite effects, each tracked by a play id from the moment it is ordered from the
/// pool until it stops or finishes.
/// </summary>
public class SpriteFxManager : ManagerSingleton<SpriteFxManager>
{
    #region Flag

    /// <summary>
    /// Ids ordered from the pool whose object has not come back yet; removing an id here cancels
    /// the effect when the object arrives.
    /// </summary>
    HashSet<int> _order = new HashSet<int>();
    Dictionary<int, SpriteAnimPlayer> _playingSpriteFx = new Dictionary<int, SpriteAnimPlayer>();
    HashSet<int> _finishedId = new HashSet<int>();

    /// <summary>
    /// uniqueCode maps to the latest playId; playing again with the same code replaces the old
    /// mapping without stopping the earlier effect.
    /// </summary>
    Dictionary<int, int> _uniqueCodeMap = new Dictionary<int, int>(); // register uniqueCode <=> playId
    
    #endregion

    #region MonoBehavior

    protected override bool InitExecute()
    {
        this.IsUpdating = true;
        return true;
    }

    public override void DoLateUpdate()
    {
        // check occupied sprite fxs
        foreach (var playingInfo in _playingSpriteFx)
        {
            SpriteAnimPlayer player = playingInfo.Value;
            if (!player.IsPlaying)
            {
                // Finished players are recycled here, but their ids are removed only in the second
                // loop because a dictionary cannot change while it is being enumerated.
                ManagerRoot.Instance.ObjPool.RecycleObject(player.gameObject);
                _finishedId.Add(playingInfo.Key);
            }
        }
        // re-arrange sprite fx 
        foreach (var id in _finishedId)
        {
            _playingSpriteFx.Remove(id);
        }
        _finishedId.Clear();
    }

    #endregion
    

    #region Process

    /// <summary>
    /// Raised before each use, so the first id handed out is 2 and -1 is never a valid id.
    /// </summary>
    int _topPlayId = 1;

    /// <summary>
    /// Prepares the sprite fx.
    /// </summary>
    /// <param name="spriteFxName">Sprite fx name.</param>
    /// <param name="keep">If set to <c>true</c> keep.</param>
    /// <param name="capacity">Capacity.</param>
    public void PrepareSpriteFx(string spriteFxName, bool keep = false, uint capacity = 1)
    {
        // Trimmed so a blank name does nothing, and a padded name maps to the same pool channel.
        spriteFxName = spriteFxName.Trim();
        if (spriteFxName.Length > 0)
        {
            string path = "Prefabs/SpriteFxs/" + spriteFxName;

            ManagerRoot.Instance.ObjPool.ClaimObjectChannel(path);
            if (keep)
            {
                ManagerRoot.Instance.ObjPool.SetChannelKeep(path, true);
            }
            // Capacity 0 leaves the channel's existing capacity unchanged.
            if (capacity > 0)
            {
                ManagerRoot.Instance.ObjPool.SetChannelCapacity(path, capacity);
            }
        }
    }
    /// <summary>
    /// Unkeeps the sprite fx.
    /// </summary>
    /// <param name="spriteFxName">Sprite fx name.</param>
    public void UnkeepSpriteFx(string spriteFxName)
    {
        spriteFxName = spriteFxName.Trim();
        if (spriteFxName.Length > 0)
        {
            string path = "Prefabs/SpriteFxs/" + spriteFxName;
            ManagerRoot.Instance.ObjPool.SetChannelKeep(path, false);
        }
    }

    /// <summary>
    /// Plays the sprite fx.
    /// </summary>
    /// <returns>The sprite fx.</returns>
    /// <param name="spriteFxName">Sprite fx name.</param>
    /// <param name="playPos">Play position.</param>
    /// <param name="angleZ">AngleZ.</param>
    /// <param name="facingRight">If set to <c>true</c> facing right.</param>
    /// <param name="size">Size.</param>
    public int PlaySpriteFx(string spriteFxName, Vector3 playPos, float? angleZ = null, bool? facingRight = null, float? size = null)
    {
        spriteFxName = spriteFxName.Trim();
        if (spriteFxName.Length == 0)
        {
            // -1 signals that nothing was played; the unique-code path tests for it.
            return -1;
        }

        // claim object
        this._topPlayId++;
        System.Action<GameObject, OrderInfo> orderReturnAction = this.OnOrderReturn;
        OrderInfo_SpriteFx info = new OrderInfo_SpriteFx(this._topPlayId, angleZ, facingRight, size);
        string spritePath = "Prefabs/SpriteFxs/" + spriteFxName;

        ManagerRoot.Instance.ObjPool.OrderObject(spritePath, orderReturnAction, info, spawnPos: playPos);
        // Added after OrderObject; if the pool calls back at once, OnOrderReturn does not find the
        // id yet and recycles the object.
        _order.Add(this._topPlayId);
        return this._topPlayId;
    }
    /// <summary>
    /// Plaies the sprite fx with direction.
    /// </summary>
    /// <returns>The sprite fx with direction.</returns>
    /// <param name="spriteFxName">Sprite fx name.</param>
    /// <param name="playPos">Play position.</param>
    /// <param name="direction">Direction.</param>
    /// <param name="size">Size.</param>
    public int PlaySpriteFxWithDirection(string spriteFxName, Vector3 playPos, Vector2? direction = null, float? size = null)
    {
        if (direction.HasValue)
        {
            float angleZ;
            bool isFlipX;
            XMath.Calculate2dSpriteZAngleFromDirection(direction.Value, true, out angleZ, out isFlipX);
            // The helper reports a horizontal flip, which is the opposite of facing right, hence
            // the negation.
            return this.PlaySpriteFx(spriteFxName, playPos, angleZ, !isFlipX, size);
        }
        else
        {
            return this.PlaySpriteFx(spriteFxName, playPos, null, null, size);
        }
    }

    /// <summary>
    /// Plaies the sprite fx with unique code.
    /// </summary>
    /// <param name="spriteFxName">Sprite fx name.</param>
    /// <param name="uniqueCode">Unique code.</param>
    /// <param name="playPos">Play position.</param>
    /// <param name="angleZ">AngleZ.</param>
    /// <param name="facingRight">If set to <c>true</c> facing right.</param>
    /// <param name="size">Size.</param>
    public void PlaySpriteFxWithUniqueCode(string spriteFxName, int uniqueCode, Vector3 playPos, float? angleZ = null, bool? facingRight = null, float? size = null)
    {
        int playId = this.PlaySpriteFx(spriteFxName, playPos, angleZ, facingRight, size);
        if (playId != -1)
        {
            this._uniqueCodeMap[uniqueCode] = playId;
        }
    }
    /// <summary>
    /// Stops the sprite fx by unique code.
    /// </summary>
    /// <param name="uniqueCode">Unique code.</param>
    public void StopSpriteFxByUniqueCode(int uniqueCode)
    {
        if (this._uniqueCodeMap.ContainsKey(uniqueCode))
        {
            int playId = this._uniqueCodeMap[uniqueCode];
            this.StopFx(playId);
        }
    }

    public FxColorToShader GetFxColorControl(int uniqueCode)
    {
        if (this._uniqueCodeMap.ContainsKey(uniqueCode))
        {
            int playId = this._uniqueCodeMap[uniqueCode];
            SpriteAnimPlayer player;
            // The mapping can outlive the effect, so a finished or stopped fx returns null here.
            this._playingSpriteFx.TryGetValue(playId, out player);
            if (player != null)
            {
                return player.GetComponent<FxColorToShader>();
            }
        }
        return null;
    }

    /// <summary>
    /// Pauses the sprite fx.
    /// </summary>
    /// <param name="playId">Play identifier.</param>
    public void PauseSpriteFx(int playId)
    {
        SpriteAnimPlayer player;
        if (_playingSpriteFx.TryGetValue(playId, out player))
        {
            player.Pause();
        }
    }
    /// <summary>
    /// Resumes the sprite fx.
    /// </summary>
    /// <param name="playId">Play identifier.</param>
    public void ResumeSpriteFx(int playId)
    {
        SpriteAnimPlayer player;
        if (_playingSpriteFx.TryGetValue(playId, out player))
        {
            player.Play();
        }
    }
    /// <summary>
    /// Sets the sprite fx TRS.
    /// </summary>
    /// <param name="playId">Play identifier.</param>
    /// <param name="transition">Transition.</param>
    /// <param name="facingRight">If set to <c>true</c> facing right.</param>
    /// <param name="size">Size.</param>
    public void SetSpriteFxTRS(int playId, Vector3? transition = null, bool? facingRight = null, float? size = null)
    {
        SpriteAnimPlayer player;
        if (_playingSpriteFx.TryGetValue(playId, out player))
        {
            if (transition.HasValue)
            {
                player.transform.position = transition.Value;
            }
            if (facingRight.HasValue)
            {
                player.FaceToRight = facingRight.Value;
            }
            if (size.HasValue)
            {
                player.StartSize = size.Value;
            }
        }
    }
    /// <summary>
    /// Determines whether this instance is play identifier in order or playing the specified play identifier.
    /// </summary>
    /// <returns><c>true</c> if this instance is play identifier in order or playing the specified play identifier; otherwise, <c>false</c>.</returns>
    /// <param name="playId">Play identifier.</param>
    public bool IsPlayIdInOrderOrPlaying(int playId)
    {
        SpriteAnimPlayer player;
        return _order.Contains(playId) || _playingSpriteFx.TryGetValue(playId, out player);
    }
    /// <summary>
    /// Stops the fx.
    /// </summary>
    /// <param name="playId">Play identifier.</param>
    public void StopFx(int playId)
    {
        // remove immediately: to force recycle in order return callback.
        if (this._order.Remove(playId))
        {
            return;
        }
        // stop immediately
        SpriteAnimPlayer player;
        if (_playingSpriteFx.TryGetValue(playId, out player))
        {
            player.Stop();
            ManagerRoot.Instance.ObjPool.RecycleObject(player.gameObject);
            _playingSpriteFx.Remove(playId);
        }
    }

    private void OnOrderReturn(GameObject obj, OrderInfo info)
    {
        SpriteAnimPlayer player = obj.GetComponent<SpriteAnimPlayer>();
        OrderInfo_SpriteFx exInfo = (OrderInfo_SpriteFx)info;
        // Recycles the object when it has no player or its order was cancelled by StopFx; the
        // warning text reports only the missing-component case.
        if (!player
            || (exInfo && !this._order.Contains(exInfo.Id)))
        {
            Debug.LogWarning(obj.name + " dose not have SpriteAnimPlayer component.");
            ManagerRoot.Instance.ObjPool.RecycleObject(obj);
            this._order.Remove(exInfo.Id);
        }
        else
        {
            obj.SetActive(true);
            this._order.Remove(exInfo.Id);
            // Add throws if the id is already playing; ids are unique because _topPlayId only
            // grows.
            this._playingSpriteFx.Add(exInfo.Id, player);
            player.Play(exInfo.StartAngleZ, exInfo.FacingRight, exInfo.StartSize);
        }
    }

    #endregion
}
