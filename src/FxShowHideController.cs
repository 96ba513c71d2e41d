/*
 * Plays or stops the FXController on the same object each time BattleManager2D reports a
 * battle-state change, as two flags decide: one for battle and one for peace. The listener is
 * added in Start and removed in OnDestroy, so callbacks stop once the object is destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(FXController))]
public class FxShowHideController : MonoBehaviour {
    private FXController _fxUnderControl;
    public bool IsVisibleWhenInPeace = true;
    public bool IsVisibleWhenInBattle = true;

    void Start() {
        _fxUnderControl = GetComponent<FXController>();
        Singleton<BattleManager2D>.Instance.AddBattleStateListoner(OnBattleStateChanged);
    }

    void OnDestroy() {
        Singleton<BattleManager2D>.Instance.RemoveBattleStateListoner(OnBattleStateChanged);
    }

    public void OnBattleStateChanged(bool isInBattle) {
        if((isInBattle && IsVisibleWhenInBattle) || (!isInBattle && IsVisibleWhenInPeace)) {
            _fxUnderControl.Play();
        }
        else {
            _fxUnderControl.Stop();
        }
    }

}
