/*
 * Declares a behaviour over a Text and a Button through AutocachedBehaviour, with no members of
 * its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
    public class GuiVersionInfo: AutocachedBehaviour<Text, Button>
    {
    }
}
