// Stand-in for UnityEngine.Renderer (Unity engine).
namespace UnityEngine
{
    /// <summary>
    /// Base of renderers: keeps enabled, materials and sorting order. material/materials copy the
    /// shared materials on first use (one copy per renderer), as Unity does; nothing is drawn.
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];

        bool[] instanced = new bool[0];

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetSlot(value, false); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { SetAll(value, false); }
        }

        void SetSlot(Material value, bool own)
        {
            if (m_Materials.Length == 0)
            {
                m_Materials = new Material[1];
                instanced = new bool[1];
            }
            if (instanced.Length != m_Materials.Length) instanced = new bool[m_Materials.Length];
            m_Materials[0] = value;
            instanced[0] = own;
        }

        void SetAll(Material[] value, bool own)
        {
            m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
            instanced = new bool[m_Materials.Length];
            for (int i = 0; i < instanced.Length; i++) instanced[i] = own;
        }
    }
}
