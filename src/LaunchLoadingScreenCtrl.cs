using UnityEngine;
using UnityEngine.UI;

public class LaunchLoadingScreenCtrl : MonoBehaviour {
    public Image LoadingCircle;

    // Update is called once per frame
    void Update() {
        // Unscaled time keeps it spinning while the game is paused; -180 gives half a clockwise
        // turn per second.
        LoadingCircle.rectTransform.localEulerAngles = new Vector3(0, 0, Time.unscaledTime * -180);
    }
}
