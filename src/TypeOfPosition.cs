/*
 * Melee or ranged position; Melee is 0 and so the default.
 */
using UnityEngine;

namespace BAT {
    public enum TypeOfPosition {
		Melee,
		Ranged
	}
}
