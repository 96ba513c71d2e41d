/*
 * Teleports a follower NPC to this object's position plus DestOffset when the follower enters the
 * trigger. The trigger sits on the NPC trigger layer and checks the colliding object against every
 * follower in the stage's list.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class FollowerNPCNavigationTrigger : MonoBehaviour {
    public Vector2 DestOffset;

    private Collider2D _mCollider;
    private Collider2D _collider { get { if(!_mCollider) { _mCollider = GetComponent<Collider2D>(); } return _mCollider; } }
    /// <summary>
    /// Computed at use time, so the destination follows the trigger if it moves.
    /// </summary>
    private Vector2 _destPos { get { return (Vector2)transform.position + DestOffset; } }

	// Use this for initialization
	void Awake () {
        gameObject.layer = XUtil.GetGGC().NPCTriggerLayer;
        _collider.isTrigger = true;
    }
	
    void Start()
    {

    }

	// Update is called once per frame
	void Update () {
		
	}

    private void OnTriggerEnter2D(Collider2D collision)
    {
        foreach(var i in Singleton<StageManager>.Instance.Follwers)
        {
            if(i.gameObject == collision.gameObject)
            {
                i.TeleportToPos(_destPos);
            }
        }
    }
}
