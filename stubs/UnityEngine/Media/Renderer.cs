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
        [SerializeField] int m_SortingOrder;

        bool[] instanced = new bool[0];
        MaterialPropertyBlock propertyBlock;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// Stands for "some camera sees it": the renderer is enabled on an active object.
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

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

        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) return null;
                Instance(0);
                return m_Materials[0];
            }
            set { SetSlot(value, true); }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Instance(i);
                return (Material[])m_Materials.Clone();
            }
            set { SetAll(value, true); }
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

        void Instance(int i)
        {
            if (instanced.Length != m_Materials.Length) instanced = new bool[m_Materials.Length];
            if (instanced[i] || m_Materials[i] == null) return;
            m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
            instanced[i] = true;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) { propertyBlock = null; return; }
            if (propertyBlock == null) propertyBlock = new MaterialPropertyBlock();
            propertyBlock.CopyFrom(properties);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            if (propertyBlock != null) dest.CopyFrom(propertyBlock);
            else dest.Clear();
        }
    }
}
