/*
 * A protagonist agent on a SpriteRenderer adding nothing to base wake-up.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class ProtagnistSpirteAgent : ProtagnistAgent
{
    protected override void DoAwake()
    {
        base.DoAwake();
    }
}
