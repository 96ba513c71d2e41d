/*
 * Defines the hero table row and its manager, following the same pattern as the monster row with a
 * smaller set of columns. ReadItem reads each property from the column named by its _KEY_ string,
 * and GetKey1 exposes HeroId as the single key for Cfg1KeyMgrTemplate. HurtFxIds is the only list
 * column.
 */
using System.Collections.Generic;

namespace XConfig
{
    public class ProtagonistConfigMgr : Cfg1KeyMgrTemplate<int, ProtagonistConfig>
    {

    }


    public class ProtagonistConfig : I1KeyCsvItem<int>
    {
        public static readonly string _KEY_HeroId = "HeroId";
        public static readonly string _KEY_Name = "Name";
        public static readonly string _KEY_PrefabName = "PrefabName";
        public static readonly string _KEY_Hp = "Hp";
        public static readonly string _KEY_HpLinear = "HpLinear";
        public static readonly string _KEY_HpPower = "HpPower";
        public static readonly string _KEY_Attack = "Attack";
        public static readonly string _KEY_AtkLinear = "AtkLinear";
        public static readonly string _KEY_AtkPower = "AtkPower";
        public static readonly string _KEY_HitFxId = "HitFxId";
        public static readonly string _KEY_HurtFxIds = "HurtFxIds";
        public static readonly string _KEY_HurtSound = "HurtSound";

        /// <summary>
        /// Gives HurtFxIds a non-null empty list until ReadItem replaces it.
        /// </summary>
        public ProtagonistConfig()
        {
            HurtFxIds = new List<int>();
        }

        public int HeroId { get; private set; }
        public string Name { get; private set; }
        public string PrefabName { get; private set; }
        public int Hp { get; private set; }
        public float HpLinear { get; private set; }
        public float HpPower { get; private set; }
        public int Attack { get; private set; }
        public float AtkLinear { get; private set; }
        public float AtkPower { get; private set; }
        public int HitFxId { get; private set; }
        public List<int> HurtFxIds { get; private set; }
        public string HurtSound { get; private set; }

        public int GetKey1()
        {
            return HeroId;
        }

        /// <summary>
        /// Reads the columns in declaration order, one typed tf.Get or GetList per column; it
        /// always returns true and performs no range or consistency checks itself.
        /// </summary>
        public bool ReadItem(CsvFile tf)
        {
            HeroId = tf.Get<int>(ProtagonistConfig._KEY_HeroId);
            Name = tf.Get<string>(ProtagonistConfig._KEY_Name);
            PrefabName = tf.Get<string>(ProtagonistConfig._KEY_PrefabName);
            Hp = tf.Get<int>(ProtagonistConfig._KEY_Hp);
            HpLinear = tf.Get<float>(ProtagonistConfig._KEY_HpLinear);
            HpPower = tf.Get<float>(ProtagonistConfig._KEY_HpPower);
            Attack = tf.Get<int>(ProtagonistConfig._KEY_Attack);
            AtkLinear = tf.Get<float>(ProtagonistConfig._KEY_AtkLinear);
            AtkPower = tf.Get<float>(ProtagonistConfig._KEY_AtkPower);
            HitFxId = tf.Get<int>(ProtagonistConfig._KEY_HitFxId);
            // Replaces the constructor's list, so the row holds exactly what GetList returned.
            HurtFxIds = tf.GetList<int>(ProtagonistConfig._KEY_HurtFxIds);
            HurtSound = tf.Get<string>(ProtagonistConfig._KEY_HurtSound);
            return true;
        }
    }
}
