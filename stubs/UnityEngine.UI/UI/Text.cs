// Stand-in for UnityEngine.UI.Text (Unity uGUI): keeps its string.
namespace UnityEngine.UI
{
    /// <summary>Legacy UI text; keeps its string (never null).</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }
    }
}
