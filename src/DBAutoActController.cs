/*
 * Drives a DragonBones armature through a list of actions. Each action plays an animation picked
 * at random by weight. A still action plays a random number of loops and moves on when the
 * "complete" event fires. A moving action loops its animation without end and moves on once the
 * object reaches DestPoint. Start copies only the actions whose animation indices exist into
 * _validActions, and every index is normalized against that list. A trigger contact plays a
 * one-shot left or right contact animation, after which the current action restarts. A
 * per-animation sound fires once playback progress passes a set fraction.
 */
using DragonBones;
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UnityArmatureComponent))]
public class DBAutoActController : MonoBehaviour
{
	[Serializable]
	public class AnimSetup
	{
		public int AnimIndex;

		public AudioClip AnimSound;

		public float PlaySoundAtPercent;

		public int Weight = 1;

		public float FadeDuration = 0.125f;

		public int MinLoop = 1;

		public int Maxloop = 1;

		public float AnimSpeed = 1f;

		public int ValidLoopCount
		{
			get
			{
				// The int overload of Random.Range excludes the maximum, so MinLoop 1 and Maxloop
				// 3 give 1 or 2; equal bounds give that value.
				return UnityEngine.Random.Range(this.MinLoop, this.Maxloop);
			}
		}
	}

	[Serializable]
	public class ActInfo
	{
		public bool IsMoving;

		public Vector3 DestPoint;

		public float MoveSpeed = 1f;

		public List<DBAutoActController.AnimSetup> Anims = new List<DBAutoActController.AnimSetup>();

		private WeightPool<DBAutoActController.AnimSetup> _weightPool = new WeightPool<DBAutoActController.AnimSetup>();

		public void AddAnimSetup()
		{
			this.Anims.Add(new DBAutoActController.AnimSetup());
		}

		/// <summary>
		/// Adds every setup to the pool with its own Weight; BuildUpValidActions calls this on
		/// newly built copies.
		/// </summary>
		public void RebuildWeightPool()
		{
			for (int i = 0; i < this.Anims.Count; i++)
			{
				this._weightPool.AddWeight(this.Anims[i], this.Anims[i].Weight);
			}
		}

		public DBAutoActController.AnimSetup GetRandomAnim()
		{
			return this._weightPool.GetRandomElement();
		}
	}

	/// <summary>
	/// When set, the action index wraps past the last action; otherwise it is clamped so the last
	/// action repeats.
	/// </summary>
	public bool LoopAction = true;

	public List<DBAutoActController.ActInfo> Actions = new List<DBAutoActController.ActInfo>();

	public int LeftContactAnimIndex;

	public int RightContactAnimIndex;

	public float ShakeSpeed = 1f;

	public AudioClip ContactSound;

	private List<DBAutoActController.ActInfo> _validActions = new List<DBAutoActController.ActInfo>();

	private UnityArmatureComponent _dbComp;

	private int _currActIndex;

	private bool _isShaking;

	private DBAutoActController.ActInfo _currAct;

	private DBAutoActController.AnimSetup _currAnimSetup;

	private Collider2D _collider2d;

	private bool _toPlaySound;

	private DragonBones.AnimationState _currState;

	public UnityArmatureComponent DBComp
	{
		get
		{
			if (!this._dbComp)
			{
				this._dbComp = base.GetComponent<UnityArmatureComponent>();
			}
			return this._dbComp;
		}
	}

	public int CurrActIndex
	{
		get
		{
			return this._currActIndex;
		}
		set
		{
			// Stored values are always normalized by GetValidActIndex against _validActions.
			this._currActIndex = this.GetValidActIndex(value);
		}
	}

	private void Start()
	{
		// All four events go to one handler, which reacts only to "loopComplete" and "complete".
		this.DBComp.AddEventListener("fadeIn", new ListenerDelegate<EventObject>(this.AnimationEventHandler));
		this.DBComp.AddEventListener("fadeOut", new ListenerDelegate<EventObject>(this.AnimationEventHandler));
		this.DBComp.AddEventListener("loopComplete", new ListenerDelegate<EventObject>(this.AnimationEventHandler));
		this.DBComp.AddEventListener("complete", new ListenerDelegate<EventObject>(this.AnimationEventHandler));
		this.BuildUpValidActions();
		this._collider2d = base.GetComponent<Collider2D>();
		// The collider is made a trigger so contacts arrive through OnTriggerEnter2D.
		if (this._collider2d)
		{
			this._collider2d.isTrigger = true;
		}
		// OnEnable runs before Start on first activation, while _validActions is still empty, so
		// FadeInAction does nothing there; this call starts the first action.
		this.ResetAction();
	}

	private void OnEnable()
	{
		this.ResetAction();
	}

	private void Update()
	{
		// The sound plays once per arming, when currentTime / duration passes PlaySoundAtPercent:
		// with 0.5 and a 2 s animation, 1 s in.
		if (this._toPlaySound && this._currAnimSetup != null && this._currAnimSetup.AnimSound && this._currState != null && this._currState.currentTime / this._currState._duration > this._currAnimSetup.PlaySoundAtPercent)
		{
			this._toPlaySound = false;
			Singleton<AudioManager>.Instance.PlayAudioClip(this._currAnimSetup.AnimSound, false, null, false);
		}
		// Movement stops during a contact animation and resumes afterwards.
		if (this._currAct != null && !this._isShaking && this._currAct.IsMoving)
		{
			// A squared distance under 0.01 means the object is within 0.1 units of the
			// destination.
			if ((this._currAct.DestPoint - base.transform.position).sqrMagnitude < 0.01f)
			{
				this.NextAction();
			}
			else
			{
				// The armature is flipped to face left when the destination lies to the left.
				this.DBComp.armature.flipX = (this._currAct.DestPoint.x < base.transform.position.x);
				base.transform.position = Vector2.MoveTowards(base.transform.position, this._currAct.DestPoint, this._currAct.MoveSpeed * Time.deltaTime);
			}
		}
	}

	public string GetAnimNameByIndex(int index)
	{
		if (this.DBComp.animation.animationNames.Count > index)
		{
			return this.DBComp.animation.animationNames[index];
		}
		return string.Empty;
	}

	public void AddAction()
	{
		this.Actions.Add(new DBAutoActController.ActInfo());
	}

	private void AnimationEventHandler(string type, EventObject eventObj)
	{
		if (type != null)
		{
			if (type == "loopComplete")
			{
				// Re-arms the sound so it can play again on the next loop.
				this._toPlaySound = true;
				return;
			}
			if (type == "complete")
			{
				// After a contact animation the same action fades back in; otherwise a finished
				// still action advances. Moving actions loop without end and advance from Update.
				if (this._isShaking)
				{
					this.FadeInAction(this.CurrActIndex, null);
					this._isShaking = false;
				}
				else
				{
					this.NextAction();
				}
				return;
			}
		}
	}

	/// <summary>
	/// Builds fresh ActInfo copies that keep only the setups whose AnimIndex the armature has, plus
	/// the movement fields. Actions left with no setups are dropped, so positions in _validActions
	/// can differ from positions in Actions.
	/// </summary>
	private void BuildUpValidActions()
	{
		if (this.DBComp.animation == null)
		{
			Debug.LogError(base.gameObject.name + " 未正确配置DragonBones Data!");
			return;
		}
		this._validActions.Clear();
		for (int i = 0; i < this.Actions.Count; i++)
		{
			DBAutoActController.ActInfo actInfo = this.Actions[i];
			DBAutoActController.ActInfo actInfo2 = null;
			if (actInfo.Anims.Count > 0)
			{
				for (int j = 0; j < actInfo.Anims.Count; j++)
				{
					DBAutoActController.AnimSetup animSetup = actInfo.Anims[j];
					if (this.DBComp.animation.animationNames.Count > animSetup.AnimIndex)
					{
						if (actInfo2 == null)
						{
							actInfo2 = new DBAutoActController.ActInfo();
						}
						actInfo2.Anims.Add(animSetup);
					}
					else
					{
						Debug.LogWarning(base.gameObject.name + " db armature dose NOT have animation: " + animSetup.AnimIndex);
					}
				}
			}
			else
			{
				Debug.LogWarning(string.Concat(new object[]
				{
					base.gameObject.name,
					" db auto act[",
					i,
					"] has 0 animation setup."
				}));
			}
			if (actInfo2 != null)
			{
				actInfo2.IsMoving = actInfo.IsMoving;
				actInfo2.DestPoint = actInfo.DestPoint;
				actInfo2.MoveSpeed = actInfo.MoveSpeed;
				actInfo2.RebuildWeightPool();
				this._validActions.Add(actInfo2);
			}
		}
		if (this._validActions.Count == 0)
		{
			Debug.LogError(base.gameObject.name + " does NOT have any valid Actions!");
		}
	}

	private void ResetAction()
	{
		this.FadeInAction(0, null);
	}

	private void NextAction()
	{
		this.FadeInAction(this.CurrActIndex + 1, null);
	}

	private void FadeInAction(int actIndex, float? fadeDuration = null)
	{
		if (this._validActions.Count > 0)
		{
			this.CurrActIndex = actIndex;
			this._currAct = this._validActions[this.CurrActIndex];
			DBAutoActController.AnimSetup randomAnim = this._currAct.GetRandomAnim();
			if (randomAnim != null)
			{
				this._currAnimSetup = randomAnim;
				this._toPlaySound = (this._currAnimSetup.AnimSound != null);
				// Moving actions pass 0 play times, which DragonBones treats as endless looping;
				// still actions pass a random loop count. A given fadeDuration overrides the
				// setup's own value.
				this._currState = this.DBComp.animation.FadeIn(this.GetAnimNameByIndex(randomAnim.AnimIndex), (fadeDuration == null) ? randomAnim.FadeDuration : fadeDuration.Value, (!this._currAct.IsMoving) ? randomAnim.ValidLoopCount : 0, 0, null, AnimationFadeOutMode.SameLayerAndGroup);
				this.DBComp.animation.timeScale = randomAnim.AnimSpeed;
			}
		}
	}

	/// <summary>
	/// Picks a random animation name from the normalized action; returns an empty string when there
	/// are no valid actions.
	/// </summary>
	private string GetAnimNameOfAction(int actIndex)
	{
		if (this._validActions.Count > 0)
		{
			int actIndex2 = this.GetValidActIndex(actIndex);
			DBAutoActController.AnimSetup randomAnim = this._validActions[actIndex2].GetRandomAnim();
			return this.GetAnimNameByIndex(randomAnim.AnimIndex);
		}
		return string.Empty;
	}

	private int GetValidActIndex(int expectIndex)
	{
		// In clamp mode with 3 valid actions, a request for 3 gives 2, and a request for -1 gives
		// 0.
		return (!this.LoopAction) ? Mathf.Clamp(expectIndex, 0, this._validActions.Count - 1) : XMath.RepeatInteger(expectIndex, 0, this._validActions.Count - 1);
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		// Contact from the left side uses LeftContactAnimIndex, and contact from the right side
		// uses RightContactAnimIndex.
		bool flipX = collision.transform.position.x < base.transform.position.x;
		string animNameByIndex = this.GetAnimNameByIndex((!flipX) ? this.RightContactAnimIndex : this.LeftContactAnimIndex);
		if (animNameByIndex.Length > 0)
		{
			// Plays once with a short fade; its "complete" event clears _isShaking and restores
			// the current action.
			this.DBComp.animation.FadeIn(animNameByIndex, 0.0625f, 1, 0, null, AnimationFadeOutMode.SameLayerAndGroup);
			this.DBComp.animation.timeScale = this.ShakeSpeed;
			this._isShaking = true;
		}
		if (this.ContactSound)
		{
			Singleton<AudioManager>.Instance.PlayAudioClip(this.ContactSound, false, null, false);
		}
	}

	/// <summary>
	/// Draws the path through the destinations of moving actions in order, starting from the
	/// current position and skipping still actions. The selected version below draws the same path
	/// in opaque white.
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(1f, 1f, 1f, 0.5f);
		if (this.Actions.Count > 0)
		{
			bool flag = false;
			Vector3 p = base.transform.position;
			for (int i = 0; i < this.Actions.Count; i++)
			{
				DBAutoActController.ActInfo actInfo = this.Actions[i];
				if (actInfo.IsMoving)
				{
					Gizmos.DrawLine(p, actInfo.DestPoint);
					Gizmos.DrawWireSphere(p, 0.125f);
					p = actInfo.DestPoint;
					flag = true;
				}
			}
			if (flag)
			{
				Gizmos.DrawWireSphere(p, 0.125f);
			}
		}
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.white;
		if (this.Actions.Count > 0)
		{
			bool flag = false;
			Vector3 p = base.transform.position;
			for (int i = 0; i < this.Actions.Count; i++)
			{
				DBAutoActController.ActInfo actInfo = this.Actions[i];
				if (actInfo.IsMoving)
				{
					Gizmos.DrawLine(p, actInfo.DestPoint);
					Gizmos.DrawWireSphere(p, 0.125f);
					p = actInfo.DestPoint;
					flag = true;
				}
			}
			if (flag)
			{
				Gizmos.DrawWireSphere(p, 0.125f);
			}
		}
	}
}
