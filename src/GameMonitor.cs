/*
 * Shows a debug overlay of frame rate, damage and stage data. Update counts down UpdateInterval in
 * scaled time, and on each expiry refreshes the compare target and then the FPS text. Damage and
 * stage text refresh every frame. Most fields cache the last value shown so that text is only
 * rewritten when the value changes. The other Update helpers fill in record mode, memory, target
 * frame and min/max/average labels from the same cached state.
 */
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class GameMonitor : UIBase
{
	public float UpdateInterval = 0.2f;
	public Text TxtFPS;
	public XTextMeshUGUI TxtTargetFrame;
	public XTextMeshUGUI TxtCompare;
	public XTextMeshUGUI TxtFrameMin;
	public XTextMeshUGUI TxtFrameMax;
	public XTextMeshUGUI TxtFrameAverage;
	public XTextMeshUGUI TxtRecordMode;
	public XTextMeshUGUI TxtMemoryPlane;
	public XTextMeshUGUI TxtCPUPlane;
    public XTextMeshUGUI TxtDamageAgent;
    public XTextMeshUGUI TxtStage;
    public float UpdateIntervalRecord = 1;
	/// <summary>
	/// Starts at 0, so the first Update refreshes the labels at once instead of waiting one
	/// interval.
	/// </summary>
	private float _timeleft;
	private float _recorTime;
	private float _timeleftRecord = 0;
	private bool _isRecordMode;
	private bool _isInitRecord;
	private StringBuilder appent = new StringBuilder();
	/// <summary>
	/// Starts at int.MaxValue so that the first positive sample always becomes the minimum;
	/// ResetFrameData restores this.
	/// </summary>
	private int _currentFpsMin = int.MaxValue;
	private int _lastCompareFrame = 0;
	private int _lastTargetFrame = 0;
	private int _lastFrames = 0;
	private int _currentFpsMax = 0;
	private int _currentFpsAverage = 0;
	private int _sumFrame = 0;
	private int _timeNumber = 0;

	void Awake()
	{
		
	}
	void Update () {
		_timeleft -= Time.deltaTime;
		if (_timeleft <= 0.0)
		{
			// Runs before UpdateFpsFrame so that the colour thresholds use the newest compare
			// value.
			UpdateCompareFrame();
			UpdateFpsFrame();
			_recorTime = Time.realtimeSinceStartup;
			_timeleft = UpdateInterval;
		}
		UpdateDamageAgent();
		UpdateStage();
    }

    private void UpdateStage()
    {
	    if (TxtStage)
	    {
		    TxtStage.text = $"当前page信息 CurrPageId:{Singleton<StageManager>.Instance.CurrPageId}  CurrStageName: {Singleton<StageManager>.Instance.CurrStageName} ";
	    }
    }

    private void UpdateRecordMode()
	{
		// _isInitRecord forces the first write even when RecordMode equals the default false held
		// in _isRecordMode.
		if (!_isInitRecord || Singleton<GameInfo>.Instance.RecordMode != _isRecordMode)
		{
			_isInitRecord = true;
			_isRecordMode = Singleton<GameInfo>.Instance.RecordMode;
			TxtRecordMode.SetText(_isRecordMode ? "是" : "否");
			TxtRecordMode.color = _isRecordMode ? Color.green : Color.red;
		}
	}

	private void UpdateCpuProfiler()
	{
		
	}

	private void UpdateMemoryProfiler()
	{
		appent.Length = 0;
		appent.AppendLine("mono:" + GetMemoryM(UnityEngine.Profiling.Profiler.GetMonoHeapSizeLong()) + "M");
		appent.AppendLine("mono Used:" + GetMemoryM(UnityEngine.Profiling.Profiler.GetMonoUsedSizeLong()) + "");
		appent.AppendLine("TotalAllocatedMemory:" + GetMemoryM(UnityEngine.Profiling.Profiler.GetTotalAllocatedMemoryLong()) + "M");
		appent.AppendLine("TotalReservedMemory:" + GetMemoryM(UnityEngine.Profiling.Profiler.GetTotalReservedMemoryLong()) + "M");
		appent.AppendLine("TotalUnusedReservedMemory:" + GetMemoryM(UnityEngine.Profiling.Profiler.GetTotalUnusedReservedMemoryLong()) + "M");
		TxtMemoryPlane.SetText(appent.ToString());
	}

	/// <summary>
	/// Converts bytes to whole megabytes, rounding up; for example 1,500,000 bytes gives 1.43,
	/// which becomes 2.
	/// </summary>
	private int GetMemoryM(float bit)
	{
		return Mathf.CeilToInt(bit / (1024 * 1024));
	}

	private void UpdateCompareFrame()
	{
		if (Singleton<GameInfo>.Instance.CompareFrame != _lastCompareFrame)
		{
			_lastCompareFrame = Singleton<GameInfo>.Instance.CompareFrame;
			if (TxtCompare)
			{
				TxtCompare.SetText(_lastCompareFrame.ToString());
			}
		}
	}
	
	private void UpdateTargetFrame()
	{
		if (Application.targetFrameRate != _lastTargetFrame)
		{
			_lastTargetFrame = Application.targetFrameRate;
			TxtTargetFrame.SetText(_lastTargetFrame.ToString());
		}
	}

	private void UpdateFpsFrame()
	{
		int fps = MonoBehaviourSingleton<PreloadAssetMono>.Instance.FPS;
		if (fps != _lastFrames)
		{
			_lastFrames = fps;
			TxtFPS.text = _lastFrames.ToString();
			// With a compare value of 60, the text is green from 60 up, yellow from 48 to 59 (80%
			// is 48.0), and red below 48.
			if (_lastFrames >= _lastCompareFrame)
			{
				TxtFPS.color = Color.green;
			}
			else if (_lastFrames >= _lastCompareFrame * 0.8f)
			{
				TxtFPS.color = Color.yellow;
			}
			else
			{
				TxtFPS.color = Color.red;
			}
		}
	}

	private void UpdateFpsRange()
	{
		// Zero readings are not counted, so they do not pull down the minimum or the average.
		if (_lastFrames > 0)
		{
			_timeNumber++;
			_sumFrame += _lastFrames;
			if (_lastFrames < _currentFpsMin)
			{
				_currentFpsMin = _lastFrames;
				TxtFrameMin.SetText(_currentFpsMin.ToString());
			}

			if (_lastFrames > _currentFpsMax)
			{
				_currentFpsMax = _lastFrames;
				TxtFrameMax.SetText(_currentFpsMax.ToString());
			}

			// Uses integer division; samples of 60, 59 and 58 sum to 177, giving an average of 59.
			int avg = _sumFrame / _timeNumber;
			if (_currentFpsAverage != avg)
			{
				_currentFpsAverage = avg;
				TxtFrameAverage.SetText(_currentFpsAverage.ToString());
			}
		}
	}

	private void ResetFrameData()
	{
		_currentFpsMin = int.MaxValue;
		_currentFpsAverage = _currentFpsMax = _timeNumber = _sumFrame = 0;
	}
	private void UpdateDamageAgent()
	{
		if(TxtDamageAgent)
		{
			float sum = Singleton<GameInfo>.Instance.DamageSum;
			float damageSecond = Singleton<GameInfo>.Instance.DamageSecond;
			float damageMinute = Singleton<GameInfo>.Instance.DamageMinute;
			TxtDamageAgent.SetText($"sum:{sum}   {damageSecond}/s  {damageMinute}/m");
		}
	}
}
