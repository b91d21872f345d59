/*
 * Origin of an entity: the player, a friend or an npc.
 */
using UnityEngine;

namespace BAT {
	public enum TypeOfOrigin {
		player,
		friend,
		npc
	}
}
