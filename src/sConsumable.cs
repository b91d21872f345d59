using System;

namespace BAT
{
    /// <summary>
    /// A consumable is a spell used from the inventory.
    /// </summary>
    [Serializable]
    public class sConsumable : sMagicItem
    {
    }
}
