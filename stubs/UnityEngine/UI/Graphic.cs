// Stand-in for UnityEngine.UI.Graphic (Unity UI): colour and material of a UI element, nothing drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;
        private Material defaultMaterial;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>Without a material of its own the graphic uses a shared default one, as Unity's UI does.</summary>
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : (defaultMaterial ?? (defaultMaterial = new Material())); }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }
    }
}
