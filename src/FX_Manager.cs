/*
 * Plays pooled visual effects by their config id. A play request builds the prefab path from the
 * effect config, orders an object from the pool and records a play id in _fxOrder. When the pool
 * returns the object, a callback moves the id into _playingFx and starts its FXController.
 * DoLateUpdate then recycles controllers that report ready for recycling and drops entries whose
 * objects are gone. Play ids are either supplied by the caller or counted down from -3, and
 * _uniqueCodeMap lets callers reach an effect by their own code.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Order payload for world effects. The constructors overwrite the field defaults, so a null scale
/// stays null, and the two-argument constructor leaves Number at 0, which sets no number text.
/// </summary>
public class OrderInfo_Fx : OrderInfo_Id
{
    public Vector3? PlayScale = Vector3.one;
	public int? Number = 0;

	public OrderInfo_Fx(int id, Vector3? scale) : base(id)
	{
		this.PlayScale = scale;
	}

	public OrderInfo_Fx(int id, Vector3? scale, int? number)
		: base(id)
	{
		this.PlayScale = scale;
		this.Number = number;
	}
}

public class OrderInfo_Fx_UI : OrderInfo_Id
{
	public Vector2? UIOffsex = Vector2.one;

	public OrderInfo_Fx_UI(int id, Vector2? offsex) : base(id)
	{
		this.UIOffsex = offsex;
	}
}

public class FXManager : ManagerSingleton<FXManager> 
{
	#region INSTANCE

	private Light _fxLight;
    /// <summary>
    /// Created on first access, and again if Unity reports the light destroyed.
    /// </summary>
    private Light FXLight => _fxLight ? 
		_fxLight :  InstantiateFxLight();
    
    /// <summary>
    /// Play ids ordered from the pool whose object has not arrived yet.
    /// </summary>
    private HashSet<int> _fxOrder = new HashSet<int>();
    private Dictionary<int, FXController> _playingFx = new Dictionary<int, FXController>();
    /// <summary>
    /// Scratch set: finished ids are removed after the loop, because a dictionary cannot be changed
    /// while it is enumerated.
    /// </summary>
    private HashSet<int> _finishedFxId = new HashSet<int>();
    /// <summary>
    /// Maps a caller's unique code to a play id; entries are overwritten by a new play but not
    /// removed on stop.
    /// </summary>
    private Dictionary<int, int> _uniqueCodeMap = new Dictionary<int, int>();

    /// <summary>
    /// Decremented before each use, so the first automatic id is -3, then -4 and so on, counting
    /// away from the -1 failure value.
    /// </summary>
    private int _autoRollingPlayId = -2;
    
    #endregion

    #region LIFE_CYCLE
    
    protected override bool InitExecute()
    {
	    IsUpdating = true;
	    // Reading FXLight here creates the shared effects light at start-up.
	    FXLight.gameObject.SetActive(true);
        return true;
    }

    public override void DoLateUpdate()
    {
        foreach ( KeyValuePair<int, FXController> playingFx in _playingFx )
        {
	        // An object destroyed outside the pool only loses its entry; it is not recycled.
	        if ( !playingFx.Value )
	        {
		        _finishedFxId.Add(playingFx.Key);
				continue;
	        }
	        
            if (playingFx.Value.IsReadyForRecycle)
            {
                RecycleFx(playingFx.Value.gameObject);
                _finishedFxId.Add(playingFx.Key);
            }
        }

        foreach (int finishedId in _finishedFxId)
            _playingFx.Remove(finishedId);
        
        _finishedFxId.Clear();
    }
    #endregion

    #region INTERFACE

    /// <summary>
    /// Readies the pool channel for an effect's prefab. Keep and capacity are applied only when
    /// asked for, and a capacity of 0 skips SetChannelCapacity.
    /// </summary>
    public void PrepareFx(int fxId, bool keep = false, uint capacity = 0)
	{
		if (ConfigManager.FxConfigs.ConfigDict.TryGetValue(fxId, out var configure))
		{
			string prefabPath = "Prefabs/FX/" + configure.PrefabName;
			Singleton<ManagerRoot>.Instance.ObjPool.ClaimObjectChannel(prefabPath);
			if (keep)
			{
				Singleton<ManagerRoot>.Instance.ObjPool.SetChannelKeep(prefabPath, true);
			}

			if (capacity > 0)
			{
				Singleton<ManagerRoot>.Instance.ObjPool.SetChannelCapacity(prefabPath, capacity);
			}
		}
		else
		{
			Debug.LogWarningFormat("FxManager尝试预加载无效的特效，fxId = {0}", fxId);
		}
	}

	public void UnkeepFx(int fxId)
	{
		if (ConfigManager.FxConfigs.ConfigDict.TryGetValue(fxId, out var configure))
		{
			string prefabPath = "Prefabs/FX/" + configure.PrefabName;
			Singleton<ManagerRoot>.Instance.ObjPool.SetChannelKeep(prefabPath, false);
		}
	}

	/// <summary>
	/// Returns the play id, or -1 when the config id is unknown. It also returns -1 when a
	/// caller-supplied id is already playing, in which case the running effect is restarted
	/// instead. An id still on order is returned as is, without a second order. Each ordererInfo
	/// string is appended to the order followed by a space.
	/// </summary>
	public int PlayNumberFx(int fxDataId, 
		Vector3? playPos = null, 
		Vector3? playScale = null, 
		int? uniquePlayingId = null, 
		int? number = null, 
		params string[] ordererInfo)
    {
        if ( fxDataId <= 0 || !ConfigManager.FxConfigs.ConfigDict.ContainsKey(fxDataId) )
        {
            Debug.LogWarning("Miss fxDataId：" + fxDataId);
            return -1;
        }

        if (uniquePlayingId != null)
        {
            // Only one fx can be order at the same time.
            if ( IsFxPlayIdInOrder(uniquePlayingId.Value) )
                return uniquePlayingId.Value;

            //Replay if in playing
            if ( IsFxPlayIdPlaying(uniquePlayingId.Value) )
            {
                var fxPlaying = _playingFx[uniquePlayingId.Value];
                if (fxPlaying != null) 
					fxPlaying.Play();
                return -1;
            }
            
            // ContainsKey was checked above, so the indexer cannot throw here.
            var fxConfigure = ConfigManager.FxConfigs.ConfigDict[fxDataId];
            if (fxConfigure != null )
            {
	            string prefabPath = "Prefabs/FX/" + fxConfigure.PrefabName;
	            var orderInfo = new OrderInfo_Fx(uniquePlayingId.Value, playScale, number);
				foreach (var info in ordererInfo)
				{
					orderInfo.OrdererStringBuilder.Append(info);
					orderInfo.OrdererStringBuilder.Append(" ");
				}

				Singleton<ManagerRoot>.Instance.ObjPool.OrderObject(prefabPath, OnFXOrderReturn, orderInfo, playPos);
                _fxOrder.Add(uniquePlayingId.Value);
				return uniquePlayingId.Value;
			}
        }
        else
        {
            var fxConfigure = ConfigManager.FxConfigs.ConfigDict[fxDataId];
            if (fxConfigure != null)
            {
                // Automatic ids are fresh on each call, so without a unique id every call orders a
                // new object.
                _autoRollingPlayId--;
                string prefabPath = "Prefabs/FX/" + fxConfigure.PrefabName;
				var orderInfo = new OrderInfo_Fx(_autoRollingPlayId, playScale, number);
				foreach (var info in ordererInfo)
				{
					orderInfo.OrdererStringBuilder.Append(info);
					orderInfo.OrdererStringBuilder.Append(" ");
				}

				Singleton<ManagerRoot>.Instance.ObjPool.OrderObject(prefabPath, OnFXOrderReturn, orderInfo, playPos);
				_fxOrder.Add(_autoRollingPlayId);
				return _autoRollingPlayId;
			}
        }

        return -1;
	}
    /// <summary>
    /// Same flow as PlayNumberFx, but the order is built without a number, so no number text is
    /// shown.
    /// </summary>
    public int PlayFx(int fxDataId, 
        Vector3? playPos = null, 
        Vector3? playScale = null, 
        int? uniquePlayingId = null, 
        params string[] ordererInfo)
    {
        if ( fxDataId <= 0 || !ConfigManager.FxConfigs.ConfigDict.ContainsKey(fxDataId) )
        {
            Debug.LogWarning("Miss fxDataId：" + fxDataId);
            return -1;
        }

        if (uniquePlayingId != null)
        {
            // Only one fx can be order at the same time.
            if ( IsFxPlayIdInOrder(uniquePlayingId.Value) )
                return uniquePlayingId.Value;

            //Replay if in playing
            if ( IsFxPlayIdPlaying(uniquePlayingId.Value) )
            {
                var fxPlaying = _playingFx[uniquePlayingId.Value];
                if (fxPlaying != null) 
					fxPlaying.Play();
                return -1;
            }
            
            var fxConfigure = ConfigManager.FxConfigs.ConfigDict[fxDataId];
            if (fxConfigure != null )
            {
	            string prefabPath = "Prefabs/FX/" + fxConfigure.PrefabName;
	            var orderInfo = new OrderInfo_Fx(uniquePlayingId.Value, playScale);
				foreach (var info in ordererInfo)
				{
					orderInfo.OrdererStringBuilder.Append(info);
					orderInfo.OrdererStringBuilder.Append(" ");
				}

				Singleton<ManagerRoot>.Instance.ObjPool.OrderObject(prefabPath, OnFXOrderReturn, orderInfo, playPos);
                _fxOrder.Add(uniquePlayingId.Value);
				return uniquePlayingId.Value;
			}
        }
        else
        {
            var fxConfigure = ConfigManager.FxConfigs.ConfigDict[fxDataId];
            if (fxConfigure != null)
            {
                _autoRollingPlayId--;
                string prefabPath = "Prefabs/FX/" + fxConfigure.PrefabName;
				var orderInfo = new OrderInfo_Fx(_autoRollingPlayId, playScale);
				foreach (var info in ordererInfo)
				{
					orderInfo.OrdererStringBuilder.Append(info);
					orderInfo.OrdererStringBuilder.Append(" ");
				}

				Singleton<ManagerRoot>.Instance.ObjPool.OrderObject(prefabPath, OnFXOrderReturn, orderInfo, playPos);
				_fxOrder.Add(_autoRollingPlayId);
				return _autoRollingPlayId;
			}
        }

        return -1;
    }

    /// <summary>
    /// Resolves code to play id to controller. It gives null for an unknown code, for an effect
    /// still waiting on the pool, or for one already stopped, since the code mapping outlives the
    /// effect.
    /// </summary>
    public FxColorToShader GetFxColorControl(int uniqueCode)
    {
	    if (!_uniqueCodeMap.ContainsKey(uniqueCode))
		    return null;
	    int fxId = _uniqueCodeMap[uniqueCode];
	    _playingFx.TryGetValue(fxId, out FXController fxCtrl);
	    if(fxCtrl != null)
		    return fxCtrl.GetComponent<FxColorToShader> ();

	    return null;
    }

	/// <summary>
	/// The order carries the rolling id, which the UI callback clears from _fxOrder.
	/// </summary>
	public void PlayFxWithUniqueCode_UI(int fxDataId, int uniqueCode, Vector2 uiOffsex)
	{
		// -1 marks failure, leaving any earlier mapping of this code in place; the UI order
		// carries no world position.
		int fxId = -1;
		if (fxDataId <= 0 || !ConfigManager.FxConfigs.ConfigDict.ContainsKey(fxDataId))
		{
			Debug.LogWarning("Miss fxDataId：" + fxDataId);
		}
		else
		{
			var fxConfigure = ConfigManager.FxConfigs.ConfigDict[fxDataId];
			if (fxConfigure != null)
			{
				_autoRollingPlayId--;
				string prefabPath = "Prefabs/FX/" + fxConfigure.PrefabName;
				var orderInfo = new OrderInfo_Fx_UI(_autoRollingPlayId, uiOffsex);
				Singleton<ManagerRoot>.Instance.ObjPool.OrderObject(prefabPath, OnFXOrderReturn_UI, orderInfo);
				_fxOrder.Add(_autoRollingPlayId);
				fxId = _autoRollingPlayId;
			}
		}

		if(fxId != -1)
			_uniqueCodeMap[uniqueCode] = fxId;
	}
	
    /// <summary>
    /// Passes no unique id, so each call orders a new effect under a fresh automatic id and remaps
    /// the code to it; the old effect keeps running but can no longer be reached by code.
    /// </summary>
    public void PlayFxWithUniqueCode(int fxDataId, int uniqueCode, Vector3? playPos = null, Vector3? playScale = null, params string[] debugInfos)
    {
        int fxId = PlayFx(fxDataId, playPos, playScale, null, debugInfos);
        if(fxId != -1)
            _uniqueCodeMap[uniqueCode] = fxId;
    }

    public void StopFxByUniqueCode(int uniqueCode)
    {
        if(!_uniqueCodeMap.ContainsKey(uniqueCode))
            return;
        int fxId = _uniqueCodeMap[uniqueCode];
        StopFx(fxId);
    }

    public void PauseFx(int playId)
    {
	    // A missing id leaves fxCtrl null and the call does nothing.
	    _playingFx.TryGetValue(playId, out FXController fxCtrl);
	    fxCtrl?.Pause();
    }

    public void ResumeFx(int playId)
    {
	    _playingFx.TryGetValue(playId, out FXController fxCtrl);
	    fxCtrl?.Resume();
    }

    /// <summary>
    /// Only effects already playing are moved or rescaled; an order still pending ignores the call.
    /// </summary>
    public void SetFxST(int fxPlayId, Vector3? pos = null, Vector3? scale = null)
    {
        if (_playingFx.TryGetValue(fxPlayId, out var fxCtrl))
        {
            if (pos != null)
                fxCtrl.transform.position = pos.Value;
            if (scale != null)
                fxCtrl.SetScale(scale.Value);
        }
    }

    public bool IsFxPlayIdInOrder(int fxPlayId)
    {
        return _fxOrder.Contains(fxPlayId);
    }

    public bool IsFxPlayIdPlaying(int fxPlayId)
    {
        return _playingFx.TryGetValue(fxPlayId, out var _);
    }

    public bool IsFxPlayIdInOrderOrPlaying(int fxPlayId)
    {
        return IsFxPlayIdInOrder(fxPlayId) || IsFxPlayIdPlaying(fxPlayId);
    }

    public void StopFx(int fxPlayId)
    {
        // A pending order is cancelled just by leaving _fxOrder: when its object arrives,
        // OnFXOrderReturn finds the id missing and recycles it.
        if (_fxOrder.Remove(fxPlayId))
            return;

        if (_playingFx.TryGetValue(fxPlayId, out var fxCtrl))
        {
            fxCtrl.Stop();
            RecycleFx(fxCtrl.gameObject);
            _playingFx.Remove(fxPlayId);
        }
    }

    public void ReplayFx(int fxPlayId)
    {
        if ( _playingFx.TryGetValue(fxPlayId, out var fxCtrl) )
        {
            fxCtrl.Play();
        }
    }

    /// <summary>
    /// Pending orders are untouched and still start when their objects arrive. The dictionary is
    /// cleared only after the loop because it cannot change while enumerated.
    /// </summary>
    public void StopAllFx()
    {
        var en = _playingFx.GetEnumerator();
        while (en.MoveNext())
        {
            en.Current.Value.Stop();
            RecycleFx(en.Current.Value.gameObject);
        }

        _playingFx.Clear();
    }

    #endregion
    

	#region INNER_METHODS

	private Light InstantiateFxLight()
	{
		var fxLightObj = new GameObject("FxLight");
		_fxLight = fxLightObj.AddComponent<Light>();
		// DontDestroyOnLoad on the component keeps its GameObject across scene loads; the culling
		// mask lights only the three listed layers.
		GameObject.DontDestroyOnLoad(_fxLight);
		_fxLight.type = LightType.Directional;
		_fxLight.cullingMask = XUtil.GetGGC().RigidRewardLayerMask |
		                       XUtil.GetGGC().FxLightupLayerMask |
		                       XUtil.GetGGC().DistortionLayerMask;
		return _fxLight;
	}

	/// <summary>
	/// Sends a played effect back to the pool; a UI effect also leaves the fx HUD's list, so hiding
	/// the HUD does not destroy a pooled object.
	/// </summary>
	private void RecycleFx(GameObject obj)
	{
		PlayFxHUDCtrl playFxHud = Singleton<UIManager>.Instance.GetUI<PlayFxHUDCtrl>(EMenuType.PlayFxHUD);
		if (playFxHud)
		{
			playFxHud.PlayFxObjs.Remove(obj);
		}
		Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(obj);
	}

    #endregion

    #region CALLBACK
    
    private void  OnFXOrderReturn_UI(GameObject obj, OrderInfo info)
	{
		Vector2 offsex = Vector2.zero;

		// When info is not an OrderInfo_Fx_UI, the offset stays zero and the object is not
		// registered in _playingFx.
		OrderInfo_Fx_UI fxInfo = info as OrderInfo_Fx_UI;
		if (fxInfo)
		{
			offsex = fxInfo.UIOffsex.Value;
			_fxOrder.Remove(fxInfo.Id);
			// Registered as the world effects are, so StopFx and its unique code find it.
			_playingFx.Add(fxInfo.Id, obj.GetComponent<FXController>());
		}

		// The object is handed to the HUD with its offset in the callback, once the HUD is shown.
		Singleton<UIManager>.Instance.ShowUI<PlayFxHUDCtrl>(EMenuType.PlayFxHUD,
		(playFxHud, hudInfo) =>
		{
			if (playFxHud)
			{
				playFxHud.PlayFXObj(obj, offsex);
			}
		});
    }

    /// <summary>
    /// Accepts an arrived object only if it has an FXController and its id is still on order;
    /// otherwise it goes straight back to the pool.
    /// </summary>
    private void OnFXOrderReturn(GameObject obj, OrderInfo info)
    {
        var fxCtrl = obj.GetComponent<FXController>();
        // A direct cast, so an order of another OrderInfo type throws here.
        var orderInfo = (OrderInfo_Fx) info;
        
        bool shouldDestroy = false;
        if (!fxCtrl)
        {
            Debug.LogWarning(obj.name + " dose not have FXController component.");
            shouldDestroy = true;
        }

        if ( orderInfo && !_fxOrder.Contains( orderInfo.Id ) )
        {
            Debug.Log( obj.name + "'s order is no more valid" );
            shouldDestroy = true;
        }

        if (shouldDestroy)
        {
            Singleton<ManagerRoot>.Instance.ObjPool.RecycleObject(obj);
            _fxOrder.Remove(orderInfo.Id);
            return;
        }
		
		fxCtrl.ClearTailComponent();
        // The prefab's own scale is applied first and is replaced by PlayScale only when one was
        // given; a Number of 0 or less sets no text.
        fxCtrl.SetScale(obj.transform.localScale);
        if (orderInfo.PlayScale != null)
        {
            fxCtrl.SetScale(orderInfo.PlayScale.Value);
        }
        if (orderInfo.Number != null)
        {
	        if (orderInfo.Number.Value > 0)
	        {
				fxCtrl.SetNumberToTextMeshPro(orderInfo.Number.Value);
	        }
        }

        obj.layer = XUtil.GetGGC().FxLightupLayerId;
        obj.SetActive(true);
		// The id leaves the order set before it is added to _playingFx, where Dictionary.Add
		// throws if the id is already present.
		_fxOrder.Remove(orderInfo.Id);
        _playingFx.Add(orderInfo.Id, fxCtrl);
        fxCtrl.Play();
    }

    #endregion
}
