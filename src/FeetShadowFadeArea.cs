/*
 * Defines a box trigger in which agents' feet shadows fade out. Agents register with the area when
 * they enter and unregister when they leave. GetAlpha maps an x position to an alpha that is 1
 * outside the box, ramps toward 0 over FadeZone from each side, and is 0 in the middle.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(BoxCollider2D))]
public class FeetShadowFadeArea : MonoBehaviour {
    /// <summary>
    /// 逐渐变化的距离
    /// </summary>
    [Range(0f,20f)]
    public float FadeZone = 1f;


    private BoxCollider2D _mCollider;
    private BoxCollider2D _collider { get { if(!_mCollider) {_mCollider = GetComponent<BoxCollider2D>(); } return _mCollider; } }

    private float _leftBoundary;
    private float _leftZeroBoundary;
    private float _rightZeroBoundary;
    private float _rightBoundary;




	// Use this for initialization
	void Awake () {
        // Boundaries are taken from the world bounds here and again in Start, so moving or
        // resizing the box later is not picked up.
        _collider.isTrigger = true;
        UpdateBoundarys();
    }
    
    void Start()
    {
        gameObject.layer = XUtil.GetGGC().TriggerLayerId;
        UpdateBoundarys();
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        BaseAgent agent = Singleton<BattleManager2D>.Instance.GetAgentWithGameObject(collision.gameObject);

        if (agent)
        {
            agent.RegistFeetShadowFadeArea(this);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        BaseAgent agent = Singleton<BattleManager2D>.Instance.GetAgentWithGameObject(collision.gameObject);

        if(agent)
        {
            agent.UnRegistFeetShadowFadeArea(this);
        }
    }

    public float GetAlpha(float posX)
    {
        // Example: bounds 0 to 4 with FadeZone 1 give zero boundaries at 1 and 3, so x 3.5 falls
        // in the right ramp and x 2 returns 0.
        if (posX < _leftBoundary || posX > _rightBoundary)
        {
            return 1f;
        }
        else
        {
            if (posX < _leftZeroBoundary)
            {
                return XMath.Rescale(posX, _leftBoundary, _leftZeroBoundary, 1f, 0);
            }
            else if (posX > _rightZeroBoundary)
            {
                return XMath.Rescale(posX, _rightZeroBoundary, _rightBoundary, 0, 1f);
            }
            else
            {
                return 0f;
            }        
        }
    }


    private void UpdateBoundarys()
    {
        _leftBoundary = _collider.bounds.min.x;
        _rightBoundary = _collider.bounds.max.x;

        float max = _collider.bounds.size.x * 0.5f;
        // Clamping to half the width keeps the zero boundaries from crossing; a 4-wide box with
        // FadeZone 5 uses an offset of 2, so alpha reaches 0 only at the center.
        float offset = Math.Min(FadeZone, max);

        _leftZeroBoundary = _leftBoundary + offset;
        _rightZeroBoundary = _rightBoundary - offset;
    }
}
