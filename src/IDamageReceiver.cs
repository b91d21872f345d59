/*
 * A damage target only needs to report whether it is alive.
 */
using UnityEngine;

namespace BAT {

	public interface IDamageReceiver {
		bool IsAlive { get; }
	}
}
