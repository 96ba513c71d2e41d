namespace XConfig
{
    /// <summary>
    /// One row of a CSV table, read from the file's current row and kept under one key.
    /// </summary>
    public interface I1KeyCsvItem<TKey>
    {
        TKey GetKey1();

        /// <summary>
        /// Reads the current row; false drops the row.
        /// </summary>
        bool ReadItem(CsvFile tf);
    }
}
