// Stand-in for UnityEngine.Renderer (Unity engine): draw settings kept as plain values, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material m_Material;

        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        /// <summary>
        /// This renderer's own material: on first use a copy of the assigned one (a blank one if
        /// none), so changing it changes no other renderer, as in Unity.
        /// </summary>
        public Material material
        {
            get
            {
                if (m_Material == null || m_Material.owner != this)
                {
                    m_Material = m_Material == null ? new Material() : Instantiate(m_Material);
                    m_Material.owner = this;
                }
                return m_Material;
            }
            set => m_Material = value;
        }
    }
}
