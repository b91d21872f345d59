/*
 * A MonoBehaviour with no members, so it adds no behaviour.
 */
using UnityEngine;

namespace BAT
{
    public class GuiSpellScreen : MonoBehaviour
    {




    }
}
