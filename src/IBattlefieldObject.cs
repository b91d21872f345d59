/*
 * Lets an object on the battlefield expose, and be assigned, its cell and field.
 */
using UnityEngine;

namespace BAT {

	public interface IBattlefieldObject {
		BattlefieldCell Cell { get; set; }
		Battlefield Field { get; set; }
	}
}
