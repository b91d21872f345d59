/*
 * Marks info as new, already seen, or upgradable.
 */
using UnityEngine;

namespace BAT {

    public enum TypeOfInfoAge {
		newInfo,
		seenInfo,
		canUpgrade
	}
}
