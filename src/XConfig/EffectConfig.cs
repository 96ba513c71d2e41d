/*
 * Defines the effect table row and its manager: ReadItem fills FXId and PrefabName from the
 * columns named by the _KEY_ strings, and GetKey1 gives FXId to Cfg1KeyMgrTemplate as the row key.
 */
namespace XConfig
{
    public class EffectConfigMgr : Cfg1KeyMgrTemplate<int, EffectConfig>
    {

    }


    public class EffectConfig : I1KeyCsvItem<int>
    {
        public static readonly string _KEY_FXId = "FXId";
        public static readonly string _KEY_PrefabName = "PrefabName";


        public int FXId { get; private set; }
        public string PrefabName { get; private set; }

        public int GetKey1()
        {
            return FXId;
        }

        public bool ReadItem(CsvFile tf)
        {
            FXId = tf.Get<int>(EffectConfig._KEY_FXId);
            PrefabName = tf.Get<string>(EffectConfig._KEY_PrefabName);
            return true;
        }
    }
}
