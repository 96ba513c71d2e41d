/*
 * Fills the pause menu's buff and debuff rows from the current player agent's buff dictionary.
 * InitView builds one CharacterBuff over the BuffRoot children and one over DebuffRoot. OnShow
 * activates the object and refreshes the buff row, then the debuff row. Before InitView has run,
 * OnShow only activates the object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PausePreBuffCtrl : MonoBehaviour
{
    /// <summary>
    /// Holds the slot widgets of one row; the isDebuff argument to RefreshBuff picks which buffs
    /// the row accepts.
    /// </summary>
    public class CharacterBuff
    {
        private PauseCharacterBuff[] _lstBuff;
        public CharacterBuff(Transform buffRoot)
        {
            _lstBuff = buffRoot.GetComponentsInChildren<PauseCharacterBuff>();
        }
        public void RefreshBuff(bool isDebuff)
        {
            if (Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent)
            {
                // One enumerator is shared by all slots, so each slot resumes the scan where the
                // previous slot stopped. With two visible matches A and B and three slots, slot 0
                // shows A, slot 1 shows B and slot 2 is hidden. Order follows the dictionary's
                // enumeration.
                Dictionary<int, Buff>.Enumerator enumerator = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.AbilityMgr.Buffs.GetEnumerator();
                for (int i = 0; i < _lstBuff.Length; i++)
                {
                    // Reset for each slot so that a slot with no remaining match hides instead of
                    // repeating the previous buff.
                    Buff show = null;
                    PauseCharacterBuff characterBuff = _lstBuff[i];
                    while (enumerator.MoveNext())
                    {
                        Buff buffV = enumerator.Current.Value;
                        if (buffV.IsVisibleInHUD)
                        {
                            // Debuff rows take every state type except None (good buffs), and buff
                            // rows take only None.
                            if ((isDebuff && buffV.StateType != EBuffState.None) || (!isDebuff && buffV.StateType == EBuffState.None))
                            {
                                show = buffV;
                                break;
                            }
                        }
                    }
                    if (show != null)
                    {
                        characterBuff.Show(show);
                    }
                    else
                    {
                        characterBuff.Hide();
                    }
                }
            }
        }
    }

    private CharacterBuff _characterBuff;
    private CharacterBuff _characterDebuff;
    private bool _bInitialize;

    internal void InitView()
    {
        if (!_bInitialize)
        {
            _bInitialize = true;
            _characterBuff = new CharacterBuff(transform.Find("BuffRoot"));
            _characterDebuff = new CharacterBuff(transform.Find("DebuffRoot"));
        }
    }

    internal void OnShow()
    {
        gameObject.SetActive(true);
        if (_characterBuff != null) _characterBuff.RefreshBuff(false);
        if (_characterDebuff != null) _characterDebuff.RefreshBuff(true);

    }
    internal void OnHide()
    {
        gameObject.SetActive(false);
    }
}
