/*
 * Subtitle data for videos: groups keyed by id, each holding timed subtitle entries that sort by
 * show time.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


namespace JsonConfig
{
    public class SubtitleItem : JsonDataItem, IComparable<SubtitleItem>
    {
        public ESubTitleType ShowType;
        public float ShowTime;
        public float HideTime;
        public int SubtitleLId;

        public string Description_Editor
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Ascending by ShowTime, with null sorting before any item, so List.Sort puts the earliest
        /// entry first.
        /// </summary>
        public int CompareTo(SubtitleItem other)
        {
            if (other == null)
                return 1;

            return this.ShowTime.CompareTo(other.ShowTime);
        }
    }

    public class SubtitleGroupData : JsonDataItem, IHasId
    {
        public int Id { get; set; }
        public String VideoName = String.Empty;
        public String Title = String.Empty;
        [SerializeField] public List<SubtitleItem> subtileS = new List<SubtitleItem>();
    }
}
