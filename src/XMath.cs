/*
 * Static float, integer and vector helpers for stepping toward a target, rescaling, wrapping
 * values into ranges, tolerance checks, random offsets, comparisons chosen by ECompMode, and 2D
 * facing angles. The methods keep no state and are independent; the only internal call is Loop
 * using Swap. Random results come from UnityEngine.Random, so they share its global state.
 * Parse2Vec3 and Parse2Vec2 are extension methods on string.
 */
using System.Runtime.CompilerServices;
using UnityEngine;


public static class XMath
{
    /// <summary>
    /// Steps from a toward b by the size of delta, ignoring its sign: a=5, b=2, delta=4 gives a
    /// step of -4, restlut 1, clamped to 2. When a equals b, ascending is false and the step goes
    /// downward, but clamping still returns b.
    /// </summary>
    public static float LinearLerp(float a, float b, float delta, bool clamp = true)
    {
        bool ascending = a < b;
        delta = (ascending) ? Mathf.Abs(delta) : -Mathf.Abs(delta);
        var restlut = a + delta;
        if (clamp)
        {
            if ((restlut > b && ascending) || ((restlut < b) && !ascending))
            {
                restlut = b;
            }
        }
        return restlut;
    }

    /// <summary>
    /// Moves moveAmout along the start-to-end direction. With clamp on, a remaining distance
    /// shorter than the step returns end. When start equals end and clamp is off, the zero vector
    /// normalizes to zero and start is returned.
    /// </summary>
    public static Vector3 LinearLerp(Vector3 start, Vector3 end, float moveAmout, bool clamp = true)
    {
        Vector3 delta = end - start;
        if (clamp && delta.sqrMagnitude < moveAmout * moveAmout)
        {
            return end;
        }
        return start + delta.normalized * moveAmout;
    }

    /// <summary>
    /// Maps value linearly from one range to another: 5 in [0,10] to [100,200] gives 150.
    /// Unclamped, values outside the source range extrapolate; clamping checks which bound is
    /// lower, so reversed target ranges work.
    /// </summary>
    public static float Rescale(float value, float start, float end, float newStart, float newEnd, bool isClamp = false)
    {
        // In case of start and end are the same, return newStart is we don't want divide by 0
        if (start == end || value == start)
        {
            return newStart;
        }
        if (value == end)
        {
            return newEnd;
        }
        var ret = newStart + (((value - start) / (end - start)) * (newEnd - newStart));
        if (isClamp)
        {
            if (newStart < newEnd)
            {
                ret = Mathf.Clamp(ret, newStart, newEnd);
            }
            else
            {
                ret = Mathf.Clamp(ret, newEnd, newStart);
            }
        }
        return ret;
    }

    /// <summary>
    /// Wraps value into [start,end) after ordering the bounds: value 7, start 2, end 5 gives
    /// Repeat(5,3)=2, then 4.
    /// </summary>
    public static float RepeatScalar(float value, float start = 0, float end = 1)
    {
        if (start == end)
        {
            return start;
        }
        if (start > end)
        {
            var temp = start;
            start = end;
            end = temp;
        }
        return Mathf.Repeat(value - start, end - start) + start;
    }

    /// <returns>v of range [start,end]</returns>
    public static int RepeatInteger(int value, int start, int end)
    {
        if (start == end)
        {
            return start;
        }
        if (start > end)
        {
            var temp = start;
            start = end;
            end = temp;
        }

        // The range is inclusive, so its length is end-start+1. C# % keeps the sign of the
        // dividend, hence the add-back: value -1, start 0, end 2 gives -1 % 3 = -1, then -1+0+3 =
        // 2.
        int rangeV = value - start;
        int rangeLength = end - start + 1;
        int rangePercent = rangeV % rangeLength;
        return rangePercent + start + (rangePercent < 0 ? rangeLength : 0);
    }

    /// <summary>
    /// Like RepeatInteger, but the range is half-open [start,end): v=5, start 0, end 5 gives 0, and
    /// v=-1 gives -1 % 5 = -1, plus 5 = 4. Values already in range return unchanged.
    /// </summary>
    public static int Loop(int v, int start, int end)
    {
        if (start == end)
        {
            return start;
        }
        if (start > end)
        {
            Swap(ref start, ref end);
        }
        if (v >= start && v < end)
        {
            return v;
        }
        int rangeV = v - start;
        int rangeLength = end - start;
        int mod = rangeV % rangeLength;
        return mod + start + (mod < 0 ? rangeLength : 0);
    }

    /// <returns>the decimal part of a float</returns>
    public static float GetDicimalPart(float v)
    {
        // Truncates toward zero, so the result keeps v's sign: -2.75 gives -0.75.
        return v - (int)v;
    }

    /// <summary>
    /// The distance between a and b is considered within the given tolerance.
    /// </summary>
    /// <param name="a">value a</param>
    /// <param name="b">value b</param>
    /// <param name="tolerance">the distance between a and b is considered as equal if this or lower.</param>
    public static bool GapInRange(float a, float b, float tolerance)
    {
        return Mathf.Abs(a - b) <= tolerance;
    }

    /// <summary>
    /// Unlike the float overload, the vector overloads compare squared distance strictly, so a gap
    /// exactly equal to tolerance counts as out of range.
    /// </summary>
    public static bool GapInRange(Vector2 vec1, Vector2 vec2, float tolerance)
    {
        return Vector2.SqrMagnitude(vec1 - vec2) < tolerance * tolerance;
    }

    public static bool GapInRange(Vector3 vec1, Vector3 vec2, float tolerance)
    {
        return Vector3.SqrMagnitude(vec1 - vec2) < tolerance * tolerance;
    }

    public static Vector2 MultiplyVec2(Vector2 vec1, Vector2 vec2)
    {
        return new Vector2(vec1.x * vec2.x, vec1.y * vec2.y);
    }

    /// <summary>
    /// Offsets each axis independently by a random value between -range and +range.
    /// </summary>
    public static Vector2 RandomVector2(Vector2 baseVec, Vector2 randomRange)
    {
        return new Vector2(baseVec.x + UnityEngine.Random.Range(-randomRange.x, randomRange.x),
            baseVec.y + UnityEngine.Random.Range(-randomRange.y, randomRange.y));
    }

    public static Vector3 MultiplyVec3(Vector3 vec1, Vector3 vec2)
    {
        return new Vector3(vec1.x * vec2.x, vec1.y * vec2.y, vec1.z * vec2.z);
    }

    public static Vector3 RandomVector3(Vector3 baseVec, Vector3 randomRange)
    {
        return new Vector3(
            baseVec.x + UnityEngine.Random.Range(-randomRange.x, randomRange.x),
            baseVec.y + UnityEngine.Random.Range(-randomRange.y, randomRange.y),
            baseVec.z + UnityEngine.Random.Range(-randomRange.z, randomRange.z));
    }

    /// <summary>
    /// An enum value outside the six cases logs a warning and yields false.
    /// </summary>
    public static bool CompareValues(int v, int threshold, ECompMode compMode)
    {
        switch (compMode)
        {
            case ECompMode.Less:
                return v < threshold;
            case ECompMode.LessOrEqual:
                return v <= threshold;
            case ECompMode.Equal:
                return v == threshold;
            case ECompMode.GreaterOrEqual:
                return v >= threshold;
            case ECompMode.Greater:
                return v > threshold;
            case ECompMode.NotEqual:
                return v != threshold;
            default:
                Debug.LogWarning("Compare failed!");
                return false;
        }
    }

    /// <summary>
    /// Equal and NotEqual compare floats exactly, with no tolerance; use GapInRange for approximate
    /// equality.
    /// </summary>
    public static bool CompareValues(float v, float threshold, ECompMode compMode)
    {
        switch (compMode)
        {
            case ECompMode.Less:
                return v < threshold;
            case ECompMode.LessOrEqual:
                return v <= threshold;
            case ECompMode.Equal:
                return v == threshold;
            case ECompMode.GreaterOrEqual:
                return v >= threshold;
            case ECompMode.Greater:
                return v > threshold;
            case ECompMode.NotEqual:
                return v != threshold;
            default:
                Debug.LogWarning("Compare failed!");
                return false;
        }
    }

    /// <summary>
    /// Signs are padded with spaces for building readable text; unknown modes give an empty string.
    /// </summary>
    public static string ConvertCompMode2SignString(ECompMode compMode)
    {
        switch (compMode)
        {
            case ECompMode.Less:
                return " < ";
            case ECompMode.LessOrEqual:
                return " <= ";
            case ECompMode.Equal:
                return " == ";
            case ECompMode.GreaterOrEqual:
                return " >= ";
            case ECompMode.Greater:
                return " > ";
            case ECompMode.NotEqual:
                return " != ";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// percent is a fraction from 0 to 1, not 0 to 100: 0.25 passes about a quarter of the time,
    /// while 50 always passes.
    /// </summary>
    public static bool ChanceCheck(float percent)
    {
        if (percent >= 1)
        {
            return true;
        }
        if (percent <= 0)
        {
            return false;
        }
        float ran = UnityEngine.Random.Range(0f, 1f);
        return ran <= percent;
    }

    public static void Swap<T>(ref T a, ref T b)
    {
        T temp = a;
        a = b;
        b = temp;
    }

    /// <summary>
    /// Strips parentheses and splits on commas, so "(1, 2, 3)" gives (1,2,3); components past the
    /// third are ignored, and fewer than three throw an index error.
    /// </summary>
    public static Vector3 Parse2Vec3(this string str)
    {
        str = str.Replace("(", string.Empty).Replace(")", string.Empty);
        var split = str.Split(',');
        return new Vector3(float.Parse(split[0]), float.Parse(split[1]), float.Parse(split[2]));
    }
    public static Vector2 Parse2Vec2(this string str)
    {
        str = str.Replace("(", string.Empty).Replace(")", string.Empty);
        var split = str.Split(',');
        return new Vector2(float.Parse(split[0]), float.Parse(split[1]));
    }

    /// <summary>
    /// angleZ is in degrees; facing left mirrors x only, so 30 with facingRight false gives about
    /// (-0.866, 0.5).
    /// </summary>
    public static Vector2 Calculate2dDirectionFromAngleZ(float angleZ, bool facingRight)
    {
        return new Vector2
        (
            (facingRight ? 1 : -1) * Mathf.Cos(Mathf.Deg2Rad * angleZ),
            Mathf.Sin(Mathf.Deg2Rad * angleZ)
        );
    }

    public static void Calculate2dSpriteZAngleFromDirection(Vector2 direction, bool flipMode, out float rotZ, out bool flipX)
    {
        // The angle is measured from whichever horizontal axis the direction points along. For
        // example, (-1,1) gives -45 with flipX true. A direction with x of exactly 0 is measured
        // from right, and flipX stays false.
        rotZ = Vector2.SignedAngle(direction.x >= 0 ? Vector2.right : Vector2.left, direction);
        flipX = direction.x < 0;
    }

    /// <summary>
    /// The threshold literal is a double, so the float is widened before the strict comparison.
    /// </summary>
    public static bool NearZero(float value)
    {
        return Mathf.Abs(value) < 0.00001;
    }
}
