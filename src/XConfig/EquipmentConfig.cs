/*
 * Defines the equipment table row and its manager. ReadItem fills each property from the column
 * named by the matching _KEY_ string, with SkillIds read as a list of ints through GetList.
 * GetKey1 returns EquipId as the single key that Cfg1KeyMgrTemplate works with.
 */
using System.Collections.Generic;

namespace XConfig
{
    public class EquipmentConfigMgr : Cfg1KeyMgrTemplate<int, EquipmentConfig>
    {

    }


    public class EquipmentConfig : I1KeyCsvItem<int>
    {
        public static readonly string _KEY_EquipId = "EquipId";
        public static readonly string _KEY_Name = "Name";
        public static readonly string _KEY_IconName = "IconName";
        public static readonly string _KEY_Description = "Description";
        public static readonly string _KEY_SkillIds = "SkillIds";

        /// <summary>
        /// Keeps SkillIds non-null before ReadItem runs; ReadItem then replaces this list with the
        /// one GetList returns instead of adding to it.
        /// </summary>
        public EquipmentConfig()
        {
            SkillIds = new List<int>();
        }

        public int EquipId { get; private set; }
        public string Name { get; private set; }
        public string IconName { get; private set; }
        public string Description { get; private set; }
        public List<int> SkillIds { get; private set; }

        public int GetKey1()
        {
            return EquipId;
        }

        public bool ReadItem(CsvFile tf)
        {
            EquipId = tf.Get<int>(EquipmentConfig._KEY_EquipId);
            Name = tf.Get<string>(EquipmentConfig._KEY_Name);
            IconName = tf.Get<string>(EquipmentConfig._KEY_IconName);
            Description = tf.Get<string>(EquipmentConfig._KEY_Description);
            SkillIds = tf.GetList<int>(EquipmentConfig._KEY_SkillIds);
            return true;
        }
    }
}
