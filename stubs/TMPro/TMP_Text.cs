// Stand-in for TMPro.TMP_Text (TextMesh Pro): keeps text, size and sprite asset; measures text by its length.
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>Base of the TextMesh Pro texts. Each visible character is taken as half the font size wide and one font size high.</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_lineSpacing;
        [SerializeField] protected TMP_SpriteAsset m_spriteAsset;

        public string text
        {
            get => m_text;
            set => m_text = value;
        }

        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }

        public float lineSpacing
        {
            get => m_lineSpacing;
            set => m_lineSpacing = value;
        }

        public TMP_SpriteAsset spriteAsset
        {
            get => m_spriteAsset;
            set => m_spriteAsset = value;
        }

        /// <summary>Alpha of the color.</summary>
        public float alpha
        {
            get => color.a;
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public TMP_TextInfo textInfo => GetTextInfo(m_text);

        public float preferredWidth => GetPreferredValues(m_text).x;

        public void SetText(string text)
        {
            this.text = text;
        }

        public void SetText(StringBuilder text)
        {
            this.text = text.ToString();
        }

        /// <summary>Width of the longest line and height of all lines, rich-text tags left out.</summary>
        public Vector2 GetPreferredValues(string text)
        {
            string[] lines = Visible(text).Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = line.Length > longest ? line.Length : longest;
            }
            return new Vector2(longest * m_fontSize * 0.5f, lines.Length * m_fontSize);
        }

        /// <summary>Character count and the bottom-left corner of each visible character, laid out from (0,0) downwards.</summary>
        public TMP_TextInfo GetTextInfo(string text)
        {
            string visible = Visible(text);
            TMP_TextInfo info = new TMP_TextInfo { characterCount = visible.Length, characterInfo = new TMP_CharacterInfo[visible.Length] };
            int line = 0;
            int column = 0;
            for (int i = 0; i < visible.Length; i++)
            {
                info.characterInfo[i].bottomLeft = new Vector3(column * m_fontSize * 0.5f, -(line + 1) * m_fontSize, 0f);
                if (visible[i] == '\n')
                {
                    line++;
                    column = 0;
                }
                else
                {
                    column++;
                }
            }
            return info;
        }

        private static string Visible(string text) => text == null ? string.Empty : Regex.Replace(text, "<[^>]*>", string.Empty);
    }
}
