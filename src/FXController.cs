/*
 * Wraps a ParticleSystem effect for reuse. It counts play time and time since stopping, so callers
 * can poll IsStoped and IsReadyForRecycle. While playing, it starts one random on-play clip after
 * AudioDelay, and it cuts looping clips on Stop or disable. On enable it hides delayed child
 * objects and reactivates them in StartDelay order using unscaled time. In edit mode, Update
 * instead re-collects the particle children used for flipping, pausing and the tail component.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(ParticleSystem))]
public class FXController : MonoBehaviour
{
	[Serializable]
	public class ChildDelay : IComparable<FXController.ChildDelay>
	{
		public GameObject DelayObject;

		public float StartDelay;

		/// <summary>
		/// A null entry sorts before any instance; ordering by StartDelay lets the Sort in OnEnable
		/// order children by delay.
		/// </summary>
		public int CompareTo(FXController.ChildDelay other)
		{
			if (other == null)
			{
				return 1;
			}
			return this.StartDelay.CompareTo(other.StartDelay);
		}
	}

	public bool FlipAll;

	[Tooltip("用y轴旋转180度取代scale.x乘以-1")]
	public bool RotationFlip;

	public List<AudioClip> AudiosOnPlay = new List<AudioClip>();

	public float AudioDelay;

	public bool AudioLoop;

	public bool AudioIgnorePause;

	public bool AudioPlayFrame;

	public bool DefineDuration;

	public float Duration;

	public float RecycleDelay;

	public bool IsAudio3D;

	public List<FXController.ChildDelay> DelayChildrenS = new List<FXController.ChildDelay>();

	private float _timer;

	private float _recycleTimer;

	private int _audioPlayingId = -1;

	private ParticleSystem __particleComp;

	public List<Transform> ParticleTransforms = new List<Transform>();

	public RenderTailComponent TailComponent;

	public bool SaveParticles;

	public List<ParticleSystem> ParticleChildrens = new List<ParticleSystem>();

	public TextMeshPro NumberTextmesh;

	private bool m_bStartDelay;

	private List<FXController.ChildDelay> m_DelayChildrenS = new List<FXController.ChildDelay>();

	private float m_DeltaTime;

	private ParticleSystem _particleComp
	{
		get
		{
			if (!this.__particleComp)
			{
				this.__particleComp = base.GetComponent<ParticleSystem>();
			}
			return this.__particleComp;
		}
	}

	public bool IsStoped
	{
		get
		{
			// DefineDuration can keep the effect running past the particle stop: with Duration 2
			// and particles ending at 1 s, _timer keeps counting in Update until it passes 2.
			return this._particleComp.isStopped && (!this.DefineDuration || this._timer > this.Duration);
		}
	}

	public bool IsReadyForRecycle
	{
		get
		{
			// Adds RecycleDelay seconds, counted in Update after stopping, before the effect may
			// be reused.
			return this.IsStoped && this._recycleTimer >= this.RecycleDelay;
		}
	}

	public void Pause()
	{
		// Pause and Resume reach only ParticleChildrens, which is filled only when SaveParticles
		// is set during edit-mode updates.
		foreach (ParticleSystem particleSystem in this.ParticleChildrens)
		{
			if (particleSystem != null)
			{
				particleSystem.Stop();
			}
		}
	}

	public void Resume()
	{
		foreach (ParticleSystem particleSystem in this.ParticleChildrens)
		{
			if (particleSystem != null)
			{
				particleSystem.Play();
			}
		}
	}

	public void SetNumberToTextMeshPro(int number)
	{
		// Zero and negative numbers leave the text unchanged.
		if (this.NumberTextmesh && number > 0)
		{
			this.NumberTextmesh.text = XUtil.GetTeshMeshProNumber(number);
		}
	}

	private void Awake()
	{
	}

	/// <summary>
	/// Rebuilds the lists each edit-mode frame so they follow changes to the hierarchy.
	/// </summary>
	public void Update_Editor()
	{
		this.ParticleTransforms.Clear();
		this.ParticleChildrens.Clear();
		this.UpdateTailComponent_Editor();
		this.StoreParticleChildrenTrans(base.transform);
	}

	private void UpdateTailComponent_Editor()
	{
		if (this.TailComponent == null)
		{
			this.TailComponent = new RenderTailComponent();
		}
		this.TailComponent.SearchRendererComp(base.transform);
	}

	public void ClearTailComponent()
	{
		if (this.TailComponent != null)
		{
			this.TailComponent.Clear();
		}
	}

	private void Start()
	{
		ParticleSystem particleComp = this._particleComp;
		this.ClearTailComponent();
	}

	private void OnEnable()
	{
		this.ResetEnableInfo();
		// Sorting first lets UpdateChildDelay release children in delay order; OnDisable empties
		// the working list so re-enabling doesn't add duplicates.
		this.DelayChildrenS.Sort();
		this.DelayChildrenS.ForEach(delegate(FXController.ChildDelay child)
		{
			if (child.DelayObject)
			{
				child.DelayObject.SetActive(false);
			}
			this.m_DelayChildrenS.Add(child);
		});
		// The list field is created at construction and only ever cleared, so the flag is always
		// set here; UpdateChildDelay's count check does the real gating.
		if (this.m_DelayChildrenS != null)
		{
			this.m_bStartDelay = true;
		}
	}

	private void ResetEnableInfo()
	{
		if (this.AudioPlayFrame)
		{
			this._audioPlayingId = -1;
		}
	}

	private void OnDisable()
	{
		this.m_bStartDelay = false;
		this.m_DelayChildrenS.Clear();
		this.m_DeltaTime = 0f;
		// As in Stop, a looping clip is cut off before its id is dropped; Update starts it again
		// once the effect is enabled.
		if (this._audioPlayingId != -1 && this.AudioLoop)
		{
			Singleton<AudioManager>.Instance.StopAudioClip(this._audioPlayingId);
		}
		this._audioPlayingId = -1;
	}

	private void UpdateChildDelay()
	{
		if (this.m_bStartDelay && this.m_DelayChildrenS.Count > 0)
		{
			// Unscaled time keeps child delays running when the time scale changes.
			this.m_DeltaTime += Time.unscaledDeltaTime;
			for (int i = 0; i < this.m_DelayChildrenS.Count; i++)
			{
				FXController.ChildDelay childDelay = this.m_DelayChildrenS[i];
				if (this.m_DeltaTime >= childDelay.StartDelay)
				{
					if (childDelay.DelayObject)
					{
						childDelay.DelayObject.SetActive(true);
					}
					this.m_DelayChildrenS.Remove(childDelay);
					// Removing the current entry shifts the next one into slot i, so the index
					// steps back to avoid skipping it.
					i--;
				}
			}
		}
	}

	private void Update()
	{
		if (!Application.isPlaying)
		{
			this.Update_Editor();
		}
		else
		{
			this.UpdateChildDelay();
			if (this.IsStoped)
			{
				// The time source follows the particle system's useUnscaledTime setting.
				this._recycleTimer += ((!this._particleComp.main.useUnscaledTime) ? Time.deltaTime : Time.unscaledDeltaTime);
			}
			else
			{
				this._timer += ((!this._particleComp.main.useUnscaledTime) ? Time.deltaTime : Time.unscaledDeltaTime);
				// The id blocks a second start, so only one clip plays per Play call, even for
				// non-looping clips. No clip starts while the game is loading.
				if (this._audioPlayingId == -1 && this.AudiosOnPlay.Count > 0 && !Singleton<ManagerRoot>.Instance.GM.IsLoading && this._timer > this.AudioDelay)
				{
					AudioClip randomElement = this.AudiosOnPlay.GetRandomElement<AudioClip>();
					if (this.IsAudio3D)
					{
						this._audioPlayingId = Singleton<AudioManager>.Instance.PlayAudioClip3D(randomElement, base.gameObject, this.AudioLoop, null, this.AudioIgnorePause);
					}
					else
					{
						this._audioPlayingId = Singleton<AudioManager>.Instance.PlayAudioClip(randomElement, this.AudioLoop, null, this.AudioIgnorePause);
					}
				}
			}
		}
	}

	public void Play()
	{
		// Stopping before playing restarts the system from the beginning; both timers reset and
		// any previous clip is stopped whether or not it loops.
		this._particleComp.Stop();
		this._particleComp.Play();
		this._timer = 0f;
		this._recycleTimer = 0f;
		Singleton<AudioManager>.Instance.StopAudioClip(this._audioPlayingId);
		this._audioPlayingId = -1;
	}

	public void Stop()
	{
		this._particleComp.Stop();
		// Only looping clips are cut; a one-shot clip plays out.
		if (this._audioPlayingId != -1 && this.AudioLoop)
		{
			Singleton<AudioManager>.Instance.StopAudioClip(this._audioPlayingId);
		}
		this._audioPlayingId = -1;
	}

	public void SetScale(Vector3 scale)
	{
		// Only the sign of scale.x sets facing. RotationFlip turns the object 180° about y instead
		// and ignores the scale.
		bool flag = scale.x >= 0f;
		if (this.RotationFlip)
		{
			Vector3 eulerAngles = new Vector3(0f, (float)((!flag) ? 180 : 0), 0f);
			base.transform.eulerAngles = eulerAngles;
		}
		else
		{
			base.transform.localScale = scale;
			if (this.FlipAll)
			{
				// Sets each stored particle child's local scale to ±1 on x, replacing its own
				// scale.
				Vector3 localScale = new Vector3((float)((!flag) ? -1 : 1), 1f, 1f);
				foreach (Transform transform in this.ParticleTransforms)
				{
					transform.localScale = localScale;
				}
			}
		}
	}

	/// <summary>
	/// A depth-first walk below trans, not including trans itself. Transforms with a ParticleSystem
	/// go to ParticleTransforms when FlipAll is set, and the systems go to ParticleChildrens when
	/// SaveParticles is set.
	/// </summary>
	private void StoreParticleChildrenTrans(Transform trans)
	{
		if (this.FlipAll)
		{
			for (int i = 0; i < trans.childCount; i++)
			{
				Transform child = trans.GetChild(i);
				ParticleSystem component = child.GetComponent<ParticleSystem>();
				if (component)
				{
					this.ParticleTransforms.Add(child);
				}
				this.StoreParticleChildrenTrans(child);
			}
		}
		if (this.SaveParticles)
		{
			for (int j = 0; j < trans.childCount; j++)
			{
				Transform child2 = trans.GetChild(j);
				ParticleSystem component2 = child2.GetComponent<ParticleSystem>();
				if (component2)
				{
					this.ParticleChildrens.Add(component2);
				}
				this.StoreParticleChildrenTrans(child2);
			}
		}
	}
}
