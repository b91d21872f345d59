/*
 * Adds no members; all of its behaviour comes from its AutocachedBehaviour base over a Button and
 * a text label.
 */
using TMPro;
using BAT.Backend;
using UnityEngine;
using UnityEngine.UI;

namespace BAT
{
	public class GuiMissionInfo : AutocachedBehaviour<Button, TextMeshProUGUI>
	{
	}
}
