/// <summary>
/// On the first Awake or show, fetches and resets its InstanceTimerCtrl once, then starts that
/// timer on every show.
/// </summary>
public class InstanceCtrl : UIBase {
    private InstanceTimerCtrl _timerCtrl;
    private bool _initialize;

    private void Awake() {
        Initialize();
    }


    private void Initialize() {
        if (!_initialize) {
            _timerCtrl = GetComponent<InstanceTimerCtrl>();
            _timerCtrl.Reset();
            _initialize = true;
        }
    }

    protected override void OnShow() {
        base.OnShow();
        Initialize();
        _timerCtrl.Play();
    }
}
