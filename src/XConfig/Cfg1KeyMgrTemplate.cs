using System.Collections.Generic;

namespace XConfig
{
    /// <summary>
    /// Reads a CSV table into items and keeps them by their key.
    /// </summary>
    public class Cfg1KeyMgrTemplate<TKey, TItem> where TItem : I1KeyCsvItem<TKey>, new()
    {
        private readonly Dictionary<TKey, TItem> _items = new Dictionary<TKey, TItem>();

        /// <summary>
        /// Reads every row of the table; a row with a key already read replaces the earlier one.
        /// </summary>
        public void ReadCsv(string csvText)
        {
            CsvFile file = new CsvFile(csvText);
            while (file.NextRow())
            {
                TItem item = new TItem();
                if (item.ReadItem(file))
                {
                    _items[item.GetKey1()] = item;
                }
            }
        }

        /// <summary>
        /// The item with the key, or the default when there is none.
        /// </summary>
        public TItem GetItem(TKey key)
        {
            TItem item;
            _items.TryGetValue(key, out item);
            return item;
        }
    }
}
