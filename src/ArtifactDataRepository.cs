/*
 * ScriptableObject asset, creatable from the asset menu, that maps names to artifact config data
 * for lookup by name.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptObject/ArtifactRepository")]
public class ArtifactDataRepository : ScriptableObject, IConfigureObj
{
    [System.Serializable]
    public class ArtifactDataMap : NameMap<Artifact.ArtifactData> {}
    public ArtifactDataMap DataDict = new ArtifactDataMap();
    public Configure Select(int id)
    {
        throw new System.NotImplementedException();
    }

    public Configure Select(string name)
    {
        Artifact.ArtifactData ret = null;
        // Unknown names yield null.
        DataDict.AsDictionary.TryGetValue(name, out ret);
        return ret;
    }
}
