/*
 * Flashes a cover image and loops a warning sound while the player's HP percent is below the
 * configured near-death percent, and clears both otherwise. The image's enabled flag also serves
 * as the state, so the sound starts and stops only when that state changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BloodLossHint : UIBase
{
    private Image m_BloodLossImg;
    private bool m_Initialize;
    private float _alphaTimer;

    private void Awake()
    {
        this.InitializeView();
    }

    private void InitializeView()
    {
        if (!this.m_Initialize)
        {
            this.m_Initialize = true;
            this.m_BloodLossImg = this.transform.FindComponentAtPath<Image>("Cover");
            this.m_BloodLossImg.enabled = false;
        }
    }

    private bool IsLessBlood30()
    {
        // The as cast yields null for non-player properties, and that case counts as not low.
        var player = BattleManager2D.Instance.PlayerCtrl.CurrentAgent.Properties as PlayerProperties;
        if (player != null)
            return player.Hp.PropPercent < ManagerRoot.Instance.GlobalCfg.NearDeathPercent;

        return false;
    }

    private void Update()
    {
        if (this.m_Initialize)
        {
            // The validity check comes first, so CurrentAgent is never read when there is no valid
            // player agent.
            if (!BattleManager2D.Instance.IsPlayerAgentValid || !this.IsLessBlood30())
            {
                // The sound calls come before the enabled flag changes because they test its old
                // value.
                this.StopSound();
                this.m_BloodLossImg.enabled = false;
                this._alphaTimer = 0f;
            }
            else
            {
                this.PlaySound();
                this.m_BloodLossImg.enabled = true;
                this._alphaTimer += Time.deltaTime / ManagerRoot.Instance.GlobalCfg.BloodLossLoopTime;
                // The timer advances at a rate scaled by BloodLossLoopTime and is wrapped into
                // 0..1 before being mapped to an alpha no higher than BloodLossMaxAlpha.
                this.m_BloodLossImg.ColorAlphaSin(XMath.RepeatScalar(this._alphaTimer, 0, 1), 0, ManagerRoot.Instance.GlobalCfg.BloodLossMaxAlpha);
            }
        }
    }

    private void StopSound()
    {
        if (this.m_BloodLossImg.enabled)
        {
            AudioManager.Instance.StopAudioClip(999888);
        }
    }

    private void PlaySound()
    {
        if (!this.m_BloodLossImg.enabled)
        {
            AudioManager.Instance.PlaySoundClip(
                ManagerRoot.Instance.GlobalCfg.NearDeathSound,
                XUtil.GetBaseAudioABName(),
                true,
                999888);
        }
    }
}
