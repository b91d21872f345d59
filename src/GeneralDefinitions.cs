/*
 * Shared battle vocabulary: proficiencies, stat parameters, modification modes, target counts, hit
 * outcomes and action phases, plus a serializable health coefficient.
 */
using UnityEngine;

namespace BAT {
	public enum TypeOfProficiency {
		bassist,
		guitarist,
		vocalist,
		drummer
	}

	public enum TypeOfParameter {

		HealthsPoints,
		HealthsRechargeSpeed,
		MagicPoints,
		MagicRechargeSpeed,
		DamagePower,
		DefencePower,
		Initiative,
		FortunePercent,
		CriticalDamagePercent,
		MovementPoints
	}

	public enum TypeOfModification {
		Percentage,
		Summand
	}

	[System.Serializable]
	public struct sHealthCoef {
		public float coef;
	}

	public enum TypeOfTargetsCount {
		One,
		Zone,
		All
	}

	/// <summary>
	/// none is 0, so an unset outcome field reads as none.
	/// </summary>
	public enum TypeOfAffection {
		none,
		affected,
		divine,
		dodge,
		resisted,
		fail,
		revive,
		miss,
		cleanse,
		immunity
	}

	public enum TypeOfActionState {
		None,
		BattleFinished,
		BattleInitialized,
		TurnStart,
		Thinking,
		Attack,
		Riposte,
		Reaction,
		TurnFinished
	}
}
