/*
 * Status effects are one-bit flags, so a unit can hold several at once and Nothing is the empty
 * set; a second enum gives body positions for an effect.
 */
using System;

namespace BAT {

	[Flags]
	public enum TypeOfStatusEffect {
		Nothing = 0,
		taunt = 1 << 0,
		riposte = 1 << 1,
		divine = 1 << 2,
		defended = 1 << 3,
		defender = 1 << 4,
		firstStrike = 1 << 5,
		enraged = 1 << 6,
		doubleStrike = 1 << 7,
		marked = 1 << 8,
		silence = 1 << 9,
		breakDefense = 1 << 10,
		weakness = 1 << 11,
		blinded = 1 << 12,
		stunned = 1 << 13,
		purge = 1 << 14
	}

	public enum TypeOfStatusEffectPosition {
		body,
		head,
		feet,
		center
	}
}
