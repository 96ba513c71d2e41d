/*
 * Module ids in steps of hundreds; MonsterGuide (300) and Teaching (301) share one hundred.
 */
using UnityEngine;

public enum ENewModule
{
    None,
    Artifact = 100,
    ArtifactTree = 200,
    MonsterGuide = 300,
    Teaching = 301,
    Story = 400,
    Upgrade = 500,
    Instance = 600,
    Exercise = 700,
}
