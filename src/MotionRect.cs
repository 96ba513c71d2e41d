using UnityEngine;


/// <summary>
/// A world-space rectangle used to keep positions inside a movement area and to map positions to
/// fractions of it.
/// </summary>
public class MotionRect
{
    public Rect ValidRect;

    public MotionRect(Rect rect)
    {
        this.ValidRect = rect;
    }
    public MotionRect(int width, int height, Vector2 center)
    {
        this.ValidRect.width = width;
        this.ValidRect.height = height;
        // Center is set after the size, because setting the center of a Rect with zero size would
        // place it wrong once the size changes.
        this.ValidRect.center = center;
    }
    public MotionRect(BoxCollider2D collider)
    {
        this.ValidRect.width = collider.size.x;
        this.ValidRect.height = collider.size.y;

        // The collider offset is scaled by the world scale to get the world offset, but the size
        // itself is not scaled, so this holds only at unit scale.
        var rawRelativeCenter = XMath.MultiplyVec2(collider.offset,
                                                   collider.transform.lossyScale);
        var worldCenter = rawRelativeCenter + (Vector2)collider.transform.position;
        this.ValidRect.center = worldCenter;
    }

    /// <summary>
    /// Gets the valid position in rect.
    /// </summary>
    /// <returns>The valid position in rect.</returns>
    /// <param name="inPos">In position.</param>
    /// <param name="halfWidth">Half width.</param>
    public Vector2 GetValidPositionInRect(Vector2 inPos, float halfWidth)
    {
        // The half width keeps the whole body inside horizontally; y is clamped to the bare rect.
        // Example: xMin 0, xMax 10, halfWidth 1 gives x in 1 to 9.
        float validX = Mathf.Clamp(inPos.x, this.ValidRect.xMin + halfWidth, this.ValidRect.xMax - halfWidth);
        float validY = Mathf.Clamp(inPos.y, this.ValidRect.yMin, this.ValidRect.yMax);
        return new Vector2(validX, validY);
    }
    /// <summary>
    /// Gets the position percent in stage.
    /// </summary>
    /// <returns>The position percent in stage.</returns>
    /// <param name="inPos">In position.</param>
    public Vector2 GetPositionPercentInStage(Vector2 inPos)
    {
        // With the clamp flag set, outside positions map to 0 or 1, so the result stays in 0 to 1.
        float compX = XMath.Rescale(inPos.x, this.ValidRect.xMin, this.ValidRect.xMax, 0, 1, true);
        float compY = XMath.Rescale(inPos.y, this.ValidRect.yMin, this.ValidRect.yMax, 0, 1, true);
        return new Vector2(compX, compY);
    }


    // MotionRect对象可被判空
    public static implicit operator bool(MotionRect rect)
    {
        return !(rect == null);
    }
}
