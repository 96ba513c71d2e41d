/*
 * A MonoBehaviour whose Start and Update are both empty, so it has no effect.
 */
using UnityEngine;

public class AnimFillBladeSoul : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
