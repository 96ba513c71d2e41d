/*
 * Tells the protagonist it is standing on an edge while it is inside this trigger and facing the
 * configured side. Enter and Stay switch the state on when the facing matches. Stay switches it
 * off when the protagonist turns away, and Exit switches it off when the protagonist leaves.
 * _hasSetState records whether StandOnEdge(true) was sent, so each change is sent once and false
 * only follows true.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class EdgeArea : MonoBehaviour {
    /// <summary>
    /// True means the edge state applies while facing right; false means while facing left.
    /// </summary>
    public bool OnlyToRight = true;


    private Collider2D _mCollider;
    private Collider2D _collider { get { if(!_mCollider) {_mCollider = GetComponent<Collider2D>(); } return _mCollider; } }

    private bool _hasSetState;

	// Use this for initialization
	void Awake () {
        gameObject.layer = XUtil.GetGGC().TriggerLayerId;
        _collider.isTrigger = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(Singleton<BattleManager2D>.Instance.IsPlayerAgentGameObject(collision.gameObject))
        {
            // Agents that are not a ProtagnistAgent cast to null and are ignored.
            ProtagnistAgent protag = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent as ProtagnistAgent;

            if (protag && OnlyToRight == protag.IsFacingRight && !_hasSetState)
            {
                protag.StandOnEdge(true);
                _hasSetState = true;
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (Singleton<BattleManager2D>.Instance.IsPlayerAgentGameObject(collision.gameObject))
        {
            ProtagnistAgent protag = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent as ProtagnistAgent;

            if (protag)
            {
                if ( OnlyToRight == protag.IsFacingRight && !_hasSetState)
                {
                    protag.StandOnEdge(true);
                    _hasSetState = true;
                }
                else if ( OnlyToRight != protag.IsFacingRight && _hasSetState)
                {
                    protag.StandOnEdge(false);
                    _hasSetState = false;
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if(Singleton<BattleManager2D>.Instance.IsPlayerAgentGameObject(collision.gameObject))
        {
            ProtagnistAgent protag = Singleton<BattleManager2D>.Instance.PlayerCtrl.CurrentAgent as ProtagnistAgent;

            if (protag && _hasSetState )
            {
                protag.StandOnEdge(false);
                _hasSetState = false;
            }
        }
    }
}
