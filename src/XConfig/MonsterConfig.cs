/*
 * Defines the monster table row and its manager. Each public static _KEY_ string is a column name,
 * and ReadItem reads one typed value per column into the matching property: ints, floats, strings,
 * two bytes and one list of ints. GetKey1 returns Id, the single key under which
 * Cfg1KeyMgrTemplate holds the row. Properties have private setters, so after ReadItem the row is
 * read-only to other code.
 */
using System.Collections.Generic;

namespace XConfig
{
    public class MonsterConfigMgr : Cfg1KeyMgrTemplate<int, MonsterConfig>
    {

    }


    public class MonsterConfig : I1KeyCsvItem<int>
    {
        /// <summary>
        /// Each string is the exact column name passed to tf.Get, so renaming a column in the table
        /// means changing the string here, not the property.
        /// </summary>
        public static readonly string _KEY_Id = "Id";
        public static readonly string _KEY_PrefabName = "PrefabName";
        public static readonly string _KEY_Name = "Name";
        public static readonly string _KEY_AIType = "AIType";
        public static readonly string _KEY_Hp = "Hp";
        public static readonly string _KEY_HpLinear = "HpLinear";
        public static readonly string _KEY_HpPower = "HpPower";
        public static readonly string _KEY_RecoverCD = "RecoverCD";
        public static readonly string _KEY_Attack = "Attack";
        public static readonly string _KEY_AtkLinear = "AtkLinear";
        public static readonly string _KEY_AtkPower = "AtkPower";
        public static readonly string _KEY_Strength = "Strength";
        public static readonly string _KEY_Toughness = "Toughness";
        public static readonly string _KEY_AtkRange = "AtkRange";
        public static readonly string _KEY_SkillId = "SkillId";
        public static readonly string _KEY_CouldDodge = "CouldDodge";
        public static readonly string _KEY_CouldGuard = "CouldGuard";
        public static readonly string _KEY_MoveSpeed = "MoveSpeed";
        public static readonly string _KEY_JumpSpeed = "JumpSpeed";
        public static readonly string _KEY_ExpFactor = "ExpFactor";
        public static readonly string _KEY_SoulPointCount = "SoulPointCount";
        public static readonly string _KEY_ManaReward = "ManaReward";
        public static readonly string _KEY_HitFxId = "HitFxId";
        public static readonly string _KEY_HurtFxIds = "HurtFxIds";
        public static readonly string _KEY_HurtSound = "HurtSound";
        public static readonly string _KEY_CollapseFxId = "CollapseFxId";

        /// <summary>
        /// Gives HurtFxIds a non-null empty list until ReadItem replaces it.
        /// </summary>
        public MonsterConfig()
        {
            HurtFxIds = new List<int>();
        }

        /// <summary>
        /// The row key returned by GetKey1.
        /// </summary>
        public int Id { get; private set; }
        public string PrefabName { get; private set; }
        public string Name { get; private set; }
        public int AIType { get; private set; }
        public int Hp { get; private set; }
        public float HpLinear { get; private set; }
        public float HpPower { get; private set; }
        public float RecoverCD { get; private set; }
        public int Attack { get; private set; }
        public float AtkLinear { get; private set; }
        public float AtkPower { get; private set; }
        public int Strength { get; private set; }
        public int Toughness { get; private set; }
        public float AtkRange { get; private set; }
        public int SkillId { get; private set; }
        /// <summary>
        /// Held as bytes rather than bools, so callers test these against numbers; the column must
        /// read as a byte value.
        /// </summary>
        public byte CouldDodge { get; private set; }
        public byte CouldGuard { get; private set; }
        public float MoveSpeed { get; private set; }
        public float JumpSpeed { get; private set; }
        public float ExpFactor { get; private set; }
        public int SoulPointCount { get; private set; }
        public int ManaReward { get; private set; }
        public int HitFxId { get; private set; }
        public List<int> HurtFxIds { get; private set; }
        public string HurtSound { get; private set; }
        public int CollapseFxId { get; private set; }

        public int GetKey1()
        {
            return Id;
        }

        /// <summary>
        /// Assigns every property in declaration order with one tf.Get or tf.GetList call per
        /// column. It returns true unconditionally and checks no values, so any parse failure can
        /// only come from inside CsvFile.
        /// </summary>
        public bool ReadItem(CsvFile tf)
        {
            Id = tf.Get<int>(MonsterConfig._KEY_Id);
            PrefabName = tf.Get<string>(MonsterConfig._KEY_PrefabName);
            Name = tf.Get<string>(MonsterConfig._KEY_Name);
            AIType = tf.Get<int>(MonsterConfig._KEY_AIType);
            Hp = tf.Get<int>(MonsterConfig._KEY_Hp);
            HpLinear = tf.Get<float>(MonsterConfig._KEY_HpLinear);
            HpPower = tf.Get<float>(MonsterConfig._KEY_HpPower);
            RecoverCD = tf.Get<float>(MonsterConfig._KEY_RecoverCD);
            Attack = tf.Get<int>(MonsterConfig._KEY_Attack);
            AtkLinear = tf.Get<float>(MonsterConfig._KEY_AtkLinear);
            AtkPower = tf.Get<float>(MonsterConfig._KEY_AtkPower);
            Strength = tf.Get<int>(MonsterConfig._KEY_Strength);
            Toughness = tf.Get<int>(MonsterConfig._KEY_Toughness);
            AtkRange = tf.Get<float>(MonsterConfig._KEY_AtkRange);
            SkillId = tf.Get<int>(MonsterConfig._KEY_SkillId);
            CouldDodge = tf.Get<byte>(MonsterConfig._KEY_CouldDodge);
            CouldGuard = tf.Get<byte>(MonsterConfig._KEY_CouldGuard);
            MoveSpeed = tf.Get<float>(MonsterConfig._KEY_MoveSpeed);
            JumpSpeed = tf.Get<float>(MonsterConfig._KEY_JumpSpeed);
            ExpFactor = tf.Get<float>(MonsterConfig._KEY_ExpFactor);
            SoulPointCount = tf.Get<int>(MonsterConfig._KEY_SoulPointCount);
            ManaReward = tf.Get<int>(MonsterConfig._KEY_ManaReward);
            HitFxId = tf.Get<int>(MonsterConfig._KEY_HitFxId);
            // Replaces the list built in the constructor instead of filling it.
            HurtFxIds = tf.GetList<int>(MonsterConfig._KEY_HurtFxIds);
            HurtSound = tf.Get<string>(MonsterConfig._KEY_HurtSound);
            // Like HitFxId, held as a plain int; this class does not look it up anywhere.
            CollapseFxId = tf.Get<int>(MonsterConfig._KEY_CollapseFxId);
            return true;
        }
    }
}
