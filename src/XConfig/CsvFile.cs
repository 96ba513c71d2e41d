using System;
using System.Collections.Generic;
using System.Globalization;

namespace XConfig
{
    /// <summary>
    /// A CSV table read row by row. The first line names the columns; cells are separated by
    /// commas and hold no commas themselves; a list cell separates its values with ';' (1;2;3).
    /// Numbers use the invariant culture; an empty cell reads as the type's default.
    /// </summary>
    public class CsvFile
    {
        private const char ListSeparator = ';';

        private readonly Dictionary<string, int> _columns = new Dictionary<string, int>();
        private readonly string[] _lines;
        private int _lineIndex;
        private string[] _cells = new string[0];

        public CsvFile(string text)
        {
            _lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (_lines.Length > 0)
            {
                string[] names = _lines[0].Split(',');
                for (int i = 0; i < names.Length; i++)
                {
                    _columns[names[i].Trim()] = i;
                }
            }
        }

        /// <summary>
        /// Moves to the next row; false after the last one.
        /// </summary>
        public bool NextRow()
        {
            _lineIndex++;
            if (_lineIndex >= _lines.Length)
            {
                return false;
            }
            _cells = _lines[_lineIndex].Split(',');
            return true;
        }

        public T Get<T>(string column)
        {
            return Parse<T>(GetCell(column));
        }

        public List<T> GetList<T>(string column)
        {
            List<T> values = new List<T>();
            foreach (string value in GetCell(column).Split(new[] { ListSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                values.Add(Parse<T>(value.Trim()));
            }
            return values;
        }

        /// <summary>
        /// The current row's cell of the column; empty for an unknown column or a short row.
        /// </summary>
        private string GetCell(string column)
        {
            int index;
            if (_columns.TryGetValue(column, out index) && index < _cells.Length)
            {
                return _cells[index].Trim();
            }
            return string.Empty;
        }

        private static T Parse<T>(string cell)
        {
            if (cell.Length == 0 && typeof(T).IsValueType)
            {
                return default(T);
            }
            return (T)Convert.ChangeType(cell, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
