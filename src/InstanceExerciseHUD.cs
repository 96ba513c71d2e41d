/*
 * Displays the progress of an instance exercise. Each frame it scans the player agent's buffs for
 * one of two configured buff ids and maps that buff's stack count onto three pips, a fill line and
 * a Revert or Dodge icon. All view writes go through SetCurrProcess, which does nothing when the
 * type and level are unchanged. Awake and OnHide reset it to None at level 0, and SetParameter can
 * select Revert or Dodge at level 0 before any buff appears.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstanceExerciseHUD : HUDBase {
    [Header("页面参数")] public float ProcessWidth;
    public Vector2 RevertPoint;
    public Vector2 DogesPoint;
    public RectTransform RTransformRoot;
    [Header("页面组件")] public Image ImgLineProcess;
    public Image ImgProcessGray1;
    public Image ImgProcessGray2;
    public Image ImgProcessGray3;
    public GameObject ImgProcess1;
    public GameObject ImgProcess2;
    public GameObject ImgProcess3;
    public Image ImgRevert;
    public Image ImgDoges;
    /// <summary>
    /// These hold the last applied type and level, so repeated Update calls with the same buff
    /// state change nothing on screen.
    /// </summary>
    private EInstanceExeType _currExeType;
    private int _currProcess;

    private void Awake() {
        SetCurrProcess(EInstanceExeType.None, 0);
    }

    private void Update() {
        if (Singleton<BattleManager2D>.Instance.IsPlayerAgentValid) {
            var buffs = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.Buffs;
            // Only the first matching buff in the dictionary's enumeration order is applied,
            // because of the breaks. If neither buff is present, the HUD keeps its last state.
            foreach (var varBuff in buffs) {
                var buff = varBuff.Value;

                if (buff != null) {
                    if (buff.Id == XUtil.GetRealseCfg().InstanceExeRevertBuff) {
                        SetCurrProcess(EInstanceExeType.Revert, buff.StackCount);
                        break;
                    }

                    if (buff.Id == XUtil.GetRealseCfg().InstanceExeDogesBuff) {
                        SetCurrProcess(EInstanceExeType.Dodge, buff.StackCount);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// SetCurrProcess gets these values from the context-menu Test entry, so the display can be
    /// checked in the editor without buffs.
    /// </summary>
    public EInstanceExeType TestType;
    public int TestLevel;
    [ContextMenu("ceshi")]
    public void Test() {
        SetCurrProcess(TestType, TestLevel);
    }

    private void SetCurrProcess(EInstanceExeType type, int level) {
        // A negative stack count is ignored and the previous display stays.
        if (level < 0) {
            return;
        }

        if (_currExeType != type || _currProcess != level) {
            _currExeType = type;
            _currProcess = level;
            ImgDoges.enabled = _currExeType == EInstanceExeType.Dodge;
            ImgRevert.enabled = _currExeType == EInstanceExeType.Revert;
            // Each slot shows its gray image until the level reaches that slot's number, then
            // switches to the filled object. For example, level 2 shows fills 1 and 2 and gray 3.
            ImgProcessGray1.enabled = level < 1;
            ImgProcessGray2.enabled = level < 2;
            ImgProcessGray3.enabled = level < 3;
            ImgProcess1.SetActive(level >= 1);
            ImgProcess2.SetActive(level >= 2);
            ImgProcess3.SetActive(level >= 3);
            // The width grows linearly with the level: with ProcessWidth 300 and level 2, it is
            // 300*2/3 = 200. Levels above 3 make it wider than ProcessWidth.
            ImgLineProcess.rectTransform.sizeDelta = new Vector2(ProcessWidth * level / 3, ImgLineProcess.rectTransform.sizeDelta.y);
            // Any type other than Dodge, including None, places the root at RevertPoint.
            RTransformRoot.anchoredPosition = _currExeType == EInstanceExeType.Dodge ? DogesPoint : RevertPoint;
        }
    }

    protected override void OnHide() {
        SetCurrProcess(EInstanceExeType.None, 0);
    }

    /// <summary>
    /// The string value is ignored; only the parameter type chooses Revert or Dodge at level 0.
    /// </summary>
    public override void SetParameter(EUIParameterType type, string value) {
        if (type == EUIParameterType.InstanceExeEp) {
            SetCurrProcess(EInstanceExeType.Revert, 0);
        }
        else if (type == EUIParameterType.InstanceExeDodge) {
            SetCurrProcess(EInstanceExeType.Dodge, 0);
        }
    }
}
