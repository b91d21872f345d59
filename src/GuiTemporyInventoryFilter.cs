/*
 * Holds the target types this cached Toggle filters by; it has no behaviour of its own.
 */
using System.Collections.Generic;

namespace BAT
{
    public class GuiTemporyInventoryFilter: AutocachedBehaviour<UnityEngine.UI.Toggle>
    {
        public List<TypeOfTarget> FilterValues = new List<TypeOfTarget>();
    }
}
