using UnityEngine;

/// <summary>
/// The frame that follows the selected item of a UI list and plays an effect when one is chosen.
/// </summary>
public class FrameSelecteFx : MonoBehaviour
{
    /// <summary>
    /// The effect played on a choice; it replays each time it is switched on.
    /// </summary>
    public GameObject SelecteFx;

    public void SyncPosition(Vector3 position)
    {
        transform.position = position;
    }

    public void EffectSelecteFx()
    {
        if (SelecteFx)
        {
            SelecteFx.SetActive(false);
            SelecteFx.SetActive(true);
        }
    }
}
