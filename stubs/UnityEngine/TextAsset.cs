// Stand-in for UnityEngine.TextAsset (Unity engine): the bytes and text of a .txt/.json/.bytes/.xml/.csv file.
using System;
using System.Text;

namespace UnityEngine
{
    /// <summary>A text or binary file loaded as an asset.</summary>
    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        internal TextAsset(byte[] bytes)
        {
            m_bytes = bytes;
        }

        public byte[] bytes => m_bytes;

        /// <summary>The file decoded as UTF-8, without a byte-order mark.</summary>
        public string text
        {
            get
            {
                bool bom = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF;
                return bom ? Encoding.UTF8.GetString(m_bytes, 3, m_bytes.Length - 3) : Encoding.UTF8.GetString(m_bytes);
            }
        }

        public override string ToString() => text;
    }
}
