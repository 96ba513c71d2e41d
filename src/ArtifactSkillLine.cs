/*
 * Shows or hides a connector between two skill nodes of an artifact. The state is recomputed on
 * Awake and on every SetArtifact call, and the object stays hidden while no artifact is set.
 */
using UnityEngine;

public class ArtifactSkillLine : MonoBehaviour
{
    public string SkillNameOne;
    public string SkillNameSecond;
    private Artifact.Artifact m_Artifact;

    void Awake()
    {
        this.UpdateLineState();
    }

    bool IsMasterSkill(string name)
    {
        return string.Equals(m_Artifact.UniqueName, name);
    }

    public void SetArtifact(Artifact.Artifact artifact)
    {
        m_Artifact = artifact;
        this.UpdateLineState();
    }

    public void UpdateLineState()
    {
        bool active = false;
        if (m_Artifact != null)
        {
            Artifact.SkillNode one = m_Artifact.GetSkillNode(this.SkillNameOne);
            Artifact.SkillNode second = m_Artifact.GetSkillNode(this.SkillNameSecond);
            // Each end counts as satisfied when it names the artifact's master skill, matched
            // against its UniqueName, or an activated node. A missing node leaves that end
            // unsatisfied, so the line only appears when both ends qualify.
            active = (IsMasterSkill(this.SkillNameOne) || (one != null && one.IsActivated))
                && (IsMasterSkill(this.SkillNameSecond) || (second != null && second.IsActivated));
        }
        this.gameObject.SetActive(active);
    }
}
