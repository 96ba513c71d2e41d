using UnityEngine;

/// <summary>
/// Plays a sprite effect through its Animator: Play sets the "play" bool, the state's
/// SpriteFxAnimStateEvent reports the fade in, the loops and the fade out, and the effect is done
/// at the fade out. The frames are shown in turn over each pass of the state.
/// </summary>
public class SpriteAnimPlayer : MonoBehaviour
{
    private const string PlayParam = "play";

    /// <summary>
    /// The animation's frames, in order; none leaves the renderer's sprite alone.
    /// </summary>
    public Sprite[] Frames;

    /// <summary>
    /// True from Play until the state fades out or Stop is called.
    /// </summary>
    public bool IsPlaying { get; private set; }

    /// <summary>
    /// The facing, as the sign of the x scale.
    /// </summary>
    public bool FaceToRight
    {
        get { return transform.localScale.x >= 0f; }
        set
        {
            Vector3 scale = transform.localScale;
            scale.x = value ? Mathf.Abs(scale.x) : -Mathf.Abs(scale.x);
            transform.localScale = scale;
        }
    }

    /// <summary>
    /// The size, as the scale of x and y; the facing is kept.
    /// </summary>
    public float StartSize
    {
        get { return Mathf.Abs(transform.localScale.y); }
        set { transform.localScale = new Vector3(FaceToRight ? value : -value, value, transform.localScale.z); }
    }

    /// <summary>
    /// Starts the effect, or resumes it after Pause; given values set the z angle, facing and size.
    /// </summary>
    public void Play(float? startAngleZ = null, bool? facingRight = null, float? startSize = null)
    {
        if (startAngleZ.HasValue)
        {
            transform.localEulerAngles = new Vector3(0f, 0f, startAngleZ.Value);
        }
        if (facingRight.HasValue)
        {
            FaceToRight = facingRight.Value;
        }
        if (startSize.HasValue)
        {
            StartSize = startSize.Value;
        }
        Animator animator = GetComponent<Animator>();
        if (animator)
        {
            animator.speed = 1f;
            animator.SetBool(PlayParam, true);
        }
        IsPlaying = true;
    }

    public void Pause()
    {
        Animator animator = GetComponent<Animator>();
        if (animator)
        {
            animator.speed = 0f;
        }
    }

    public void Stop()
    {
        Animator animator = GetComponent<Animator>();
        if (animator)
        {
            animator.SetBool(PlayParam, false);
        }
        IsPlaying = false;
    }

    /// <summary>
    /// Told by the animator state: fading out ends the effect.
    /// </summary>
    public void OnSpriteAnimState(EAnimState state)
    {
        if (state == EAnimState.FadeOut)
        {
            IsPlaying = false;
        }
    }

    /// <summary>
    /// Shows the frame for the state's normalized time; each whole number is one pass.
    /// </summary>
    public void SetPlayNormalizedTime(float normalizedTime)
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer && Frames != null && Frames.Length > 0)
        {
            float pass = normalizedTime - Mathf.FloorToInt(normalizedTime);
            spriteRenderer.sprite = Frames[Mathf.Min(Frames.Length - 1, (int)(pass * Frames.Length))];
        }
    }
}
