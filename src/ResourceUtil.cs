/*
 * Loads a prefab synchronously from Resources and instantiates it, logging an error and returning
 * null when no GameObject loads.
 */
using UnityEngine;

public class ResourceUtil
{
    public static GameObject InstantiateUIObj(string path)
    {
        var prefab = UnityEngine.Resources.Load(path) as GameObject;
        if (prefab == null)
        {
            Debug.LogErrorFormat("Prefab can't be found : {0}", path);
            return null;
        }

        return GameObject.Instantiate(prefab);
    }
}
