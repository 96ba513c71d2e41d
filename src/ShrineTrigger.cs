/*
 * Runs a shrine the player rests at. Each frame it sweeps its trigger collider a tiny distance
 * upward against the player layer, and registers or unregisters itself as the UI's interaction
 * target. When the player touches it outside battle, the current page is recorded as an activated
 * shrine and, unless the shrine is broken, as a teleport page. When the UI activates it, a
 * coroutine saves, waits for the player to leave battle stance, plays effects, heals, tops up
 * potions, waits MenuDelay and opens a shrine menu. The callback given to InitInteraction runs
 * once the coroutine has ended and no menu or window is showing.
 */
using System;
using System.Collections;
using UnityEngine;
using Rewired;

[RequireComponent(typeof(Collider2D))]
public class ShrineTrigger : MonoBehaviour, IInteractive
{
    #region Variables

    /// <summary>
    /// Broken shrines are not added as teleport pages, use PotionSupplyCountBroken, and open
    /// FaneBrokenMenu instead of FaneMenu.
    /// </summary>
    public bool IsBrokenShrine = false;
    /// <summary>
    /// Passed to FaneMenu.SetTransfer when the normal menu opens.
    /// </summary>
    public bool IsActiveTransfer = true;
    public int InteractHintNameId = 2206;
    public Vector3 HintOffset = new Vector3(-0.25f, 0.5f, 0.0f);

    public Animator ShrineAnimator;
    /// <summary>
    /// Integer animator parameter that is set to 1 for a single frame and then back to 0.
    /// </summary>
    public string LightUpAnimParameter = "light";
    public FXController LightUpFx;
    public int LightFxId = 9013;
    public Vector2 LightUpSize = new Vector2(5f, 2f);
    /// <summary>
    /// Its z is 0 after the cast, so only x and y shift the teleport position.
    /// </summary>
    public Vector2 TeleportOffset;
    /// <summary>
    /// Counted in unscaled time in StartIteraction, so the wait still ends when timeScale is 0.
    /// </summary>
    [Range(0f, 2f)] public float MenuDelay = 0.25f;
    private float _menuDelayTimer;

    /// <summary>
    /// True from the coroutine's start to its end; while it is set, Update will not fire
    /// _onCloseShrine, even though no menu is open yet.
    /// </summary>
    private bool _startInteracting;
    private Collider2D m_collider;
    private ContactFilter2D _contactFilter = new ContactFilter2D();
    /// <summary>
    /// Preallocated buffer for Collider2D.Cast; only the hit count is read.
    /// </summary>
    private RaycastHit2D[] _raycastHits = new RaycastHit2D[4];

    private System.Action _onCloseShrine;
    #endregion

    #region Properties

    /// <summary>
    /// Lazy load.
    /// </summary>
    private Collider2D _collider
    {
        get
        {
            // Unity's bool test also treats a destroyed component as missing. On first access the
            // collider is fetched and forced to be a trigger so the OnTrigger callbacks fire.
            if (!m_collider)
            {
                m_collider = GetComponent<Collider2D>();
                m_collider.isTrigger = true;
            }
            return m_collider;
        }
    }

    public Vector3 TeleportPos
    {
        get
        {
            return transform.position + (Vector3)TeleportOffset;
        }
    }

    public Vector3 InteractHintPosition
    {
        get { return transform.position + HintOffset; }
    }

    public Vector3 CenterPosition { get { return _collider.bounds.center; } }

    public bool HidingHUD { get { return false; } }

    #endregion

    #region Built-in methods

    private void Awake()
    {
        // The filter keeps only player-layer colliders, so the Cast in Update counts only the
        // player.
        gameObject.layer = Singleton<ManagerRoot>.Instance.GlobalCfg.TriggerLayerId;
        _contactFilter.SetLayerMask(XUtil.GetGGC().PlayerLayerMask);
    }

    private void OnEnable()
    {
        // The effect is always reset to stopped first, and replayed only if the save says this
        // page's shrine is active, so a revisited page shows the shrine already lit.
        if(LightUpFx)
        {
            LightUpFx.gameObject.SetActive(false);
            LightUpFx.Stop();

            if(IsCurrentShrineActived())
            {
                LightUpFx.gameObject.SetActive(true);
                LightUpFx.Play();
            }
        }
    }

    private void OnDisable()
    {
    }

    private void Update()
    {
        // Fires the stored callback once, after the interaction coroutine has finished and the UI
        // has closed every menu and window, then clears it.
        if (!_startInteracting && !Singleton<UIManager>.Instance.IsAnyShowinngMenuOrWindow() && _onCloseShrine != null)
        {
            _onCloseShrine();
            _onCloseShrine = null;
        }
       
        // Any player collider within 0.01 units above counts as a hit. The register or unregister
        // call is repeated every frame.
        int resultCount = _collider.Cast(Vector2.up, _contactFilter, _raycastHits, 0.01f);
        if (resultCount > 0)
            RegistInteraction();
        else
            UnregistInteraction();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (Singleton<BattleManager2D>.Instance.IsInBattle || !Singleton<BattleManager2D>.Instance.IsPlayerAgentGameObject(collision.gameObject))
            return;

        LightUp();
    }

    /// <summary>
    /// Also handled on stay, so a player who entered during battle lights the shrine once the
    /// battle ends while still inside.
    /// </summary>
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (Singleton<BattleManager2D>.Instance.IsInBattle || !Singleton<BattleManager2D>.Instance.IsPlayerAgentGameObject(collision.gameObject))
            return;

        LightUp();
    }

    #endregion

    #region IInteractive

    public bool IsCurrentShrineActived()
    {
        // Without a save manager the shrine counts as inactive, so OnEnable leaves the effect
        // stopped.
        if (Singleton<SaveDataManager>.Instance != null)
        {
            return Singleton<SaveDataManager>.Instance.IsPageShrineActived(Singleton<StageManager>.Instance.CurrPageId);
        }
        return false;
    }

    public int GetHintDescriptionLId()
    {
        return InteractHintNameId;
    }

    public bool CouldActive()
    {
        // ShrineAnimator uses Unity's bool conversion, so the shrine can't activate without an
        // assigned animator.
        return !Singleton<BattleManager2D>.Instance.IsInBattle && Singleton<BattleManager2D>.Instance.IsPlayerAgentValid && ShrineAnimator;
    }

    public void RegistInteraction()
    {
        Singleton<UIManager>.Instance.RegistInteractionHUD(this);
    }

    public void UnregistInteraction()
    {
        Singleton<UIManager>.Instance.UnRegistInteractionHUD(this);
    }

    public void StreightActive()
    {
        if(Singleton<UIManager>.Instance != null)
            Singleton<UIManager>.Instance.StreightActiveInteraction(this);
    }

    public void InitInteraction(System.Action onFinish)
    {
        _onCloseShrine = onFinish;
    }

    public void Active()
    {
        // Lighting up first records the shrine even if the trigger callbacks never ran for the
        // player.
        LightUp();
        StartCoroutine(StartIteraction());
    }

    public void HandleInputCommand(InputCommandState inCmdState)
    {
         Singleton<UIManager>.Instance.SendInputCommandToMenu_ByPassInteractive(inCmdState);
    }

    public void ForceFinish()
    {
    }
    #endregion

    private void LightUp()
    {
        // Updated on every call, even when the shrine is already active.
        Singleton<StageManager>.Instance.SetCurrentPageAsLastShrinePage();
        // Only the first activation on a page records it and starts the effect; IsStoped keeps a
        // running effect from restarting.
        if (!IsCurrentShrineActived())
        {
            Singleton<SaveDataManager>.Instance.AddAcitvedShrinePage(Singleton<StageManager>.Instance.CurrPageId);
            
            if(LightUpFx && LightUpFx.IsStoped)
            {
                LightUpFx.gameObject.SetActive(true);
                LightUpFx.Play();
            }

            if(!IsBrokenShrine)
                Singleton<SaveDataManager>.Instance.AddTeleportPage(Singleton<StageManager>.Instance.CurrPageId);
        }
    }

    private void SaveCurrentData()
    {
        Singleton<StageManager>.Instance.SetCurrentPageAsLastShrinePage();
        // PortId is cleared to 0 before the save is written.
        Singleton<SaveDataManager>.Instance.CurrProtagData.PortId = 0;
        Singleton<SaveDataManager>.Instance.SaveCurrentData();
    }

    private IEnumerator StartIteraction()
    {
        // Set before the first yield so Update can't run the close callback during the waits
        // below.
        _startInteracting = true;
        SaveCurrentData();
        yield return null;

        var playerAgent = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent;
        // Faces right when the shrine's collider centre lies to the right of the player's feet.
        playerAgent.SetFaceToRight(CenterPosition.x > playerAgent.FeetPos.x);
        playerAgent.Disarm();
        // Waits frame by frame until Disarm has taken the agent out of battle stance.
        while(playerAgent.IsInBattleStance)
            yield return null;

        Singleton<FXManager>.Instance.PlayFx(LightFxId, _collider.bounds.center);
        ShrineAnimator.SetInteger(LightUpAnimParameter, 1);
        yield return null;
        ShrineAnimator.SetInteger(LightUpAnimParameter, 0);
        Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent.SetHpPercent(1f, true, true);

        int potionSupplyCount = XUtil.GetGGC().PotionSupplyCount;
        if (IsBrokenShrine)
            potionSupplyCount = XUtil.GetGGC().PotionSupplyCountBroken;

        // Potions are only raised, never lowered. For example, with a supply of 3, a player
        // holding 1 gets 3, and one holding 5 keeps 5.
        if (Singleton<SaveDataManager>.Instance.CurrProtagData.PotionCount < potionSupplyCount)
            Singleton<SaveDataManager>.Instance.CurrProtagData.SetPotionCount(potionSupplyCount);

        _menuDelayTimer = 0f;
        while(_menuDelayTimer < MenuDelay)
        {
            _menuDelayTimer += Time.unscaledDeltaTime;
            yield return null;
        }

        if (IsBrokenShrine)
        {
            Singleton<UIManager>.Instance.ShowUI(EMenuType.FaneBrokenMenu);
        }
        else
        {
            // The callback checks that the menu instance exists before setting its transfer
            // option.
            Singleton<UIManager>.Instance.ShowUI<FaneMenu>(EMenuType.FaneMenu, 
            (FaneMenu ui, OrderInfo order) =>{
                if(ui)
                    ui.SetTransfer(IsActiveTransfer);
            });
        }

        // Clearing the flag lets Update run the close callback once the opened menu is dismissed.
        _startInteracting = false;
    }
}
