/*
 * Builds the file path of an .mp4 video under the platform folder of StreamingAssets.
 */
using UnityEngine;

public class NSUtil : Singleton<NSUtil> {
    public string GetVideoPath(string name)
    {
        return Application.streamingAssetsPath + "/Platform/" + name + ".mp4";
    }
}
