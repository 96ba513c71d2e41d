/*
 * Moves a target transform within a rectangle of local positions, either by scrolling in a
 * direction or by easing toward a chosen point. SetMoveDirection adds to a direction clamped to
 * [-1, 1] per axis and cancels any point target. SetMovePoint cancels direction movement and
 * either jumps to the point (isFlash) or lerps there over m_MoveDuration seconds. Update applies
 * both each frame in unscaled time and clamps the position between the corners given by SetRect.
 */
using UnityEngine;

public class MapMoveUpdate:MonoBehaviour
{
    private float m_MoveDelta = 0;
    private float m_DirectionSpeed = 100;
    private float m_MoveDuration = 1;

    public Transform TargetTform;
    private Vector2 m_MinPoint;
    private Vector2 m_MaxPoint;
    private Vector2 m_MoveDirection;
    private Vector2 m_MovePoint;
    bool m_IsFlash;
    public void SetTarget(Transform transform)
    {
        TargetTform = transform;
    }
    public void SetRect(Vector2 minPoint, Vector2 maxPoint)
    {
        m_MinPoint = minPoint;
        m_MaxPoint = maxPoint;
    }
    public void SetMoveDirection(Vector2 direction)
    {
        // A zero move point means there is no point target, so MovePointUpdate never moves toward
        // the exact origin.
        m_MovePoint = Vector3.zero;
        m_MoveDirection += direction;
        // Example: (0.8, 0) plus (0.5, 0) clamps to (1, 0).
        m_MoveDirection = Vector2.Max(-Vector2.one, Vector2.Min(m_MoveDirection, Vector2.one));
    }
    public void SetMovePoint(Vector2 point,bool isFlash = false)
    {
        // Restarting the delta makes each new point lerp from the current position over the full
        // duration.
        m_MoveDelta = 0;
        m_MoveDirection = Vector3.zero;
        m_MovePoint = point;
        m_IsFlash = isFlash;
        FlashMovePoint();
    }

    public void ClearMoveDirection()
    {
        m_MoveDirection = Vector3.zero;
    }
    void FlashMovePoint()
    {
        if (m_IsFlash)
        {
            TargetTform.localPosition = m_MovePoint;
            TargetTform.localPosition = Vector2.Max(m_MinPoint, Vector2.Min(TargetTform.localPosition, m_MaxPoint));
        }
    }
    void Update()
    {
        if (TargetTform)
        {
            MoveDirectionUpdate();
            MovePointUpdate();
        }
    }
    void MovePointUpdate()
    {
        // Once set, the point is applied every frame until SetMoveDirection clears it;
        // ClearMoveDirection does not clear it.
        if (!m_MovePoint.IsNearZero())
        {
            m_MoveDelta += Time.unscaledDeltaTime;
            m_MoveDelta = Mathf.Min(m_MoveDelta, m_MoveDuration);
            if (m_IsFlash)
            {
                TargetTform.localPosition = m_MovePoint;
            }
            else
            {
                // The factor grows to 1 after m_MoveDuration seconds and is applied to the current
                // position each frame, so the target arrives no later than that.
                TargetTform.localPosition = Vector2.Lerp(TargetTform.localPosition, m_MovePoint, m_MoveDelta / m_MoveDuration);
            }

            TargetTform.localPosition = Vector2.Max(m_MinPoint, Vector2.Min(TargetTform.localPosition, m_MaxPoint));
        }
    }

    void MoveDirectionUpdate()
    {
        if (!m_MoveDirection.IsNearZero())
        {
            // Translate moves in the transform's own space at 100 units per second on a fully
            // pressed axis.
            TargetTform.Translate(m_MoveDirection * m_DirectionSpeed * Time.unscaledDeltaTime);
            TargetTform.localPosition = Vector2.Max(m_MinPoint, Vector2.Min(TargetTform.localPosition, m_MaxPoint));
        }
    }
}
