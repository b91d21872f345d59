/*
 * An empty screen singleton with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BAT
{
    public class GuiCurrencyStore : Singleton<GuiCurrencyStore>
    {       
        
    }
}
