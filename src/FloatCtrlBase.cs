/*
 * Runs the life cycle of a floating UI element. Each frame while it is showing, a timer advances.
 * The element is scaled from SizeOverLife and drifts from a world anchor by Velocity, damped by
 * SpeedFalloff, after which DoUpdate runs. StartMove sets the anchor and resets the drift and
 * timer, and subclasses extend the class through DoAwake, DoUpdate and SetColor.
 */
using UnityEngine;

public class FloatCtrlBase : UIBase {

    public AnimationCurve SizeOverLife;
    public AnimationCurve SpeedFalloff;
    public AnimationCurve FadeOut;
    public Vector2 Velocity;
    public float Duration;
    protected float _lifeTimer = 0f;
    protected Vector3 _originWorldPos;
    protected Vector2 _posOffset = Vector2.zero;
    protected Color _originColor;
    public bool IsOutOfTime {
        get { return _lifeTimer > Duration; }
    }

    /// <summary>
    /// Fraction of Duration elapsed, used to sample the curves; with Duration 2 and a timer of 0.5
    /// it gives 0.25.
    /// </summary>
    protected float _lifePercent {
        get { return _lifeTimer / Duration; }
    }

    void Awake() {
        UILayer = EUILayer.FloatingText;
        DoAwake();
    }

    protected virtual void DoAwake() {
    }

    public override bool IsShowing {
        get { return !transform.IsZero(); }
    }

    public override void Show() {
        base.Show();
        _lifeTimer = 0f;
    }

    void Update() {
        if(IsShowing == false) {
            return;
        }
        _lifeTimer += Time.deltaTime;
        // All animation stops once the timer reaches Duration, so the curves are only sampled
        // below 1, and nothing runs at all when Duration is zero.
        if(_lifeTimer < Duration) {
            if(SizeOverLife.length > 0) {
                float falsh = SizeOverLife.Evaluate(_lifePercent);
                transform.localScale = new Vector3(falsh, falsh, falsh);
            }
            // The offset builds up frame by frame: a Velocity of (0,100), a falloff of 0.5 and a
            // 0.02 s frame add (0,1).
            _posOffset += Velocity * SpeedFalloff.Evaluate(_lifePercent) * Time.deltaTime;
            if(Singleton<ManagerRoot>.Instance.CameraCtrl.Target) {
                transform.localPosition = XUtil.WorldToUIPos(_originWorldPos + (Vector3)_posOffset);
            }
            DoUpdate();
        }
    }

    protected virtual void DoUpdate() {
    }

    public virtual void SetColor(Color newColor) {
        _originColor = newColor;
    }

    public virtual void StartMove(Vector3 pos) {
        _originWorldPos = pos;
        transform.localPosition = XUtil.WorldToUIPos(_originWorldPos);
        _posOffset = Vector3.zero;
        _lifeTimer = 0f;
    }
}
