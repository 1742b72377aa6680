// Stand-in for UnityEngine.SpriteRenderer (Unity engine).
namespace UnityEngine
{
    /// <summary>Draws a sprite tinted by a colour (nothing is drawn in the stand-in).</summary>
    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
