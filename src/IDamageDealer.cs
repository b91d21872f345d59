/*
 * Applies damage to a receiver and raises DamageDone with an int value.
 */
using UnityEngine;

namespace BAT {

	public interface IDamageDealer {
		event TypedEventHandler<IDamageDealer, IDamageReceiver, int> DamageDone;
		void DoDamage(IDamageReceiver damageReceiver);
	}
}
