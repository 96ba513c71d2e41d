// Stand-in for DragonBones.UnityDragonBonesData (DragonBones Unity runtime): the asset holding a DragonBones JSON export.
using System.Text.Json;
using UnityEngine;

namespace DragonBones
{
    /// <summary>
    /// Asset holding a DragonBones JSON file; only the armatures' animation names, lengths and play counts are read.
    /// </summary>
    public class UnityDragonBonesData : ScriptableObject
    {
        public TextAsset dragonBonesJSON;

        /// <summary>
        /// The animations of the armature named armatureName (the first one when it is empty); none without a file.
        /// </summary>
        internal Animation ReadAnimation(string armatureName, UnityArmatureComponent owner)
        {
            Animation animation = new Animation(owner);
            string json = dragonBonesJSON != null ? dragonBonesJSON.text : null;
            if (string.IsNullOrEmpty(json))
            {
                return animation;
            }
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                JsonElement root = document.RootElement;
                float frameRate = root.TryGetProperty("frameRate", out JsonElement value) ? value.GetSingle() : 24f;
                foreach (JsonElement armature in root.GetProperty("armature").EnumerateArray())
                {
                    if (!string.IsNullOrEmpty(armatureName) && armature.GetProperty("name").GetString() != armatureName)
                    {
                        continue;
                    }
                    float armatureRate = armature.TryGetProperty("frameRate", out value) ? value.GetSingle() : frameRate;
                    if (armature.TryGetProperty("animation", out JsonElement list))
                    {
                        foreach (JsonElement item in list.EnumerateArray())
                        {
                            float frames = item.TryGetProperty("duration", out value) ? value.GetSingle() : 0f;
                            int playTimes = item.TryGetProperty("playTimes", out value) ? value.GetInt32() : 1;
                            animation.AddAnimation(item.GetProperty("name").GetString(), frames / armatureRate, playTimes);
                        }
                    }
                    break;
                }
            }
            return animation;
        }
    }
}
