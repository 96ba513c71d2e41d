/*
 * Shows the current player's level, health, stamina and attack in the pause menu header. InitView
 * looks up the four text fields once. OnShow activates the object and writes fresh values only
 * when the current agent's properties are PlayerProperties.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// 菜单上方的人物等级、血魔攻击力显示信息
/// </summary>
public class PausePreCharaterCtrl : MonoBehaviour
{
    private XTextMeshUGUI _characterLevel;          // 人物等级
    private XTextMeshUGUI _txtHealthNumber;         // 健康
    private XTextMeshUGUI _txtStaminaNumber;        // 体力
    private XTextMeshUGUI _txtAttackNumber;         // 攻击力

    private bool _bInitialize;

    internal void InitView()
    {
        if (!_bInitialize)
        {
            _bInitialize = true;
            _characterLevel = transform.FindComponentAtPath<XTextMeshUGUI>("CharacterLevel");
            _txtHealthNumber = transform.FindComponentAtPath<XTextMeshUGUI>("Health/HealthNum");
            _txtStaminaNumber = transform.FindComponentAtPath<XTextMeshUGUI>("Stamina/StaminaNum");
            _txtAttackNumber = transform.FindComponentAtPath<XTextMeshUGUI>("Attack/AttackNum");
        }
    }

    internal void OnShow()
    {
        gameObject.SetActive(true);
        // 刷新当前人物的等级、血魔攻
        if (Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent != null)
        {
            PlayerProperties player = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.Properties as PlayerProperties;
            if (player != null)
            {
                _characterLevel.SetNumber(player.CharLevel);
                // Value and cap are each rounded up, so 12.3 health of 100 shows as "13/100", and
                // a value of 0.2 reads as 1 rather than 0.
                _txtHealthNumber.text = Mathf.CeilToInt(player.Hp.PropValue) + "/" + Mathf.CeilToInt(player.Hp.PropCap);
                _txtStaminaNumber.text = Mathf.CeilToInt(player.Ep.PropValue) + "/" + Mathf.CeilToInt(player.Ep.PropCap);
                _txtAttackNumber.text = Mathf.CeilToInt(player.Attack).ToString();
            }
        }
    }
    internal void OnHide()
    {
        gameObject.SetActive(false);
    }
}
