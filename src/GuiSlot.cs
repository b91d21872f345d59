/*
 * A Toggle-backed behaviour with no members of its own.
 */
namespace BAT
{
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	public class GuiSlot : AutocachedBehaviour<Toggle>
	{
	}
}
