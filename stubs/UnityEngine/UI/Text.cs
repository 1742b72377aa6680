// Stand-in for UnityEngine.UI.Text (Unity UI).
namespace UnityEngine.UI
{
    /// <summary>A UI label: its string.</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value)
                    return;
                m_Text = value ?? "";
                SetVerticesDirty();
            }
        }
    }
}
