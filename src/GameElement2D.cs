/*
 * A MonoBehaviour for 2D sprites that fetches its SpriteRenderer and Transform on first use and
 * then reuses them; SetColor tints the sprite through the cached renderer.
 */
using UnityEngine;

namespace BAT
{
    public class GameElement2D : MonoBehaviour
    {
        private SpriteRenderer sprRenderer;

        public SpriteRenderer SprRenderer
        {
            get
            {
                if (sprRenderer == null)
                    sprRenderer = GetComponent<SpriteRenderer>();

                return sprRenderer;
            }
        }

        public void SetColor(Color color)
        {
            SprRenderer.color = color;
        }
        
        private Transform tr;
        public Transform Transf
        {
            get
            {
                if (tr == null)
                    tr = transform;

                return tr;
            }
        }
    }
}
