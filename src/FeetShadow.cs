/*
 * Reads and writes the alpha of the assigned sprite renderer's color.
 */
using UnityEngine;

public class FeetShadow : MonoBehaviour {

    public SpriteRenderer SR;

    public float Alpha {
        get {
            return SR.color.a;
        }
        set {
            SR.color = XUtil.SetColorAlpha(SR.color, value);
        }
    }
}
