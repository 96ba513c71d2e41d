/*
 * Shows or hides its own GameObject, calling SetActive only when the active flag must actually
 * change.
 */
using UnityEngine;

public class ProtagnistSkill : MonoBehaviour {

	public ProtagnistSkill() { }

    public void Show()
    {
        if (gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
        }
    }

    public void Hide()
    {
        if (gameObject.activeSelf == true)
        {
            gameObject.SetActive(false);
        }
    }
}
