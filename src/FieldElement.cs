/*
 * A MonoBehaviour placed on the battlefield that keeps a reference to its Battlefield and caches
 * its Transform the first time Transf is read.
 */
using UnityEngine;

namespace BAT
{
    public class FieldElement : MonoBehaviour
    {
        public Battlefield Field { get; set; }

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
