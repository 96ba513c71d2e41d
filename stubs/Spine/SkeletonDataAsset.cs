// Stand-in for Spine.Unity.SkeletonDataAsset (spine-unity): reads the animation names and lengths of a Spine JSON export.
using System;
using System.Text.Json;
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// Asset holding a skeleton's Spine JSON; without one its skeleton data is blank (no animations).
    /// </summary>
    public class SkeletonDataAsset : ScriptableObject
    {
        public TextAsset skeletonJSON;

        [NonSerialized]
        private SkeletonData _skeletonData;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (_skeletonData == null)
            {
                _skeletonData = new SkeletonData();
                string json = skeletonJSON != null ? skeletonJSON.text : null;
                if (!string.IsNullOrEmpty(json))
                {
                    using (JsonDocument document = JsonDocument.Parse(json))
                    {
                        if (document.RootElement.TryGetProperty("animations", out JsonElement animations))
                        {
                            foreach (JsonProperty animation in animations.EnumerateObject())
                            {
                                _skeletonData.Animations.Add(new Animation(animation.Name, LastKeyTime(animation.Value)));
                            }
                        }
                    }
                }
            }
            return _skeletonData;
        }

        /// <summary>
        /// The duration of an animation: the latest "time" of any of its keys.
        /// </summary>
        private static float LastKeyTime(JsonElement element)
        {
            float last = 0f;
            if (element.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    bool isTime = property.Name == "time" && property.Value.ValueKind == JsonValueKind.Number;
                    last = Math.Max(last, isTime ? property.Value.GetSingle() : LastKeyTime(property.Value));
                }
            }
            else if (element.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement item in element.EnumerateArray())
                {
                    last = Math.Max(last, LastKeyTime(item));
                }
            }
            return last;
        }
    }
}
